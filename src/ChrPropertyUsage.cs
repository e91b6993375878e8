/// <summary>
/// Bit flags for where a property may be used, from 1 to 32; for example, Equipment | UseableItem
/// gives 10, and each bit is tested on its own.
/// </summary>
[System.Flags]
public enum ChrPropertyUsage
{
    [System.ComponentModel.Description("Modifier")]
    Modifier = 1,

    [System.ComponentModel.Description("装备")]
    Equipment = 1 << 1,

    [System.ComponentModel.Description("角色背景")]
    ChrSetting = 1 << 2,

    [System.ComponentModel.Description("可使用物品")]
    UseableItem = 1 << 3,

    [System.ComponentModel.Description("角色编辑")]
    CharacterEditor = 1 << 4,

    [System.ComponentModel.Description("角色特性")]
    Characteristic = 1 << 5
}
