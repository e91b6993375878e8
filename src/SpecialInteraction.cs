/// <summary>
/// A scripted interaction an entity offers: its name in the menu and the trigger it runs.
/// </summary>
public class SpecialInteraction
{
    public string ID;
    public string Name;
    public string Comment;
    public string TriggerID;

    /// <summary>
    /// Runs the trigger (its conditions checked) on the interacting entity, the leader and this interaction.
    /// </summary>
    public bool Execute()
    {
        Context context = ContextModel.Instance.GetContext();
        context.SetObjectArg(ContextArgType.TriggerMapEntity, MapModel.Instance.InteractingEntity);
        context.SetObjectArg(ContextArgType.TriggerPlayer, CharacterModel.Instance.GetLeader());
        context.SetObjectArg(ContextArgType.Interaction, ID);
        bool result = TriggerModel.Instance.ExecuteIgnoreEvent(TriggerID, true, context);
        ContextModel.Instance.Recycle(context);
        return result;
    }
}
