/*
 * Tracks one pulse: its grid cell, the side it entered through, its damage and its visual
 * transform. InitWavePos places a new pulse at a cell centre; each MoveTo starts a timed move to
 * the entry edge of the next cell, adding to the map's wait count, and UpdateWave advances it
 * along a cubic Bezier curve until it unregisters and removes that wait.
 */
using UnityEngine;

namespace MeridianGame
{
    // 移動1回在のWave情報
    public class Wave
    {
        public const float MoveDuration = 0.5f;
        public const float BezierFactor = 0.75f;   // ベジェ補正

        public Transform trans;
        public Vector2Int pos;
        /// <summary>
        /// どの位置から入ってきたか
        /// </summary>
        public WaveDirection fromDir;

        public int damage;

        public bool onAnim;         // アニメーション中
        private float lerp;         // アニメーション進行率
        private float duration;   // アニメーションの再生時間

        Vector3 oldPos;
        /// <summary>
        /// Centre of the cell the pulse was in before this move; both control points lean toward
        /// it, so the path bends through that centre.
        /// </summary>
        Vector3 transferPos;
        Vector3 newPos;
        Quaternion oldRotation;
        Quaternion newRotation;

        public void InitWavePos()
        {
            onAnim = false;
            trans.localPosition = transferPos = SingletonMonoBehaviour<MeridianMap>.Instance.GetNodePosition(pos);
            trans.localRotation = fromDir.GetQuaternionAsFrom();
        }

        public void MoveTo(Vector2Int targetPos, WaveDirection nextFromDir, float duration)
        {
            var map = SingletonMonoBehaviour<MeridianMap>.Instance;
           

            // The data moves to the new cell immediately; only the visual lags behind.
            pos = targetPos;
            fromDir = nextFromDir;

            Vector3 newPosCenter = map.GetNodePosition(targetPos);
            Vector3 offset = Vector3.zero;

            switch (nextFromDir)
            {
                // The end point is the target cell's edge on the entry side, e.g. entering from Up
                // ends half a node height above that cell's centre.
                case WaveDirection.Up: offset.y = map.NodeSize.y * 0.5f; break;
                case WaveDirection.Right: offset.x = map.NodeSize.x * 0.5f; break;
                case WaveDirection.Down: offset.y = -map.NodeSize.y * 0.5f; break;
                case WaveDirection.Left: offset.x = -map.NodeSize.x * 0.5f; break;
            }

            oldPos = trans.localPosition;
            newPos = newPosCenter + offset;
            oldRotation = trans.localRotation;
            newRotation = nextFromDir.GetQuaternionAsFrom();

            this.duration = duration;

            lerp = 0.0f;
            onAnim = true;

            // Each MoveTo adds one wait, which UpdateWave removes when lerp reaches 1.
            map.IncreaseWaitCount();
            map.RegisterUpdate(UpdateWave);
        }
        
        public void UpdateWave(float deltaTime)
        {
            lerp = Mathf.Min(1.0f, lerp + deltaTime / duration);

            // 位置補充
            SetCurBezierPos();

            var map = SingletonMonoBehaviour<MeridianMap>.Instance;
            if (Mathf.Approximately(1.0f, lerp))
            {
                onAnim = false;

                transferPos = map.GetNodePosition(pos);
                map.UnregisterUpdate(UpdateWave);
                map.DecreaseWaitCount();
            }
        }

        void SetCurBezierPos()
        {
            Vector3 p0 = oldPos;
            Vector3 p3 = newPos;

            // Control points sit 75% of the way from each end toward transferPos; with p0 = (0,
            // -0.5) and transferPos = (0, 0), p1 = (0, -0.125).
            Vector3 p1 = (transferPos - p0) * BezierFactor + p0;
            Vector3 p2 = (transferPos - p3) * BezierFactor + p3;

            float t = lerp;
            float u = 1f - t;


            Vector3 curPos =
                p0 * u * u * u +
                3f * p1 * t * u * u +
                3f * p2 * t * t * u +
                p3 * t * t * t;


            // 回転の補間も適用
            Quaternion curRotation = Quaternion.Slerp(oldRotation, newRotation, t);

            trans.localPosition = curPos;
            trans.localRotation = curRotation;
        }
    }
}
