namespace Config.ItemAsset
{
    /// <summary>
    /// 装备位置信息
    /// </summary>
    public class EquipmentPositionInfo
    {
        public int NameID;
    }
}
