/// <summary>
/// A collectable drink that scrolls down, expires after RecycleTime seconds and reports the first
/// player contact to the map. The map decides when to release it.
/// </summary>
public class DrunkPoint : UnityEngine.MonoBehaviour
{
    public float RecycleTime = 2f;

    public float RecycleCountDown;

    private UnityEngine.Transform trans;

    /// <summary>
    /// Cleared on the first player hit, so repeated trigger events cannot restore the bar twice.
    /// </summary>
    public bool IsOnWork;

    public void Init()
    {
        trans = transform;
    }

    public void Reset()
    {
        RecycleCountDown = RecycleTime;
        IsOnWork = true;
    }

    public void MovePoint(float distance)
    {
        trans.Translate(UnityEngine.Vector3.down * distance);
    }

    public bool CountDown()
    {
        // Ticks once per call, which the map makes once per frame.
        RecycleCountDown -= UnityEngine.Time.deltaTime;
        return RecycleCountDown <= 0f;
    }

    public bool OutOfBound()
    {
        return trans.position.y < SingletonMonoBehaviour<DrunkGameMap>.Instance.RecycleLine;
    }

    private void OnTriggerEnter2D(UnityEngine.Collider2D collision)
    {
        if (!IsOnWork)
            return;

        if (collision.CompareTag("Player"))
        {
            IsOnWork = false;
            SingletonMonoBehaviour<DrunkGameMap>.Instance.OnPlayerHitPoint(this);
        }
    }
}
