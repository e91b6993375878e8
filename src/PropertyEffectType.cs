/// <summary>
/// 不要改变序号是因为编辑器的保存读取保存了这些值而不是名称
/// </summary>
public enum PropertyEffectType
{
    /// <summary>
    /// Stored by number, so reordering changes what saved data means.
    /// </summary>
    Add,
    Restore,
    AddEffective,
}
