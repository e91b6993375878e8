/*
 * Shows a multi-select character picker whose size limit, callback, extra text, sort order and
 * displayed stats all come from Show's arguments. Show can also take an optional list of character
 * IDs and an optional flag that hides the close button. ShowChrList sorts the IDs and builds one
 * toggle row per character, so row i always stands for mChrIDList[i]. Each toggle goes through
 * OnChrSelected, which keeps a pooled set of selected IDs and enables OK once anything is
 * selected. It also locks the unselected rows when the count reaches the maximum and unlocks them
 * when it drops back. OK hands the selected IDs to the callback and closes; Hide releases the
 * pooled set and the two counters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelSelectCharacter : PanelBase
{
    // UI节点
    private class UIs
    {
        public const string OKBtn = "root/bg/BottomRoot/OKBtn";
        public const string CloseBtn = "root/bg/BottomRoot/CloseBtn";
        public const string NameText = "Summary/NameText";
        public const string StaminaText = "Summary/BasicRoot/Stamina/StaminaText";
        public const string HungerText = "Summary/BasicRoot/Hunger/HungerText";
        public const string LoyaltyText = "Summary/BasicRoot/Loyalty/LoyaltyText";
        public const string HPText = "Summary/HP/HPText";
        public const string MPText = "Summary/MP/MPText";
        public const string DispatchText = "Summary/Dispatch/DispatchText";
        public const string ScheduleText = "Summary/Schedule/ScheduleText";
        public const string ExtraText = "Summary/ExtraText";
        public const string SelectCount = "root/bg/ContentRoot/SelectCount";
        public const string ChrDispatch = "Summary/Dispatch";
        public const string ChrSchedule = "Summary/Schedule";
        public const string ChrHP = "Summary/HP";
        public const string ChrMP = "Summary/MP";
    }

    // 子节点缓存
    private ItemList mChrItemList;

    /// <summary>
    /// Sorted in place by ShowChrList, and row indexes map directly onto it. A list passed as
    /// args[5] is used by reference, so the caller's list is reordered.
    /// </summary>
    private List<int> mChrIDList;
    /// <summary>
    /// Used as a set, with the ID as both key and value; its Count is compared against mMaxCount.
    /// </summary>
    private Dictionary<int, int> mSelectedChrIDMap;

    // 参数
    private int mMaxCount;

    /// <summary>
    /// True shows the dispatch and schedule fields, false shows HP and MP.
    /// </summary>
    private bool ShowWorkStatus;

    // 参数
    private Action<List<int>> mCallback;

    private Func<int, string> ExtraTextFunc;

    private Comparison<int> SortComparison;

    public override void Init(params object[] args)
    {
        mChrItemList = mContainer["root/bg/ContentRoot/ScrollView/Viewport/ChrItemlist"].ItemList;
        mChrItemList.Init(null);

        mContainer["root/bg/BottomRoot/OKBtn"].SetButtonOnClick(OnOKBtnClick);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        // Taken from the pool here and recycled in Hide.
        mSelectedChrIDMap = DictionaryPool<int, int>.Get();

        ++GameTempValue.MapMoveHotKeyLock;
        ++TimeModel.Instance.TimeStop;

        // Arguments 0 to 4 are read unconditionally: max count, callback, extra text function,
        // sort comparison and work status flag.
        mMaxCount = (int)args[0];
        mCallback = args[1] as Action<List<int>>;
        ExtraTextFunc = args[2] as Func<int, string>;
        SortComparison = args[3] as Comparison<int>;
        ShowWorkStatus = (bool)args[4];

        if (args.Length > 5)
        {
            mChrIDList = args[5] as List<int>;
        }
        else
        {
            mChrIDList = CharacterModel.Instance.GetPlayerDispatchableChrList();
        }

        // The close button is shown unless args[6] is present and false.
        bool showCloseBtn = true;
        if (args.Length > 6)
        {
            showCloseBtn = (bool)args[6];
        }

        // CloseBtn
        if (showCloseBtn)
        {
            mContainer["root/bg/BottomRoot/CloseBtn"].Active = true;
            mContainer["root/bg/BottomRoot/CloseBtn"].SetButtonOnClick(OnCloseBtnClick);
        }
        else
        {
            mContainer["root/bg/BottomRoot/CloseBtn"].Active = false;
        }

        // OKBtn
        mContainer["root/bg/BottomRoot/OKBtn"].Button.interactable = false;

        UpdateSelectCount();
        ShowChrList();
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        --GameTempValue.MapMoveHotKeyLock;
        --TimeModel.Instance.TimeStop;

        DictionaryPool<int, int>.Recycle(mSelectedChrIDMap);
    }

    public void OnCloseBtnClick()
    {
        UIManager.Instance.Close(this);
    }

    public void OnOKBtnClick()
    {
        // Copies the selected keys into a new list in dictionary enumeration order before handing
        // it to the callback.
        var chrIDList = new List<int>();
        foreach (var item in mSelectedChrIDMap)
        {
            chrIDList.Add(item.Key);
        }
        mCallback(chrIDList);
        UIManager.Instance.Close(this);
    }

    private void UpdateSelectCount()
    {
        using (Zstring.Block())
        {
            if (mMaxCount > 99)
            {
                mContainer["root/bg/ContentRoot/SelectCount"].TextMeshProUGUI.SetText((string)Zstring.Format("{0}/*", (Zstring)mSelectedChrIDMap.Count));
                return;
            }

            mContainer["root/bg/ContentRoot/SelectCount"].TextMeshProUGUI.SetText((string)Zstring.Format("{0}/{1}", (Zstring)mSelectedChrIDMap.Count, (Zstring)mMaxCount));
        }
    }

    // 当有孩子被选中
    public void OnChrSelected(int index, bool isSelected)
    {
        int chrID = mChrIDList[index];
        // 0 leaves the rows alone, 1 locks the unselected rows and 2 unlocks them.
        int flag = 0;
        if (isSelected) // 被选中
        {
            mSelectedChrIDMap.Add(chrID, chrID);
            if (mSelectedChrIDMap.Count == 1)
            {
                mContainer["root/bg/BottomRoot/OKBtn"].Button.interactable = true;
            }

            // Only reaching the limit exactly triggers the lock; with a max of 2, the second
            // selection makes Count 2 and sets flag 1.
            if (mSelectedChrIDMap.Count == mMaxCount)
            {
                // 次数到了，需要把其他的设置为不可选
                flag = 1;
            }
        }
        else // 失去选中
        {
            mSelectedChrIDMap.Remove(chrID);
            if (mSelectedChrIDMap.Count == 0)
            {
                mContainer["root/bg/BottomRoot/OKBtn"].Button.interactable = false;
            }

            // Dropping one below the limit unlocks the rows. With a max of 2, going from 2 to 1
            // sets flag 2, and with a max of 1, going from 1 to 0 also matches.
            if (mSelectedChrIDMap.Count == mMaxCount - 1)
            {
                // 次数到了，需要把其他的设置为可选
                flag = 2;
            }
        }

        // 设置其他孩子是否能Select
        if (flag == 1)
        {
            // SetChrItem skips rows that are already selected, so those stay clickable and can
            // still be deselected.
            for (int i = 0; i < mChrIDList.Count; i++)
            {
                SetChrItem(i, false);
            }
        }
        else if (flag == 2)
        {
            for (int i = 0; i < mChrIDList.Count; i++)
            {
                SetChrItem(i, true);
            }
        }

        UpdateSelectCount();
    }

    public void SetChrItem(int index, bool canSelected)
    {
        // Relies on the row order built by ShowChrList matching mChrIDList.
        var tContainer = mContainer[mChrItemList.GetItem(index)];
        // 不可select的孩子反选需要变成可选，此处只管反选的孩子不管正在选中的孩子
        if (!mSelectedChrIDMap.ContainsKey(mChrIDList[index]))
        {
            tContainer.Toggle.interactable = canSelected;
        }
    }

    public void ShowChrList()
    {
        // Sorting happens before the rows are built, so that the index captured by each row
        // matches the sorted list.
        mChrIDList.Sort(SortComparison);

        mChrItemList.Clear(true);
        for (int i = 0; i < mChrIDList.Count; i++)
        {
            // Per-row copy of the index for the toggle closure.
            int index = i;
            var tContainer = mContainer[mChrItemList.InstantiateItem(-1, false)];
            int chrID = mChrIDList[i];
            var character = CharacterModel.Instance.GetChrByID(chrID);

            // 姓名
            tContainer[UIs.NameText].TextMeshProUGUI.text = character.GetFullName();
            // 下属属性，必要属性显示全部，或者只显示健康状态
            using (Zstring.Block())
            {
                tContainer[UIs.StaminaText].TextMeshProUGUI.SetText(character.GetStatValueZstring(CharacterPropertyType.Stamina));
                tContainer[UIs.HungerText].TextMeshProUGUI.SetText(character.GetStatValueZstring(CharacterPropertyType.Hunger));
                tContainer[UIs.LoyaltyText].TextMeshProUGUI.SetText(character.GetStatValueZstring(CharacterPropertyType.Mood));
            }

            if (ShowWorkStatus)
            {
                tContainer[UIs.DispatchText].TextMeshProUGUI.text = CharacterModel.Instance.GetDispatchingNameByChrID(chrID);
                tContainer[UIs.ScheduleText].TextMeshProUGUI.text = CharacterModel.Instance.GetScheduleNameByChrID(chrID);
            }
            else
            {
                tContainer[UIs.HPText].TextMeshProUGUI.SetText(character.GetStatValueZstring(CharacterPropertyType.HP));
                tContainer[UIs.MPText].TextMeshProUGUI.SetText(character.GetStatValueZstring(CharacterPropertyType.MP));
            }

            // Only the dispatch/schedule pair or the HP/MP pair is visible, matching the fields
            // filled above.
            tContainer[UIs.ChrDispatch].Active = ShowWorkStatus;
            tContainer[UIs.ChrSchedule].Active = ShowWorkStatus;
            tContainer[UIs.ChrHP].Active = !ShowWorkStatus;
            tContainer[UIs.ChrMP].Active = !ShowWorkStatus;

            // 显示额外信息
            tContainer[UIs.ExtraText].TextMeshProUGUI.SetText(ExtraTextFunc(chrID));

            // 选中项
            tContainer.Toggle.onValueChanged.RemoveAllListeners();
            // Rows left locked by an earlier limit are made interactable again. Listeners are
            // removed before isOn is cleared, so that clearing a row does not call OnChrSelected
            // against the new selection set.
            tContainer.Toggle.interactable = true;
            tContainer.Toggle.isOn = false;
            tContainer.SetToggleOnValueChanged(isOn => OnChrSelected(index, isOn));

            tContainer.Active = true;
        }
    }
}
