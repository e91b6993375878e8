/*
 * Drives a farm building's panel, which has a list of dispatched characters, a list of fields and
 * a detail area for the selected field. Show loads the farm's data by building ID from FarmModel,
 * builds both lists and subscribes to farm events. Hide returns the pooled row maps and removes
 * the same subscriptions, so the two must stay paired. Event handlers drop events for other
 * buildings, then refresh single rows or the detail area. The selected field, held in mFieldData,
 * is shared by the detail view, planting and crop removal, and several refresh methods assume it
 * has been set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PanelFarm : PanelBase
{
    /// <summary>
    /// Display names handed to PanelBuildingRoot.Init together with ContentRootTransNames. The two
    /// arrays pair by index, so they must keep the same length and order.
    /// </summary>
    string[] ContentRootNames = { "介绍", "种植" };
    string[] ContentRootTransNames = { "SummaryRoot", "MainRoot" };

    ItemList mFieldList;
    ItemList mChrList;
    Slider mProgressSlider;
    Image mProgressSliderFill;

    TMPro.TextMeshProUGUI mFarmingText;
    TMPro.TextMeshProUGUI mHarvestText;
    TMPro.TextMeshProUGUI mEventText;
    TMPro.TextMeshProUGUI mCharacterText;
    TMPro.TextMeshProUGUI mStatusText;

    FarmData mFarmData;
    /// <summary>
    /// Maps a character ID to its row in mChrList so status updates and removals can find it. Taken
    /// from a pool in Show and returned in Hide.
    /// </summary>
    Dictionary<int, Transform> mChrItemMap;
    /// <summary>
    /// Maps a field ID to the toggle of its row and is filled by UpdateFieldList. It is pooled like
    /// mChrItemMap.
    /// </summary>
    Dictionary<int, Toggle> mFieldItemMap;
    /// <summary>
    /// The currently selected field. It stays null until the first row's toggle fires, and Hide
    /// clears it so the next Show selects the first row again.
    /// </summary>
    FieldData mFieldData;
    int mBuildingID;

    /// <summary>
    /// Binds the three buttons and caches the text, slider and list references that the update
    /// methods write to. Both ItemLists are initialised here, while their rows are rebuilt on every
    /// Show.
    /// </summary>
    public override void Init(params object[] args)
    {
        mContainer["DispatchBtn"].SetButtonOnClick(OnDispatchBtn);
        mContainer["FarmBtn"].SetButtonOnClick(OnFarmBtn);
        mContainer["RemoveCropBtn"].SetButtonOnClick(OnRemoveCropBtn);

        mFarmingText = mContainer["Farming"]["Value"].TextMeshProUGUI;
        mHarvestText = mContainer["Harvest"]["Current"].TextMeshProUGUI;
        mEventText = mContainer["Event"]["Value"].TextMeshProUGUI;
        mCharacterText = mContainer["Character"]["Value"].TextMeshProUGUI;
        mStatusText = mContainer["CropStatus"]["Value"].TextMeshProUGUI;

        mProgressSlider = mContainer["ProgressSlider"].Slider;
        mProgressSliderFill = mContainer["ProgressSlider"]["Fill"].Image;

        mFieldList = mContainer["FieldList"].ItemList;
        mFieldList.Init();

        mChrList = mContainer["ChrList"].ItemList;
        mChrList.Init();
    }

    public override void UnInit() { }

    public override void Show(params object[] args)
    {
        // The pooled maps must exist before the lists are built, because ShowChrList and
        // UpdateFieldList write into them.
        mChrItemMap = DictionaryPool<int, Transform>.Get();
        mFieldItemMap = DictionaryPool<int, Toggle>.Get();

        // args[0] must be the boxed int building ID; any other first argument makes this cast
        // throw.
        mBuildingID = (int)args[0];
        mFarmData = FarmModel.Instance.GetFarmData(mBuildingID);

        mContainer["PanelBuildingRoot"].GetComponent<PanelBuildingRoot>().Init(this, mBuildingID, ContentRootNames, ContentRootTransNames);
        ShowChrList(mBuildingID);
        UpdateFieldList();

        // Each AddListener here has a matching RemoveListener in Hide. Adding one without the
        // other leaves a handler subscribed after the panel closes, or doubles it on the next
        // Show.
        EventDispatcher.AddListener<int, FieldData>("Farm.UpdateField", OnUpdateField);
        EventDispatcher.AddListener<int, FieldData>("Farm.UpdateFieldInfo", OnUpdateFieldInfo);
        EventDispatcher.AddListener<int, FieldData>("Farm.UpdateFieldStatus", OnUpdateFieldStatus);
        EventDispatcher.AddListener<int>("Farm.UpdateChrList", ShowChrList);
        EventDispatcher.AddListener<int>("Farm.AddChr", InitChrItem);


        EventDispatcher.AddListener<int, int>("Farm.UpdateChrItem", OnUpdateChrItem);
        EventDispatcher.AddListener<int, int>("Farm.UpdateHarvest", OnUpdateHarvest);
        EventDispatcher.AddListener<int, int>("Farm.UpdateProgress", OnUpdateGrowProgress);

        // A second event name routes to the same row-status handler as Farm.UpdateChrItem.
        EventDispatcher.AddListener<int, int>("UpdateChrDispatch", OnUpdateChrItem);
        EventDispatcher.AddListener<int, int>("Farm.RemoveChrItem", RemoveChrItem);

        EventDispatcher.AddListener<int>("Farm.UpdateFieldList", OnUpdateFieldList);
    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {
        // Returns the maps to the pool, so the panel must not use them again until Show takes new
        // ones.
        DictionaryPool<int, Transform>.Recycle(mChrItemMap);
        DictionaryPool<int, Toggle>.Recycle(mFieldItemMap);

        mFarmData = null;
        mFieldData = null;

        EventDispatcher.RemoveListener<int, FieldData>("Farm.UpdateField", OnUpdateField);
        EventDispatcher.RemoveListener<int, FieldData>("Farm.UpdateFieldInfo", OnUpdateFieldInfo);
        EventDispatcher.RemoveListener<int, FieldData>("Farm.UpdateFieldStatus", OnUpdateFieldStatus);
        EventDispatcher.RemoveListener<int>("Farm.UpdateChrList", ShowChrList);
        EventDispatcher.RemoveListener<int>("Farm.AddChr", InitChrItem);
        EventDispatcher.RemoveListener<int, int>("Farm.UpdateChrItem", OnUpdateChrItem);
        EventDispatcher.RemoveListener<int, int>("Farm.UpdateHarvest", OnUpdateHarvest);
        EventDispatcher.RemoveListener<int, int>("Farm.UpdateProgress", OnUpdateGrowProgress);

        EventDispatcher.RemoveListener<int, int>("UpdateChrDispatch", OnUpdateChrItem);
        EventDispatcher.RemoveListener<int, int>("Farm.RemoveChrItem", RemoveChrItem);

        EventDispatcher.RemoveListener<int>("Farm.UpdateFieldList", OnUpdateFieldList);

        mContainer["PanelBuildingRoot"].GetComponent<PanelBuildingRoot>().UnInit();
    }

    /// <summary>
    /// Each On* handler below forwards only when the event's building ID matches the shown farm,
    /// which lets events for other buildings pass through untouched. They dereference mFarmData, so
    /// they rely on Show having run.
    /// </summary>
    void OnUpdateField(int buildingID, FieldData fieldData)
    {
        if (mFarmData.ID == buildingID)
        {
            UpdateField(fieldData);
        }
    }

    void OnUpdateFieldInfo(int buildingID, FieldData fieldData)
    {
        if (mFarmData.ID == buildingID)
        {
            UpdateFieldInfo(fieldData);
        }
    }

    void OnUpdateFieldStatus(int buildingID, FieldData fieldData)
    {
        if (mFarmData.ID == buildingID)
        {
            UpdateFieldStatus(fieldData);
        }
    }

    void OnUpdateChrItem(int buildingID, int chrID)
    {
        if (mFarmData.ID == buildingID)
        {
            UpdateChrItem(chrID);
        }
    }

    void OnUpdateHarvest(int buildingID, int fieldID)
    {
        if (mFarmData.ID == buildingID)
        {
            UpdateHarvest(fieldID);
        }
    }

    void OnUpdateGrowProgress(int buildingID, int fieldID)
    {
        if (mFarmData.ID == buildingID)
        {
            UpdateGrowProgress(fieldID);
        }
    }

    void OnUpdateFieldList(int buildingID)
    {
        if (buildingID == mFarmData.ID)
        {
            UpdateFieldList();
        }
    }

    #region 成员面板
    public void ShowChrList(int buildingID)
    {
        if (buildingID == mFarmData.ID)
        {
            // Clears the existing rows, then builds one row per entry of DispatchedChrMap, keyed
            // by character ID.
            mChrList.Clear(true);

            foreach (var dispatchChrPair in mFarmData.DispatchedChrMap)
            {
                InitChrItem(dispatchChrPair.Key);
            }
        }
    }

    /// <summary>
    /// Creates one row for a character, records its transform in mChrItemMap under the character
    /// ID, then fills in the name and current dispatch status. The rest button unschedules that
    /// character from this farm, and the detail button opens the character detail panel.
    /// </summary>
    public void InitChrItem(int chrID)
    {
        TransformContainer chrItem = mContainer[mChrList.InstantiateItem(-1)];
        Character character = CharacterModel.Instance.GetChrByID(chrID);

        mChrItemMap[chrID] = chrItem.transform;

        chrItem["Name"]["Text"].TextMeshProUGUI.text = character.GetName();
        // Must follow the map write above, because UpdateChrItem finds the row through
        // mChrItemMap.
        UpdateChrItem(chrID);

        chrItem["RestBtn"].SetButtonOnClick(() => OnResetBtn(chrID));
        chrItem["DetailBtn"].SetButtonOnClick(() => UIManager.Instance.OpenUnique(PanelEnum.CharacterDetail, character));
    }

    void RemoveChrItem(int buildingID, int chrID)
    {
        // Characters with no row are ignored, so a repeated removal does nothing.
        if (buildingID == mBuildingID && mChrItemMap.TryGetValue(chrID, out var chrObject))
        {
            mChrList.RemoveItem(mChrItemMap[chrID]);
            mChrItemMap.Remove(chrID);
        }
    }

    public void OnResetBtn(int chrID)
    {
        FarmModel.Instance.UnScheduleChr(mFarmData.ID, chrID);
    }

    public void UpdateChrItem(int chrID)
    {
        // Characters without a row in this panel are skipped, so status updates for them have no
        // effect here.
        if (mChrItemMap.TryGetValue(chrID, out var chrTrans))
        {
            mContainer[chrTrans]["Status"].TextMeshProUGUI.text = FarmModel.Instance.GetDispatchName(mBuildingID, chrID);
        }
    }

    public void OnDispatchBtn()
    {
        // Dispatching is allowed only while FarmModel reports a positive PendingCount. Otherwise a
        // system record with the CannotDispatch text is added and no picker opens.
        if (FarmModel.Instance.PendingCount > 0)
        {
            System.Action<List<int>> onSelected = (chrIDList) =>
            {
                // A building with zero durability schedules nobody. A system record asking for
                // repair is added instead, and the building item is not refreshed.
                if (BuildingModel.Instance.GetBuildingDataByID(mFarmData.ID).Durability == 0)
                {
                    string text = Singleton<LocalizationManager>.Instance.GetText(ConstText.BuildingNeedFix);
                    RecordModel.Instance.AddRecord(RecordType.System, text, string.Empty);
                    return;
                }

                // The model's "Farm.UpdateChrList" rebuilds the rows with each character it schedules.
                foreach (int chrID in chrIDList)
                {
                    FarmModel.Instance.ScheduleChr(mFarmData.ID, chrID);
                }

                // Broadcast after scheduling so that the building's list item reflects the new
                // assignments.
                EventDispatcher.Broadcast("Building.UpdateBuildingItem", mBuildingID);
            };

            // Builds the note shown for each candidate in the picker: the farming skill name and
            // level, plus a suffix chosen by LikeSkillFlag (0 gives none, 1 gives the favour text,
            // any other value gives the hate text). If farming is forbidden for the character, the
            // ban text is shown instead.
            System.Func<int, string> getChrFlag = (chrID) =>
            {
                Character character = CharacterModel.Instance.GetChrByID(chrID);
                SkillInfo info = SkillModel.Instance.GetSkillInfoByID(1);
                string skillName = Singleton<LocalizationManager>.Instance.GetText(info.NameID);
                SkillData skillData = character.GetSkillData(SkillType.Farming);

                using (Zstring.Block())
                {
                    if (skillData.Forbidden == false)
                    {
                        int like = character.LikeSkillFlag(SkillType.Farming);

                        if (like == 0)
                        {
                            return Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.SelectChrFlag_Skill), info.GetName(), skillData.Level, string.Empty);
                        }
                        else if (like == 1)
                        {
                            return Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.SelectChrFlag_Skill), info.GetName(), skillData.Level, Singleton<LocalizationManager>.Instance.GetText(ConstText.FavorText));
                        }
                        else
                        {
                            return Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.SelectChrFlag_Skill), info.GetName(), skillData.Level, Singleton<LocalizationManager>.Instance.GetText(ConstText.HateText));
                        }
                    }
                    else
                    {
                        return Singleton<LocalizationManager>.Instance.GetText(ConstText.BanWork);
                    }
                }
            };

            // Sorts candidates by farming level, highest first. For levels 3 and 5 it returns
            // 5.CompareTo(3), a positive value, so the level-5 character is placed before the
            // level-3 one.
            System.Comparison<int> compareChr = (chrID1, chrID2) =>
            {
                Character character1 = CharacterModel.Instance.GetChrByID(chrID1);
                Character character2 = CharacterModel.Instance.GetChrByID(chrID2);

                SkillData skillData1 = character1.GetSkillData(SkillType.Farming);
                SkillData skillData2 = character2.GetSkillData(SkillType.Farming);
                return skillData2.Level.CompareTo(skillData1.Level);
            };

            UIManager.Instance.OpenUnique(PanelEnum.SelectCharacter, int.MaxValue, onSelected, getChrFlag, compareChr, true);
        }
        else
        {
            string text = Singleton<LocalizationManager>.Instance.Format(ConstText.CannotDispatch);
            RecordModel.Instance.AddRecord(RecordType.System, text, string.Empty);
        }
    }
    #endregion

    #region 田地面板
    public void UpdateFieldList()
    {
        // Rebuilds all rows from FieldDataList in order. A field with no crop shows the idle label
        // and hides every icon; otherwise the row shows the crop's item name, status tab and
        // icons.
        mFieldList.Clear(true);

        foreach (var fieldData in mFarmData.FieldDataList)
        {
            // Rows are created through InstantiateItem(-1, false) and are set Active only after
            // they have been filled.
            TransformContainer fieldItem = mContainer[mFieldList.InstantiateItem(-1, false)];

            mFieldItemMap[fieldData.ID] = fieldItem.Toggle;

            if (fieldData.Crop == null)
            {
                fieldItem["Name"].TextMeshProUGUI.text = "闲置";

                fieldItem["EventIcon"].SetActive(false);
                fieldItem["ChrIcon"].SetActive(false);
                fieldItem["WiltIcon"].SetActive(false);
                // Switch(-1) is the tab state used for a field with no crop; rows with a crop pass
                // the crop's Status value.
                fieldItem["StateRoot"].TabGroup.Switch(-1);
            }
            else
            {
                CropInfo cropInfo = FarmModel.Instance.GetCropInfo(fieldData.Crop.CropType);
                ItemInfo itemInfo = ItemModel.Instance.GetItemInfoByID(cropInfo.ItemInfoID);
                fieldItem["Name"].TextMeshProUGUI.text = itemInfo.GetName();

                fieldItem["ChrIcon"].SetActive(fieldData.Crop.ChrID != (int)ConstValue.ID.UnassignID);
                fieldItem["StateRoot"].TabGroup.Switch(fieldData.Crop.Status);

                if (fieldData.Crop.Status == (int)CropStatus.Bud)
                {
                    // The event icon is only updated while the crop is a bud. In other statuses it
                    // keeps whatever state the row already had.
                    fieldItem["EventIcon"].SetActive(fieldData.Crop.EventType != (int)ConstValue.ID.UnassignID);
                }

                fieldItem["WiltIcon"].SetActive(fieldData.Crop.Wilt);
            }

            // Old listeners are removed and isOn is set before the new listener is attached, so
            // restoring the previous selection does not call OnSelectField again.
            fieldItem.Toggle.onValueChanged.RemoveAllListeners();
            // This is a reference comparison: a row is preselected only if it holds the same
            // FieldData object as the current selection.
            fieldItem.Toggle.isOn = fieldData == mFieldData;
            fieldItem.SetToggleOnValueChanged((isOn) =>
            {
                if (isOn)
                {
                    OnSelectField(fieldData);
                }
            });
            fieldItem.Active = true;
        }

        // With no selection, switching the first row on fires its listener, which selects that
        // field and fills the detail area. This assumes the list has at least one row.
        if (mFieldData == null)
        {
            mContainer[mFieldList.GetItem(0)].Toggle.isOn = true;
        }
    }

    public void OnSelectField(FieldData fieldData)
    {
        // Reselecting the same field is ignored, so the detail area is not refilled.
        if (mFieldData != fieldData)
        {
            mFieldData = fieldData;
            UpdateFieldInfo(fieldData);
        }
    }

    public void UpdateFieldInfo(FieldData fieldData)
    {
        // Updates for fields other than the selected one are dropped; mFieldData must already be
        // set.
        if (mFieldData.ID != fieldData.ID)
        {
            return;
        }

        if (fieldData.Crop != null)
        {
            CropInfo info = FarmModel.Instance.GetCropInfo(fieldData.Crop.CropType);
            ItemInfo itemInfo = ItemModel.Instance.GetItemInfoByID(info.ItemInfoID);
            mFarmingText.text = itemInfo.GetName();
            mHarvestText.text = fieldData.Crop.Harvest.ToString();
            mStatusText.text = Singleton<LocalizationManager>.Instance.GetText(FarmModel.Instance.mGameData.CropStatusNameTable[fieldData.Crop.Status]);

            // The event line shows the none text only when there is no event and no wilt.
            // Otherwise it shows the event name followed by a space, then the wilt text if the
            // crop is wilting.
            if (fieldData.Crop.EventType == (int)ConstValue.ID.UnassignID && !fieldData.Crop.Wilt)
            {
                mEventText.text = "无";
            }
            else
            {
                using (Zstring.Block())
                {
                    Zstring eventText = "";

                    if (fieldData.Crop.EventType != (int)ConstValue.ID.UnassignID)
                    {
                        CropRandomEventInfo randomEventInfo = FarmModel.Instance.GetRandomEventInfo(fieldData.Crop.EventType);
                        eventText += Singleton<LocalizationManager>.Instance.GetText(randomEventInfo.NameID) + " ";
                    }

                    if (fieldData.Crop.Wilt)
                    {
                        eventText += Singleton<LocalizationManager>.Instance.GetText(ConstText.FarmWilt);
                    }

                    mEventText.text = eventText;
                }
            }

            if (fieldData.Crop.ChrID != (int)ConstValue.ID.UnassignID)
            {
                var chrData = CharacterModel.Instance.GetChrByID(fieldData.Crop.ChrID);
                mCharacterText.text = chrData.GetName();
            }
            else
            {
                mCharacterText.text = "无";
            }

            Container["FarmBtn"].Active = false;
            Container["RemoveCropBtn"].Active = true;
            // Progress is GrowedTime divided by the crop's GrowTime. A result of 1 or more marks a
            // fully grown crop with a green fill; anything lower stays yellow.
            mProgressSlider.value = mFieldData.Crop.GrowedTime / info.GrowTime;
            if (mProgressSlider.value >= 1f)
            {
                mProgressSliderFill.color = Color.green;
            }
            else
            {
                mProgressSliderFill.color = Color.yellow;
            }
        }
        else
        {
            // With no crop, the plant button replaces the remove button and every detail value
            // falls back to a placeholder.
            mContainer["FarmBtn"].Active = true;
            mContainer["RemoveCropBtn"].Active = false;
            mFarmingText.text = "无";
            mHarvestText.text = "N/A";
            mEventText.text = "无";
            mCharacterText.text = "无";
            mStatusText.text = "N/A";
            mProgressSlider.value = 0f;
            mProgressSliderFill.color = Color.yellow;
        }
    }

    public void UpdateField(FieldData fieldData)
    {
        // Looks up the row by passing the field's ID to GetItem, then rewrites only its name
        // label.
        TransformContainer item = mContainer[mFieldList.GetItem(fieldData.ID)];
        if (fieldData.Crop == null)
        {
            item["Name"].TextMeshProUGUI.text = "闲置";
        }
        else
        {
            CropInfo cropInfo = FarmModel.Instance.GetCropInfo(fieldData.Crop.CropType);
            ItemInfo itemInfo = ItemModel.Instance.GetItemInfoByID(cropInfo.ItemInfoID);
            item["Name"].TextMeshProUGUI.text = itemInfo.GetName();
        }
    }

    /// <summary>
    /// Refreshes the row's icons and status tab. The character and wilt icons are hidden when the
    /// field has no crop.
    /// </summary>
    public void UpdateFieldStatus(FieldData fieldData)
    {
        TransformContainer fieldItem = mContainer[mFieldList.GetItem(fieldData.ID)];
        fieldItem["ChrIcon"].SetActive(fieldData.Crop != null && fieldData.Crop.ChrID != (int)ConstValue.ID.UnassignID);
        fieldItem["WiltIcon"].SetActive(fieldData.Crop != null && fieldData.Crop.Wilt);

        if (fieldData.Crop == null)
        {
            fieldItem["StateRoot"].TabGroup.Switch(-1);
        }
        else
        {
            fieldItem["StateRoot"].TabGroup.Switch(fieldData.Crop.Status);

            if (fieldData.Crop.Status == (int)CropStatus.Bud)
            {
                fieldItem["EventIcon"].SetActive(fieldData.Crop.EventType != (int)ConstValue.ID.UnassignID);
            }
        }
    }
    #endregion

    /// <summary>
    /// Opens the crop picker. The callback plants into the selected field only if one of the crop's
    /// seasons equals the current season; otherwise it adds a FarmFailed record with the crop's
    /// item name.
    /// </summary>
    public void OnFarmBtn()
    {
        System.Action<CropInfo> callback = (cropInfo) =>
        {
            foreach (int season in cropInfo.seasons)
            {
                if (season == TimeModel.Instance.mUserData.Season)
                {
                    // A new crop starts growing with no assigned character, no harvest, no event,
                    // no wilt and five WorkProgress slots.
                    mFieldData.Crop = new CropData()
                    {
                        CropType = cropInfo.ID,
                        ChrID = (int)ConstValue.ID.UnassignID,
                        Status = (int)CropStatus.Grow,
                        Harvest = 0,
                        GrowedTime = 0,
                        WorkProgress = new float[5],
                        EventType = (int)ConstValue.ID.UnassignID,
                        Wilt = false,
                    };

                    // The first random-event check falls two thirds of a random span of one to
                    // just under two intervals, computed with integer math. With a
                    // RandomEventInterval of 90, Random.Range(0, 90) yields 0 to 89, so the sum is
                    // 90 to 179. Dividing by 3 gives 30 to 59, and doubling gives 60 to 118, which
                    // is added to TotalMinutes.
                    int nextCheckTimeID = (FarmModel.Instance.mGameData.RandomEventInterval + UnityEngine.Random.Range(0, FarmModel.Instance.mGameData.RandomEventInterval)) / 3 * 2;
                    mFieldData.Crop.NextRandomEventCheckTime = TimeModel.Instance.TotalMinutes + nextCheckTimeID;

                    // All three refreshes are needed: the row name, the detail area, and the row's
                    // icons and tab.
                    UpdateField(mFieldData);
                    UpdateFieldInfo(mFieldData);
                    UpdateFieldStatus(mFieldData);

                    return;
                }
            }

            string cropName = ItemModel.Instance.GetItemInfoByID(cropInfo.ItemInfoID).GetName();
            string text = Singleton<LocalizationManager>.Instance.Format(ConstText.FarmFailed, cropName);
            RecordModel.Instance.AddRecord(RecordType.System, text, string.Empty);
        };

        UIManager.Instance.OpenUnique(PanelEnum.SelectCrop, callback);
    }

    void OnRemoveCropBtn()
    {
        // Does nothing before a field is selected. Otherwise the model removes the crop, and then
        // the row and detail area are redrawn from the same FieldData.
        if (mFieldData != null)
        {
            FarmModel.Instance.RemoveCrop(mBuildingID, mFieldData.ID);
            UpdateField(mFieldData);
            UpdateFieldInfo(mFieldData);
            UpdateFieldStatus(mFieldData);
        }
    }

    public void UpdateHarvest(int fieldID)
    {
        // Only the selected field's harvest is shown, so updates for other fields are ignored.
        if (mFieldData.ID == fieldID)
        {
            mHarvestText.text = mFieldData.Crop.Harvest.ToString();
        }
    }

    public void UpdateGrowProgress(int fieldID)
    {
        if (mFieldData.ID == fieldID)
        {
            // This only switches the fill to green; the switch back to yellow happens in
            // UpdateFieldInfo.
            CropInfo cropInfo = FarmModel.Instance.mGameData.ProductTable[mFieldData.Crop.CropType];
            mProgressSlider.value = mFieldData.Crop.GrowedTime / cropInfo.GrowTime;
            if (mProgressSlider.value >= 1f)
            {
                mProgressSliderFill.color = Color.green;
            }
        }
    }
}
