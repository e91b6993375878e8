using UnityEngine.UI;

/// <summary>
/// The game's toggle group; behaves as a ToggleGroup.
/// </summary>
public class CustomToggleGroup : ToggleGroup
{
}
