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
