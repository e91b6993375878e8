/*
 * Who a move's effect applies to; values 0 to 5 are written explicitly, so each number stays fixed
 * if members are reordered.
 */
using System.ComponentModel;

/// <summary>
/// 不要改变序号是因为编辑器的保存读取保存了这些值而不是名称
/// </summary>
public enum MartialMovesTargetType
{
    [Description("触发角色")]
    TriggerEnttiy                   = 0, 
    [Description("施法角色")]
    SpellEntity                     = 1, 
    [Description("招式影响目标")]
    MovesEffectedTarget             = 2, 
    [Description("招式预设目标")]
    MovesDefaultTarget              = 3, 
    [Description("全体敌人")]
    AllEnemies                      = 4, 
    [Description("全体队友")]
    AllTeammates                    = 5, 
}
