/// <summary>
/// The battle's command screen, open while a battle runs: when one of the player's fighters is to
/// act ("Battle.ShowCommand"), it lists the moves that fighter can use with their SP costs and the
/// common actions that are not cooling down, and a pick sets its action; the auto toggle lets the
/// fighters choose for themselves.
/// </summary>
public class PanelBattle : PanelBase
{
    private ItemList mMovesList;
    private BattleEntity mActor;

    public override void Init(params object[] args)
    {
        mMovesList = mContainer["MovesList"].ItemList;
        mMovesList.Init();
        mContainer["AutoToggle"].SetToggleOnValueChanged(OnAutoToggle);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        mActor = null;
        mMovesList.Clear();
        mContainer["AutoToggle"].Toggle.isOn = BattleManager.Instance.mAutoBattle;
        EventDispatcher.AddListener<int>("Battle.ShowCommand", OnShowCommand);
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        EventDispatcher.RemoveListener<int>("Battle.ShowCommand", OnShowCommand);
        mActor = null;
    }

    /// <summary>
    /// The moves AutoBattleCommand chooses from: each equipped move the fighter can perform now,
    /// and the normal attack of its attack skill; then the common actions.
    /// </summary>
    private void OnShowCommand(int entityID)
    {
        mActor = BattleManager.Instance.GetAllEntitiesMap()[entityID];
        mMovesList.Clear();
        foreach (var move in mActor.EquipedActiveMovesList)
        {
            var movesInfo = MartialSkillModel.Instance.GetMoves(move.Key, move.Value);
            if (movesInfo.CanPerformMove(mActor, move.Key))
            {
                AddMove(MartialSkillModel.Instance.GetSkillInfoByID(move.Key).GetMovesText(move.Value, "Name"),
                    movesInfo.GetProperty(MartialMovesProperty.SPCost), actor => BattleManager.Instance.Command(actor, move.Key, move.Value));
            }
        }
        AddMove(MartialSkillModel.Instance.GetSkillInfoByID(mActor.mChr.GetAtkMartialSkill().ID).GetName(), 0, actor => BattleManager.Instance.Command(actor, null, -1));
        foreach (var commonAction in BattleModel.Instance.GetCommonActions())
        {
            if (mActor.GetCommonActionCD(commonAction.Type) == 0)
            {
                AddMove(Singleton<LocalizationManager>.Instance.GetText(commonAction.NameID), 0, actor => BattleManager.Instance.CommonCommand(actor, commonAction));
            }
        }
    }

    private void AddMove(string name, int spCost, System.Action<BattleEntity> command)
    {
        var item = mContainer[mMovesList.InstantiateItem()];
        item["Name"].TextMeshProUGUI.text = name;
        item["SPCost"].TextMeshProUGUI.text = spCost.ToString();
        item.SetButtonOnClick(() => OnMoveClick(command));
    }

    private void OnMoveClick(System.Action<BattleEntity> command)
    {
        var actor = mActor;
        mActor = null;
        mMovesList.Clear();
        command(actor);
    }

    /// <summary>
    /// Turning auto battle on also lets the fighter waiting for a command choose its own.
    /// </summary>
    private void OnAutoToggle(bool isOn)
    {
        BattleManager.Instance.mAutoBattle = isOn;
        if (isOn && mActor != null)
        {
            var actor = mActor;
            mActor = null;
            mMovesList.Clear();
            BattleManager.Instance.AutoBattleCommand(actor);
        }
    }
}
