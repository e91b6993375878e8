/*
 * Runs a vertically scrolling mini-game through a SingletonMonoBehaviour instance. Start clears,
 * resets and starts a round. Update turns keys into player acceleration, and LateUpdate moves the
 * player and scrolls every route, drink and target down before spawning, recycling and draining
 * the bars. Route segments form a linked corridor kept in bottom-to-top order in routeList, and
 * every object comes from and goes back to ResourcesManager. Walls, drinks and the goal call back
 * into the callback region to change shared state such as isHitWall, curDrunkBar, score and
 * createCount. The round ends when the player's bar or the enemy's bar reaches zero.
 */
using System.Collections.Generic;

public class DrunkGameMap : SingletonMonoBehaviour<DrunkGameMap>, ITableGame
{
    #region Consts
    /// <summary>
    /// Prefab keys passed to ResourcesManager.GetInstance, one per kind of spawned object.
    /// </summary>
    private static class Consts
    {
        // player
        public const string playerPref = "DrunkPlayer.prefab";
        // route
        public const string routePref = "DrunkRoute.prefab";
        // target
        public const string targetPref = "DrunkTarget.prefab";
        // point
        public const string pointPref = "DrunkPoint.prefab";
    }
    #endregion

    /// <summary>
    /// Interval is also the height given to every route segment, so segments stacked Interval apart
    /// meet edge to edge.
    /// </summary>
    [UnityEngine.Header("Param")]
    /// <summary>
    /// 间距
    /// </summary>
    public float Interval = 2f;

    /// <summary>
    /// 创建路径数量
    /// </summary>
    public int CreateRouteCount = 25;

    /// <summary>
    /// 回收线
    /// </summary>
    public float RecycleLine = -4f;

    /// <summary>
    /// 顶部生成线
    /// </summary>
    public float TopLine = 4f;

    /// <summary>
    /// 初始路径数量
    /// </summary>
    public int StartCreateCount = 4;

    /// <summary>
    /// 醉意条最大值
    /// </summary>
    public float MaxDrunkBar = 100f;

    /// <summary>
    /// 普通消耗速度
    /// </summary>
    public float NormalDecrease = 1f;

    /// <summary>
    /// 撞墙消耗速度
    /// </summary>
    public float HitDecrease = 10f;

    /// <summary>
    /// 回复
    /// </summary>
    public float PointRecover = 5f;

    /// <summary>
    /// 饮料出现间隔
    /// </summary>
    public float PointInterval = 2f;

    /// <summary>
    /// 饮料出现间隔随机
    /// </summary>
    public float PointIntervalRand = 0.5f;

    /// <summary>
    /// Each LateUpdate clamps the player to x in [-PlayerAreaWidth, PlayerAreaWidth] and y in
    /// [PlayerAreaBottom, PlayerAreaTop], which with the defaults is [-6, 6] by [-4, 6].
    /// </summary>
    [UnityEngine.Header("Player")]
    /// <summary>
    /// 角色活动区域
    /// </summary>
    public float PlayerAreaTop = 6f;
    public float PlayerAreaBottom = -4f;
    public float PlayerAreaWidth = 6f;

    /// <summary>
    /// New drinks get a world position with x in [-PointRangeWeight, PointRangeWeight] and y in
    /// [PointRangeBottom, PointRangeTop].
    /// </summary>
    [UnityEngine.Header("Point")]
    /// <summary>
    /// 饮料出现区域
    /// </summary>
    public float PointRangeTop = 5f;
    public float PointRangeBottom = -3f;
    public float PointRangeWeight = 2f;

    /// <summary>
    /// Scroll speed in units per second; each frame everything moves down RollSpeed * deltaTime, so
    /// a RollSpeed of 2 at 60 fps gives about 0.033 units.
    /// </summary>
    [UnityEngine.Header("Data")]
    public float RollSpeed;
    /// <summary>
    /// Parent of every spawned player, route, drink and target.
    /// </summary>
    public UnityEngine.Transform rootTrans;

    // status
    public DrunkGameStatus  status;

    // logic
    public int createCount;

    // route list
    public List<DrunkRoute> routeList;
    public List<DrunkPoint> pointList;
    
    // player
    public DrunkPlayer player;

    // logic
    public int score;
    /// <summary>
    /// Wall triggers set this during physics, and ChangeDrunkBar clears it every frame, so the
    /// faster drain applies only on frames that had contact.
    /// </summary>
    public bool isHitWall;
    public float curDrunkBar;

    /// <summary>
    /// Seconds left until the next drink spawns.
    /// </summary>
    public float pointCountDown;

    // target
    public DrunkTarget curTarget;

    /// <summary>
    /// Filled in by DrunkGameUI.Init when its panel is initialised.
    /// </summary>
    public DrunkGameUI ui;

    /// <summary>
    /// Kept between rounds unless a win or loss nulls it.
    /// </summary>
    public DrunkEnemyBar enemy;

    /// <summary>
    /// Order matters: leftovers are released first, then counters are reset, then new objects are
    /// spawned.
    /// </summary>
    private void Start()
    {
        ClearGame();
        ResetGame();
        StartGame();
    }

    // Functions
    public void ClearGame()
    {
        // destory route
        if (routeList != null)
        {
            // RecycleRoute leaves the list untouched, so the whole list is dropped afterwards
            // instead.
            for (int i = routeList.Count - 1; i >= 0; i--)
            {
                RecycleRoute(routeList[i]);
            }
            // Nulling the lists lets repeated ClearGame calls skip these blocks.
            routeList = null;
        }

        // destory point list
        if (pointList != null)
        {
            for (int i = pointList.Count - 1; i >= 0; i--)
            {
                Singleton<ResourcesManager>.Instance.ReleaseInstance(pointList[i].gameObject);
            }

            pointList = null;
        }

        // destory target
        if (curTarget != null)
        {
            RecycleTarget();
        }

        // destory player
        if (player != null)
        {
            Singleton<ResourcesManager>.Instance.ReleaseInstance(player.gameObject);
            player = null;
        }
    }

    /// <summary>
    /// Null-checked because the UI panel is only opened later, in StartGame.
    /// </summary>
    public void ResetGame()
    {
        if (ui != null)
        {
            ui.ResetView();
        }
        createCount = 0;
        score = 0;
        isHitWall = false;
        curDrunkBar = MaxDrunkBar;
        // With the defaults of 2 ± 0.5, the first drink arrives after 1.5 to 2.5 seconds.
        pointCountDown = PointInterval + UnityEngine.Random.Range(-PointIntervalRand, PointIntervalRand);
    }

    public void StartGame()
    {
        // These fixed values are used only when no bar survives from a previous round; Init
        // refills whichever bar is kept.
        if (enemy == null)
        {
            enemy = new DrunkEnemyBar()
            {
                MaxBar = 50f,
                Decrease = 2f,
                Recover = 5f,
                RecoverInterval = 10f,
                RecoverRandom = 2f
            };
        }

        enemy.Init();

        // open ui
        SingletonMonoBehaviour<UIManager>.Instance.Open(PanelEnum.DrunkUI);

        // start
        status = DrunkGameStatus.Running;

        // create player
        UnityEngine.GameObject playerRes = Singleton<ResourcesManager>.Instance.GetInstance(Consts.playerPref) as UnityEngine.GameObject;
        playerRes.transform.SetParent(rootTrans);
        UnityEngine.Transform playerTrans = playerRes.transform;
        player = playerRes.GetComponent<DrunkPlayer>();

        player.Init();
        player.Reset();
        // Sets the world position after parenting, so the player starts at the world origin
        // whatever rootTrans's offset is.
        playerTrans.position = UnityEngine.Vector3.zero;

        // create object
        routeList = new List<DrunkRoute>();
        pointList = new List<DrunkPoint>();
        // With RecycleLine -4, Interval 2 and StartCreateCount 4, the segments start at y -3, -1,
        // 1 and 3.
        for (int i = 0; i < StartCreateCount; i++)
            CreateRoute();
    }

    public void EndGame()
    {
        SingletonMonoBehaviour<UIManager>.Instance.Close(ui);
    }

    /// <summary>
    /// The status changes before ClearGame nulls the lists and player, so Update and LateUpdate
    /// return early from the next frame on.
    /// </summary>
    private void GameSuccess()
    {
        status = DrunkGameStatus.NotRunning;
        enemy = null;
        ClearGame();
        TableGameManager.CloseDrunkGame();
    }

    private void GameFailed()
    {
        status = DrunkGameStatus.NotRunning;
        enemy = null;
        ClearGame();
        TableGameManager.CloseDrunkGame();
    }

    /// <summary>
    /// Held keys add unit directions, so opposite keys cancel and a diagonal is normalised inside
    /// AddForce.
    /// </summary>
    private void Update()
    {
        if (status != DrunkGameStatus.Running)
            return;

        // get input
        UnityEngine.Vector2 direction = UnityEngine.Vector2.zero;
        if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.A) || UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftArrow))
            direction += UnityEngine.Vector2.left;
        if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.S) || UnityEngine.Input.GetKey(UnityEngine.KeyCode.DownArrow))
            direction += UnityEngine.Vector2.down;
        if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.D) || UnityEngine.Input.GetKey(UnityEngine.KeyCode.RightArrow))
            direction += UnityEngine.Vector2.right;
        if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.W) || UnityEngine.Input.GetKey(UnityEngine.KeyCode.UpArrow))
            direction += UnityEngine.Vector2.up;
        player.AddForce(direction);
    }

    /// <summary>
    /// The player's own motion comes first, then wall shapes, then the shared scroll, then
    /// clamping, and the spawn, recycle and bar checks come last.
    /// </summary>
    private void LateUpdate()
    {
        if (status != DrunkGameStatus.Running)
            return;

        // move player
        player.DoMove();

        // move all objects
        for (int i = 0; i < routeList.Count; i++)
        {
            // Walks bottom to top, so each segment reads its pre's top edges after they have
            // already been updated this frame.
            routeList[i].MoveWall();
        }
        float traveled = RollSpeed * UnityEngine.Time.deltaTime;
        // The player scrolls with the world and is then clamped, which keeps it from being carried
        // below PlayerAreaBottom.
        player.MovePlayer(traveled);
        // clamp position
        UnityEngine.Vector3 pos = player.trans.position;
        pos.x = UnityEngine.Mathf.Clamp(pos.x, -PlayerAreaWidth, PlayerAreaWidth);
        pos.y = UnityEngine.Mathf.Clamp(pos.y, PlayerAreaBottom, PlayerAreaTop);
        player.trans.position = pos;
        for (int i = 0; i < routeList.Count; i++)
        {
            routeList[i].MoveRoute(traveled);
        }
        for (int i = 0; i < pointList.Count; i++)
        {
            pointList[i].MovePoint(traveled);
        }
        if (curTarget != null)
            curTarget.MoveTarget(traveled);

        // check
        CheckCreateRoute();
        CheckRecycle();
        CheckForPoints();
        ChangeDrunkBar();
    }

    /// <summary>
    /// Appends one corridor segment above the current top one, or at the bottom if none exist, and
    /// counts it toward the next target.
    /// </summary>
    private void CreateRoute()
    {
        // create object
        UnityEngine.GameObject routeRes = Singleton<ResourcesManager>.Instance.GetInstance(Consts.routePref) as UnityEngine.GameObject;
        routeRes.transform.SetParent(rootTrans);
        UnityEngine.Transform resTrans = routeRes.transform;
        DrunkRoute route = routeRes.GetComponent<DrunkRoute>();

        // init data
        route.SetHeight(Interval);
        route.Init();
        route.Reset();

        // link
        if (routeList.Count > 0)
        {
            DrunkRoute pre = routeList[routeList.Count - 1];
            // Linking both ways lets MoveWall copy pre's top edges onto the new segment's bottom
            // edges, and lets recycling unlink them.
            resTrans.position = pre.transform.position + UnityEngine.Vector3.up * Interval;
            pre.next = route;
            route.pre = pre;
        }
        else
        {
            // Starts half an interval above the recycle line, so with the defaults the first
            // segment sits at y -3.
            resTrans.position = new UnityEngine.Vector3(0f, RecycleLine + Interval / 2f, 0f);
        }

        // add to list
        routeList.Add(route);

        createCount++;
    }

    /// <summary>
    /// Called just before CreateRoute in CheckCreateRoute, so the target takes the same y as the
    /// segment about to be added.
    /// </summary>
    private void CreateTarget()
    {
        // create object
        UnityEngine.GameObject targetRes = Singleton<ResourcesManager>.Instance.GetInstance(Consts.targetPref) as UnityEngine.GameObject;
        targetRes.transform.SetParent(rootTrans);
        UnityEngine.Transform resTrans = targetRes.transform;
        DrunkTarget target = targetRes.GetComponent<DrunkTarget>();

        // init data
        target.Init();
        target.Reset();

        // calc position
        if (routeList.Count > 0)
        {
            DrunkRoute pre = routeList[routeList.Count - 1];
            resTrans.position = pre.transform.position + UnityEngine.Vector3.up * Interval;
        }
        else
        {
            resTrans.position = new UnityEngine.Vector3(0f, RecycleLine + Interval, 0f);
        }

        // assign cur
        curTarget = target;
    }

    /// <summary>
    /// Tests only the front of the list, which relies on the bottom-to-top order and removes at
    /// most one segment per frame.
    /// </summary>
    private void CheckRecycle()
    {
        if (routeList.Count > 0 && routeList[0].OutOfBound())
        {
            DrunkRoute route = routeList[0];
            // Removed from the list first so LateUpdate no longer moves the released segment.
            routeList.RemoveAt(0);
            RecycleRoute(route);
        }
        if (curTarget != null && curTarget.OutOfBound())
            RecycleTarget();
    }

    /// <summary>
    /// Spawns a drink when the timer expires and then releases drinks that scrolled past
    /// RecycleLine or outlived RecycleTime.
    /// </summary>
    private void CheckForPoints()
    {
        // create
        pointCountDown -= UnityEngine.Time.deltaTime;
        if (pointCountDown <= 0f)
        {
            // reset timer
            pointCountDown = PointInterval + UnityEngine.Random.Range(-PointIntervalRand, PointIntervalRand);

            // create object
            UnityEngine.GameObject pointRes = Singleton<ResourcesManager>.Instance.GetInstance(Consts.pointPref) as UnityEngine.GameObject;
            DrunkPoint point = pointRes.GetComponent<DrunkPoint>();

            // init data
            point.Init();
            point.Reset();
            pointList.Add(point);

            // calc position
            pointRes.transform.position = new UnityEngine.Vector3(
                UnityEngine.Random.Range(-PointRangeWeight, PointRangeWeight), 
                UnityEngine.Random.Range(PointRangeBottom, PointRangeTop), 
                0f);

            // SetParent keeps the world position by default, so the random position chosen above
            // stays in world space.
            pointRes.transform.SetParent(rootTrans);
        }

        // Removals are gathered first because changing pointList inside its own foreach would
        // throw.
        recyclePointList.Clear();
        foreach (DrunkPoint p in pointList)
        {
            // Because of the short-circuit, only in-bound drinks tick down their lifetime.
            if (p.OutOfBound() || p.CountDown())
                recyclePointList.Add(p);
        }

        foreach (DrunkPoint p in recyclePointList)
        {
            pointList.Remove(p);
            Singleton<ResourcesManager>.Instance.ReleaseInstance(p.gameObject);
        }
    }

    /// <summary>
    /// A scratch list reused every frame by CheckForPoints.
    /// </summary>
    private List<DrunkPoint> recyclePointList = new List<DrunkPoint>();

    /// <summary>
    /// At a NormalDecrease of 1 a full bar of 100 lasts 100 seconds, and at a HitDecrease of 10 it
    /// lasts 10 seconds of constant wall contact.
    /// </summary>
    private void ChangeDrunkBar()
    {
        if (isHitWall)
        {
            curDrunkBar -= HitDecrease * UnityEngine.Time.deltaTime;
        }
        else
        {
            curDrunkBar -= NormalDecrease * UnityEngine.Time.deltaTime;
        }
        isHitWall = false;
        // Sent as a 0 to 1 fraction, e.g. 40 of 100 gives 0.4.
        ui.SetDrunkBar(curDrunkBar / MaxDrunkBar);
        // The player's loss is checked first, so on a frame where both bars would empty, the enemy
        // is not updated and the round counts as failed.
        if (curDrunkBar <= 0f)
        {
            GameFailed();
            return;
        }

        enemy.UpdateBar(UnityEngine.Time.deltaTime);
        ui.SetEnemyDrunkBar(enemy.curBar / enemy.MaxBar);
        if (enemy.curBar <= 0f)
        {
            GameSuccess();
            return;
        }
    }

    /// <summary>
    /// Only the link to the next segment is cut; the segment itself is released to
    /// ResourcesManager.
    /// </summary>
    private void RecycleRoute(DrunkRoute route)
    {
        if (route.next != null)
        {
            // Once its pre is null, the surviving segment stops copying edges, and its bottom
            // edges stay where they were last set.
            route.next.pre = null;
            route.next = null;
        }

        Singleton<ResourcesManager>.Instance.ReleaseInstance(route.gameObject);
    }

    /// <summary>
    /// Requires curTarget to be non-null, and clears it so a new target can spawn.
    /// </summary>
    private void RecycleTarget()
    {
        Singleton<ResourcesManager>.Instance.ReleaseInstance(curTarget.gameObject);
        curTarget = null;
    }

    /// <summary>
    /// Requires at least one segment in routeList, which StartGame provides when StartCreateCount
    /// is positive.
    /// </summary>
    private void CheckCreateRoute()
    {
        UnityEngine.Vector3 lastpos = routeList[routeList.Count - 1].transform.position;
        // Adds at most one segment per frame, e.g. a top segment at 3.9 below TopLine 4 spawns one
        // at 5.9. A target that scrolls away unreached is replaced at the next spawn, because
        // createCount resets only on a goal hit.
        if (lastpos.y < TopLine)
        {
            // Every CreateRouteCount segments the goal drink waits at the top of the corridor.
            if (createCount >= CreateRouteCount && curTarget == null)
                CreateTarget();
            CreateRoute();
        }
    }

    #region Callback
    /// <summary>
    /// The DrunkPoint's IsOnWork flag already stops a second call for the same drink; this guard
    /// ignores hits after the round ends.
    /// </summary>
    public void OnPlayerHitPoint(DrunkPoint point)
    {
        if (status == DrunkGameStatus.Running)
        {
            // Capped at the maximum, e.g. 98 + 5 gives 100.
            curDrunkBar = UnityEngine.Mathf.Min(curDrunkBar + PointRecover, MaxDrunkBar);
            pointList.Remove(point);
            Singleton<ResourcesManager>.Instance.ReleaseInstance(point.gameObject);
        }
    }

    /// <summary>
    /// Releases the target and restarts the count, so the next target appears after another
    /// CreateRouteCount segments (25 by default).
    /// </summary>
    public void OnPlayerHitGoal()
    {
        RecycleTarget();
        createCount = 0;
        score++;
        ui.SetDrinkCount(score);
    }

    public void OnPlayerHitWall()
    {
        isHitWall = true;
    }
    #endregion
}
