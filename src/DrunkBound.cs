/// <summary>
/// Reports the player touching this trigger to the game map as a wall hit.
/// </summary>
public class DrunkBound : UnityEngine.MonoBehaviour
{
    private void OnTriggerEnter2D(UnityEngine.Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            SingletonMonoBehaviour<DrunkGameMap>.Instance.OnPlayerHitWall();
        }
    }
}
