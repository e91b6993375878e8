/*
 * Drives the panel for a mining building (stope). On Show, it looks up stope data by the building
 * ID passed as the first argument, fills worker rows, ore stock, prospecting progress and the
 * auto-schedule settings, then subscribes to stope events; each event handler refreshes one row or
 * text only when its building ID matches. While the panel is open, Update refreshes speeds and
 * counts about once per second, writing a text only when its cached value has changed. A worker's
 * change button opens a shared operation panel and records that character, and the rest, prospect
 * and item buttons then act on it. Pooled collections taken in Init go back in UnInit, and Hide
 * removes every listener added in Show.
 */
using System;
using System.Collections.Generic;
using Custom;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelStope : PanelBase
{
    /// <summary>
    /// Ore rows and operation buttons are built once here from game data, not per stope;
    /// InitOreList must run before any Show, because UpdatePanelContent indexes the harvest lists
    /// it fills.
    /// </summary>
    public override void Init(params object[] args)
    {
        mOreCountTextMap = DictionaryPool<string, TextMeshProUGUI>.Get();
        mWorkerStateText = DictionaryPool<int, TextMeshProUGUI>.Get();
        mLastHarvestSpeedList = ListPool<float>.Get();
        mHarvestTextList = ListPool<TextMeshProUGUI>.Get();
        mWorkerItemTransformMap = DictionaryPool<int, Transform>.Get();
        mAutoOreOperationList = mContainer["AutoOreOperationList"].ItemList;
        mAutoOreOperationList.Init();
        mWorkerInfoList = mContainer["WorkerInfoList"].ItemList;
        mWorkerInfoList.Init();
        mOreList = mContainer["OreList"].ItemList;
        mOreList.Init();
        mOperationList = mContainer["OreOperationList"].ItemList;
        mOperationList.Init();
        mProspectorProgressText = mContainer["Progress"]["Text"].TextMeshProUGUI;
        mProspectorSpeedText = mContainer["ProspectRate"]["Text"].TextMeshProUGUI;
        mProspectorCountText = mContainer["ProspectorCount"]["Text"].TextMeshProUGUI;
        mMinerCountText = mContainer["MinerCount"]["Text"].TextMeshProUGUI;
        var panleRoot = mContainer["OperationPanel"];
        mOperationTitle = panleRoot["Title"].TextMeshProUGUI;
        mOperationAnimator = panleRoot.GetComponent<Animator>();
        AnimShowID = Animator.StringToHash("Show");
        AnimHideID = Animator.StringToHash("Hide");
        mContainer["DispatchBtn"].SetButtonOnClick(OnDispatchBtn);
        mBlocker = mContainer["Blocker"].transform.gameObject;
        mBlocker.GetComponent<Button>().onClick.AddListener(OnBlocker);
        InitOperationPanel();
        InitOreList();
    }

    /// <summary>
    /// Returns the five pooled collections taken in Init; the panel must not touch them after this
    /// without another Init.
    /// </summary>
    public override void UnInit()
    {
        DictionaryPool<string, TextMeshProUGUI>.Recycle(mOreCountTextMap);
        DictionaryPool<int, TextMeshProUGUI>.Recycle(mWorkerStateText);
        ListPool<float>.Recycle(mLastHarvestSpeedList);
        ListPool<TextMeshProUGUI>.Recycle(mHarvestTextList);
        DictionaryPool<int, Transform>.Recycle(mWorkerItemTransformMap);
    }

    /// <summary>
    /// args[0] must be an int building ID; the update calls run after mStopeData is set, since each
    /// one reads it.
    /// </summary>
    public override void Show(params object[] args)
    {
        mBuildingID = (int)args[0];
        mStopeData = SingletonMonoBehaviour<StopeModel>.Instance.GetStopeData(mBuildingID);
        mContainer["PanelBuildingRoot"].GetComponent<PanelBuildingRoot>()
            .Init(this, mStopeData.ID, ContentRootNames, ContentRootTransNames);
        UpdateOreList();
        UpdateWorkerInfoList();
        UpdateProspectorProgress();
        UpdatePanelContent();
        UpdateWorkerAmount();
        UpdateAutoConfig();
        // Each delegate added here is removed by the same method group in Hide; UpdateChrDispatch
        // shares the worker-info handler.
        EventDispatcher.AddListener<int, int>("Stope.UpdateWorkerInfo", OnUpdateWorkerInfo);
        EventDispatcher.AddListener<int>("Stope.InitWorkerItem", InitWorkerItem);
        EventDispatcher.AddListener<int, int>("Stope.RemoveWorkerItem", RemoveWorkerItem);
        EventDispatcher.AddListener<int, int>("UpdateChrDispatch", OnUpdateWorkerInfo);
        EventDispatcher.AddListener<int>("Stope.UpdateProspectorProgress", OnUpdateProspectorProgress);
        EventDispatcher.AddListener<int, string>("Stope.UpdateDiscoveredOreInfo", OnUpdateDiscoveredOreInfo);
    }

    public override void Refresh(params object[] args)
    {
        
    }

    public override void Hide()
    {
        // mOperationChrID goes back to -1 so the next OnChangeBtn rewrites the title even for the
        // character chosen last time.
        mWorkerItemTransformMap.Clear();
        mStopeData = null;
        mOperationChrID = -1;
        mContainer["PanelBuildingRoot"].GetComponent<PanelBuildingRoot>().UnInit();
        EventDispatcher.RemoveListener<int, int>("Stope.UpdateWorkerInfo", OnUpdateWorkerInfo);
        EventDispatcher.RemoveListener<int>("Stope.InitWorkerItem", InitWorkerItem);
        EventDispatcher.RemoveListener<int, int>("Stope.RemoveWorkerItem", RemoveWorkerItem);
        EventDispatcher.RemoveListener<int, int>("UpdateChrDispatch", OnUpdateWorkerInfo);
        EventDispatcher.RemoveListener<int>("Stope.UpdateProspectorProgress", OnUpdateProspectorProgress);
        EventDispatcher.RemoveListener<int, string>("Stope.UpdateDiscoveredOreInfo", OnUpdateDiscoveredOreInfo);
    }

    #region Event

    /// <summary>
    /// Events carry a building ID, so updates for other stopes are ignored; chrIDs without a row
    /// are skipped in UpdateWorkerInfo.
    /// </summary>
    private void OnUpdateWorkerInfo(int buildingID, int chrID)
    {
        if (mStopeData.ID == buildingID)
        {
            UpdateWorkerInfo(chrID);
        }
    }

    private void OnUpdateProspectorProgress(int buildingID)
    {
        if (mStopeData.ID == buildingID)
        {
            UpdateProspectorProgress();
        }
    }

    private void OnUpdateDiscoveredOreInfo(int buildingID, string key)
    {
        if (mStopeData.ID == buildingID)
        {
            UpdateDiscoveredOreInfo(key);
        }
    }

    #endregion

    /// <summary>
    /// Accumulates frame time and refreshes when it reaches one second, then resets to 0 and drops
    /// the excess; for example, three frames of 0.4 s reach 1.2 and refresh, losing 0.2.
    /// </summary>
    private void Update()
    {
        if (isOpen)
        {
            ElapsedTime += Time.deltaTime;
            if (ElapsedTime >= 1f)
            {
                ElapsedTime = 0;
                UpdatePanelContent();
            }
        }
    }

    #region WorkerInfoList

    /// <summary>
    /// Clears the old rows and builds one per WorkerMap key; the dictionary entries for a rebuilt
    /// chrID are overwritten by InitWorkerItem.
    /// </summary>
    private void UpdateWorkerInfoList()
    {
        mWorkerInfoList.Clear();
        foreach (var worker in mStopeData.WorkerMap)
        {
            InitWorkerItem(worker.Key);
        }
    }

    /// <summary>
    /// Also subscribed to Stope.InitWorkerItem, so it rejects IDs not in the current stope's
    /// WorkerMap before creating a row.
    /// </summary>
    public void InitWorkerItem(int chrID)
    {
        if (!mStopeData.WorkerMap.ContainsKey(chrID))
        {
            return;
        }

        var chr = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(chrID);
        TransformContainer itemRoot = mContainer[mWorkerInfoList.InstantiateItem()];
        // Status text and row transform are keyed by chrID so that later events can update or
        // remove this row without searching the list.
        mWorkerStateText[chrID] = itemRoot["Status"].TextMeshProUGUI;
        mWorkerItemTransformMap[chrID] = itemRoot.transform;
        itemRoot["Name"].TextMeshProUGUI.text = chr.GetName();
        itemRoot["NameBtn"].SetButtonOnClick(() =>
        {
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.CharacterDetail, chr);
        });
        // The lambda captures the chrID parameter, so each row's button opens the operation panel
        // for its own character.
        itemRoot["ChangeBtn"].SetButtonOnClick(() =>
        {
            OnChangeBtn(chrID);
        });
        UpdateWorkerInfo(chrID);
    }

    /// <summary>
    /// Unlike the other handlers, this one compares against mBuildingID, the ID passed to Show; it
    /// expects chrID to have a row, because it indexes the map directly.
    /// </summary>
    private void RemoveWorkerItem(int buildingID, int chrID)
    {
        if (buildingID == mBuildingID)
        {
            mWorkerInfoList.RemoveItem(mWorkerItemTransformMap[chrID]);
            mWorkerStateText.Remove(chrID);
            mWorkerItemTransformMap.Remove(chrID);
            // If the operation panel is open when a worker row disappears, it is hidden the same
            // way the blocker click would hide it.
            if (mBlocker.activeSelf)
            {
                OnBlocker();
            }
        }
    }

    /// <summary>
    /// The status shown comes from StopeModel.GetDispatchName for this building and character.
    /// </summary>
    private void UpdateWorkerInfo(int chrID)
    {
        if (mWorkerStateText.TryGetValue(chrID, out TextMeshProUGUI stateText))
        {
            string workingState = SingletonMonoBehaviour<StopeModel>.Instance.GetDispatchName(mBuildingID, chrID);
            stateText.text = workingState;
        }
    }

    #endregion

    #region OperationPanel

    /// <summary>
    /// Adds one button per item ID across all products, each calling OnOperationBtn with that item
    /// ID; the prospect button passes StopeModel.ProspectID instead.
    /// </summary>
    private void InitOperationPanel()
    {
        mContainer["RestBtn"].SetButtonOnClick(OnRestBtn);
        mContainer["ProspectBtn"].SetButtonOnClick(() =>
        {
            OnOperationBtn(StopeModel.ProspectID);
        });

        foreach (var product in SingletonMonoBehaviour<StopeModel>.Instance.mGameData.ProductTable)
        {
            var itemInfoArray = product.ItemInfoIDTable;
            foreach (var itemID in itemInfoArray)
            {
                var go = mOperationList.InstantiateItem();
                var itemRoot = mContainer[go];
                var itemName = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(itemID).GetName();
                itemRoot["Text"].TextMeshProUGUI.text =
                    Singleton<LocalizationManager>.Instance.Format(ConstText.StopeOperationText, itemName);
                itemRoot.SetButtonOnClick(() => { OnOperationBtn(itemID); });
            }
        }
    }

    /// <summary>
    /// The title is formatted only when the selected character changes; the show trigger and the
    /// blocker run on every click, and the blocker stays active until OnBlocker.
    /// </summary>
    private void OnChangeBtn(int chrID)
    {
        if (mOperationChrID != chrID)
        {
            mOperationChrID = chrID;
            string name = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(chrID).GetName();
            mOperationTitle.text = Singleton<LocalizationManager>.Instance.Format(ConstText.StopeOperationTitle, name);
        }

        mOperationAnimator.SetTrigger(AnimShowID);
        mBlocker.SetActive(true);
    }

    /// <summary>
    /// Acts on mOperationChrID, so it relies on OnChangeBtn having picked a character first.
    /// </summary>
    private void OnRestBtn()
    {
        SingletonMonoBehaviour<StopeModel>.Instance.UnScheduleChr(mStopeData.ID, mOperationChrID);
    }

    /// <summary>
    /// Changes the selected character's job to the given prospect or item ID, then hides the
    /// operation panel.
    /// </summary>
    private void OnOperationBtn(string targetJobObjectID)
    {
        mStopeData.ChangeJob(mOperationChrID, targetJobObjectID);
        OnBlocker();
    }

    #endregion

    /// <summary>
    /// Formats the stope's floor and prospect progress into the localized progress text.
    /// </summary>
    private void UpdateProspectorProgress()
    {
        using (Zstring.Block())
        {
            mProspectorProgressText.text =
                Singleton<LocalizationManager>.Instance.Format(ConstText.ProspectingProgress,
                    (Zstring)mStopeData.Floor, (Zstring)mStopeData.ProspectProgress);
        }
    }

    #region OreList

    /// <summary>
    /// Speeds are GetGainPerMin times 120, rounded to two decimals; for example, 0.0125 gives 1.5.
    /// Each text is written only when its value differs from the cached one, and the -1 start
    /// values make the first pass write.
    /// </summary>
    private void UpdatePanelContent()
    {
        float prospectorSpeed = (float)Math.Round(
            SingletonMonoBehaviour<StopeModel>.Instance.GetGainPerMin(mStopeData.JobDataMap[StopeModel.ProspectID]) *
            120f, 2);
        if (mLastProspectorSpeed != prospectorSpeed)
        {
            mLastProspectorSpeed = prospectorSpeed;
            mProspectorSpeedText.text = prospectorSpeed.ToString();
        }

        int prospectorCount = mStopeData.GetProspectorCount();
        if (prospectorCount != mLastProspectorCount)
        {
            mLastProspectorCount = prospectorCount;
            mProspectorCountText.text = prospectorCount.ToString();
        }

        int minerCount = mStopeData.GetMinerCount();
        if (minerCount != mLastMinerCount)
        {
            mLastMinerCount = minerCount;
            mMinerCountText.text = minerCount.ToString();
        }

        // j counts only the non-prospect jobs, so it assumes JobDataMap lists them in the same
        // order and number as the items that InitOreList added from ProductTable.
        int j = 0;
        foreach (var jobData in mStopeData.JobDataMap)
        {
            if (!jobData.Key.Equals(StopeModel.ProspectID))
            {
                var harvestSpeed = (float)Math.Round(
                    SingletonMonoBehaviour<StopeModel>.Instance.GetGainPerMin(jobData.Value) * 120f, 2);
                if (harvestSpeed != mLastHarvestSpeedList[j])
                {
                    mLastHarvestSpeedList[j] = harvestSpeed;
                    mHarvestTextList[j].text = harvestSpeed.ToString("f2");
                }

                j++;
            }
        }
    }

    /// <summary>
    /// mLastHarvestSpeedList and mHarvestTextList grow in step, so index j refers to the same item
    /// in both; starting each speed at -1 makes the first rounded value differ.
    /// </summary>
    private void InitOreList()
    {
        foreach (var product in SingletonMonoBehaviour<StopeModel>.Instance.mGameData.ProductTable)
        {
            var itemInfoArray = product.ItemInfoIDTable;
            foreach (var itemID in itemInfoArray)
            {
                var go = mOreList.InstantiateItem();
                var itemRoot = mContainer[go];
                var info = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(itemID);
                itemRoot["Name"].TextMeshProUGUI.text = info.GetName();
                mOreCountTextMap[itemID] = itemRoot["Count"].TextMeshProUGUI;
                mLastHarvestSpeedList.Add(-1);
                mHarvestTextList.Add(itemRoot["Speed"].TextMeshProUGUI);
            }
        }
    }

    /// <summary>
    /// Writes the stock for every non-prospect job; each job key must be an item ID that
    /// InitOreList registered in mOreCountTextMap.
    /// </summary>
    private void UpdateOreList()
    {
        foreach (var jobData in mStopeData.JobDataMap)
        {
            if (!jobData.Key.Equals(StopeModel.ProspectID))
            {
                mOreCountTextMap[jobData.Key].text = jobData.Value.ProductData.Stock.ToString();
            }
        }
    }

    /// <summary>
    /// Refreshes one ore's stock after an event; the prospect key has no count text and is skipped.
    /// </summary>
    private void UpdateDiscoveredOreInfo(string key)
    {
        if (!key.Equals(StopeModel.ProspectID))
        {
            mOreCountTextMap[key].text = mStopeData.JobDataMap[key].ProductData.Stock.ToString();
        }
    }

    #endregion

    /// <summary>
    /// Stops with a system record when durability is 0; otherwise it opens character selection with
    /// callbacks that schedule the chosen characters, label them, and sort them.
    /// </summary>
    private void OnDispatchBtn()
    {
        var buildingInfo = SingletonMonoBehaviour<BuildingModel>.Instance.GetBuildingDataByID(mStopeData.ID);
        // 完成度为0时不可打开
        if (buildingInfo.Durability == 0)
        {
            string msg = Singleton<LocalizationManager>.Instance.GetText(ConstText.BuildingNeedFix);
            SingletonMonoBehaviour<RecordModel>.Instance.AddRecord(RecordType.System, msg, "");
            return;
        }
        
        // Schedules each selected character at this stope, then broadcasts once so the building
        // item refreshes.
        Action<List<int>> onSure = chrIDList =>
        {
            foreach (var chrID in chrIDList)
            {
                SingletonMonoBehaviour<StopeModel>.Instance.ScheduleChr(mStopeData.ID, chrID);
            }

            EventDispatcher.Broadcast<int>("Building.UpdateBuildingItem", mStopeData.ID);
        };

        // Returns the ban text for characters whose mining skill is forbidden. Otherwise it
        // formats skill info 0's name, the mining level and a suffix chosen by LikeSkillFlag: 0
        // gives empty, 1 gives the favor text, and any other value gives the hate text.
        Func<int, string> getFlagText = chrID =>
        {
            Character chr = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(chrID);
            SkillInfo skillInfo = SingletonMonoBehaviour<SkillModel>.Instance.GetSkillInfoByID(0);
            string name = skillInfo.GetName();
            SkillData skillData = chr.GetSkillData(SkillType.Mining);
            using (Zstring.Block())
            {
                // 禁工
                if (skillData.Forbidden)
                {
                    return Singleton<LocalizationManager>.Instance.GetText(ConstText.BanWork);
                }
                else
                {
                    string format = Singleton<LocalizationManager>.Instance.GetText(ConstText.SelectChrFlag_Skill);
                    int flag = chr.LikeSkillFlag(SkillType.Mining);
                    if (flag == 0)
                    {
                        return (string)Zstring.Format(format, (Zstring)name, (Zstring)skillData.Level,
                            (Zstring)string.Empty);
                    }
                    else if (flag == 1)
                    {
                        return (string)Zstring.Format(format, (Zstring)name, (Zstring)skillData.Level,
                            (Zstring)Singleton<LocalizationManager>.Instance.GetText(ConstText.FavorText));
                    }
                    else
                    {
                        return
                            (string)Zstring.Format(format, (Zstring)name, (Zstring)skillData.Level,
                                (Zstring)Singleton<LocalizationManager>.Instance.GetText(ConstText.HateText));
                    }
                }
            }
        };

        // Compares the second character's level against the first, so the sort is descending; for
        // example, levels 3 and 5 put the level-5 character first.
        Comparison<int> sortFunc = (chrID1, chrID2) =>
        {
            var (chr1, chr2) = (SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(chrID1),
                SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(chrID2));
            var levelA = chr1.GetSkillData(SkillType.Mining);

            return chr2.GetSkillData(SkillType.Mining).Level.CompareTo(levelA.Level);
        };

        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectCharacter, int.MaxValue, onSure,
            getFlagText, sortFunc, true);
    }

    #region OtherBtn

    /// <summary>
    /// Hides the operation panel and the blocker; it is also called after an operation is chosen
    /// and when a worker row is removed.
    /// </summary>
    private void OnBlocker()
    {
        mOperationAnimator.SetTrigger(AnimHideID);
        mBlocker.SetActive(false);
    }

    /// <summary>
    /// Only an event with a true value writes, so the false event from either auto toggle leaves
    /// AutoSchedule unchanged.
    /// </summary>
    private void OnAutoOnToggle(bool isOn)
    {
        if (isOn)
        {
            SingletonMonoBehaviour<StopeModel>.Instance.mUserData.AutoSchedule = true;
        }
    }

    private void OnAutoOffToggle(bool isOn)
    {
        if (isOn)
        {
            SingletonMonoBehaviour<StopeModel>.Instance.mUserData.AutoSchedule = false;
        }
    }

    /// <summary>
    /// Reads the worker capacity from the technology value and truncates it to an int for display.
    /// </summary>
    private void UpdateWorkerAmount()
    {
        // 工作位最大容纳的数目
        int workerAmount = (int)SingletonMonoBehaviour<TechnologyModel>.Instance.GetValue("stope_workercount");
        mContainer["WorkerAmountText"].TextMeshProUGUI.SetText(workerAmount.ToString());
    }

    /// <summary>
    /// Handlers are set to null before isOn is assigned and attached again afterwards, so loading
    /// the saved state does not write back into user data.
    /// </summary>
    private void UpdateAutoConfig()
    {
        var stopeModel = SingletonMonoBehaviour<StopeModel>.Instance;
        mContainer[UIs.AutoOnToggle].SetToggleOnValueChanged(null);
        mContainer[UIs.AutoOffToggle].SetToggleOnValueChanged(null);
        if (stopeModel.mUserData.AutoSchedule)
        {
            mContainer[UIs.AutoOnToggle].Toggle.isOn = true;
        }
        else
        {
            mContainer[UIs.AutoOffToggle].Toggle.isOn = true;
        }

        mContainer[UIs.AutoOnToggle].SetToggleOnValueChanged(OnAutoOnToggle);
        mContainer[UIs.AutoOffToggle].SetToggleOnValueChanged(OnAutoOffToggle);
        // The list is rebuilt on each Show; entry 0 of OperationList is labelled as prospecting,
        // and every later entry is labelled with its item name without color tags.
        mAutoOreOperationList.Clear();
        for (int i = 0; i < stopeModel.mGameData.OperationList.Length; i++)
        {
            // The for variable is shared by all iterations, so each toggle's lambda captures this
            // copy to store its own index.
            int index = i;
            string itemID = stopeModel.mGameData.OperationList[i];
            TransformContainer itemRoot = mContainer[mAutoOreOperationList.InstantiateItem(-1, true)];
            if (i == 0)
            {
                itemRoot["Text"].TextMeshProUGUI.text = Singleton<LocalizationManager>.Instance.GetText(ConstText.StopeProspect);
            }
            else
            {
                string itemName = Util.GetColorlessText(SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(itemID).GetName());
                itemRoot["Text"].TextMeshProUGUI.text =
                    Singleton<LocalizationManager>.Instance.Format(ConstText.StopeOperationText, itemName);
            }
            itemRoot.SetToggleOnValueChanged(null);
            // AutoOperationList holds positions in OperationList, not item IDs.
            if (stopeModel.mUserData.AutoOperationList.Contains(i))
            {
                itemRoot.Toggle.isOn = true;
            }
            else
            {
                itemRoot.Toggle.isOn = false;
            }

            // Adds the index only when absent and removes it only when present, so the list never
            // holds duplicates.
            itemRoot.SetToggleOnValueChanged((isOn) =>
            {
                var model = SingletonMonoBehaviour<StopeModel>.Instance;
                if (isOn)
                {
                    if (!model.mUserData.AutoOperationList.Contains(index))
                    {
                        model.mUserData.AutoOperationList.Add(index);
                    }
                }
                else
                {
                    if (model.mUserData.AutoOperationList.Contains(index))
                    {
                        model.mUserData.AutoOperationList.Remove(index);
                    }
                }
            });
        }
    }

    #endregion

    private ItemList mWorkerInfoList;

    private ItemList mOreList;

    private ItemList mOperationList;
    private TextMeshProUGUI mProspectorProgressText;
    private TextMeshProUGUI mProspectorSpeedText;
    private TextMeshProUGUI mProspectorCountText;
    private TextMeshProUGUI mMinerCountText;

    private TextMeshProUGUI mOperationTitle;

    /// <summary>
    /// Parallel to mLastHarvestSpeedList: one speed text per item created in InitOreList, in
    /// ProductTable order.
    /// </summary>
    private List<TextMeshProUGUI> mHarvestTextList;

    /// <summary>
    /// Paired by index with ContentRootTransNames and passed together to PanelBuildingRoot.Init.
    /// </summary>
    private string[] ContentRootNames = { "介绍", "采矿" };

    private string[] ContentRootTransNames = { "SummaryRoot", "MainRoot" };

    /// <summary>
    /// Maps an item ID to the stock text in its ore row.
    /// </summary>
    private Dictionary<string, TextMeshProUGUI> mOreCountTextMap;

    private Dictionary<int, TextMeshProUGUI> mWorkerStateText;

    // worker Item键值对 
    private Dictionary<int, Transform> mWorkerItemTransformMap;

    private GameObject mBlocker;
    private Animator mOperationAnimator;

    private StopeData mStopeData;

    /// <summary>
    /// Last written speed per ore row; -1 until the first refresh.
    /// </summary>
    private List<float> mLastHarvestSpeedList;

    private int mBuildingID;

    /// <summary>
    /// Character the operation panel currently acts on; -1 when none has been chosen since the last
    /// Hide.
    /// </summary>
    private int mOperationChrID = -1;

    private int mLastProspectorCount = -1;
    private int mLastMinerCount = -1;

    private float mLastProspectorSpeed = -1f;

    /// <summary>
    /// Seconds accumulated toward the next once-per-second refresh in Update.
    /// </summary>
    private float ElapsedTime = 0;

    private int AnimShowID;
    private int AnimHideID;
    private ItemList mAutoOreOperationList;

    /// <summary>
    /// Container keys of the two auto-schedule toggles.
    /// </summary>
    private static class UIs
    {
        public const string AutoOffToggle = "AutoOffToggle";
        public const string AutoOnToggle = "AutoOnToggle";
    }
}
