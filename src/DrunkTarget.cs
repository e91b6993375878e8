/// <summary>
/// A goal object that scrolls down with the corridor and tells the map when the player touches it.
/// The map releases it on that hit or once it falls below RecycleLine.
/// </summary>
public class DrunkTarget : UnityEngine.MonoBehaviour
{
    private UnityEngine.Transform trans;

    public void Init()
    {
        trans = transform;
    }

    public void Reset()
    {

    }

    public void MoveTarget(float distance)
    {
        trans.Translate(UnityEngine.Vector3.down * distance);
    }

    public bool OutOfBound()
    {
        return trans.position.y < SingletonMonoBehaviour<DrunkGameMap>.Instance.RecycleLine;
    }

    private void OnTriggerEnter2D(UnityEngine.Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            SingletonMonoBehaviour<DrunkGameMap>.Instance.OnPlayerHitGoal();
        }
    }
}
