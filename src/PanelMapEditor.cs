/*
 * A Unity UI panel for editing map data. The user opens a map through a selection panel, moves
 * between its regions with a sorted dropdown or the keyboard, edits each region's name,
 * description, battle background, entities and exits in eight directions, and can view a small map
 * of the regions. Every handler works through MapModel on the map and region named by
 * mCurLocationID and mCurRegionID. Which exits count as active is judged against mMapFlags, a set
 * of preview flags toggled in the flag list. Saving runs SetRegionPos first, so the small map
 * drawn by InitSmallMap uses the positions and size stored at the last save.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Custom;
using DG.Tweening;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelMapEditor : PanelBase
{
    /// <summary>
    /// Empty after Show until a map is opened; most handlers test it before touching map data.
    /// </summary>
    private string mCurLocationID;
    
    /// <summary>
    /// Resolved through GetRegionInfo against the loaded map; setting it alone does not refresh the
    /// view, so callers follow it with ShowRegionInfo or UpdateRegionList.
    /// </summary>
    private string mCurRegionID;
    private Dropdown mRegionDropdown;
    private ItemList mEntityList;
    private ItemList mAllRegionList;
    /// <summary>
    /// Index i here matches option i of mRegionDropdown, so every insert or removal must be done to
    /// both at the same index.
    /// </summary>
    private List<string> mRegionIDList;
    /// <summary>
    /// While true, Update ignores keyboard input; in this class it is only ever assigned false, in
    /// Show.
    /// </summary>
    private bool mEditing;
    /// <summary>
    /// Preview flags: a key is present only while its toggle is on, and its value is always true.
    /// GetExitInfo and IsAcitve receive it to decide which exits are live.
    /// </summary>
    private Dictionary<string, bool> mMapFlags;
    private ItemList mAllFlagItemList;
    private ItemList mAllExitItemList;
    /// <summary>
    /// Cached once so the exit-list edit button and the condition button hand the same delegate to
    /// the exit editor.
    /// </summary>
    private Action mEditExitCallback;
    /// <summary>
    /// Option 0 means no background and options 1 onward follow BattleModel's list, so option index
    /// equals list index plus one.
    /// </summary>
    private Dropdown mBattleBGDropdown;

    public override void Init(params object[] args)
    {
        // Init runs once per panel instance; Show and Hide run on each open and close and only
        // reset state and the event listener.
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtnClick);
        mContainer["OpenBtn"].SetButtonOnClick(OnOpenBtnClick);
        mContainer["FixBtn"].SetButtonOnClick(OnFixBtn);
        mContainer["NameEditBtn"].SetButtonOnClick(OnNameEditBtnClick);
        mContainer["DescEditBtn"].SetButtonOnClick(OnDescEditBtnClick);
        mContainer["NewRegionBtn"].SetButtonOnClick(OnNewRegionBtnClick);
        mContainer["RegionIDEditBtn"].SetButtonOnClick(OnRegionIDEditBtnClick);
        mContainer["DeleteRegionBtn"].SetButtonOnClick(OnDeleteRegionBtnClick);
        mContainer["SaveMapBtn"].SetButtonOnClick(OnSaveMapBtnClick);
        mContainer["SaveEntitiesBtn"].SetButtonOnClick(OnSaveEntitiesBtnClick);
        mContainer["AddRegionEntityBtn"].SetButtonOnClick(OnAddRegionEntityBtnClick);
        mContainer["EditMapEntityBtn"].SetButtonOnClick(OnEditMapEntityBtnClick);
        mContainer["ShownToggle"].SetToggleOnValueChanged(OnShownToggle);
        mContainer["ShowMapBtn"].SetButtonOnClick(OnShowMapBtnClick);
        mContainer["CloseMapBtn"].SetButtonOnClick(OnCloseMapBtnClick);
        mContainer["SetStartBtn"].SetButtonOnClick(OnSetStartBtnClick);
        mContainer["SetMapCenterBtn"].SetButtonOnClick(OnSetMapCenterBtnClick);
        mContainer["MoveRegionBtn"].SetButtonOnClick(OnMoveRegionBtnClick);
        mRegionIDList = new List<string>();
        mMapFlags = new Dictionary<string, bool>();

        //地图列表
        mRegionDropdown = mContainer["RegionDropdown"].Dropdown;
        // Unity fires this listener whenever the value changes, including assignments from code,
        // which is how OnRegionBtnClick and OnDeleteRegionBtnClick switch regions.
        mRegionDropdown.onValueChanged.AddListener(OnRegionSelect);
        //战斗背景
        mBattleBGDropdown = mContainer["BattleBGDropdown"].Dropdown;
        mBattleBGDropdown.ClearOptions();
        // Added first so that option 0 is "none"; OnBattleBGDropdownValueChanged and
        // ShowRegionInfo both rely on this one-step shift.
        mBattleBGDropdown.options.Add(new Dropdown.OptionData("无"));
        var list = SingletonMonoBehaviour<BattleModel>.Instance.GetBattleBGList();
        for (int i = 0; i < list.Count; i++)
        {
            var data = new Dropdown.OptionData(list[i]);
            mBattleBGDropdown.options.Add(data);
        }
        mBattleBGDropdown.onValueChanged.AddListener(OnBattleBGDropdownValueChanged);

        //实体列表
        mEntityList = mContainer["EntityList"].ItemList;
        mEntityList.Init();

        //小地图
        mAllRegionList = mContainer["MapRoot"]["RegionList"].ItemList;
        mAllRegionList.Init();

        //切换地区按钮
        for (int i = 0; i < 8; i++)
        {
            //出口连接编辑
            int dir = i;
            // dir is copied from i so each closure keeps its own direction; a for-loop variable is
            // shared, so capturing i would make every button see 8.
            mContainer["EditBtn" + i].SetButtonOnClick(()=>
            {
                OnExitEditBtn(dir);
            });
            //条件编辑
            mContainer["Region" + i]["EditConditionBtn"].SetButtonOnClick(()=>
            {
                OnEditConditionBtn(dir);
            });
        }

        //所有出口列表
        mAllExitItemList = mContainer["AllExitItemList"].ItemList;
        mAllExitItemList.Init();

        //出口信息编辑回调
        mEditExitCallback = OnEditExitInfoCallback;

        //所有标记列表
        mAllFlagItemList = mContainer["AllFlagItemList"].ItemList;
        mAllFlagItemList.Init();

        //添加标记按钮
        mContainer["AddFlagBtn"].SetButtonOnClick(OnAddFlagBtnClick);
    }

    /// <summary>
    /// Keyboard navigation works only while the panel is open, not in editing mode and on top of
    /// its UI layer.
    /// </summary>
    void Update()
    {
        if (isOpen && !mEditing && SingletonMonoBehaviour<UIManager>.Instance.IsTopInLayer(this))
        {
            if (Input.anyKeyDown)
            {
                // Each key is cast to a KeyCode and each value is a direction. The first pressed
                // key found moves to the exit in that direction, and the loop stops whether or not
                // an exit exists.
                foreach (var kv in SingletonMonoBehaviour<MapModel>.Instance.mGameData.KeyCodeDirectionMap)
                {
                    if (Input.GetKeyDown((KeyCode) kv.Key))
                    {
                        // Exits are looked up with the current preview flags, so a key press can
                        // find no exit while a flag is off and find one once it is on.
                        ExitInfo exitInfo = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mCurRegionID)
                            .GetExitInfo(kv.Value, mMapFlags);
                        if (exitInfo == null)
                        {
                            break;
                        }
                        OnRegionBtnClick(exitInfo.LocationID, exitInfo.RegionID);
                        break;
                    }
                }
            }
            if (Input.GetKeyDown(KeyCode.V))
            {
                // Flipping the toggle fires OnShownToggle, so the V key writes IsShownOnMap
                // through the same path as a click.
                mContainer["ShownToggle"].Toggle.isOn = !mContainer["ShownToggle"].Toggle.isOn;
            }
            if (Input.GetKeyDown(KeyCode.F))
            {
                // The F key toggles the small map; showing it rebuilds it through
                // OnShowMapBtnClick, which does nothing until a map is open.
                if (mContainer["MapRoot"].Active)
                {
                    OnCloseMapBtnClick();
                }
                else
                {
                    OnShowMapBtnClick();
                }
            }
        }
    }

    private void OnShownToggle(bool isOn)
    {
        // Also fires when UpdateExit sets the toggle from region data, which then writes back the
        // value it just read.
        SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mCurRegionID).IsShownOnMap = isOn;
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        // Resets to the no-map state: both IDs are emptied and both content roots are hidden until
        // a map is chosen.
        mEditing = false;
        mCurRegionID = string.Empty;
        mCurLocationID = string.Empty;
        mContainer["ContentRoot"].Active = false;
        mContainer["MapRoot"].Active = false;
        // Registered here and removed in Hide so each open adds exactly one listener; other panels
        // can raise the event to rebuild the entity rows.
        EventDispatcher.AddListener("ShowEntityList", ShowEntityList);
        // Built after Hide emptied mMapFlags, so every flag toggle starts off on each open.
        UpdateAllFlagList();
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        // Clearing the preview flags means a reopened panel treats all flagged exits as if no flag
        // were set.
        mRegionIDList.Clear();
        mMapFlags.Clear();
        EventDispatcher.RemoveListener("ShowEntityList", ShowEntityList);
    }

    //关闭
    public void OnCloseBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.MapEditor);
    }

    //修改地图名字
    public void OnNameEditBtnClick()
    {
        // Opens the language editor on the key "<regionID>/Name" of the current map; the callback
        // rereads the name from region data once editing finishes.
        if (!string.IsNullOrEmpty(mCurLocationID))
        {
            RegionInfo regionData = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mCurRegionID);
            Action<string> callback = (path) =>
            {
                string name = regionData.GetName();
                mContainer["RegionName"].Text.text = $"【{name}】";
                //刷新下拉框
                mRegionDropdown.options[mRegionDropdown.value].text = $"{mCurRegionID}-{name}";
                mRegionDropdown.RefreshShownValue();
                //刷新位置图
                mContainer["CenterRegion"]["Name"].Text.text = name;
            };
            string path = mCurRegionID + "/Name";
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorLanguageData, 5, mCurLocationID, callback, path);
        }
    }

    //修改地图描述
    public void OnDescEditBtnClick()
    {
        if (!string.IsNullOrEmpty(mCurLocationID))
        {
            RegionInfo regionData = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mCurRegionID);
            Action<string> callback = (path) =>
            {
                // The two full-width spaces indent the text the same way ShowRegionInfo does.
                mContainer["RegionDesc"].Text.text = $"　　{regionData.GetDesc()}";
            };
            string path = mCurRegionID + "/Desc";
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorLanguageData, 5, mCurLocationID, callback, path);
        }
    }

    public void OnOpenBtnClick()
    {
        // Runs after a map is picked: the map is loaded, its entities are reverted, its start
        // region becomes current, and both the dropdown and the region view are rebuilt. The same
        // sequence appears in OnRegionBtnClick for jumps to another map.
        Action<string> callback = (locationID) =>
        {
            mContainer["ContentRoot"].Active = true;
            // mapInfo is fetched before LoadMapByEditor and is used only for the title text.
            MapInfo mapInfo = SingletonMonoBehaviour<MapModel>.Instance.GetMapInfo(locationID);
            mCurLocationID = locationID;
            SingletonMonoBehaviour<MapModel>.Instance.LoadMapByEditor(locationID);
            SingletonMonoBehaviour<MapEntityModel>.Instance.RevertByEditor(mCurLocationID);
            // mCurRegionID must be set before UpdateRegionList, which picks the selected option by
            // matching this ID.
            mCurRegionID = SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].StartRegionID;
            mContainer["Title"].Text.text = "当前地图： " + mapInfo.ID + " - " + mapInfo.GetName();
            UpdateRegionList();
            ShowRegionInfo();
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMap, callback);
    }

    /// <summary>
    /// Walks breadth-first from the map centre through exits that are live under the preview flags,
    /// reaching only regions marked IsShownOnMap. Shown regions of this map that the walk never
    /// reaches are then set to hidden and their IDs are logged, and every exit whose target region
    /// cannot be found is logged as an error.
    /// </summary>
    public void OnFixBtn()
    {
        if (!string.IsNullOrEmpty(mCurLocationID))
        {
            var mapInfo = SingletonMonoBehaviour<MapModel>.Instance.GetMapInfo(mCurLocationID);
            // Each queued pair holds a map ID and a region ID. shownRegionDict records the reached
            // region IDs per map and keeps any pair from being queued twice.
            Queue<KeyValuePair<string, string>> que = new Queue<KeyValuePair<string, string>>();
            Dictionary<string, Dictionary<string, bool>> shownRegionDict = new Dictionary<string, Dictionary<string, bool>>();

            RegionInfo mapCenter = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mCurLocationID,
                SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].MapCenterID);
            KeyValuePair<string, string> kv = new KeyValuePair<string, string>(mCurLocationID, mapCenter.ID);
            que.Enqueue(kv);
            Dictionary<string, bool> regionDict = new Dictionary<string, bool>();
            shownRegionDict.Add(mCurLocationID, regionDict);
            // The centre is marked as reached before the loop, so an exit leading back to it never
            // queues it again.
            regionDict.Add(mapCenter.ID, true);
            while (que.Count > 0)
            {
                kv = que.Dequeue();
                string mapID = kv.Key;
                string regionID = kv.Value;
                
                RegionInfo regionData = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mapID, regionID);
                //处理出口
                if (mCurLocationID == mapID)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        // The result depends on the preview flags: an exit that is hidden under
                        // the current flags does not extend the walk, so its targets can end up
                        // marked as not shown.
                        ExitInfo exitInfo = regionData.GetExitInfo(i, mMapFlags);
                        if (exitInfo != null && exitInfo.IsAcitve(mMapFlags))
                        {
                            RegionInfo targetRegionData = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(exitInfo.LocationID, exitInfo.RegionID);
                            if (targetRegionData != null)
                            {
                                if (targetRegionData.IsShownOnMap)
                                {
                                    Dictionary<string, bool> targetRegionDict;
                                    if (!shownRegionDict.TryGetValue(exitInfo.LocationID, out targetRegionDict))
                                    {
                                        targetRegionDict = new Dictionary<string, bool>();
                                        shownRegionDict.Add(exitInfo.LocationID, targetRegionDict);
                                    }
                                    if (!targetRegionDict.ContainsKey(exitInfo.RegionID))
                                    {
                                        targetRegionDict.Add(exitInfo.RegionID, true);
                                        KeyValuePair<string, string> tkv 
                                            = new KeyValuePair<string, string>(exitInfo.LocationID, exitInfo.RegionID);
                                        que.Enqueue(tkv);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //这里处理掉错误的地图
            foreach (KeyValuePair<string,RegionInfo> pair in mapInfo.RegionDataDict)
            {
                RegionInfo regionData = pair.Value;
                Dictionary<string, bool> shownDict;
                // Regions are unmarked only when a reached set exists for mapInfo.ID; the shown
                // flag is turned off but never turned on.
                if (shownRegionDict.TryGetValue(mapInfo.ID, out shownDict))
                {
                    if(!shownDict.ContainsKey(regionData.ID))
                    {
                        if (regionData.IsShownOnMap)
                        {
                            regionData.IsShownOnMap = false;
                            Debug.Log(regionData.ID);
                        }
                    }
                }
                // This check runs for every region of the map, reached or not, and includes exits
                // that the preview flags would hide.
                foreach (var exitInfo in regionData.ExitInfoList)
                {
                    if (SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(exitInfo.LocationID, exitInfo.RegionID) == null)
                    {
                        Debug.LogError(exitInfo.LocationID+"："+exitInfo.RegionID);
                    }
                }
            }
        }
    }

    //更新区域下拉菜单
    private void UpdateRegionList()
    {
        // Rebuilds the options from scratch: IDs are collected, sorted and turned into options,
        // and the option matching mCurRegionID is selected.
        mRegionDropdown.ClearOptions();
        mRegionIDList.Clear();
        int select = 0;
        foreach (var pair in SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].RegionDataDict)
        {
            mRegionIDList.Add(pair.Value.ID);
        }

        //排序
        mRegionIDList.Sort((id1, id2) =>
        {
            int i1, i2;
            var b1 = int.TryParse(id1, out i1);
            var b2 = int.TryParse(id2, out i2);
            if (b1 && b2)
            {
                return i1.CompareTo(i2);
            }

            if (b1)
            {
                return -1;
            }

            if (b2)
            {
                return 1;
            }

            return id1.CompareTo(id2);
        });

        // The pooled builder is cleared after each option and returned at the end of the method.
        StringBuilder sb = Util.GetStringBuilder();
        for (int i = 0; i < mRegionIDList.Count; i++)
        {
            string regionID = mRegionIDList[i];
            RegionInfo regionData =
                SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].RegionDataDict[regionID];
            // A region with no exits at all is shown in red so that unconnected regions stand out.
            if (regionData.ExitInfoList == null || regionData.ExitInfoList.Count == 0)
            {
                sb.AppendFormat("<color=#ff0000>{0}-{1}</color>", regionID, regionData.GetName());
            }
            else
            {
                sb.AppendFormat("{0}-{1}", regionID, regionData.GetName());
            }
            Dropdown.OptionData op = new Dropdown.OptionData();
            op.text = sb.ToString();
            mRegionDropdown.options.Add(op);
            // If mCurRegionID is not in the list, select stays 0 and the first option is shown.
            if (regionID.Equals(mCurRegionID))
            {
                select = i;
            }

            sb.Clear();
        }
        Util.RecycleStringBuiler(sb);
        // If this assignment fires OnRegionSelect, the handler finds the current region already at
        // that index and returns without doing anything.
        mRegionDropdown.value = select;
        mRegionDropdown.RefreshShownValue();
    }

    //切换地区
    public void OnRegionSelect(int index)
    {
        // Ignores selections made before a map is open, and selections of the region that is
        // already current, which value changes made from code often produce.
        if (!string.IsNullOrEmpty(mCurLocationID) && mRegionIDList[index] != mCurRegionID)
        {
            mCurRegionID = mRegionIDList[index];
            ShowRegionInfo();
        }
    }

    //地区传送
    public void OnRegionBtnClick(string locationID, string regionID)
    {
        int i;
        if (locationID == mCurLocationID)
        {
            for (i = 0; i < mRegionIDList.Count; i++)
            {
                if (regionID == mRegionIDList[i])
                {
                    mRegionDropdown.value = i;
                    mRegionDropdown.RefreshShownValue();
                    return;
                }
            }
            // The return skips the map reload below; only a target in a different map falls
            // through.
            return;
        }

        // Another map is loaded and opened at its own start region; on this path regionID is not
        // used.
        mContainer["ContentRoot"].Active = true;
        MapInfo mapInfo = SingletonMonoBehaviour<MapModel>.Instance.GetMapInfo(locationID);
        mCurLocationID = locationID;
        SingletonMonoBehaviour<MapModel>.Instance.LoadMapByEditor(locationID);
        SingletonMonoBehaviour<MapEntityModel>.Instance.RevertByEditor(mCurLocationID);
        mCurRegionID = SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].StartRegionID;
        mContainer["Title"].Text.text = "当前地图： " + mapInfo.ID + " - " + mapInfo.GetName();
        UpdateRegionList();
        ShowRegionInfo();
    }

    //编辑器战斗背景
    private void OnBattleBGDropdownValueChanged(int index)
    {
        // Index 0 clears the background and index k stores list entry k-1, so picking option 2
        // stores list[1]. The listener also fires when ShowRegionInfo sets the value.
        RegionInfo regionInfo = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mCurRegionID);
        if (regionInfo != null)
        {
            List<string> strs = SingletonMonoBehaviour<BattleModel>.Instance.GetBattleBGList();
            if (index == 0)
            {
                regionInfo.BattleBG = null;
            }
            else
            {
                regionInfo.BattleBG = strs[index - 1];
            }
        }
    }

    //展示地区信息
    public void ShowRegionInfo()
    {
        // Fills every part of the region view for mCurRegionID: the texts, the battle background,
        // the entity rows, the eight-direction exits and the full exit list.
        RegionInfo regionData = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mCurRegionID);
        mContainer["RegionIDText"].Text.text = regionData.ID;
        mContainer["RegionName"].Text.text = $"【{regionData.GetName()}】";
        mContainer["RegionDesc"].Text.text = $"　　{regionData.GetDesc()}";

        //战斗序列
        int index = SingletonMonoBehaviour<BattleModel>.Instance.GetBattleBGList().IndexOf(regionData.BattleBG) + 1;
        mBattleBGDropdown.value = index;
        // The caption is written directly as well, so it shows the text for index whether or not
        // the value setter refreshed it.
        mBattleBGDropdown.captionText.text = mBattleBGDropdown.options[index].text;

        //实体列表
        ShowEntityList();

        //出口列表
        UpdateExit();

        //所有出口列表
        UpdateAllExitList();
    }

    //显示实体列表
    public void ShowEntityList()
    {
        // Rows are rebuilt from EntityIDList each time, so row positions always match list
        // indexes. The delete handler depends on this after its RemoveAt.
        mEntityList.Clear(true);
        RegionInfo regionData = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mCurRegionID);
        for (int i = 0; i < regionData.EntityIDList.Count; i++)
        {
            // index and entityID are copied per iteration so each row's buttons act on their own
            // entry.
            int index = i;
            string entityID = regionData.EntityIDList[i];
            TransformContainer item = mContainer[mEntityList.InstantiateItem()];
            item["Name"].Text.text = SingletonMonoBehaviour<MapEntityModel>.Instance.GetEditorEntityData(entityID).GetEditorName();
            item["EditBtn"].SetButtonOnClick(()=>OnEditEntityBtn(index, entityID));
            item["DeleteBtn"].SetButtonOnClick(()=>OnDeleteEntityBtn(index));
        }
    }

    public void OnEditEntityBtn(int index, string entityID)
    {
        // The entity's display name is read back from its row text and passed to the editor
        // together with the ID.
        string name = mContainer[mEntityList.GetItem(index)]["Name"].Text.text;
        Action callback = () =>
        {
            ShowEntityList();
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditMapEntityData, entityID, name, callback);
    }

    //显示出口
    public void UpdateExit()
    {
        // Draws the eight tiles around the centre region. A direction with an exit that is live
        // under the preview flags shows the target's name and ID, plus its map name when that map
        // is a different one, and turns on the connecting line. Every other direction shows
        // "Empty" with its line off.
        RegionInfo regionData = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mCurRegionID);
        mContainer["CenterRegion"]["Name"].Text.text = regionData.GetName();
        mContainer["CenterRegion"]["ID"].Text.text = regionData.ID;
        // Setting the toggle fires OnShownToggle, which writes back the same value it was set
        // from.
        mContainer["ShownToggle"].Toggle.isOn = regionData.IsShownOnMap;
        TransformContainer lineRoot = mContainer["CenterRegion"]["LineRoot"];
        for (int i = 0; i < 8; i++)
        {
            ExitInfo exitInfo = regionData.GetExitInfo(i, mMapFlags);
            string s_dir = i.ToString();
            if (exitInfo != null && exitInfo.IsAcitve(mMapFlags))
            {
                RegionInfo targetRegionData =
                    SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(exitInfo.LocationID, exitInfo.RegionID);
                mContainer["Region" + i].Switch("Region");
                // exitInfo is declared inside the loop body, so each tile's closure captures its
                // own exit.
                mContainer["Region" + i]["RegionBtn"].SetButtonOnClick(() =>
                {
                    OnRegionBtnClick(exitInfo.LocationID, exitInfo.RegionID);
                });
                mContainer["Region" + i]["Name"].Text.text = targetRegionData.GetName();
                mContainer["Region" + i]["ID"].Text.text = exitInfo.RegionID;
                if (exitInfo.LocationID != mCurLocationID)
                {
                    mContainer["Region" + i]["Location"].Active = true;
                    MapInfo mapInfo = SingletonMonoBehaviour<MapModel>.Instance.GetMapInfo(exitInfo.LocationID);
                    mContainer["Region" + i]["Location"].Text.text = mapInfo.GetName();
                }
                else
                {
                    mContainer["Region" + i]["Location"].Active = false;
                }
                lineRoot[s_dir].Active = true;
            }
            else
            {
                mContainer["Region" + i].Switch("Empty");
                lineRoot[s_dir].Active = false;
            }
        }
    }

    //显示所有出口列表
    public void UpdateAllExitList()
    {
        // Unlike UpdateExit, this lists every exit in ExitInfoList whatever the preview flags are,
        // so exits hidden by flags can still be edited or removed here.
        RegionInfo regionData = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mCurRegionID);
        mAllExitItemList.Clear(true);
        for (int i = 0; i < regionData.ExitInfoList.Count; i++)
        {
            ExitInfo exitInfo = regionData.ExitInfoList[i];
            Transform item = mAllExitItemList.InstantiateItem();
            TransformContainer container = mContainer[item];
            //方向
            container["ExitDirectionText"].Text.text = exitInfo.Direction.ToString();
            //目标地图ID
            container["ExitLocationText"].Text.text = exitInfo.LocationID;
            //目标地图名字
            MapInfo mapInfo = SingletonMonoBehaviour<MapModel>.Instance.GetMapInfo(exitInfo.LocationID);
            container["ExitLocationNameText"].Text.text = mapInfo.GetName();
            //目标地区ID
            container["ExitRegionText"].Text.text = exitInfo.RegionID;
            //目标地区名字
            RegionInfo exitRegionInfo = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(exitInfo.LocationID, exitInfo.RegionID);
            container["ExitRegionNameText"].Text.text = exitRegionInfo.GetName();
            //出现标记
            if (string.IsNullOrEmpty(exitInfo.ShowFlag))
            {
                // A null or empty flag shows as a blank label.
                container["ShowFlagText"].Text.text = "";
            }
            else
            {
                container["ShowFlagText"].Text.text = exitInfo.ShowFlag;
            }
            //隐藏标记
            if (string.IsNullOrEmpty(exitInfo.HiddenFlag))
            {
                container["HiddenFlagText"].Text.text = "";
            }
            else
            {
                container["HiddenFlagText"].Text.text = exitInfo.HiddenFlag;
            }

            //编辑
            container["EditExitBtn"].SetButtonOnClick(() =>
            {
                SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditExitInfo, exitInfo, mEditExitCallback);
            });
            //删除
            container["RemoveExitBtn"].SetButtonOnClick(() =>
            {
                // The exit is removed from the live list and the rows are rebuilt; the row
                // closures capture regionData and exitInfo directly.
                regionData.ExitInfoList.Remove(exitInfo);
                UpdateAllExitList();
            });
        }
    }

    //编辑出口信息后回调
    private void OnEditExitInfoCallback()
    {
        // Both views are refreshed because the exit editor can change an exit's direction, its
        // target or its flags.
        UpdateExit();
        UpdateAllExitList();
    }

    public void OnDeleteEntityBtn(int index)
    {
        // The entity is removed from the entity model in two steps before its ID leaves the region
        // list. The rows are then rebuilt so their indexes line up with the shortened list.
        RegionInfo regionData = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mCurRegionID);
        string entityID = regionData.EntityIDList[index];
        SingletonMonoBehaviour<MapEntityModel>.Instance.RemoveEntityByEditor(entityID);
        SingletonMonoBehaviour<MapEntityModel>.Instance.DeleteEntityData(entityID);
        regionData.EntityIDList.RemoveAt(index);
        ShowEntityList();
    }

    //新建地区
    public void OnNewRegionBtnClick()
    {
        if (!string.IsNullOrEmpty(mCurLocationID))
        {
            // CreateNewRegion inserts the new option at its sorted position, not necessarily at
            // the end.
            CreateNewRegion(mCurLocationID);
            // Selecting the last option goes through OnRegionSelect, which shows whichever region
            // sits at that index.
            mRegionDropdown.value = mRegionDropdown.options.Count - 1;
        }
    }

    //新建地区
    public RegionInfo CreateNewRegion(string locationID)
    {
        // MapModel creates the region and chooses its ID. Only for the open map are the ID list
        // and dropdown kept in step; a region in another map is only created.
        RegionInfo regionInfo = SingletonMonoBehaviour<MapModel>.Instance.CreateRegionInfo(locationID);
        if (mCurLocationID == locationID)
        {
            int i = 0;
            // A linear scan for the first existing ID that should sort after the new one. With the
            // list "1","3","a" and a new ID "2", the scan passes "1", stops at "3", and inserts at
            // 1. A new ID "b" passes every entry and is appended at 3.
            foreach (string s in mRegionIDList)
            {
                // The same order as UpdateRegionList: numbers by value first, then other IDs.
                if (int.TryParse(regionInfo.ID, out var n1) ? !int.TryParse(s, out var n2) || n1 < n2 : !int.TryParse(s, out _) && regionInfo.ID.CompareTo(s) < 0)
                {
                    break;
                }

                i++;
            }

            // Inserting into both collections at the same index keeps the pairing between list
            // index and option index.
            mRegionIDList.Insert(i, regionInfo.ID);
            Dropdown.OptionData op = new Dropdown.OptionData();
            op.text = $"{regionInfo.ID}-{regionInfo.GetName()}";
            mRegionDropdown.options.Insert(i, op);
        }

        return regionInfo;
    }

    //删除地区
    public void OnDeleteRegionBtnClick()
    {
        // Needs more than one option, so a map is never left without a region.
        if (!string.IsNullOrEmpty(mCurRegionID) && mRegionDropdown.options.Count > 1)
        {
            //删除链接
            foreach(RegionInfo v in SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].RegionDataDict.Values)
            {
                // Iterating backwards lets RemoveAt run without skipping the entry that would
                // shift into the removed slot. Only regions of the current map are scanned for
                // exits into the deleted region.
                for(int i = v.ExitInfoList.Count - 1; i >= 0; i--)
                {
                    ExitInfo exitInfo = v.ExitInfoList[i];
                    if (exitInfo.LocationID == mCurLocationID && exitInfo.RegionID == mCurRegionID)
                    {
                        v.ExitInfoList.RemoveAt(i);
                    }
                }
            }
            SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].RegionDataDict.Remove(mCurRegionID);
            // The region's localized texts are removed from the map's language data along with its
            // region data.
            SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].GetLanguageData().ChildMap.Remove(mCurRegionID);
            // The option and the ID are removed at the same index so the two collections stay
            // paired.
            mRegionDropdown.options.RemoveAt(mRegionDropdown.value);
            mRegionIDList.RemoveAt(mRegionDropdown.value);
            // Decrementing the value fires OnRegionSelect for the previous region. At index 0 the
            // value does not change, so no event fires, and OnRegionSelect(0) is called directly
            // to show the new first region.
            if (mRegionDropdown.value > 0)
            {
                mRegionDropdown.value -= 1;
            }
            else if (mRegionDropdown.options.Count > 0)
            {
                OnRegionSelect(0);
            }
            mRegionDropdown.RefreshShownValue();
        }
    }

    //地图出口连接编辑
    public void OnExitEditBtn(int dir)
    {
        // Opens the region picker for one direction. The callback receives a map ID, a region ID
        // and an auto-link flag, and handles three cases: an empty region ID creates a new region,
        // the literal "Empty" removes the exit, and any other ID links to that existing region.
        if (!string.IsNullOrEmpty(mCurRegionID))
        {
            RegionInfo regionData = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mCurRegionID);
            // Opposite directions are numbered so their sum is 7. For example dir 2 gives
            // reverseDir 5, and the return exit is stored under that number.
            int reverseDir = 7 - dir;
            string s_dir = dir.ToString();
            string s_reverseDir = reverseDir.ToString();
            // The old exit is captured when the button is clicked, before the picker opens, and
            // all three branches below work on it.
            ExitInfo oldExitInfo = regionData.GetExitInfo(dir, mMapFlags);
            var onSelectFinish = new Action<string, string, bool>((locationID, regionID, isAutoSetExit) =>
            {
                //如果需要自动设置之前地区
                if (isAutoSetExit)
                {
                    //保险删除之前的
                    if (oldExitInfo != null)
                    {
                        // With auto-link on, the old target first loses its exit pointing back in
                        // the reverse direction, so re-linking does not leave a one-way path
                        // behind.
                        RegionInfo oldRegionData =
                            SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(oldExitInfo.LocationID, oldExitInfo.RegionID);
                        ExitInfo oldReverseExitInfo = oldRegionData.GetExitInfo(reverseDir, mMapFlags);
                        oldRegionData.ExitInfoList.Remove(oldReverseExitInfo);
                    }
                }

                if (string.IsNullOrEmpty(regionID)) //选择空地区，则新建地区
                {
                    // The new region is created in the chosen map, which may not be the open map;
                    // with auto-link on it gets a return exit to the current region.
                    RegionInfo exitRegion = CreateNewRegion(locationID);
                    if (isAutoSetExit)
                    {
                        //添加到新地区
                        ExitInfo newExitInfo = new ExitInfo()
                        {
                            Direction = reverseDir,
                            LocationID = mCurLocationID,
                            RegionID = mCurRegionID,
                            TriggerID = string.Empty,
                        };
                        exitRegion.ExitInfoList.Add(newExitInfo);
                    }

                    //连接到当前地区
                    if (oldExitInfo != null)
                    {
                        // An existing exit is retargeted in place, which keeps its flags and other
                        // settings; without one, a new exit is added and the tile and line are
                        // switched on.
                        oldExitInfo.LocationID = locationID;
                        oldExitInfo.RegionID = exitRegion.ID;
                    }
                    else
                    {
                        ExitInfo newExitInfo = new ExitInfo()
                        {
                            Direction = dir,
                            LocationID = locationID,
                            RegionID = exitRegion.ID,
                            TriggerID = string.Empty,
                        };
                        regionData.ExitInfoList.Add(newExitInfo);
                        mContainer["Region" + dir].Switch("Region");
                        mContainer["CenterRegion"]["LineRoot"][s_dir].Active = true;
                    }
                    mContainer["Region" + dir]["RegionBtn"].SetButtonOnClick(() =>
                    {
                        OnRegionBtnClick(locationID, exitRegion.ID);
                    });
                    mContainer["Region" + dir]["Name"].Text.text = exitRegion.GetName();
                }
                else if (regionID == "Empty")
                {
                    if (oldExitInfo != null)
                    {
                        // "Empty" only acts when an exit exists; the tile, the line and the exit
                        // entry are all removed together.
                        mContainer["Region" + dir].Switch("Empty");
                        mContainer["CenterRegion"]["LineRoot"][s_dir].Active = false;
                        regionData.ExitInfoList.Remove(oldExitInfo);
                    }
                }
                else
                {
                    RegionInfo exitRegion = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(locationID, regionID);
                    if (isAutoSetExit)
                    {
                        // If the target already has an exit in the reverse direction, the region
                        // that exit led to first loses its own exit in dir. That reverse exit is
                        // then pointed at the current region instead.
                        ExitInfo reverseExitInfo = exitRegion.GetExitInfo(reverseDir, mMapFlags);
                        if (reverseExitInfo != null)
                        {
                            //断开目标地区原来的连接
                            RegionInfo linkedRegionData =
                                SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(reverseExitInfo.LocationID, reverseExitInfo.RegionID);
                            ExitInfo linkedExitInfo = linkedRegionData.GetExitInfo(dir, mMapFlags);
                            linkedRegionData.ExitInfoList.Remove(linkedExitInfo);
                            reverseExitInfo.LocationID = mCurLocationID;
                            reverseExitInfo.RegionID = mCurRegionID;
                        }
                        else
                        {
                            ExitInfo newExitInfo = new ExitInfo()
                            {
                                Direction = reverseDir,
                                LocationID = mCurLocationID,
                                RegionID = mCurRegionID,
                                TriggerID = string.Empty,
                            };
                            exitRegion.ExitInfoList.Add(newExitInfo);
                            // A new return exit written into another map is saved at once with
                            // SaveMapByEditor; changes to the open map wait for the save button.
                            if (!locationID.Equals(mCurLocationID))
                                SingletonMonoBehaviour<MapModel>.Instance.SaveMapByEditor(locationID);
                        }
                    }

                    //连接到当前地区
                    if (oldExitInfo != null)
                    {
                        oldExitInfo.LocationID = locationID;
                        oldExitInfo.RegionID = regionID;
                    }
                    else
                    {
                        ExitInfo newExitInfo = new ExitInfo()
                        {
                            Direction = dir,
                            LocationID = locationID,
                            RegionID = regionID,
                            TriggerID = string.Empty,
                        };
                        regionData.ExitInfoList.Add(newExitInfo);
                        mContainer["Region" + dir].Switch("Region");
                        mContainer["CenterRegion"]["LineRoot"][s_dir].Active = true;
                    }

                    mContainer["Region" + dir]["RegionBtn"].SetButtonOnClick(() =>
                    {
                        OnRegionBtnClick(locationID, exitRegion.ID);
                    });
                    mContainer["Region" + dir]["Name"].Text.text = exitRegion.GetName();
                }

                // The dropdown is rebuilt because a region may have been added or its exit count
                // may have changed, and the red colouring depends on that count.
                UpdateRegionList();
            });

            //选择地区
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectRegion, mCurLocationID, onSelectFinish);
        }
    }

    public void OnEditConditionBtn(int dir)
    {
        if (!string.IsNullOrEmpty(mCurRegionID))
        {
            // The exit is looked up under the preview flags and may be null when the direction has
            // none; it is passed on to the editor as it is.
            ExitInfo info = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mCurRegionID).GetExitInfo(dir, mMapFlags);
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditExitInfo, info, mEditExitCallback);
        }
    }
    
    //给当前地区添加实体
    public void OnAddRegionEntityBtnClick()
    {
        if (!string.IsNullOrEmpty(mCurLocationID))
        {
            // The picker returns a dictionary keyed by string with int values. Each pair is turned
            // into one or more entities in a pooled list, and every entity is tagged with the
            // current region and map and appended to the region's entity list.
            Action<Dictionary<string, int>> callback =
                (entityInfoIDDict) =>
                {
                    RegionInfo regionInfo = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mCurRegionID);
                    foreach (var pair in entityInfoIDDict)
                    {
                        // The using block returns the pooled list when each pair is done, so the
                        // list must not be kept after it.
                        using (ListPool<MapEntityData>.Block(out var mapEntityDataList))
                        {
                            SingletonMonoBehaviour<MapEntityModel>.Instance.CreateEntityDataByEditor(pair.Key, pair.Value, mapEntityDataList);
                            foreach (var mapEntityData in mapEntityDataList)
                            {
                                mapEntityData.RegionID = mCurRegionID;
                                mapEntityData.LocationID = mCurLocationID;
                                regionInfo.EntityIDList.Add(mapEntityData.ID);
                            }
                        }
                    }
                    ShowEntityList();
                };
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.CreateEntityData, callback);
        }
    }

    public void OnEditMapEntityBtnClick()
    {
        // The editor is opened with an empty ID; when it finishes, the rows are rebuilt only if a
        // map is open.
        Action<string> callback = (selectedEntityID) =>
        {
            if (!string.IsNullOrEmpty(mCurLocationID))
            {
                ShowEntityList();
            }
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditMapEntity, string.Empty, callback);
    }

    //保存当前地图
    public void OnSaveMapBtnClick()
    {
        if (!string.IsNullOrEmpty(mCurLocationID))
        {
            // Positions are recomputed first so that the saved map carries up-to-date region
            // positions, width and height. Trigger and localization data are saved along with the
            // map.
            SetRegionPos();
            SingletonMonoBehaviour<MapModel>.Instance.SaveMapByEditor(mCurLocationID);
            SingletonMonoBehaviour<MapModel>.Instance.SaveByEditor();
            SingletonMonoBehaviour<TriggerModel>.Instance.SaveByEditor();
            Singleton<LocalizationManager>.Instance.Save();
        }
    }

    //保存地图对象
    public void OnSaveEntitiesBtnClick()
    {
        if (!string.IsNullOrEmpty(mCurLocationID))
        {
            // Region positions are recomputed here too, although this path saves entity data
            // rather than the map.
            SetRegionPos();
            SingletonMonoBehaviour<MapEntityModel>.Instance.SaveAllDataByEditor();
            SingletonMonoBehaviour<TriggerModel>.Instance.SaveByEditor();
            Singleton<LocalizationManager>.Instance.Save();
        }
    }

    public void OnShowMapBtnClick()
    {
        if (!string.IsNullOrEmpty(mCurLocationID))
        {
            // The small map is rebuilt each time it is shown, from the PosX and PosY values that
            // SetRegionPos last stored.
            InitSmallMap();
            mContainer["MapRoot"].SetActive(true);
        }
    }

    public void OnCloseMapBtnClick()
    {
        mContainer["MapRoot"].SetActive(false);
    }

    /// <summary>
    /// Runs two breadth-first passes from the map centre over exits whose targets are shown on the
    /// map. The first pass measures the grid bounds and the second assigns pixel positions. The ID
    /// and coordinate queues are filled and emptied in lockstep, so they must always be enqueued
    /// together.
    /// </summary>
    public void SetRegionPos()
    {
        Queue<string> que1 = new Queue<string>();
        Queue<Vector2> que2 = new Queue<Vector2>();
        Dictionary<string, bool> regionDict = new Dictionary<string, bool>();
        Queue<int> que3 = new Queue<int>();
        Queue<int> que4 = new Queue<int>();
        int right = 0, top = 0, left = 0, down = 0;
        // Regions are looked up by ID in the open map only, and regionDict keys on the region ID
        // alone, so an exit's map ID plays no part in what is visited.
        que1.Enqueue(SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].MapCenterID);

        que3.Enqueue(0);
        que4.Enqueue(0);
        regionDict.Add(SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].MapCenterID, true);
        while (que1.Count > 0)
        {
            RegionInfo regionData = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(que1.Dequeue());
            int posX = que3.Dequeue();
            int posY = que4.Dequeue();
            // left and down start at 0 and right and top at 0, so a coordinate greater than right
            // can never also be less than left; the else-if loses no case.
            if (posX > right) right = posX;
            else if (posX < left) left = posX;
            if (posY > top) top = posY;
            else if (posY < down) down = posY;
            foreach (ExitInfo exitInfo in regionData.ExitInfoList)
            {
                if (SingletonMonoBehaviour<MapModel>.Instance.IsShownOnMap(exitInfo.LocationID, exitInfo.RegionID) && !regionDict.ContainsKey(exitInfo.RegionID))
                {
                    regionDict.Add(exitInfo.RegionID, true);
                    Direction dir = SingletonMonoBehaviour<MapModel>.Instance.mGameData.DirectionArray[exitInfo.Direction];
                    que1.Enqueue(exitInfo.RegionID);
                    que3.Enqueue(posX + dir.x);
                    que4.Enqueue(posY + dir.y);
                }
            }
        }
        // Pads the grid by one cell on each side. Regions at x -1..2 give left -2 and right 3, so
        // the width is 5*120+100 = 700.
        left--; right++;
        down--; top++;
        //地图宽和高
        SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].MapWidth = (right - left) * 120 + 100;
        SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].MapHeight = (top - down) * 70 + 50;
        //中心地区坐标
        int centerX = SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].MapWidth / 2 - right * 120 - 50;
        int centerY = SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].MapHeight / 2 - top * 70 - 25;
        que1.Enqueue(SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].MapCenterID);
        que2.Enqueue(new Vector2(centerX, centerY));
        //显示地区
        regionDict.Clear();
        regionDict.Add(SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].MapCenterID, true);
        while (que1.Count > 0)
        {
            RegionInfo regionData = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(que1.Dequeue());
            Vector2 pos = que2.Dequeue();
            regionData.PosX = pos.x;
            regionData.PosY = pos.y;
            foreach (ExitInfo exitInfo in regionData.ExitInfoList)
            {
                if (SingletonMonoBehaviour<MapModel>.Instance.IsShownOnMap(exitInfo.LocationID, exitInfo.RegionID) && !regionDict.ContainsKey(exitInfo.RegionID))
                {
                    regionDict.Add(exitInfo.RegionID, true);
                    Direction dir = SingletonMonoBehaviour<MapModel>.Instance.mGameData.DirectionArray[exitInfo.Direction];
                    que1.Enqueue(exitInfo.RegionID);
                    // Each grid step is 120 units across and 70 up, matching the cell sizes used
                    // for the width and height above.
                    que2.Enqueue(new Vector2(pos.x + dir.x * 120, pos.y + dir.y * 70));
                }
            }
        }
    }

    /// <summary>
    /// Sizes the list to the stored map size, then walks breadth-first from the map centre like
    /// OnFixBtn and places one tile per reached region. Tiles for the open map use their stored
    /// positions. A neighbour in another map is placed one grid step from the tile that first
    /// reached it.
    /// </summary>
    public void InitSmallMap()
    {
        RectTransform rectTransform =
            mAllRegionList.transform.GetComponent<RectTransform>();
        var mapInfo = SingletonMonoBehaviour<MapModel>.Instance.GetMapInfo(mCurLocationID);
        rectTransform.sizeDelta = new Vector2(mapInfo.MapWidth, mapInfo.MapHeight);
        mAllRegionList.Clear(true);
        Queue<KeyValuePair<string, string>> que = new Queue<KeyValuePair<string, string>>();
        Queue<Vector2> que2 = new Queue<Vector2>();
        Dictionary<string, Dictionary<string, bool>> connectRegionDict = new Dictionary<string, Dictionary<string, bool>>();
        Dictionary<string, Dictionary<string, bool>> shownRegionDict = new Dictionary<string, Dictionary<string, bool>>();
        //开始地区
        RegionInfo startRegion =
                SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mCurLocationID,
                    SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].MapCenterID);
        KeyValuePair<string, string> kv =
                    new KeyValuePair<string, string>(mCurLocationID, startRegion.ID);
        que.Enqueue(kv);
        Dictionary<string, bool> regionDict = new Dictionary<string, bool>();
        connectRegionDict.Add(mCurLocationID, regionDict);
        regionDict.Add(startRegion.ID, true);
        // que2 holds positions in the same order as the pairs in que, so each dequeue at the top
        // of the loop pairs them up.
        que2.Enqueue(new Vector2(startRegion.PosX, startRegion.PosY));
        while (que.Count > 0)
        {
            kv = que.Dequeue();
            string mapID = kv.Key;
            string regionID = kv.Value;

            RegionInfo regionData = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mapID, regionID);
            //建立地区
            TransformContainer c = mContainer[mAllRegionList.InstantiateItem()];
            var pos = que2.Dequeue();
            c.transform.localPosition = pos;
            c["Name"].Text.text = regionData.GetName();
            // The colour is reset to white, and the later checks override earlier ones. A region
            // that is both current and the start region therefore shows green, since the start
            // check comes last.
            c["Name"].Text.color = Color.white;
            if (regionData.ID == mCurRegionID)
            {
                c["Name"].Text.color = Color.red;
            }

            if (regionData.ID == mapInfo.MapCenterID)
            {
                c["Name"].Text.color = Color.yellow;
            }

            if (regionData.ID == mapInfo.StartRegionID)
            {
                c["Name"].Text.color = Color.green;
            }
            //ID
            c["ID"].Text.text = regionData.ID;
            //地图名字
            if (mCurLocationID == mapID)
            {
                c["MapName"].Active = false;
            }
            else
            {
                c["MapName"].Active = true;
                c["MapName"].Text.text = mapID;
            }
            c.SetButtonOnClick(()=>
            {
                // Only tiles of the open map switch region. Clicking the current region's tile, or
                // one in another map, does nothing.
                if (mapID == mCurLocationID && regionData.ID != mCurRegionID)
                {
                    mCurRegionID = regionData.ID;
                    ShowRegionInfo();
                    mContainer["MapRoot"].SetActive(false);
                }
            });

            //连接处理
            var lineRoot = c["LineRoot"];
            for (int i = 0; i < 8; i++)
            {
                string s_dir = i.ToString();
                // Each line starts off and is only switched on for a live exit to a target that is
                // shown on the map.
                lineRoot[s_dir].SetActive(false);
                if (mCurLocationID == mapID)
                {
                    ExitInfo exitInfo = regionData.GetExitInfo(i, mMapFlags);
                    if (exitInfo != null && exitInfo.IsAcitve(mMapFlags))
                    {
                        RegionInfo targetRegionData =
                            SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(exitInfo.LocationID,
                                exitInfo.RegionID);
                        if (targetRegionData != null)
                        {
                            if (targetRegionData.IsShownOnMap)
                            {
                                Dictionary<string, bool> targetRegionDict;
                                if (!connectRegionDict.TryGetValue(exitInfo.LocationID, out targetRegionDict))
                                {
                                    targetRegionDict = new Dictionary<string, bool>();
                                    connectRegionDict.Add(exitInfo.LocationID, targetRegionDict);
                                }
                                if (!targetRegionDict.ContainsKey(exitInfo.RegionID))
                                {
                                    targetRegionDict.Add(exitInfo.RegionID, true);
                                    KeyValuePair<string, string> tkv 
                                        = new KeyValuePair<string, string>(exitInfo.LocationID, exitInfo.RegionID);
                                    que.Enqueue(tkv);
                                    //位置计算
                                    if (exitInfo.LocationID == mCurLocationID)
                                    {
                                        que2.Enqueue(new Vector2(targetRegionData.PosX, targetRegionData.PosY));
                                    }
                                    else
                                    {
                                        Direction dir = SingletonMonoBehaviour<MapModel>.Instance.mGameData
                                            .DirectionArray[exitInfo.Direction];
                                        que2.Enqueue(new Vector2(pos.x + dir.x * 120, pos.y + dir.y * 70));
                                    }
                                }
                                Dictionary<string, bool> targetConnectRegionDict;
                                // Lines into another map are always drawn, since that map never
                                // gets an entry in shownRegionDict. Within the open map, a region
                                // draws a line only toward tiles already finished. The first
                                // region has no entry yet, so it draws all of its lines.
                                if (!shownRegionDict.TryGetValue(exitInfo.LocationID, out targetConnectRegionDict))
                                {
                                    lineRoot[s_dir].SetActive(true);
                                }
                                else
                                {
                                    if (targetConnectRegionDict.ContainsKey(exitInfo.RegionID))
                                    {
                                        lineRoot[s_dir].SetActive(true);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A region is recorded only after its lines are decided, which is why the checks above
            // see only earlier tiles.
            if (mCurLocationID == mapID)
            {
                Dictionary<string, bool> targetConnectRegionDict;
                if (!shownRegionDict.TryGetValue(mapID, out targetConnectRegionDict))
                {
                    targetConnectRegionDict = new Dictionary<string, bool>();
                    shownRegionDict.Add(mapID, targetConnectRegionDict);
                }
                targetConnectRegionDict.Add(regionData.ID, true);
            }
        }
    }

    //设置起始地区
    public void OnSetStartBtnClick()
    {
        if (!string.IsNullOrEmpty(mCurRegionID))
        {
            // The start region is the one OnOpenBtnClick and cross-map jumps first show.
            SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].StartRegionID = mCurRegionID;
        }
    }

    //设置地图中心
    public void OnSetMapCenterBtnClick()
    {
        if (!string.IsNullOrEmpty(mCurRegionID))
        {
            // The map centre is the root of the walks in SetRegionPos, InitSmallMap and OnFixBtn,
            // and the origin of the position grid.
            SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[mCurLocationID].MapCenterID = mCurRegionID;
        }
    }

    //修改地区ID
    private void OnRegionIDEditBtnClick()
    {
        Action<string> callback = (targetID) =>
        {
            // Nothing happens when the ID is unchanged or SetRegionID reports failure. On success
            // the dropdown is rebuilt so the renamed region moves to its sorted place.
            if (!string.Equals(targetID, mCurRegionID))
            {
                string regionID = mCurRegionID;
                if (SingletonMonoBehaviour<MapModel>.Instance.SetRegionID(mCurLocationID, regionID, targetID))
                {
                    mCurRegionID = targetID;
                    UpdateRegionList();
                    ShowRegionInfo();
                }
            }
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorString, mCurRegionID, callback);
    }

    //更新所有标记
    private void UpdateAllFlagList()
    {
        // One row per known flag. A toggle starts on only if the flag is in mMapFlags, and
        // toggling it refreshes the direction tiles because exit activity depends on the flags.
        mAllFlagItemList.Clear(true);
        for (int i = 0; i < SingletonMonoBehaviour<MapModel>.Instance.mGameData.AllMapFlags.Count; i++)
        {
            string flag = SingletonMonoBehaviour<MapModel>.Instance.mGameData.AllMapFlags[i];
            Transform flagTrans = mAllFlagItemList.InstantiateItem();
            var container = mContainer[flagTrans];
            //ID
            container["FlagText"].Text.text = flag;
            //开启
            container.Toggle.isOn = mMapFlags.ContainsKey(flag);
            container.SetToggleOnValueChanged((isOn) =>
            {
                if (isOn)
                {
                    // Turning a flag on stores true; turning it off removes the key, so presence
                    // alone marks a flag as set.
                    mMapFlags[flag] = true;
                }
                else
                {
                    if (mMapFlags.ContainsKey(flag))
                    {
                        mMapFlags.Remove(flag);
                    }
                }
                UpdateExit();
            });
            //删除
            container["RemoveFlagBtn"].SetButtonOnClick(() =>
            {
                // Deleting a flag removes it from the game data and from the preview set, and
                // destroys only this row.
                SingletonMonoBehaviour<MapModel>.Instance.mGameData.AllMapFlags.Remove(flag);
                if (mMapFlags.ContainsKey(flag))
                {
                    mMapFlags.Remove(flag);
                }
                mAllFlagItemList.RemoveItem(flagTrans);
            });
        }
    }

    //添加标记
    private void OnAddFlagBtnClick()
    {
        Action<string> callback = (content) =>
        {
            // Empty names and names already in the list are ignored; the list is rebuilt after an
            // add.
            if (!string.IsNullOrEmpty(content) && !SingletonMonoBehaviour<MapModel>.Instance.mGameData.AllMapFlags.Contains(content))
            {
                SingletonMonoBehaviour<MapModel>.Instance.mGameData.AllMapFlags.Add(content);
                UpdateAllFlagList();
            }
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorString, "", callback);
    }

    private void OnMoveRegionBtnClick()
    {
        Action<string> callback = (targetMapID) =>
        {
            // After the region moves, the first key in the map's dictionary enumeration becomes
            // the current region; this is not the first entry of the sorted dropdown. Both views
            // are then rebuilt.
            SingletonMonoBehaviour<MapModel>.Instance.CutRegionToOtherMap(mCurLocationID, mCurRegionID, targetMapID);
            var enumerator = SingletonMonoBehaviour<MapModel>.Instance.GetMapInfo(mCurLocationID).RegionDataDict.GetEnumerator();
            enumerator.MoveNext();
            mCurRegionID = enumerator.Current.Key;
            UpdateRegionList();
            ShowRegionInfo();
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMap, callback);
    }
}
