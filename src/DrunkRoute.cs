/// <summary>
/// A corridor segment holding a left and a right wall. The top inner edges ease toward random
/// targets, and the bottom edges copy the previous segment's current top so neighbouring segments
/// join. The map calls SetHeight, Init and Reset before the first MoveWall.
/// </summary>
public class DrunkRoute : UnityEngine.MonoBehaviour
{
    [UnityEngine.Header("Components")]
    public DrunkWall left;
    public DrunkWall right;
    public bool isLeft;

    [UnityEngine.Header("Param")]
    public float MinWall = 1f;
    public float MaxWall = 3f;

    [UnityEngine.Header("MovePara")]
    public float MoveSpeed;
    public float MoveRandMin;
    public float MoveRandMax;

    // components
    private UnityEngine.Transform trans;

    // move
    public float countDown;
    /// <summary>
    /// Current inner x of the left and right walls at the top edge.
    /// </summary>
    public float curLeft = -0.5f;
    public float curRight = 0.5f;
    public float LeftTarget;
    public float RightTarget;

    // links
    public DrunkRoute pre;
    public DrunkRoute next;

    // functions
    public void SetHeight(float height)
    {
        left.Height = height;
        right.Height = height;
    }

    public void Init()
    {
        trans = transform;
        left.Init();
        right.Init();
    }

    public void Reset()
    {
        left.Reset();
        right.Reset();
        curLeft = -0.5f;
        curRight = 0.5f;
        SetTargetPos();
    }

    public void MoveWall()
    {
        // random
        countDown -= UnityEngine.Time.deltaTime;
        // When the timer runs out, new targets and a new timer are drawn.
        if (countDown < 0f)
        {
            SetTargetPos();
        }
        // move
        curLeft = UnityEngine.Mathf.Lerp(curLeft, LeftTarget, UnityEngine.Time.deltaTime);
        curRight = UnityEngine.Mathf.Lerp(curRight, RightTarget, UnityEngine.Time.deltaTime);
        // set pos
        left.SetTopPos(curLeft);
        right.SetTopPos(curRight);

        // set connected pos
        if(pre)
        {
            left.SetBottomPos(pre.curLeft);
            right.SetBottomPos(pre.curRight);
        }
    }

    public void MoveRoute(float distance)
    {
        trans.Translate(UnityEngine.Vector3.down * distance);
    }

    public bool OutOfBound()
    {
        return trans.position.y < SingletonMonoBehaviour<DrunkGameMap>.Instance.RecycleLine;
    }

    private void SetTargetPos()
    {
        countDown = UnityEngine.Random.Range(MoveRandMin, MoveRandMax);
        // The left target always lands in [-MaxWall, -MinWall] and the right target in [MinWall,
        // MaxWall], so the gap is never narrower than 2 * MinWall.
        LeftTarget = -UnityEngine.Random.Range(MinWall, MaxWall);
        RightTarget = UnityEngine.Random.Range(MinWall, MaxWall);
    }
}
