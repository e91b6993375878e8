/// <summary>
/// Models the opponent's bar, which drains at Decrease per second and gains Recover, capped at
/// MaxBar, on a timer of RecoverInterval plus or minus RecoverRandom seconds. Init must run first
/// to fill the bar and arm the timer.
/// </summary>
public class DrunkEnemyBar
{
    public float MaxBar;

    public float Decrease;

    public float Recover;

    public float RecoverInterval;

    public float RecoverRandom;

    public float curBar;

    public float recoverCountDown;

    public void Init()
    {
        curBar = MaxBar;
        recoverCountDown = RecoverInterval + UnityEngine.Random.Range(-RecoverRandom, RecoverRandom);
    }

    public bool UpdateBar(float deltaTime)
    {
        curBar -= Decrease * deltaTime;

        recoverCountDown -= deltaTime;
        if (recoverCountDown <= 0f)
        {
            recoverCountDown = RecoverInterval + UnityEngine.Random.Range(-RecoverRandom, RecoverRandom);
            curBar = UnityEngine.Mathf.Min(curBar + Recover, MaxBar);
        }

        // Returns false once the bar is empty, as with a Decrease of 2 and no recovery.
        return curBar > 0f;
    }
}
