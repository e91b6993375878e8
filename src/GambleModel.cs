/// <summary>
/// Betting with a banker on the map: a die decides small (1-3, bet 0) or big (4-6, bet 1); a win
/// pays the stake, a loss takes it.
/// </summary>
public class GambleModel : ModelBase<GambleModel>
{
    public void Init(ILogService logService)
    {
        base.Init();
        mName = "Gamble";
    }

    public void Bet(string entityID, int chrID, int betType, int stake)
    {
        int point = UnityEngine.Random.Range(1, 7);
        bool win = (point > 3 ? 1 : 0) == betType;
        ItemModel.Instance.AddMoney(win ? stake : -stake);
        EventDispatcher.Broadcast(EventString.Map_AddMessage, "", MapEntityModel.Instance.GetEntityName(entityID) + "掷出" + point + "点，" + (win ? "你赢了" : "你输了") + stake + ItemModel.Instance.GetMoneyName() + "。");
    }
}
