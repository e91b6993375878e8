using System.ComponentModel;

/// <summary>
/// 不要改变序号是因为编辑器的保存读取保存了这些值而不是名称
/// </summary>
public enum ModifierState
{
    None                           = 0,
    /// <summary>
    /// 忙乱
    /// </summary>
    [Description("忙乱")]
    Busy                           = 1 << 0,
    /// <summary>
    /// 真气紊乱（沉默）
    /// </summary>
    [Description("真气紊乱")]
    Silenced                       = 1 << 1,
    /// <summary>
    /// 定身
    /// </summary>
    [Description("定身")]
    CannotDodge                    = 1 << 2,
    /// <summary>
    /// 恐惧
    /// </summary>
    [Description("恐惧")]
    CannotParry                    = 1 << 3,
    /// <summary>
    /// 坚不可摧
    /// </summary>
    [Description("坚不可摧")]
    Invulnerable                   = 1 << 4,
    /// <summary>
    /// 无视
    /// </summary>
    [Description("无视")]
    IgnoreDefence                  = 1 << 5,
    /// <summary>
    /// 虚弱
    /// </summary>
    [Description("虚弱")]
    Weak                           = 1 << 6,
    /// <summary>
    /// 攻势暂缓
    /// </summary>
    [Description("攻势暂缓")]
    MoveSlow                       = 1 << 7,
    /// <summary>
    /// 破绽
    /// </summary>
    [Description("破绽")]
    BurstSeam                      = 1 << 8,
    /// <summary>
    /// 蓄势待发
    /// </summary>
    [Description("蓄势待发")]
    MoveFast                       = 1 << 9,
    /// <summary>
    /// 点穴
    /// </summary>
    [Description("点穴")]
    DianXue                        = 1 << 10,
    /// <summary>
    /// 透劲
    /// </summary>
    [Description("透劲")]
    IgnoreDamageReduce             = 1 << 11,
    /// <summary>
    /// 阴阳相济
    /// </summary>
    [Description("阴阳相济")]
    BalanceDamage                   = 1 << 12,
};
