/*
 * A Corpse map entity that points at a CorpseData through TargetID and carries its own list of the
 * dead character's backpack item IDs. Its name is built by the CorpseData.
 */
using System.Collections.Generic;

/// <summary>
/// The corpse a killed character leaves, with what it carried.
/// </summary>
public class CorpseEntity : MapEntityData
{
    public List<int> BackPackList = new List<int>();

    public CorpseEntity()
    {
    }

    public CorpseEntity(string id, string infoID, int targetID, List<int> backPackList) : base(id, infoID, targetID, MapEntityType.Corpse)
    {
        // AddRange copies the IDs, so later changes to the caller's list do not reach this entity.
        BackPackList.AddRange(backPackList);
    }

    public override object GetTarget()
    {
        return CorpseModel.Instance.GetCorpseData(TargetID);
    }

    public override string GetName()
    {
        return GetTarget<CorpseData>().GetName();
    }

    public override List<int> GetBackpackList()
    {
        return BackPackList;
    }
}
