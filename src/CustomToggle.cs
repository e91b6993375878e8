using UnityEngine.UI;

/// <summary>
/// The game's toggle; behaves as a Toggle.
/// </summary>
public class CustomToggle : Toggle
{
}
