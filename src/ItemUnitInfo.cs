namespace Config.ItemAsset
{
    /// <summary>
    /// 物品单位信息, indexed by the item's ItemUnit property.
    /// </summary>
    public class ItemUnitInfo
    {
        public int NameID;
    }
}
