public enum ProduceState
{
    /// <summary>
    /// CheckNewProduct is 0, so it is the default state.
    /// </summary>
    CheckNewProduct, // 检查新产品
    Working, // 生产中
}
