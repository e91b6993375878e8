/*
 * Shows the alert raised when the player is attacked on the map, and lets the player start the
 * fight. Show increments the game-speed hotkey lock and the time-stop counter, and Hide decrements
 * both, so each Show must be matched by one Hide to keep the counters balanced. The battle button
 * passes the map's player enemy list to the battle manager, enters battle, clears that list and
 * closes the panel.
 */
using UnityEngine.Events;

public class PanelMapEnemyMessage : PanelBase
{
    private BattleType mBattleType;

    public override void Init(params object[] args)
    {
        mContainer["bg/ButtonRoot/BattleBtn"].SetButtonOnClick(OnBattleBtnClick);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        // args[0] must be a boxed BattleType, because the direct cast throws on any other type.
        mBattleType = (BattleType) args[0];
        EventDispatcher.Broadcast("OnAttacked");
        ++GameTempValue.GameSpeedHotKeyLock;
        ++SingletonMonoBehaviour<TimeModel>.Instance.TimeStop;
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        --GameTempValue.GameSpeedHotKeyLock;
        --SingletonMonoBehaviour<TimeModel>.Instance.TimeStop;
        SingletonMonoBehaviour<MapModel>.Instance.RemoveState(MapPlayerState.Attacked);
    }

    public void OnBattleBtnClick()
    {
        BattleManager.Instance.SetEnemyMapEntities(SingletonMonoBehaviour<MapModel>.Instance.mPlayerEnemyList);
        // A compete battle uses only the character stored as the compete player, in a pooled list
        // that goes back to the pool once EnterBattle returns. Every other battle type uses the
        // map's full player character list.
        if (mBattleType == BattleType.Compete)
        {
            using (ListPool<int>.Block(out var chrIDList))
            {
                chrIDList.Add(SingletonMonoBehaviour<MapModel>.Instance.mCompetePlayerChrID);
                BattleManager.Instance.EnterBattle(mBattleType, chrIDList);
            }
        }
        else
            BattleManager.Instance.EnterBattle(mBattleType, SingletonMonoBehaviour<MapModel>.Instance.GetPlayerChrIDList());

        // The enemy list is cleared only after EnterBattle has received it.
        SingletonMonoBehaviour<MapModel>.Instance.mPlayerEnemyList.Clear();
        SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.MapEnemyMessage);
    }
}
