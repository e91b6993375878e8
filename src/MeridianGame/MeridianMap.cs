/*
 * Runs a two-player, turn-based grid game. The board is built from a config into Node objects. The
 * side to move either clicks one of its handler nodes to rotate it or presses an arrow key to
 * launch a wave from its core, and the turn then resolves through queued steps. Each step is
 * started by NewStep or FinishStep and must end with FinishStep, either directly or when
 * DecreaseWaitCount returns waitCount to zero. The static status decides whether Update reads
 * input or drives callbacks registered by steps. ClearGame creates the step queue and ResetGame
 * sets the ray mask and parent transform, so both precede StartGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jaldalia;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace MeridianGame
{
    public class MeridianMap : SingletonMonoBehaviour<MeridianMap>, ITableGame
    {
        /// <summary>
        /// A step must eventually lead to FinishStep. One that never does leaves WaitForStepFinish
        /// set, and every later NewStep just queues.
        /// </summary>
        public delegate void GameLogicStep();

        public Camera mainCamera;

        /// <summary>
        /// Both sides start each game at this HP in ResetGame.
        /// </summary>
        public int MaxHP;
        public int Damage;
        /// <summary>
        /// Supplies width, height and the NodeData that GenerateMap reads for each cell.
        /// </summary>
        public MeridianConfig config;
        /// <summary>
        /// Tint applied to every SpriteRenderer of the Core and Handler nodes owned by that side.
        /// </summary>
        public Color HomeColor;
        public Color AwayColor;
        /// <summary>
        /// World spacing of grid cells, used both to place nodes and to map clicks back to cells.
        /// With NodeSize (2, 2), cell (3, 1) sits at (6, 2, 0), and a hit at (6.9, 2.4) rounds back
        /// to (3, 1).
        /// </summary>
        public Vector2 NodeSize;

        /// <summary>
        /// Static, so it is shared by every MeridianMap; Update reads it to choose between taking
        /// input and running registered per-frame callbacks.
        /// </summary>
        public static GameStatus status;
        /// <summary>
        /// While the current side's flag is false, Update returns without reading its clicks or
        /// keys.
        /// </summary>
        public bool ReceiveInputForHome = true;
        public bool ReceiveInputForAway = false;

        //是否正在等待当前GameLogicStep完成
        //我最初的想法是黑箱处理下一步需要的状态，这样的话能更方便演示及调试
        public bool WaitForStepFinish;
        public Queue<GameLogicStep> nextStepQueue;

        /// <summary>
        /// NextTurn flips this with 1 - (int)CurPlayer, so the two Player values need to be 0 and 1
        /// for turns to alternate.
        /// </summary>
        public Player CurPlayer;
        public MeridianUI ui;

        /// <summary>
        /// Lowered by SetDamage without a floor; the last turn step ends the game once either value
        /// reaches zero or below.
        /// </summary>
        public int HP_Home;
        public int HP_Away;

        /// <summary>
        /// Copied from config in GenerateMap and used as the bounds for every lookup and loop over
        /// nodes.
        /// </summary>
        public int width;
        public int height;
        /// <summary>
        /// Indexed [x, y] with y = 0 at the bottom row, the reverse of the config's row order.
        /// </summary>
        public Node[,] nodes;

        /// <summary>
        /// Filled in GenerateMap from Core cells. If a side has several, the last one scanned
        /// (highest x, then highest y) wins. NextTurn and the arrow-key input use these without a
        /// null check, so each side needs a Core.
        /// </summary>
        public Node HomeCore;
        public Node AwayCore;

        /// <summary>
        /// Set in ResetGame; GenerateMap parents every node object to it.
        /// </summary>
        Transform trans;
        /// <summary>
        /// Restricts the click raycast to the GetMouseRay layer; set in ResetGame.
        /// </summary>
        static LayerMask mask;

        /// <summary>
        /// Number of still-running operations in the current step. Each IncreaseWaitCount needs
        /// exactly one matching DecreaseWaitCount, and the step finishes when the count returns to
        /// zero.
        /// </summary>
        private int waitCount = 0; //需要等待的次数
        /// <summary>
        /// Multicast of per-frame callbacks, which Update runs only while status is not
        /// WaitForOperation.
        /// </summary>
        private Action<float> updateAction = null;


        #region 基础设施

        /// <summary>
        /// 一般是每回合点击指令后开始新状态时调用,也可以用于初始化地图时，调用GenerateMap后的下一步
        /// </summary>
        /// <param name="step"></param>
        public void NewStep(GameLogicStep step)
        {
            // Runs the step at once only when nothing is running and nothing is queued, so steps
            // never overtake each other. Steps that finish synchronously chain immediately. In
            // StartGame, for example, GenerateMap runs and calls FinishStep before the second
            // NewStep, which then also runs at once.
            if (!WaitForStepFinish && nextStepQueue.Count == 0)
            {
                WaitForStepFinish = true;
                step.Invoke();
            }
            else
            {
                nextStepQueue.Enqueue(step);
            }
        }

        /// <summary>
        /// 该状态完毕后，开启下一个状态
        /// </summary>
        public void FinishStep()
        {
            // The flag is cleared first so that, with an empty queue, the next NewStep runs
            // immediately. It is set again before invoking a dequeued step, so NewStep calls made
            // inside that step are queued behind it.
            WaitForStepFinish = false;
            if (nextStepQueue.Count > 0)
            {
                WaitForStepFinish = true;
                nextStepQueue.Dequeue().Invoke();
            }
        }

        /// <summary>
        /// 用于估计只执行大部分逻辑就需要重置游戏时。
        /// </summary>
        /// <param name="endWaitStep"></param>
        public void ClearAllStep(bool endWaitStep)
        {
            // With endWaitStep false, the current step still counts as running, so a later NewStep
            // only queues until that step calls FinishStep. waitCount is not touched.
            nextStepQueue.Clear();
            if (endWaitStep)
            {
                WaitForStepFinish = false;
            }
        }

        public void IncreaseWaitCount()
        {
            waitCount++;
        }

        public void DecreaseWaitCount()
        {
            // Only the transition to exactly zero calls FinishStep. A surplus decrement drives the
            // count negative, after which decrements alone never finish the step.
            waitCount--;
            if (waitCount == 0)
            {
                FinishStep();
            }
        }

        #endregion

        #region 常规游戏流程
        //此部分基本都是需要实现的接口
        public void ResetGame()
        {
            mask = LayerMask.GetMask("GetMouseRay");
            trans = transform;

            // Home moves first after every reset.
            CurPlayer = Player.Home;
            HP_Home = HP_Away = MaxHP;
        }

        public void ClearGame()
        {
            status = GameStatus.NotStart;

            //清除节点和波
            if (nodes != null)
            {
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        // Every cell holds a Node once GenerateMap has run, so only the wave and
                        // object references need null checks; trans is null for cell types without
                        // a prefab.
                        Node node = nodes[i, j];

                        if (node.waveFromUP != null)
                        {
                            Singleton<ResourcesManager>.Instance.ReleaseInstance(node.waveFromUP.trans.gameObject);
                        }

                        if (node.waveFromDOWN != null)
                        {
                            Singleton<ResourcesManager>.Instance.ReleaseInstance(node.waveFromDOWN.trans.gameObject);
                        }

                        if (node.waveFromLEFT != null)
                        {
                            Singleton<ResourcesManager>.Instance.ReleaseInstance(node.waveFromLEFT.trans.gameObject);
                        }

                        if (node.waveFromRIGHT != null)
                        {
                            Singleton<ResourcesManager>.Instance.ReleaseInstance(node.waveFromRIGHT.trans.gameObject);
                        }

                        if (node.trans != null)
                        {
                            Singleton<ResourcesManager>.Instance.ReleaseInstance(node.trans.gameObject);
                        }
                    }
                }

                // Dropping nodes lets a second ClearGame skip the release loop.
                nodes = null;
            }


            nextStepQueue?.Clear();
            // A fresh queue is made each time, and the step flag, callbacks and wait count are
            // reset, so anything still pending from the previous game is discarded.
            nextStepQueue = new Queue<GameLogicStep>();
            WaitForStepFinish = false;
            updateAction = null;
            waitCount = 0;
        }

        public void StartGame()
        {
            SingletonMonoBehaviour<UIManager>.Instance.Open(PanelEnum.MeridianUI);
            ui.SetTurn(CurPlayer);
            status = GameStatus.Start;
            NewStep(GenerateMap);

            //在地图生成后需要下一步，点击指令的步骤。
            NewStep(() =>
            {
                // Switching status to WaitForOperation is what lets Update start reading clicks
                // and keys.
                status = GameStatus.WaitForOperation;
                FinishStep();
            });
        }

        public void EndGame()
        {
            // ClearGame, called next, releases the board and resets status and step state.
            status = GameStatus.GameEnd;
            ClearGame();
            SingletonMonoBehaviour<UIManager>.Instance.Close(ui);
        }

        #endregion

        #region 地图节点生成

        void GenerateMap()
        {
            width = config.width;
            height = config.height;
            nodes = new Node[width, height];

            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    // Config rows are read bottom-up: with height 5, node row j = 0 reads config
                    // row 4, so config row 0 becomes the top of the board.
                    NodeData nodeData = config.GetNodeAt(i, height - j - 1);
                    GameObject go = null;

                    switch (nodeData.type)
                    {
                        case NodeType.Bar:
                            go = Singleton<ResourcesManager>.Instance.GetInstance(Consts.Bar) as GameObject;
                            break;
                        case NodeType.Core:
                            go = Singleton<ResourcesManager>.Instance.GetInstance(Consts.Core) as GameObject;
                            break;
                        case NodeType.Cross:
                            go = Singleton<ResourcesManager>.Instance.GetInstance(Consts.Cross) as GameObject;
                            break;
                        case NodeType.Handler:
                            go = Singleton<ResourcesManager>.Instance.GetInstance(Consts.Handler) as GameObject;
                            break;
                        case NodeType.Rotate:
                            go = Singleton<ResourcesManager>.Instance.GetInstance(Consts.Rotate) as GameObject;
                            break;
                        case NodeType.Turn:
                            go = Singleton<ResourcesManager>.Instance.GetInstance(Consts.Turn) as GameObject;
                            break;
                        // Types without a prefab still get a Node below, just with no transform.
                        default:
                            break;
                    }

                    var node = nodes[i, j] = new Node()
                    {
                        angle = nodeData.angle, pos = new Vector2Int(i, j), type = nodeData.type,
                        PlayerIndex = nodeData.playerIndex
                    };
                    if (go)
                    {
                        node.trans = go.transform;
                        node.trans.SetParent(trans);
                        node.trans.localPosition = GetNodePosition(i, j);
                        node.trans.localRotation = NodeAngleExtension.GetQuaternion(node.angle);

                        switch (node.type)
                        {
                            case NodeType.Core:
                            case NodeType.Handler:
                                SpriteRenderer[] SRs = go.GetComponentsInChildren<SpriteRenderer>();
                                // Player values other than Home and Away keep the prefab's own
                                // colors.
                                switch (node.PlayerIndex)
                                {
                                    case Player.Home:
                                        foreach (SpriteRenderer SR in SRs)
                                        {
                                            SR.color = HomeColor;
                                        }

                                        break;
                                    case Player.Away:
                                        foreach (SpriteRenderer SR in SRs)
                                        {
                                            SR.color = AwayColor;
                                        }

                                        break;
                                }

                                break;
                        }
                    }


                    if (nodeData.type == NodeType.Core)
                    {
                        switch (nodeData.playerIndex)
                        {
                            case Player.Home:
                                HomeCore = node;
                                break;
                            case Player.Away:
                                AwayCore = node;
                                break;
                        }
                    }
                }
            }

            // GenerateMap is run as a step, so it must close itself for the following step to
            // start.
            FinishStep();
        }

        public Node GetNodeAt(Vector2Int pos)
        {
            int x = pos.x;
            int y = pos.y;
            // Out-of-range positions return null rather than throwing.
            if (x >= 0 && x < width && y >= 0 && y < height)
            {
                return nodes[x, y];
            }

            return null;
        }

        public Node GetNodeAt(int x, int y)
        {
            if (x >= 0 && x < width && y >= 0 && y < height)
            {
                return nodes[x, y];
            }

            return null;
        }

        #endregion

        public void SetDamage(Player p, int dmg)
        {
            switch (p)
            {
                case Player.Home:
                    // HP is not clamped, so it can fall below zero, and the UI shows the raw
                    // value.
                    HP_Home -= dmg;
                    ui.SetHP(Player.Home, HP_Home);
                    break;
                case Player.Away:
                    HP_Away -= dmg;
                    ui.SetHP(Player.Away, HP_Away);
                    break;
            }
        }

        public Vector3 GetNodePosition(Vector2Int p)
        {
            return new Vector3(p.x * NodeSize.x, p.y * NodeSize.y, 0);
        }

        public Vector3 GetNodePosition(int x, int y)
        {
            return new Vector3(x * NodeSize.x, y * NodeSize.y, 0);
        }

        public void RegisterUpdate(Action<float> updateAct)
        {
            // Delegates combine, so registering the same callback twice makes it run twice per
            // frame and takes two UnregisterUpdate calls to remove.
            if (updateAction == null)
            {
                updateAction = updateAct;
            }
            else
            {
                updateAction += updateAct;
            }
        }

        public void UnregisterUpdate(Action<float> updateAct)
        {
            // Removing a callback that is not registered leaves updateAction unchanged.
            updateAction -= updateAct;
        }

        #region 状态机相关

        void Update()
        {
            // Input is read only while waiting for an operation; under every other status the
            // frame goes to the registered callbacks instead.
            if (status == GameStatus.WaitForOperation)
            {
                if (CurPlayer == Player.Home && !ReceiveInputForHome)
                {
                    return;
                }

                if (CurPlayer == Player.Away && !ReceiveInputForAway)
                {
                    return;
                }

                if (Input.GetMouseButtonDown(0))
                {
                    Vector3 clickPos = Input.mousePosition;
                    // This z is the depth passed to ScreenToWorldPoint. The ray then goes along +z
                    // for up to 100 units, against the mask's layer only.
                    clickPos.z = -1;

                    if (Physics.Raycast(mainCamera.ScreenToWorldPoint(clickPos), Vector3.forward, out RaycastHit info,
                        100f, mask))
                    {
                        //根据点击位置换算出所在格子
                        var grid = GetClickGrid(info.point);
                        if (CheckInMap(grid.x, grid.y))
                        {
                            var node = GetNodeAt(grid);
                            // Only the current side's own Handler reacts. The turn ends only when
                            // TryRotate reports success, so a refused rotation leaves the same
                            // side to move.
                            if (node.type == NodeType.Handler && node.PlayerIndex == CurPlayer)
                            {
                                if (node.TryRotate(CurPlayer, 0.5f))
                                {
                                    NextTurn();
                                }
                            }
                            else if (node.type == NodeType.Core)
                            {
                                //核心格子无法判断是上下左右哪个方向进行了点击，暂时作为无效点击处理
                            }
                        }
                    }
                }
                else
                {
                    // Arrow keys are checked only on frames without a left click, at most one per
                    // frame in the order Up, Down, Left, Right. Each key launches a wave from the
                    // mover's own core, and the turn passes only if CreateNewWave succeeds.
                    Node tarCore = CurPlayer == Player.Home ? HomeCore : AwayCore;

                    if (Input.GetKeyDown(KeyCode.UpArrow))
                    {
                        if (tarCore.CreateNewWave(WaveDirection.Up, CurPlayer)) NextTurn();
                    }
                    else if (Input.GetKeyDown(KeyCode.DownArrow))
                    {
                        if (tarCore.CreateNewWave(WaveDirection.Down, CurPlayer)) NextTurn();
                    }
                    else if (Input.GetKeyDown(KeyCode.LeftArrow))
                    {
                        if (tarCore.CreateNewWave(WaveDirection.Left, CurPlayer)) NextTurn();
                    }
                    else if (Input.GetKeyDown(KeyCode.RightArrow))
                    {
                        if (tarCore.CreateNewWave(WaveDirection.Right, CurPlayer)) NextTurn();
                    }
                }
            }
            else
            {
                // Registered callbacks receive Time.deltaTime here while status is TurnChange or
                // any other non-input status.
                updateAction?.Invoke(Time.deltaTime);
            }
        }


        void NextTurn()
        {
            // Leaving WaitForOperation stops Update from reading input, so no second move can
            // start while this turn resolves.
            status = GameStatus.TurnChange;
            /*
             * 玩家完成操作后，首先的状态更新是：
             * 遍历全图，遍历每个节点，更新下一帧的波方向和数据
             * 
             * 为了避免不容易实现动画的问题，此类状态都是从
             * 一开始就全部以瞬间完成的方式，计算出最终需要的数据。
             */
            NewStep(() =>
            {
                //此处需要确保一次性生成核心处的波
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        nodes[i, j].DoNextTurn();
                    }
                }

                // If nothing raised waitCount during the loop, the step closes now; otherwise the
                // last DecreaseWaitCount closes it. Because this step ran immediately, the next
                // two steps run straight after it when it closes at once, and are queued behind it
                // when it waits.
                if (waitCount == 0)
                {
                    FinishStep();
                }
            });

            /*
             * 这一部将所有的波状态都处理完毕。
             */
            NewStep(() =>
            {
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        // All route nodes are applied before either core, and the Home core before
                        // the Away core.
                        nodes[i, j].ApplyNewTurnForRoute();
                    }
                }

                HomeCore.ApplyNewTurnForCore();
                AwayCore.ApplyNewTurnForCore();

                if (waitCount == 0)
                {
                    FinishStep();
                }
            });


            /*
             * 这部分检查胜负，未分胜负则切换到另一方的回合
             */
            NewStep(() =>
            {
                // Either side at zero or below ends the game, including both at once. EndGame
                // clears the queue and WaitForStepFinish, so returning without FinishStep leaves
                // nothing waiting.
                if (HP_Home <= 0 && HP_Away > 0)
                {
                    EndGame();
                    return;
                }
                else if (HP_Home > 0 && HP_Away <= 0)
                {
                    EndGame();
                    return;
                }
                else if (HP_Home <= 0 && HP_Away <= 0)
                {
                    EndGame();
                    return;
                }

                // Home and Away alternate here, and status returns to WaitForOperation so Update
                // takes the next move.
                CurPlayer = (Player)(1 - (int)CurPlayer);
                status = GameStatus.WaitForOperation;
                ui.SetTurn(CurPlayer);
                FinishStep();
            });
        }

        #endregion

        #region 检测方法

        bool CheckInMap(Vector2Int pos)
        {
            return pos.x >= 0 && pos.x < width && pos.y >= 0 && pos.y < height;
        }

        bool CheckInMap(int x, int y)
        {
            return x >= 0 && x < width && y >= 0 && y < height;
        }

        Vector2Int GetClickGrid(Vector3 clickPos)
        {
            // Rounding centres each cell on a multiple of NodeSize. With NodeSize.x 2, x from 5.2
            // to 6.8 maps to column 3, -0.4 maps to 0, and -1.2 maps to -1, which CheckInMap
            // rejects. The hit point is used as if map-local, which matches node placement only
            // while this object sits at the world origin without rotation or scale.
            int x = Mathf.RoundToInt(clickPos.x / NodeSize.x);
            int y = Mathf.RoundToInt(clickPos.y / NodeSize.y);
            return new Vector2Int(x, y);
        }

        #endregion

        /// <summary>
        /// Prefab resource keys for ResourcesManager; GenerateMap maps each NodeType with a prefab
        /// to one of them.
        /// </summary>
        public static class Consts
        {
            #region Prefabs

            public const string Core = "MeridianCore.prefab";
            public const string Turn = "MeridianTurn.prefab";
            public const string Cross = "MeridianCross.prefab";
            public const string Rotate = "MeridianRotate.prefab";
            public const string Bar = "MeridianBar.prefab";
            public const string Handler = "MeridianHandler.prefab";
            public const string Wave = "MeridianWave.prefab";

            #endregion
            
        }
    }
}
