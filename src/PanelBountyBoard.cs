/*
 * Lists the player's bounties from BountyModel's user data as rows showing target name,
 * difficulty, a description with reward, map and region filled in, the start date and a trace
 * toggle. The list is rebuilt on Show and again whenever "Bounty.UpdateBountyList" is broadcast
 * while the panel is open. Hide drops that listener and resets every toggle. Toggling trace writes
 * the flag onto the bounty data and broadcasts an add or remove to the trace log.
 */
using Custom;
using UnityEngine;
using UnityEngine.UI;

public class PanelBountyBoard : PanelBase
{
    private ItemList mBountyItemList;

    /// <summary>
    /// Child names used as keys into mContainer.
    /// </summary>
    private static class UIs
    {
        /// <summary>
        /// ItemList
        /// </summary>
        public const string BountyItemList = "BountyItemList";
        /// <summary>
        /// 标题
        /// </summary>
        public const string Title = "Title";
        /// <summary>
        /// 类型
        /// </summary>
        public const string TypeText = "TypeText";
        /// <summary>
        /// 名字
        /// </summary>
        public const string NameText = "NameText";
        /// <summary>
        /// 难度
        /// </summary>
        public const string LevelText = "LevelText";
        /// <summary>
        /// 说明文本
        /// </summary>
        public const string DescText = "DescText";
        /// <summary>
        /// 日期文本
        /// </summary>
        public const string DateText = "DateText";
    }

    public override void Init(params object[] args)
    {
        mBountyItemList = mContainer[UIs.BountyItemList].ItemList;
        mBountyItemList.Init();

        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
    }

    public override void Show(params object[] args)
    {
        UpdateBountyList();
        // Hide removes this same listener, so each Show needs a matching Hide.
        EventDispatcher.AddListener("Bounty.UpdateBountyList", UpdateBountyList);
    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {
        EventDispatcher.RemoveListener("Bounty.UpdateBountyList", UpdateBountyList);

        // Listeners are removed before isOn is reset, so the reset does not run the trace
        // callback, which would clear IsTrace and broadcast a removal for every traced bounty.
        for (int i = 0; i < mBountyItemList.Count; i++)
        {
            var traceToggle = mContainer[mBountyItemList.GetItem(i)]["TraceToggle"].CustomToggle;
            traceToggle.onValueChanged.RemoveAllListeners();
            traceToggle.isOn = false;
        }
    }
    public override void UnInit()
    {

    }

    public void UpdateBountyList()
    {
        // Every update rebuilds all rows from the current BountyDataMap.
        mBountyItemList.Clear(true);
        foreach (var item in BountyModel.Instance.mUserData.BountyDataMap)
        {
            var bountyData = item.Value;
            var curItem = mBountyItemList.InstantiateItem();
            var container = mContainer[curItem];

            var bountyInfo = BountyModel.Instance.GetBountyInfo(bountyData.InfoID);
            var mapInfo = MapModel.Instance.GetMapInfo(bountyData.MapID);
            var regionInfo = MapModel.Instance.GetRegionInfo(bountyData.MapID, bountyData.RegionID);

            using (Zstring.Block())
            {
                container[UIs.NameText].TextMeshProUGUI.text = bountyData.TargetName;
                container[UIs.LevelText].TextMeshProUGUI.text = BountyModel.Instance.GetLevelText(bountyData.Level);

                var str = Util.GetStringBuilder();
                // The reward is chosen by level offset, e.g. level 3 with MinLevel 1 reads
                // Rewards[2]; its money text fills the description's format slot before the MAP
                // and REGION params are replaced.
                str.AppendFormat(bountyInfo.GetDesc(), ItemModel.Instance.GetMoneyText(bountyInfo.Rewards[bountyData.Level - bountyInfo.MinLevel].Money));
                str.ReplaceParam("MAP", mapInfo.GetName());
                str.ReplaceParam("REGION", regionInfo.GetName());
                // The finished text is captured by the toggle callback, so the trace log gets the
                // same description the row shows.
                var bountyDesc = str.ToString();
                container[UIs.DescText].TextMeshProUGUI.text = bountyDesc;
                // The builder goes back to its pool only after ToString, so str must not be used
                // past this point.
                Util.RecycleStringBuiler(str);

                container[UIs.DateText].TextMeshProUGUI.text = TimeModel.Instance.GetShortChineseDate(bountyData.StartTime);

                // The initial state is set before this row's handler is attached, so it is not
                // passed to the new handler as a user change.
                container["TraceToggle"].CustomToggle.isOn = bountyData.IsTrace;
                container["TraceToggle"].SetCustomToggleOnValueChanged((isOn)=>
                {
                    bountyData.IsTrace = isOn;
                    if (isOn)
                    {
                        EventDispatcher.Broadcast("TraceLog.AddBountyLog", bountyData.ID, bountyData.TargetName, bountyDesc);
                    }
                    else
                    {
                        EventDispatcher.Broadcast("TraceLog.RemoveBountyLog", bountyData.ID);
                    }
                });
            }
        }
    }

    private void OnCloseBtn()
    {
        UIManager.Instance.CloseUnique(PanelEnum.BountyBoard);
    }
}
