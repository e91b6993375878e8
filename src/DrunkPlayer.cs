/// <summary>
/// Moves the player with input acceleration plus a random drunken drift. AddForce accumulates
/// velocity during Update, and DoMove caps it at MaxSpeed and adds a drift that eases toward a new
/// random direction of length drunkSpeed every drunkRandMin to drunkRandMax seconds. Init must run
/// before Reset and movement so trans is set.
/// </summary>
public class DrunkPlayer : UnityEngine.MonoBehaviour
{
    [UnityEngine.Header("Param")]
    public float MaxSpeed = 3f;

    public float Accel = 2f;

    public float drunkRandMin = 1f;

    public float drunkRandMax = 1f;

    public float drunkSpeed = 0.5f;

    [UnityEngine.Header("Data")]
    public UnityEngine.Vector2 velocity;

    public UnityEngine.Vector2 drunkVel;

    // components
    public UnityEngine.Transform trans { get; private set; }

    // drunk
    public UnityEngine.Vector2 curDrunkTarget;

    public float drunkCountDown;

    // functions
    public void Init()
    {
        trans = transform;
    }

    public void Reset()
    {
        velocity = UnityEngine.Vector2.zero;
        drunkVel = UnityEngine.Vector2.zero;
        SetDrunkCountDown();
    }

    public void AddForce(UnityEngine.Vector2 accel)
    {
        if (accel != UnityEngine.Vector2.zero)
            velocity += accel.normalized * Accel * UnityEngine.Time.deltaTime;
    }

    public void DoMove()
    {
        // speed
        if (velocity.magnitude > MaxSpeed)
            velocity = velocity.normalized * MaxSpeed;

        // drunk
        drunkCountDown -= UnityEngine.Time.deltaTime;
        if (drunkCountDown <= 0f)
        {
            SetDrunkCountDown();
        }
        // Easing by deltaTime each frame makes the drift approach its target gradually instead of
        // snapping to it.
        drunkVel = UnityEngine.Vector2.Lerp(drunkVel, curDrunkTarget, UnityEngine.Time.deltaTime);

        // move
        UnityEngine.Vector2 moveVel = velocity + drunkVel;
        trans.Translate(moveVel * UnityEngine.Time.deltaTime);
    }

    /// <summary>
    /// Applies the world scroll so the player moves down with the corridor.
    /// </summary>
    public void MovePlayer(float distance)
    {
        trans.Translate(UnityEngine.Vector3.down * distance);
    }

    private void SetDrunkCountDown()
    {
        drunkCountDown = UnityEngine.Random.Range(drunkRandMin, drunkRandMax);
        curDrunkTarget = UnityEngine.Random.insideUnitCircle.normalized * drunkSpeed;
    }
}
