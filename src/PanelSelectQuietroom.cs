/// <summary>
/// The meditation picker of a quiet room: picking a member lists their martial skills at the
/// chokepoint each has reached; picking one sends the member to meditate on it there.
/// </summary>
public class PanelSelectQuietroom : PanelBase
{
    private ItemList mChrList;
    private ItemList mChokepointList;
    /// <summary>
    /// Set by Show from args[0]; it is only read when a skill is picked, to tell ScheduleChr which
    /// quiet room the member goes to.
    /// </summary>
    private int mBuildingID;

    public override void Init(params object[] args)
    {
        mChrList = mContainer["ChrList"].ItemList;
        mChrList.Init();
        mChokepointList = mContainer["ChokepointList"].ItemList;
        mChokepointList.Init();
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        // args[0] must be a boxed int building ID, or the cast throws. Both lists are cleared so
        // that a reopened panel lists the dispatchable members afresh and shows no skills until
        // one is clicked.
        mBuildingID = (int)args[0];
        mChrList.Clear();
        mChokepointList.Clear();
        foreach (int chrID in CharacterModel.Instance.GetPlayerDispatchableChrList())
        {
            TransformContainer item = mContainer[mChrList.InstantiateItem()];
            item["Name"].TextMeshProUGUI.text = CharacterModel.Instance.GetChrByID(chrID).GetName();
            // Each loop pass has its own chrID, so each row's click opens that member's skills.
            item.SetButtonOnClick(() => ShowChokepointList(chrID));
        }
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
    }

    private void ShowChokepointList(int chrID)
    {
        // Clicking another member replaces the skill rows instead of adding to them.
        mChokepointList.Clear();
        foreach (MartialSkillData skill in CharacterModel.Instance.GetChrByID(chrID).MartialSkillMap.Values)
        {
            TransformContainer item = mContainer[mChokepointList.InstantiateItem()];
            item["Name"].TextMeshProUGUI.text = MartialSkillModel.Instance.GetSkillInfoByID(skill.ID).GetName();
            // The second column is the localized name of the chokepoint the member has reached in
            // that skill.
            item["Chokepoint"].TextMeshProUGUI.text = LocalizationManager.Instance.GetText(MartialSkillModel.Instance.GetChokepointInfo(skill.Chokepoint).NameID);
            item.SetButtonOnClick(() => OnSelectChokepoint(chrID, skill));
        }
    }

    private void OnSelectChokepoint(int chrID, MartialSkillData skill)
    {
        // The panel closes first. The skill's ID and its chokepoint at the time of the click then
        // go to the quiet room model with the building and member.
        UIManager.Instance.CloseUnique(PanelEnum.SelectQuietroom);
        QuietroomModel.Instance.ScheduleChr(mBuildingID, chrID, skill.ID, skill.Chokepoint);
    }

    private void OnCloseBtn()
    {
        UIManager.Instance.CloseUnique(PanelEnum.SelectQuietroom);
    }
}
