using System.Collections.Generic;

/// <summary>
/// A character on the map, with the items it carries and the entities that fight beside it.
/// </summary>
public class CharacterEntity : MapEntityData
{
    public List<string> Coagents = new List<string>();
    public bool ActiveAttack;
    public List<int> BackPackList = new List<int>();

    public CharacterEntity()
    {
    }

    public CharacterEntity(string id, string infoID, int targetID) : base(id, infoID, targetID, MapEntityType.Character)
    {
    }

    public override object GetTarget()
    {
        return CharacterModel.Instance.GetChrByID(TargetID);
    }

    public override string GetName()
    {
        return GetTarget<Character>().GetName();
    }

    public override string GetFullName()
    {
        return GetTarget<Character>().GetFullName();
    }

    public override string GetDesc()
    {
        return GetTarget<Character>().Desc;
    }

    public override List<int> GetBackpackList()
    {
        return BackPackList;
    }

    /// <summary>
    /// A killed character leaves a corpse with its backpack where it fell.
    /// </summary>
    public override void Die()
    {
        base.Die();
        var corpse = MapEntityModel.Instance.CreateCorpseEntity(ID, BackPackList);
        MapModel.Instance.MoveEntity(LocationID, RegionID, corpse);
        MapEntityModel.Instance.AddToDestructionList(ID);
    }
}
