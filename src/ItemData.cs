using Config.ItemAsset;
using Custom;
using System.Collections.Generic;


public class ItemGroup
{
    public int ID;
    public string Name;
}
/// <summary>
/// Static item configuration tables loaded as game data.
/// </summary>
public class ItemGameData
{
    public List<ItemTypeInfo> ItemTypeInfoList;
    public List<SubItemTypeInfo> SubItemTypeInfoList;
    public EquipmentPositionInfo[] equipmentPositionInfos;

    public ItemQualityInfo[] QualityInfos;
    public ItemUnitInfo[] ItemUnitInfos;

    public Dictionary<string, int> PropertyNameMap;
    public EquipmentTypeInfo[] equipmentTypeInfos;

    public float[] WeightExchanges;

    public List<ItemGroup> ItemGroups;

    /// <summary>
    /// Colours listed per grade.
    /// </summary>
    public List<string> GradeColor;

    /// <summary>
    /// Item ID used to represent money.
    /// </summary>
    public string MoneyID;
}

/// <summary>
/// One owned stack of an item kind: its own ID, the kind's ID, the amount and the properties that
/// this copy sets over the kind's (quality, durability, wearer ...).
/// </summary>
public class ItemData
{
    public int ID;
    public string InfoID;
    public int Amount;
    public Dictionary<string, int> Properties;
    public SelfMadeData SelfMadeData;

    public ItemInfo GetInfo()
    {
        return SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(InfoID);
    }

    public string GetName()
    {
        if (SelfMadeData != null && !string.IsNullOrEmpty(SelfMadeData.CustomName))
        {
            return SelfMadeData.CustomName;
        }
        return GetInfo().GetName();
    }

    /// <summary>
    /// The copy's own value, else the kind's.
    /// </summary>
    public int GetProperty(string propName)
    {
        if (Properties != null && Properties.TryGetValue(propName, out int value))
        {
            return value;
        }
        return GetInfo().GetProperty(propName);
    }
    public int GetProperty(ItemProperty propType)
    {
        return GetProperty(propType.FastToString((int)propType));
    }
    public T GetProperty<T>(ItemProperty propType)
    {
        return (T)(object)GetProperty(propType);
    }
    public void SetProperty(string propName, int value)
    {
        if (Properties == null)
        {
            Properties = new Dictionary<string, int>();
        }
        Properties[propName] = value;
    }
    public void SetProperty(ItemProperty propType, int value)
    {
        SetProperty(propType.FastToString((int)propType), value);
    }

    /// <summary>
    /// A blow against the other item (or a body) wears this one by one durability; true when that
    /// breaks it. Items without durability never break.
    /// </summary>
    public bool OnCollision(ItemData other)
    {
        if (GetProperty(ItemProperty.MaxDurability) <= 0)
        {
            return false;
        }
        int durability = GetProperty(ItemProperty.Durability) - 1;
        SetProperty(ItemProperty.Durability, durability);
        return durability <= 0;
    }

    /// <summary>
    /// One of the item's attack effects, chosen at random, on a hit (see AttackEffect): its kind's,
    /// else those of the first ore it was forged from (the forge puts ores with effects first).
    /// </summary>
    public (string desc, int extraDamage, int extraReturnHP) ApplyAttackEffect(BattleEntity attacker, BattleEntity target, BattleActionResultData resultData)
    {
        var effects = GetInfo().AttackEffectList;
        if (effects == null && SelfMadeData != null && SelfMadeData.OreInfoList != null && SelfMadeData.OreInfoList.Count > 0)
        {
            effects = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(SelfMadeData.OreInfoList[0]).AttackEffectList;
        }
        if (effects == null || effects.Count == 0)
        {
            return (string.Empty, 0, 0);
        }
        return effects.GetRandomValue().ApplyAttackEffect(attacker, target, resultData);
    }

    /// <summary>
    /// An item with durability that has lost some of it.
    /// </summary>
    public bool CheckDamaged()
    {
        int max = GetProperty(ItemProperty.MaxDurability);
        return max > 0 && GetProperty(ItemProperty.Durability) < max;
    }

    /// <summary>
    /// The value of one unit, lowered in step with lost durability.
    /// </summary>
    public float GetPracticalValue()
    {
        float value = GetProperty(ItemProperty.Value);
        int max = GetProperty(ItemProperty.MaxDurability);
        if (max > 0)
        {
            value *= (float)GetProperty(ItemProperty.Durability) / max;
        }
        return value;
    }
}
