/*
 * Runs one board cell at runtime and moves pulses between cells in two phases. DoNextTurn, through
 * Transfer, takes each pulse from this cell's current slots and puts it into a neighbour's _Tmp
 * slot, routed by cell type and angle, and starts its move animation. ApplyNewTurnForRoute on
 * non-core cells then releases pulses that found no exit and promotes _Tmp to current, while
 * ApplyNewTurnForCore on core cells absorbs arrivals and reports their count to the map.
 * CreateNewWave launches a pulse from a player's core, and TryRotate turns a handler a quarter
 * step and animates it through UpdateNode, using the MeridianMap singleton's update list and wait
 * count.
 */
using UnityEngine;

namespace MeridianGame
{
    public class Node
    {
        /// <summary>
        /// Key passed to ResourcesManager.GetInstance when a pulse visual is spawned.
        /// </summary>
        public const string PrefName = "MeridianWave.prefab";

        /// <summary>
        /// Grid coordinate, used for neighbour lookups and as the destination handed to
        /// Wave.MoveTo.
        /// </summary>
        public Vector2Int pos;
        public NodeType type;
        public Transform trans;
        public Player PlayerIndex;

        public NodeAngle angle;

        /// <summary>
        /// Current slots, each named for the side a pulse entered through; DoNextTurn reads and
        /// clears them.
        /// </summary>
        public Wave waveFromUP = null;
        public Wave waveFromLEFT = null;
        public Wave waveFromDOWN = null;
        public Wave waveFromRIGHT = null;


        /// <summary>
        /// Next-turn slots; each is written only by the neighbour on that side, and DoNextTurn
        /// never writes a current slot, so the order in which nodes run DoNextTurn does not change
        /// the result.
        /// </summary>
        public Wave waveFromUP_Tmp = null;
        public Wave waveFromLEFT_Tmp = null;
        public Wave waveFromDOWN_Tmp = null;
        public Wave waveFromRIGHT_Tmp = null;

        /// <summary>
        /// True only while a TryRotate animation is running.
        /// </summary>
        public bool onAnim;         // アニメーション中
        private float lerp;         // アニメーション進行率
        private float duration;     // アニメーションの再生時間

        /// <summary>
        /// Endpoints of the rotation that UpdateNode slerps between.
        /// </summary>
        private Quaternion oldRotation;
        private Quaternion newRotation;

        /// <summary>
        /// This only fills neighbours' _Tmp slots, empties the current slots it reads, and starts
        /// animations. Pulses not passed on stay until ApplyNewTurnForRoute or ApplyNewTurnForCore
        /// releases or clears them, so those calls must come after every node has run this.
        /// </summary>
        public void DoNextTurn()
        {
            // A null neighbour makes Transfer skip that exit and leave the pulse where it is.
            MeridianMap map = SingletonMonoBehaviour<MeridianMap>.Instance;

            Node up = map.GetNodeAt(pos.x, pos.y + 1);
            Node down = map.GetNodeAt(pos.x, pos.y - 1);
            Node left = map.GetNodeAt(pos.x - 1, pos.y);
            Node right = map.GetNodeAt(pos.x + 1, pos.y);

            // アニメーションは別のとこでまとめて実行。
            // この処理中はアニメーションが中断するため、データ遷移のみにしておくこと
            switch (type)
            {
                // Straight-through routing; Core is included so a pulse CreateNewWave put in a
                // core's slot leaves toward the chosen side.
                case NodeType.Core:
                case NodeType.Cross:
                case NodeType.Bar:
                    // 上から来た波はそのまま下へ移動
                    // 下から来た波はそのまま上へ移動
                    // 左から来た波はそのまま右へ移動
                    // 右から来た波はそのまま左へ移動
                    Transfer(WaveDirection.Down, WaveDirection.Down, up);
                    Transfer(WaveDirection.Up, WaveDirection.Up, down);
                    Transfer(WaveDirection.Right, WaveDirection.Right, left);
                    Transfer(WaveDirection.Left, WaveDirection.Left, right);
                    break;

                // A Turn links two adjacent sides, and a pulse entering one leaves through the
                // other: Identity links left and bottom, CW_90 left and top, CW_180 top and right,
                // CW_270 right and bottom. Pulses on unlinked sides stay put and are released by
                // ApplyNewTurnForRoute.
                case NodeType.Turn:
                    switch (angle)
                    {
                        // 左から → 上へ / 下から → 右へ
                        case NodeAngle.Identity:
                            Transfer(WaveDirection.Left, WaveDirection.Up, down);
                            Transfer(WaveDirection.Down, WaveDirection.Right, left);
                            break;

                        // 右から → 下へ、上から → 左へ
                        case NodeAngle.CW_180:
                            Transfer(WaveDirection.Right, WaveDirection.Down, up);
                            Transfer(WaveDirection.Up, WaveDirection.Left, right);
                            break;

                        // 左から → 下へ、上から → 右へ
                        case NodeAngle.CW_90:
                            Transfer(WaveDirection.Left, WaveDirection.Down, up);
                            Transfer(WaveDirection.Up, WaveDirection.Right, left);
                            break;
                        case NodeAngle.CW_270:
                            Transfer(WaveDirection.Right, WaveDirection.Up, down);
                            Transfer(WaveDirection.Down, WaveDirection.Left, right);
                            break;
                    }
                    break;

                // These carry two links at once: at Identity and CW_180 left with bottom and top
                // with right, at CW_90 and CW_270 left with top and right with bottom, so each
                // TryRotate step flips between the two layouts.
                case NodeType.Rotate:
                case NodeType.Handler:
                    switch (angle)
                    {
                        case NodeAngle.Identity:
                        case NodeAngle.CW_180:
                            // 左から → 上へ / 下から → 右へ
                            Transfer(WaveDirection.Left, WaveDirection.Up, down);
                            Transfer(WaveDirection.Down, WaveDirection.Right, left);

                            // 右から → 下へ、上から → 左へ
                            Transfer(WaveDirection.Right, WaveDirection.Down, up);
                            Transfer(WaveDirection.Up, WaveDirection.Left, right);
                            break;
                        case NodeAngle.CW_90:
                        case NodeAngle.CW_270:
                            // 左から → 下へ、上から → 右へ
                            Transfer(WaveDirection.Left, WaveDirection.Down, up);
                            Transfer(WaveDirection.Up, WaveDirection.Right, left);

                            Transfer(WaveDirection.Right, WaveDirection.Up, down);
                            Transfer(WaveDirection.Down, WaveDirection.Left, right);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// thisFromDir picks the slot read here, and nextFromDir the slot written in nextNode. The
        /// source slot is cleared once read. A pulse with no neighbour to go to is copied nowhere and
        /// stays in its slot, so the next ApplyNewTurnForRoute releases it.
        /// </summary>
        void Transfer(WaveDirection thisFromDir, WaveDirection nextFromDir, Node nextNode)
        {
            // 次のノードが無いのであれば、処理を行わない
            if (nextNode == null) { return; }

            // Reading clears the slot, so from here on the pulse lives only in nextNode's _Tmp
            // slot.
            Wave wave = null;
            switch (thisFromDir)
            {
                case WaveDirection.Down: wave = waveFromDOWN; waveFromDOWN = null; break;
                case WaveDirection.Up: wave = waveFromUP; waveFromUP = null; break;
                case WaveDirection.Left: wave = waveFromLEFT; waveFromLEFT = null; break;
                case WaveDirection.Right: wave = waveFromRIGHT; waveFromRIGHT = null; break;
            }

            // 渡したWaveが無いのであれば、処理を行わない
            if (wave == null) { return; }

            // nextFromDir is the side of nextNode the pulse enters, the opposite of its travel:
            // moving down lands in the lower node's Up slot. MoveTo then starts the visual move
            // while the data waits in _Tmp.
            switch (nextFromDir)
            {
                case WaveDirection.Down: nextNode.waveFromDOWN_Tmp = wave; break;
                case WaveDirection.Up: nextNode.waveFromUP_Tmp = wave; break;
                case WaveDirection.Left: nextNode.waveFromLEFT_Tmp = wave; break;
                case WaveDirection.Right: nextNode.waveFromRIGHT_Tmp = wave; break;
            }

            // 移動するため設定したWaveをアニメーションで移動
            wave?.MoveTo(nextNode.pos, nextFromDir, Wave.MoveDuration);

            return;
        }

        /// <summary>
        /// 仮置きしていた波を、実際に適用させる(コアノード以外)
        /// </summary>
        public void ApplyNewTurnForRoute()
        {
            var map = SingletonMonoBehaviour<MeridianMap>.Instance;

            // Cores are settled by ApplyNewTurnForCore; each Apply method returns early for the
            // other kind, so calling both on every node is harmless.
            if (type == NodeType.Core) { return; }

            // Anything still in a current slot found no exit this turn, so its visual goes back to
            // ResourcesManager before the slot is overwritten.
            ReleaseWave(waveFromUP);
            ReleaseWave(waveFromLEFT);
            ReleaseWave(waveFromDOWN);
            ReleaseWave(waveFromRIGHT);

            // _Tmp is only written when a pulse arrives, so clearing it afterwards keeps a later
            // turn from promoting the same pulse again.
            waveFromUP = waveFromUP_Tmp;
            waveFromLEFT = waveFromLEFT_Tmp;
            waveFromDOWN = waveFromDOWN_Tmp;
            waveFromRIGHT = waveFromRIGHT_Tmp;

            waveFromUP_Tmp = null;
            waveFromDOWN_Tmp = null;
            waveFromLEFT_Tmp = null;
            waveFromRIGHT_Tmp = null;
        }

        private void ReleaseWave(Wave wave)
        {
            if (wave != null) { ResourcesManager.Instance.ReleaseInstance(wave.trans.gameObject); }
        }

        /// <summary>
        /// 仮置きしていた波を、実際に適用させる(コアノード)
        /// </summary>
        public void ApplyNewTurnForCore()
        {
            var map = SingletonMonoBehaviour<MeridianMap>.Instance;
            if (type != NodeType.Core) { return; }

            // Pulses reaching a core stop here: each is counted and its visual released.
            int getWaveCount = 0;

            // 引き抜いた波を回収(波の情報は消す)
            if (waveFromUP_Tmp != null)
            {
                getWaveCount++;
                ResourcesManager.Instance.ReleaseInstance(waveFromUP_Tmp.trans.gameObject);
            }
            if (waveFromDOWN_Tmp != null)
            {
                getWaveCount++;
                ResourcesManager.Instance.ReleaseInstance(waveFromDOWN_Tmp.trans.gameObject);
            }
            if (waveFromLEFT_Tmp != null)
            {
                getWaveCount++;
                ResourcesManager.Instance.ReleaseInstance(waveFromLEFT_Tmp.trans.gameObject);
            }
            if (waveFromRIGHT_Tmp != null)
            {
                getWaveCount++;
                ResourcesManager.Instance.ReleaseInstance(waveFromRIGHT_Tmp.trans.gameObject);
            }

            // Pulses arriving from above and from the left give SetDamage(PlayerIndex, 2); the
            // call is made even when the count is 0.
            map.SetDamage(PlayerIndex, getWaveCount);

            waveFromUP_Tmp = null;
            waveFromDOWN_Tmp = null;
            waveFromLEFT_Tmp = null;
            waveFromRIGHT_Tmp = null;

            // Current slots are cleared too, so a pulse CreateNewWave placed between DoNextTurn
            // and this call is dropped here.
            waveFromUP = null;
            waveFromDOWN = null;
            waveFromLEFT = null;
            waveFromRIGHT = null;
        }

        public bool CreateNewWave(WaveDirection targetDir, Player player)
        {
            // Only the owning player's core can launch, and only toward a side that has a
            // neighbour.
            if (type != NodeType.Core) { return false; }
            if (PlayerIndex != player) { return false; } 

            var map = SingletonMonoBehaviour<MeridianMap>.Instance;
            Vector2Int targetPos = this.pos + targetDir.GetVectorAsTarget();

            // 行き先がなければ生成しない
            if (map.GetNodeAt(targetPos) == null) {  return false; }

            // The spawned object's transform becomes the pulse visual, later handed back with
            // ReleaseInstance when the pulse is released or absorbed.
            GameObject prefab = ResourcesManager.Instance.GetInstance(PrefName) as GameObject;
            Wave wave = new Wave
            {
                pos = pos,
                fromDir = targetDir.GetOpposite(),
                damage = map.Damage,
                trans = prefab.transform
            };

            // Goes into the slot opposite targetDir, so straight-through routing sends it toward
            // targetDir; e.g. a Right launch sits in waveFromLEFT and reaches the right
            // neighbour's left slot. A pulse already in that slot is replaced.
            switch (targetDir)
            {
                case WaveDirection.Up: waveFromDOWN = wave; break;
                case WaveDirection.Down: waveFromUP = wave; break;
                case WaveDirection.Left: waveFromRIGHT = wave; break;
                case WaveDirection.Right: waveFromLEFT = wave; break;
            }

            // Placed at this core's centre, which also becomes the bend point of its first move.
            wave.trans.SetParent(map.transform);
            wave.InitWavePos();

            return true;
        }

        /// <summary>
        /// 角度の変え方
        ///     上下→左右
        ///     左右→0
        ///     
        /// 上下→Angle1
        ///      CW90と考える
        /// 
        /// </summary>
        public bool TryRotate(Player player, float duration)
        {
            // ハンドラノードではなければ、回転しない
            if (type != NodeType.Handler) { return false; }

            // 操作プレイヤーと違っていれば、何もできない
            if (PlayerIndex != player) { return false; }

            // The angle changes at once, so the next DoNextTurn already routes by it; only the
            // visual waits for the animation.
            oldRotation = angle.GetQuaternion();
            angle = angle.Rotate90();
            newRotation = angle.GetQuaternion();

            // 波が移動し終わったタイミングで
            MeridianMap map = SingletonMonoBehaviour<MeridianMap>.Instance;

            // UpdateNode runs only after the callback given to NewStep registers it; that callback
            // also raises the map's wait count, which UpdateNode lowers when done.
            lerp = 0.0f;
            onAnim = true;
            this.duration = duration;

            // イベントの開始地点を設定する
            map.NewStep(() =>
            {
                map.IncreaseWaitCount();
                map.RegisterUpdate(UpdateNode);
            });


            return true;
        }

        /// <summary>
        /// Advances by deltaTime / duration, clamped to 1; with duration 0.5 and steps of 0.1 it
        /// reaches 1 on the fifth call, then unregisters and lowers the wait count once. Does
        /// nothing while trans is null.
        /// </summary>
        public void UpdateNode(float deltaTime)
        {
            // アニメーションが始まっていれば処理する
            if (onAnim && trans != null)
            {
                lerp = Mathf.Min(1.0f, lerp + deltaTime / duration);

                // 回転の補間も適用
                Quaternion curRotation = Quaternion.Slerp(oldRotation, newRotation, lerp);

                trans.localRotation = curRotation;

                if (Mathf.Approximately(lerp, 1.0f))
                {
                    onAnim = false;

                    SingletonMonoBehaviour<MeridianMap>.Instance.UnregisterUpdate(UpdateNode);
                    SingletonMonoBehaviour<MeridianMap>.Instance.DecreaseWaitCount();
                }
                return;
            }
        }
    }
}
