/*
 * Shows one quiet-room building: who occupies it, which martial skill is named in the breakthrough
 * status, and a progress bar. Show takes the building ID from args[0], loads its QuietroomData,
 * sets up the building root and decoration sub-panel, renders through UpdateQuietroom, and
 * subscribes to quiet-room and durability events. Hide undoes each of those steps and nulls the
 * data. While the panel is open and the room is occupied, Update redraws only the progress bar
 * about once per second; the events redraw the whole view.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelQuietroom : PanelBase
{
    private static class UIElement
    {
        public const string PanelBuildingRoot = "PanelBuildingRoot";
        public const string OwnerNameText = "OwnerNameText";
        public const string StatusRoot = "StatusRoot";
        public const string StatusOccupiedText = "StatusOccupiedText";
        public const string StatusFreeText = "StatusFreeText";
        public const string MedicineRoot = "MedicineRoot";
        public const string ProgressRoot = "ProgressRoot";
    }

    /// <summary>
    /// Tab labels and the transform names of their content roots, matched by position and passed
    /// together to PanelBuildingRoot.Init.
    /// </summary>
    private string[] ContentRootNames = new string[] { "介绍", "信息" };
    private string[] ContentRootTransNames = new string[] { "SummaryRoot", "MainRoot" };

    private int mBuildingID;
    private QuietroomData mQuietroomData;
    private List<int> mItemTypeList;

    /// <summary>
    /// Seconds accumulated since the last progress-bar redraw in Update; reset to zero on Show and
    /// after each redraw.
    /// </summary>
    private float ElapsedTime;

    private PanelDecoration mPanelDecoration;

    public override void Init(params object[] args)
    {
        mPanelDecoration = mContainer["PanelDecoration"].GetComponent<PanelDecoration>();
        mPanelDecoration.Init(this);
        // The lambda reads mBuildingID when clicked, so it opens the selection panel for whichever
        // building is currently shown.
        mContainer["ScheduleBtn"].SetButtonOnClick(() => UIManager.Instance.OpenUnique(PanelEnum.SelectQuietroom, mBuildingID));
    }

    public override void Show(params object[] args)
    {
        ElapsedTime = 0;

        mBuildingID = (int)args[0];
        mQuietroomData = QuietroomModel.Instance.GetQuietroomData(mBuildingID);

        PanelBuildingRoot panelBuildingRoot = mContainer["PanelBuildingRoot"].GetComponent<PanelBuildingRoot>();
        panelBuildingRoot.Init(this, mBuildingID, ContentRootNames, ContentRootTransNames);

        mPanelDecoration.Show(args);

        // Rented from ListPool here and handed back in Hide, so each Show must be paired with a
        // Hide.
        mItemTypeList = ListPool<int>.Get();
        mItemTypeList.Add(7);

        UpdateQuietroom();

        // Both events route to OnUpdateQuietroomInfo; the two-int durability event binds to the
        // overload that drops its second value.
        EventDispatcher.AddListener<int>("Quietroom.UpdateQuietroom", OnUpdateQuietroomInfo);
        EventDispatcher.AddListener<int,int>("Building.UpdateDurability", OnUpdateQuietroomInfo);
    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {
        // With the data nulled, UpdateQuietroom does nothing until the next Show loads it again.
        mQuietroomData = null;

        ListPool<int>.Recycle(mItemTypeList);
        mPanelDecoration.Hide();

        PanelBuildingRoot panelBuildingRoot = mContainer["PanelBuildingRoot"].GetComponent<PanelBuildingRoot>();
        panelBuildingRoot.UnInit();

        EventDispatcher.RemoveListener<int>("Quietroom.UpdateQuietroom", OnUpdateQuietroomInfo);
        EventDispatcher.RemoveListener<int, int>("Building.UpdateDurability", OnUpdateQuietroomInfo);
    }

    public override void UnInit()
    {
        mPanelDecoration.UnInit();
    }

    private void Update()
    {
        // isOpen is checked first because Hide nulls mQuietroomData; a ChrID of -1 means the room
        // is empty, and the bar is then left unchanged.
        if (isOpen)
        {
            if (mQuietroomData.ChrID != -1)
            {
                ElapsedTime += Time.deltaTime;
                if (ElapsedTime > 1f)
                {
                    ElapsedTime = 0;
                    MartialChokepointInfo chokepoint = MartialSkillModel.Instance.GetChokepointInfo(mQuietroomData.ChokepointLevel);
                    // The fill fraction is the stored progress divided by the required progress of
                    // the room's current chokepoint level.
                    float progresPercent = mQuietroomData.Progress / chokepoint.Progress;
                    mContainer["ProgressFG"].Image.fillAmount = progresPercent;
                }
            }
        }
    }

    private void OnUpdateQuietroomInfo(int buildingID)
    {
        // Events carry a building ID; only updates for the building shown here trigger a refresh.
        if (mBuildingID == buildingID)
        {
            UpdateQuietroom();
        }
    }

    private void OnUpdateQuietroomInfo(int buildingID, int duration)
    {
        OnUpdateQuietroomInfo(buildingID);
    }

    public void UpdateQuietroom()
    {
        if (mQuietroomData != null)
        {
            // GetChrByID is also called for an empty room; when it returns null, the owner text
            // falls back to a fixed placeholder.
            Character chr = CharacterModel.Instance.GetChrByID(mQuietroomData.ChrID);
            if (chr != null)
            {
                string chrName = chr.GetName();
                mContainer["OwnerNameText"].TextMeshProUGUI.text = chrName;
            }
            else
            {
                mContainer[UIElement.OwnerNameText].TextMeshProUGUI.text = "无";
            }

            // Occupied rooms switch the status tab to the occupied text, fill it with the skill
            // name and show the progress bar; free rooms switch to the free text and hide the bar.
            if (mQuietroomData.ChrID != -1)
            {
                mContainer[UIElement.StatusRoot].TabGroup.Switch(UIElement.StatusOccupiedText);
                MartialSkillInfo martialSkillInfo = MartialSkillModel.Instance.GetSkillInfoByID(mQuietroomData.MartialID);
                string statusOccupied = Singleton<LocalizationManager>.Instance.Format(ConstText.BreakThroughStatus, martialSkillInfo.GetName());
                mContainer[UIElement.StatusOccupiedText].TextMeshProUGUI.SetText(statusOccupied);

                mContainer[UIElement.ProgressRoot].Active = true;
            }
            else
            {
                mContainer[UIElement.StatusRoot].TabGroup.Switch(UIElement.StatusFreeText);
                mContainer[UIElement.ProgressRoot].Active = false;
            }

            // The fill is set even when the progress root is hidden, so the bar already holds the
            // current value when it is shown again.
            MartialChokepointInfo chokepoint = MartialSkillModel.Instance.GetChokepointInfo(mQuietroomData.ChokepointLevel);
            float progresPercent = mQuietroomData.Progress / chokepoint.Progress;
            mContainer["ProgressFG"].Image.fillAmount = progresPercent;
        }
    }
}
