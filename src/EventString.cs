/// <summary>
/// Event names and message colours of the map's messages.
/// </summary>
public static class EventString
{
    public const string Map_AddMessage = Events.Map.AddMessage;
    public const string Map_RefreshEntityItem = Events.Map.RefreshEntityItem;
    public const string FirstLevelAlertColor = "#ff0000";
    public const string SystemNotifyColor = "#ffff00";
}
