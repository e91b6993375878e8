public enum ModifierEvents
{
    OnAttacked,           // 被攻击触发
    OnCreated,            // 创建时触发
    OnDeath,              // 死亡时触发
    OnDeal,               // 造成伤害后触发
    OnTakeDamage,         // 受到伤害后触发
    /// <summary>
    /// Count equals 5, the number of events listed before it.
    /// </summary>
    Count
}
