using System.Collections.Generic;

/// <summary>
/// An environment object on the map (a door, a well, a chest ...): switchable, and a container.
/// </summary>
public class EnvironmentEntity : MapEntityData
{
    public List<int> BackPackList = new List<int>();

    public EnvironmentEntity()
    {
    }

    public EnvironmentEntity(string id, string infoID, int targetID) : base(id, infoID, targetID, MapEntityType.EnvironmentObj)
    {
    }

    public override object GetTarget()
    {
        return EnvironmentObjModel.Instance.GetEnvObjData(TargetID);
    }

    private EnvironmentObjInfo GetEnvObjInfo()
    {
        return EnvironmentObjModel.Instance.GetEnvObjInfo(GetInfo().TargetID);
    }

    public override string GetName()
    {
        return GetEnvObjInfo().GetLanguageText(GetTarget<EnvironmentObjData>().IsOn ? "SwitchName" : "DefaultName");
    }

    public override string GetDesc()
    {
        return GetEnvObjInfo().GetLanguageText(GetTarget<EnvironmentObjData>().IsOn ? "SwitchDesc" : "DefaultDesc");
    }

    public override List<int> GetBackpackList()
    {
        return BackPackList;
    }

    /// <summary>
    /// Only the switch that fits the state is offered: on when off, off when on.
    /// </summary>
    public override void GetGeneralInteractions(List<GeneralInteraction> result)
    {
        base.GetGeneralInteractions(result);
        var hidden = GetTarget<EnvironmentObjData>().IsOn ? GeneralInteractionType.SwitchOn : GeneralInteractionType.SwitchOff;
        result.RemoveAll(interaction => interaction.Type == hidden);
    }

    public override void GetSpecialInteractions(List<string> result)
    {
        base.GetSpecialInteractions(result);
        var envObjInfo = GetEnvObjInfo();
        var list = GetTarget<EnvironmentObjData>().IsOn ? envObjInfo.OnSpecialInteractions : envObjInfo.OffSpecialInteractions;
        if (list != null)
            result.AddRange(list);
    }

    public override void Reset()
    {
        base.Reset();
        GetTarget<EnvironmentObjData>().IsOn = false;
    }

    /// <summary>
    /// Turns the object on or off and tells the player.
    /// </summary>
    public override void Switch()
    {
        var data = GetTarget<EnvironmentObjData>();
        data.IsOn = !data.IsOn;
        string desc = GetEnvObjInfo().GetLanguageText(data.IsOn ? "SwitchOnOperationDesc" : "SwitchOffOperationDesc");
        if (!string.IsNullOrEmpty(desc))
            EventDispatcher.Broadcast(EventString.Map_AddMessage, "", desc);
        EventDispatcher.Broadcast(EventString.Map_RefreshEntityItem, ID);
    }
}
