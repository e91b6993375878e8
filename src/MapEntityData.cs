using System;
using System.Collections.Generic;

/// <summary>
/// An entity placed on the map: a character, an item, an environment object or a corpse. It
/// wraps its target (TargetID, -1 until the target is made) and is saved as its concrete class,
/// named by Type.
/// </summary>
public abstract class MapEntityData : IEntity
{
    public string ID;
    public string InfoID;
    public int TargetID = -1;
    public int Type;
    public string LocationID;
    public string RegionID;
    public string OriginLocationID;
    public string OriginRegionID;
    public bool OriginLocationChanged;
    public bool Dynamic;
    public EntityState State = EntityState.Normal;
    /// <summary>
    /// Days since the last reset.
    /// </summary>
    public int ResetDays;

    protected MapEntityData()
    {
    }

    protected MapEntityData(string id, string infoID, int targetID, MapEntityType type)
    {
        ID = id;
        InfoID = infoID;
        TargetID = targetID;
        Type = (int)type;
    }

    public static Type GetJsonType(LitJson.JsonData data)
    {
        switch ((int)data["Type"])
        {
            case (int)MapEntityType.Character: return typeof(CharacterEntity);
            case (int)MapEntityType.Item: return typeof(ItemEntity);
            case (int)MapEntityType.EnvironmentObj: return typeof(EnvironmentEntity);
            default: return typeof(CorpseEntity);
        }
    }

    public MapEntityType GetEntityType()
    {
        return (MapEntityType)Type;
    }

    public MapEntityInfo GetInfo()
    {
        return MapEntityModel.Instance.GetEntityInfo(InfoID);
    }

    public abstract object GetTarget();

    public T GetTarget<T>() where T : class
    {
        return GetTarget() as T;
    }

    /// <summary>
    /// A new entity starts where it was placed, carrying what its item pool gives (each item by
    /// its chance in percent).
    /// </summary>
    public virtual void Init(bool isCreated)
    {
        if (OriginLocationID == null)
        {
            OriginLocationID = LocationID;
            OriginRegionID = RegionID;
        }
        var backpack = GetBackpackList();
        var itemPool = GetInfo().ItemPool;
        if (!isCreated || backpack == null || itemPool == null)
            return;
        using (ListPool<ItemData>.Block(out var itemList))
        {
            foreach (var randomItem in itemPool.Values)
            {
                if (UnityEngine.Random.Range(0f, 100f) < randomItem.Probability)
                    ItemModel.Instance.GenerateItemDataFromInfo(randomItem.InfoID, itemList, UnityEngine.Random.Range(randomItem.MinAmount, randomItem.MaxAmount + 1));
            }
            foreach (var itemData in itemList)
                backpack.Add(itemData.ID);
        }
    }

    public abstract string GetName();

    public virtual string GetFullName()
    {
        return GetName();
    }

    public virtual string GetDesc()
    {
        return string.Empty;
    }

    public string GetEditorName()
    {
        return ID + " - " + GetInfo().GetName();
    }

    public virtual void Release()
    {
    }

    /// <summary>
    /// Back to the state it was placed in.
    /// </summary>
    public virtual void Reset()
    {
        if (State != EntityState.Hide)
            State = EntityState.Normal;
    }

    public virtual List<int> GetBackpackList()
    {
        return null;
    }

    /// <summary>
    /// Each quarter: an entity with a timetable appears in its windows and hides outside them.
    /// </summary>
    public void Scan()
    {
        var info = GetInfo();
        if (info.TimeTableList == null || info.TimeTableList.Count == 0 || (State & (EntityState.Dead | EntityState.Fighting)) != 0)
            return;
        bool appear = info.CanAppear();
        if (appear && State == EntityState.Hide)
        {
            State = EntityState.Normal;
            OnShown(true, info.GetAppearDesc());
        }
        else if (!appear && State != EntityState.Hide)
        {
            State = EntityState.Hide;
            OnShown(false, info.GetDisappearDesc());
        }
    }

    private void OnShown(bool isShown, string desc)
    {
        if (MapModel.Instance.IsPlayerPosition(LocationID, RegionID))
        {
            if (!string.IsNullOrEmpty(desc))
                EventDispatcher.Broadcast(EventString.Map_AddMessage, "", desc.ReplaceParam("ENTITY", GetName()));
            EventDispatcher.Broadcast(Events.Map.ShowEntity, ID, isShown);
        }
    }

    /// <summary>
    /// Each day: a resetable entity is reset every ResetInterval days.
    /// </summary>
    public void OnDayUpdated()
    {
        var info = GetInfo();
        if (info.CheckAttributes(EntityAttributes.Resetable) && ++ResetDays >= info.ResetInterval)
        {
            ResetDays = 0;
            Reset();
        }
    }

    /// <summary>
    /// The general interactions of the entity's kind that its attributes and state allow.
    /// </summary>
    public virtual void GetGeneralInteractions(List<GeneralInteraction> result)
    {
        var gameData = MapInteractionModel.Instance.mGameData;
        List<GeneralInteraction> list;
        switch ((MapEntityType)Type)
        {
            case MapEntityType.Character: list = gameData.CharacterInteractions; break;
            case MapEntityType.Item: list = gameData.ItemInteractions; break;
            case MapEntityType.EnvironmentObj: list = gameData.EnvironmentInteractions; break;
            default: list = gameData.CorpseInteractions; break;
        }
        var info = GetInfo();
        foreach (var interaction in list)
        {
            if (info.CheckAttributes(interaction.RequiredAttributes) && (State & interaction.AvailableState) != 0
                && (info.Attributes & interaction.ExclusiveAttributes) == 0)
                result.Add(interaction);
        }
    }

    public virtual void GetSpecialInteractions(List<string> result)
    {
        var info = GetInfo();
        if (info.SpecialInteractions != null)
            result.AddRange(info.SpecialInteractions);
    }

    /// <summary>
    /// The entity turns on the player: it joins the enemies and the enemy message opens.
    /// </summary>
    public void AttemptToKillPlayer()
    {
        AttackPlayer(BattleType.Kill);
    }

    public void CompetePlayer()
    {
        AttackPlayer(BattleType.Compete);
    }

    private void AttackPlayer(BattleType battleType)
    {
        var mapModel = MapModel.Instance;
        if (!mapModel.IsPlayerPosition(LocationID, RegionID) || (mapModel.CurrentState & MapPlayerState.Attacked) != 0)
            return;
        mapModel.mPlayerEnemyList.Add(this);
        mapModel.AddState(MapPlayerState.Attacked);
        UIManager.Instance.OpenUnique(PanelEnum.MapEnemyMessage, battleType);
    }

    public virtual void Die()
    {
        State = EntityState.Dead;
    }

    public virtual void PickedUp(int amount)
    {
    }

    public virtual void Switch()
    {
    }
}
