/// <summary>
/// What PanelBase.SwitchStatus does to a panel: show it, refresh it while open, or hide it.
/// </summary>
public enum UIStatus
{
    Show = 0,
    Refresh = 1,
    Hiding = 2,
}
