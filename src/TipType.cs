/// <summary>
/// 提示类型
/// </summary>
public enum TipType
{
    UnAssignHouse,  // 未分配默认住宅
    FoodLack,  // 食物匮乏
    FoodUseUp,  // 食物将耗尽
    ChrLowhunger,  // 饥饿值低
    ChrLowStamina,  // 体力值低
    ChrLowLoyalty,  // 忠诚度低
    ChrIdle, // 空闲
    ConstructionUnDispatch, // 建造队未派驻
    FarmUnDispatch, // 农事未派驻
    BuildingNeedFix, // 设施需要修复
    ChrInjury, // 受伤
    NeedMaterials, // (林场・牧场）需要补充货物 
    HasEnrolling, // （学堂)有弟子入学
    NeedMedicine, // 角色需要使用药物
    FarmStopGrowing, // 农田停止生长
    FarmLackSeed, // 农田需要补充种子
    /// <summary>
    /// Count equals 16, one past FarmLackSeed.
    /// </summary>
    Count,

    Homeless = UnAssignHouse,
    Starve = ChrLowhunger,
    Stamina = ChrLowStamina,
    Mood = ChrLowLoyalty,
    NoWork = ChrIdle,
    Injury = ChrInjury,
    FarmPendingCount = FarmUnDispatch,
    Repair = BuildingNeedFix,
    UnlivedBuilding = ConstructionUnDispatch,
    StudentRegistered = HasEnrolling,
    MedicineNotEnough = NeedMedicine,
}
