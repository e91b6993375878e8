/// <summary>
/// Five prize kinds with implicit values 0 through 4 in order.
/// </summary>
public enum PrizeType
{
    TouCai,
    ShuangDui,
    QiXing,
    SanXing,
    KongPan,
}
