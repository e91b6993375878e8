/// <summary>
/// Takes no arguments and returns nothing, so a callback must carry any state it needs.
/// </summary>
public delegate void TimerDelegate();//定时器回调
