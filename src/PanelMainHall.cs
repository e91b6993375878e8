/*
 * Drives the main hall's building screen, which has an enrolment page and a research page. Show
 * binds the building ID, builds the enrolment, research and researcher lists, and subscribes to
 * three MainHall events that Hide removes. Button handlers call SchoolModel, CharacterModel,
 * MapEntityModel or TechnologyModel and leave most list rebuilding to those events. The selected
 * research lives in TechnologyModel.CurSelectResearch: the tech rows set it, and the detail view,
 * the start button and the frame timer read it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main hall: the wanderers who asked to enrol, each taken in as a member or turned away, and
/// the school's research, picked and started here, with its researchers sent to this hall.
/// </summary>
public class PanelMainHall : PanelBase
{
    private string[] ContentRootNames = { "介绍", "招收", "研究" };
    private string[] ContentRootTransNames = { "SummaryRoot", "EnrollRoot", "ResearchRoot" };

    private ItemList mEnrollList;
    private ItemList mTechList;
    private ItemList mResearchChrList;
    private int mBuildingID;
    /// <summary>
    /// Seconds since the last timed detail refresh. It is kept across Hide and Show.
    /// </summary>
    private float ElapsedTime;

    public override void Init(params object[] args)
    {
        mEnrollList = mContainer["EnrollList"].ItemList;
        mEnrollList.Init();
        mTechList = mContainer[TechnologyModel.UIElement.TechList].ItemList;
        mTechList.Init();
        mResearchChrList = mContainer["ResearchChrList"].ItemList;
        mResearchChrList.Init();
        mContainer[TechnologyModel.UIElement.StartResearchBtn].SetButtonOnClick(OnStartResearchBtn);
        mContainer["DispatchBtn"].SetButtonOnClick(OnDispatchBtn);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        // args[0] must be the building ID as a boxed int; any other type throws
        // InvalidCastException.
        mBuildingID = (int)args[0];
        mContainer["PanelBuildingRoot"].GetComponent<PanelBuildingRoot>().Init(this, mBuildingID, ContentRootNames, ContentRootTransNames);
        UpdateEnrollList();
        UpdateTechList();
        UpdateResearchChrList();
        // Each listener added here is removed one for one in Hide.
        EventDispatcher.AddListener("MainHall.UpdateEnrollList", UpdateEnrollList);
        EventDispatcher.AddListener("MainHall.UpdateCurResearch", OnUpdateCurResearch);
        EventDispatcher.AddListener("MainHall.UpdateResearchChrList", UpdateResearchChrList);
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        EventDispatcher.RemoveListener("MainHall.UpdateEnrollList", UpdateEnrollList);
        EventDispatcher.RemoveListener("MainHall.UpdateCurResearch", OnUpdateCurResearch);
        EventDispatcher.RemoveListener("MainHall.UpdateResearchChrList", UpdateResearchChrList);
        mContainer["PanelBuildingRoot"].GetComponent<PanelBuildingRoot>().UnInit();
    }

    /// <summary>
    /// The research shown is refreshed once a second while it runs.
    /// </summary>
    private void Update()
    {
        // Time is counted only while the panel is open.
        if (isOpen)
        {
            ElapsedTime += Time.deltaTime;
            if (ElapsedTime >= TechnologyModel.Consts.UIUpdateInterval)
            {
                // The timer is reset to zero rather than reduced by the interval, so the extra
                // time of the frame that crosses it is dropped. With a 1-second interval and
                // 0.4-second frames, refreshes come at 1.2 s, 2.4 s and so on.
                ElapsedTime = 0;
                UpdateResearchDetail();
            }
        }
    }

    #region Enroll

    private void UpdateEnrollList()
    {
        // Rows are rebuilt from SchoolModel's enrolment ID list, and each ID is looked up in
        // MapEntityModel for its entity.
        mEnrollList.Clear();
        foreach (string entityID in SchoolModel.Instance.mUserData.EnrollEntityIDList)
        {
            MapEntityData entity = MapEntityModel.Instance.GetEntityData(entityID);
            TransformContainer item = mContainer[mEnrollList.InstantiateItem()];
            item["Name"].TextMeshProUGUI.text = entity.GetName();
            // Accept and refuse do not rebuild the list here; it follows the
            // "MainHall.UpdateEnrollList" event.
            item["AcceptBtn"].SetButtonOnClick(() => OnAcceptBtn(entity));
            item["RefuseBtn"].SetButtonOnClick(() => SchoolModel.Instance.RemoveIdleMan(entity.ID));
        }
    }

    /// <summary>
    /// The wanderer becomes a member and leaves the map; his character stays, now the school's.
    /// </summary>
    private void OnAcceptBtn(MapEntityData entity)
    {
        // The character is read off the entity and added first, because the entity is destroyed on
        // the next line.
        CharacterModel.Instance.AddPlayerChr(entity.GetTarget<Character>());
        MapEntityModel.Instance.DestructEntity(entity, false);
    }

    #endregion

    #region Research

    /// <summary>
    /// A finished research has let its researchers go.
    /// </summary>
    private void OnUpdateCurResearch()
    {
        // Both lists are rebuilt, and UpdateTechList also redraws the detail view.
        UpdateTechList();
        UpdateResearchChrList();
    }

    private void UpdateTechList()
    {
        mTechList.Clear();
        // The pooled list is used only inside the using block. The row handlers capture info
        // rather than the list, so they do not depend on it after the block ends.
        using (ListPool<TechResearchData>.Block(out List<TechResearchData> researchList))
        {
            TechnologyModel.Instance.GetAllResearches(researchList);
            foreach (TechResearchData research in researchList)
            {
                TechResearchInfo info = TechnologyModel.Instance.GetResearchInfoById(research.InfoID);
                TransformContainer item = mContainer[mTechList.InstantiateItem()];
                item["Name"].TextMeshProUGUI.text = info.GetName();
                item.SetButtonOnClick(() =>
                {
                    // The pick is stored in TechnologyModel, so the timer and the start button see
                    // it too.
                    TechnologyModel.Instance.SelectResearch(info);
                    UpdateResearchDetail();
                });
            }
        }
        // The detail is redrawn here even when no row is clicked, so a change that arrives by
        // event is shown.
        UpdateResearchDetail();
    }

    /// <summary>
    /// The picked research: its effects and cost, and by its status the start button (or the
    /// disabled one while it can't be paid or another research runs), its progress, or done.
    /// </summary>
    private void UpdateResearchDetail()
    {
        TechResearchInfo info = TechnologyModel.Instance.CurSelectResearch;
        // With nothing selected, the whole detail is hidden and nothing below runs.
        mContainer["ResearchDetail"].Active = info != null;
        if (info == null)
        {
            return;
        }
        TechResearchData data = TechnologyModel.Instance.GetResearchDataById(info.ID);
        mContainer[TechnologyModel.UIElement.TechNameText].TextMeshProUGUI.text = info.GetName();
        mContainer[TechnologyModel.UIElement.DescText].TextMeshProUGUI.text = TechnologyModel.Instance.GetDetailInfo(info);
        mContainer[TechnologyModel.UIElement.CostText].TextMeshProUGUI.text = info.Cost.ToString();
        // At most one of the three status panels is on; any other status leaves all three hidden.
        mContainer[TechnologyModel.UIElement.UnlockPanel].Active = data.status == ResearchStatus.Unlocked;
        mContainer[TechnologyModel.UIElement.OnDevelopingPanel].Active = data.status == ResearchStatus.OnDeveloping;
        mContainer[TechnologyModel.UIElement.CompletedPanel].Active = data.status == ResearchStatus.Completed;
        // Starting needs no running research (GetCurResearch null or empty) and CanResearch true.
        // Exactly one of the two start buttons is shown.
        bool canStart = string.IsNullOrEmpty(TechnologyModel.Instance.GetCurResearch()) && TechnologyModel.Instance.CanResearch(info.ID);
        mContainer[TechnologyModel.UIElement.StartResearchBtn].Active = canStart;
        mContainer[TechnologyModel.UIElement.StartUnableBtn].Active = !canStart;
        // The fill is the share done: for example, progress 30 of 120 gives 0.25.
        mContainer[TechnologyModel.UIElement.ProgressBar].Image.fillAmount = data.Progress / info.TotalProgress;
        // The cast truncates toward zero, so 37.8 shows as 37.
        mContainer[TechnologyModel.UIElement.ProgressText].TextMeshProUGUI.text = ((int)data.Progress).ToString();
        mContainer[TechnologyModel.UIElement.TotalProgressText].TextMeshProUGUI.text = info.TotalProgress.ToString();
    }

    private void OnStartResearchBtn()
    {
        // Precondition: a research is selected, since its ID is read from CurSelectResearch.
        string researchID = TechnologyModel.Instance.CurSelectResearch.ID;
        TechnologyModel.Instance.StartResearch(researchID);
        // The redraw below re-reads GetCurResearch after this call, and that decides whether the
        // start button stays shown.
        TechnologyModel.Instance.SetCurResearch(researchID);
        UpdateResearchDetail();
    }

    private void UpdateResearchChrList()
    {
        mResearchChrList.Clear();
        // There is one row per character from GetResearchChrList. Cancelling calls UnScheduleChr,
        // and the rows follow the "MainHall.UpdateResearchChrList" event rather than a local
        // rebuild.
        foreach (int chrID in TechnologyModel.Instance.GetResearchChrList())
        {
            TransformContainer item = mContainer[mResearchChrList.InstantiateItem()];
            item[TechnologyModel.UIElement.ChrName].TextMeshProUGUI.text = CharacterModel.Instance.GetChrByID(chrID).GetName();
            item[TechnologyModel.UIElement.CancelBtn].SetButtonOnClick(() => TechnologyModel.Instance.UnScheduleChr(chrID));
        }
    }

    /// <summary>
    /// The members picked research at this hall.
    /// </summary>
    private void OnDispatchBtn()
    {
        System.Action<List<int>> onSelected = chrIDList =>
        {
            foreach (int chrID in chrIDList)
            {
                // Each chosen character is scheduled at this hall by its building ID.
                TechnologyModel.Instance.ScheduleChr(mBuildingID, chrID);
            }
        };
        // No character is flagged here, unlike the forest and workshop pickers, which check
        // CanWork.
        System.Func<int, string> getFlagText = chrID => string.Empty;
        System.Comparison<int> sort = (chrID1, chrID2) => chrID1.CompareTo(chrID2);
        // int.MaxValue sits where the forest passes 1, and characters sort by ascending ID.
        UIManager.Instance.OpenUnique(PanelEnum.SelectCharacter, int.MaxValue, onSelected, getFlagText, sort, true);
    }

    #endregion
}
