/*
 * Edits the technology research tree held by TechnologyModel.Instance, with a grid of research
 * nodes on one side and an inspector for the selected research on the other. Init wires the fixed
 * buttons once. Show fills the "add value" and "add flag" dropdowns from the game data and then
 * redraws everything. Each edit writes straight into the model's TechResearchInfo objects and then
 * reruns the matching refresh method. The shared state is the model's CurSelectResearch: the tree,
 * the inspector and every row handler read it, and clicking a node changes it through
 * SelectResearch before redrawing. The save buttons call SaveInfo; the plain close button closes
 * without calling it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class PanelTechEditor : PanelBase
{
    /// <summary>
    /// Dropdown option that also carries the TechItem it was built from, so a handler can turn the
    /// chosen index back into an item ID. Every `as ItemOption` cast in this panel depends on the
    /// dropdown options having been built from this type.
    /// </summary>
    private class ItemOption : Dropdown.OptionData
    {
        public TechItem item;
    }
    /// <summary>
    /// Child names passed to the mContainer indexer (and to row containers) to reach buttons,
    /// inputs, lists and text elements by name.
    /// </summary>
    public static class UIElement
    {
        public const string SaveBtn = "SaveBtn";
        public const string SaveCloseBtn = "SaveCloseBtn";
        public const string CloseBtn = "CloseBtn";
        public const string RevertBtn = "RevertBtn";

        public const string RefreshModuleBtn = "RefreshModuleBtn";
        public const string ModuleSearchInput = "ModuleSearchInput";
        public const string ModuleList = "ModuleList";
        public const string ModuleToggle = "ModuleToggle";
        public const string ModuleNameText = "ModuleNameText";

        public const string OpenModuleEditorBtn = "OpenModuleEditorBtn";
        public const string TechTreePanel = "TechTreePanel";

        public const string NewTechBtn = "NewTechBtn";
        public const string ClearTreeBtn = "ClearTreeBtn";
        public const string TreeView = "TreeView";
        public const string ResearchItemList = "ResearchItemList";
        public const string ResearchPhantom = "ResearchPhantom";
        public const string TechName = "TechName";
        public const string PreditionToggle = "PreditionToggle";
        public const string RemoveBtn = "RemoveBtn";

        public const string TechInspector = "TechInspector";
        public const string ResearchNameInput = "ResearchNameInput";
        public const string ResearchIdInputField = "ResearchIdInputField";
        public const string InitStatusToggle = "InitStatusToggle";

        public const string AddCostBtn = "AddCostBtn";
        public const string CostItemList = "CostItemList";
        public const string CostItemBtn = "CostItemBtn";
        public const string CostItemText = "CostItemText";
        public const string CostAmountInputField = "CostAmountInputField";
        public const string RemoveCostBtn = "RemoveCostBtn";

        public const string ProgressInput = "ProgressInput";
        public const string MoneyInput = "MoneyInput";
        public const string PrestigeInput = "PrestigeInput";
        public const string SchoolLevelInput = "SchoolLevelInput";

        public const string TechNameConfig = "TechNameConfig";
        public const string TechDescConfig = "TechDescConfig";
        public const string ContentText = "ContentText";
        public const string TextIdBtn = "TextIdBtn";

        public const string TechValueList = "TechValueList";
        public const string ItemDrop = "ItemDrop";
        public const string Ratio = "Ratio";
        public const string Addition = "Addition";
        public const string DeleteBtn = "DeleteBtn";
        public const string ValueDesc = "ValueDesc";
        public const string NewValueItemDrop = "NewValueItemDrop";
        public const string AddNewValueBtn = "AddNewValueBtn";

        public const string TechFlagList = "TechFlagList";
        public const string FlagDesc = "FlagDesc";
        public const string NewFlagValueDrop = "NewFlagValueDrop";
        public const string AddNewFlagBtn = "AddNewFlagBtn";
        public const string Text = "Text";
    }

    /// <summary>
    /// Row list for the selected research's cost entries. It is cleared and refilled on every
    /// UpdateInspectorInfo call.
    /// </summary>
    private ItemList mCostItemList;

    /// <summary>
    /// Rect that drag screen positions are converted into, so grid cells are measured in the node
    /// list's own local space.
    /// </summary>
    private RectTransform mResearchItemRoot;
    private ItemList mResearchItemList;
    /// <summary>
    /// Outline that follows the pointer while a node is dragged, showing the grid cell it will snap
    /// to. It is hidden whenever no drag is in progress.
    /// </summary>
    private RectTransform mResearchPhantom;

    /// <summary>
    /// Size of one tree grid cell in local units. A research at X=2, Y=-1 is placed at (2*150,
    /// -1*100) = (300, -100).
    /// </summary>
    private const int ResearchGridX = 150;
    private const int ResearchGridY = 100;

    /// <summary>
    /// Runs the one-time setup: each ItemList is initialised before anything instantiates rows in
    /// it, and button handlers are attached here so they are not added again on every Show.
    /// </summary>
    public override void Init(params object[] args)
    {
        // 初始化模块列表
        mContainer[UIElement.ModuleList].ItemList.Init();
        // 初始化科技树编辑界面
        mResearchItemRoot = mContainer[UIElement.ResearchItemList].rectTransform;
        mResearchItemList = mContainer[UIElement.ResearchItemList].ItemList;
        mResearchItemList.Init();
        mResearchPhantom = mContainer[UIElement.ResearchPhantom].rectTransform;
        // 初始化科技数值效果编辑界面
        mContainer[UIElement.TechValueList].ItemList.Init();
        // 初始化科技标记效果编辑界面
        mContainer[UIElement.TechFlagList].ItemList.Init();


        mContainer[UIElement.SaveBtn].SetButtonOnClick(() =>
        {
            TechnologyModel.Instance.SaveInfo();
        });
        mContainer[UIElement.SaveCloseBtn].SetButtonOnClick(() =>
        {
            TechnologyModel.Instance.SaveInfo();
            UIManager.Instance.CloseUnique(PanelEnum.TechEditor);
        });
        mContainer[UIElement.CloseBtn].SetButtonOnClick(() =>
        {
            UIManager.Instance.CloseUnique(PanelEnum.TechEditor);
        });
        // Revert only redraws the tree and the inspector from the model's current objects; it does
        // not call anything on the model itself.
        mContainer[UIElement.RevertBtn].SetButtonOnClick(() =>
        {
            UpdateAll();
        });
        mContainer[UIElement.RefreshModuleBtn].SetButtonOnClick(() =>
        {
            UpdateAll();
        });
        mContainer[UIElement.OpenModuleEditorBtn].SetButtonOnClick(() =>
        {
            UIManager.Instance.OpenUnique(PanelEnum.TechModuleEditor);
        });
        // Opens the string editor with an empty initial text. An empty result is ignored. A null
        // return from AddNewResearch leaves the selection and the view unchanged, so a new
        // research is selected and shown only when the model accepts the ID.
        mContainer[UIElement.NewTechBtn].SetButtonOnClick(() =>
        {
            UIManager.Instance.OpenUnique(PanelEnum.EditorString, "", new Action<string>(newID =>
            {
                if (!string.IsNullOrEmpty(newID))
                {

                    TechResearchInfo newResearch = TechnologyModel.Instance.AddNewResearch(newID);
                    if (newResearch != null)
                    {
                        TechnologyModel.Instance.SelectResearch(newResearch);
                        UpdateTree();
                        UpdateInspector();
                    }
                }
            }));
        });
        mContainer[UIElement.ClearTreeBtn].SetButtonOnClick(() =>
        {
            TechnologyModel.Instance.ClearCurTree();
            UpdateTree();
            UpdateInspector();
        });

        // Adds the value effect chosen in the dropdown to the selected research, passing 1 and 0
        // as its numbers, then rebuilds only the value rows.
        mContainer[UIElement.AddNewValueBtn].SetButtonOnClick(() =>
        {
            Dropdown valueDrop = mContainer[UIElement.NewValueItemDrop].Dropdown;
            if (valueDrop.value >= 0)
            {
                string valueItemId = (valueDrop.options[valueDrop.value] as ItemOption).item.ID;
                TechnologyModel.Instance.AddNewValueIntoResearch(valueItemId, 1, 0);
                this.UpdateValueList();
            }
        });
        // Adds the flag chosen in the dropdown to the selected research and rebuilds only the flag
        // rows.
        mContainer[UIElement.AddNewFlagBtn].SetButtonOnClick(() =>
        {
            Dropdown flagDropdown = mContainer[UIElement.NewFlagValueDrop].Dropdown;
            if (flagDropdown.value >= 0)
            {
                string flagItemId = (flagDropdown.options[flagDropdown.value] as ItemOption).item.ID;
                TechnologyModel.Instance.AddNewFlagIntoResearch(flagItemId);
                this.UpdateFlagList();
            }
        });

        mCostItemList = mContainer[UIElement.CostItemList].ItemList;
        mCostItemList.Init();

        mContainer[UIElement.AddCostBtn].SetButtonOnClick(this.OnAddCostBtnClick);
    }


    public override void UnInit()
    {
    }

    /// <summary>
    /// The option lists are rebuilt on every Show so they match ValueMap and FlagMap at that
    /// moment. Each option's text is the map key and its item is the map value. Both dropdowns are
    /// reset to the first entry before UpdateAll draws the tree and the inspector.
    /// </summary>
    public override void Show(params object[] args)
    {
        LoadModuleOptionData();

        Dictionary<string, TechValueItem> allValueMap = TechnologyModel.Instance.mGameData.ValueMap;

        List<Dropdown.OptionData> valueOptionDatas = new List<Dropdown.OptionData>();
        foreach (KeyValuePair<string, TechValueItem> kvp in allValueMap)
        {
            valueOptionDatas.Add(new ItemOption
            {
                text = kvp.Key,
                item = kvp.Value
            });
        }
        mContainer[UIElement.NewValueItemDrop].Dropdown.options = valueOptionDatas;
        mContainer[UIElement.NewValueItemDrop].Dropdown.value = 0;

        Dictionary<string, TechFlagItem> allFlagMap = TechnologyModel.Instance.mGameData.FlagMap;

        List<Dropdown.OptionData> flagOptionDatas = new List<Dropdown.OptionData>();
        foreach (KeyValuePair<string, TechFlagItem> kvp in allFlagMap)
        {
            flagOptionDatas.Add(new ItemOption
            {
                text = kvp.Key,
                item = kvp.Value
            });
        }
        mContainer[UIElement.NewFlagValueDrop].Dropdown.options = flagOptionDatas;
        mContainer[UIElement.NewFlagValueDrop].Dropdown.value = 0;

        this.UpdateAll();
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
    }

    private void LoadModuleOptionData()
    {
    }

    /// <summary>
    /// Full redraw. The tree goes first, so a selection made in the tree is already current when
    /// the inspector reads it.
    /// </summary>
    private void UpdateAll()
    {
        // 更新左侧科技树
        this.UpdateTree();
        // 更新右侧编辑面板
        this.UpdateInspector();
    }


    #region 科技树

    /// <summary>
    /// With no TreeInfo, the panel stays visible but the new, clear and tree view elements are
    /// hidden, and DrawTechTree is not reached. Everything it touches depends on a loaded tree.
    /// </summary>
    private void UpdateTree()
    {
        if (TechnologyModel.Instance.mGameData.TreeInfo == null)
        {
            mContainer[UIElement.TechTreePanel].Active = true;
            mContainer[UIElement.NewTechBtn].Active = false;
            mContainer[UIElement.ClearTreeBtn].Active = false;
            mContainer[UIElement.TreeView].Active = false;
            return;
        }

        mContainer[UIElement.TechTreePanel].Active = true;
        mContainer[UIElement.NewTechBtn].Active = true;
        mContainer[UIElement.ClearTreeBtn].Active = true;
        mContainer[UIElement.TreeView].Active = true;

        this.DrawTechTree();
    }

    /// <summary>
    /// Rebuilds one node per entry of GetAllResearchInfoMap. Each node's handlers capture that
    /// node's research, its transform and the selection read at the start of this call. Click,
    /// remove and precondition edits all call DrawTechTree again, so those captured values are
    /// refreshed after every change.
    /// </summary>
    private void DrawTechTree()
    {
        mResearchItemList.Clear();

        TechResearchInfo curSelectResearch = TechnologyModel.Instance.CurSelectResearch;

        foreach (KeyValuePair<string, TechResearchInfo> kvp in TechnologyModel.Instance.GetAllResearchInfoMap())
        {
            string researchId = kvp.Key;
            TechResearchInfo research = kvp.Value;

            Transform researchTrans = mResearchItemList.InstantiateItem();
            TransformContainer researchContainer = new TransformContainer(researchTrans);

            // Grid coordinates are stored in cells, not pixels, and scaled here by the cell size.
            researchContainer.rectTransform.anchoredPosition = new Vector2(research.X * ResearchGridX, research.Y * ResearchGridY);

            // Runs once per node, so the phantom is always hidden after a redraw, including one
            // triggered during or after a drag.
            mResearchPhantom.gameObject.SetActive(false);
            researchContainer.SetOnBeginDrag((obj, eventData) =>
             {
                 mResearchPhantom.gameObject.SetActive(true);
             });

            // Snaps the phantom to the cell under the pointer. The int casts truncate toward zero,
            // and x is then clamped to 0 or more and y to 0 or less, so nodes can only go right of
            // and below the origin. For example, local (320, -250) gives x=2 and y=-2, which is
            // (300, -200); local (-40, 130) gives x=0 and y=1, and y is then clamped to 0.
            researchContainer.SetOnDrag((obj, eventData) =>
         {
             Vector2 localpos;
             RectTransformUtility.ScreenPointToLocalPointInRectangle(mResearchItemRoot, eventData.position, eventData.pressEventCamera, out localpos);

             int x = (int)(localpos.x / ResearchGridX);
             if (x < 0)
             {
                 x = 0;
             }
             int y = (int)(localpos.y / ResearchGridY);
             if (y > 0)
             {
                 y = 0;
             }
             mResearchPhantom.localPosition = new Vector2(x * ResearchGridX, y * ResearchGridY);
             Debug.Log("drag-->x:" + x + ",y:" + y);
         });
            // Uses the same snapping as the drag handler. It moves the node, writes the cell back
            // into research.X and research.Y so the position is kept in the model, and hides the
            // phantom.
            researchContainer.SetOnEndDrag((obj, eventData) =>
         {
             Vector2 localpos;
             RectTransformUtility.ScreenPointToLocalPointInRectangle(mResearchItemRoot, eventData.position, eventData.pressEventCamera, out localpos);

             int x = (int)(localpos.x / ResearchGridX);
             if (x < 0)
             {
                 x = 0;
             }
             int y = (int)(localpos.y / ResearchGridY);
             if (y > 0)
             {
                 y = 0;
             }
             researchTrans.GetComponent<RectTransform>().anchoredPosition = new Vector2(x * ResearchGridX, y * ResearchGridY);
             research.X = x;
             research.Y = y;

             mResearchPhantom.gameObject.SetActive(false);
             Debug.Log("end-->x:" + x + ",y:" + y);
         });

            // The selected research is tinted red; all others are white.
            researchContainer.Image.color = (curSelectResearch == research) ? Color.red : Color.white;

            // Selecting redraws the whole tree so the red tint and every node's precondition
            // toggle are recomputed for the new selection before the inspector is refilled.
            researchContainer.SetOnClick((obj, eventData) =>
            {
                TechnologyModel.Instance.SelectResearch(research);
                this.DrawTechTree();
                this.UpdateInspector();
            });
            researchContainer[UIElement.TechName].Text.text = research.GetName();

            // Removing a research redraws only the tree; the inspector is not refreshed here.
            researchContainer[UIElement.RemoveBtn].SetButtonOnClick(() =>
            {
                TechnologyModel.Instance.RemoveResearchFromTree(research);
                this.DrawTechTree();
            });

            // The toggle shows whether the selected research lists this node as a precondition. It
            // can only be used on other nodes, and not on one that already lists the selected
            // research as its own precondition, because that would create a direct two-node loop.
            researchContainer[UIElement.PreditionToggle].Active = (curSelectResearch != null);
            researchContainer[UIElement.PreditionToggle].Toggle.interactable = !(curSelectResearch == null || curSelectResearch == research || research.PreconditionList.Contains(curSelectResearch.ID));
            // Old listeners are removed before isOn is set, so setting the displayed state does
            // not run the previous handler and change the model.
            researchContainer[UIElement.PreditionToggle].Toggle.onValueChanged.RemoveAllListeners();
            researchContainer[UIElement.PreditionToggle].Toggle.isOn = (curSelectResearch != null && curSelectResearch.PreconditionList.Contains(research.ID));

            // Checking the toggle makes this node a precondition of the selected research.
            // Unchecking removes it. Either change then redraws the tree so every toggle's state
            // and interactability is recomputed.
            researchContainer[UIElement.PreditionToggle].Toggle.onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    if (curSelectResearch != null)
                    {
                        List<string> researchInfoList = TechnologyModel.Instance.mGameData.TreeInfo.ResearchInfoList;
                        // 添加一个前提，先检查前提两侧的依赖链还是不是一支闭合的环
                        List<TechResearchInfo> findList = new List<TechResearchInfo>();
                        // Walks the precondition graph upward, one level per pass, starting from
                        // this node's own preconditions. If the selected research is reached, this
                        // node already depends on it, and adding the link would close a ring. The
                        // walk keeps no visited set and ends only because the tree has no rings,
                        // which is the rule this check maintains.
                        foreach (string lastId in research.PreconditionList)
                        {
                            TechResearchInfo lastInfo = TechnologyModel.Instance.GetResearchInfoById(lastId);
                            findList.Add(lastInfo);
                        }

                        while (findList.Count > 0)
                        {
                            List<TechResearchInfo> isFoundAgain = new List<TechResearchInfo>();
                            foreach (TechResearchInfo lastInfo in findList)
                            {
                                if (lastInfo == curSelectResearch)
                                {
                                    Debug.LogWarning("Deteced A Ring After Set Precondition");
                                    // Setting isOn back to false fires this same listener with
                                    // false. Remove then finds nothing to remove and returns
                                    // early, so no redraw happens, and the outer return skips the
                                    // add.
                                    researchContainer[UIElement.PreditionToggle].Toggle.isOn = false;
                                    return;
                                }
                                else
                                {
                                    foreach (string lastId in lastInfo.PreconditionList)
                                    {
                                        TechResearchInfo lastlastInfo = TechnologyModel.Instance.GetResearchInfoById(lastId);
                                        isFoundAgain.Add(lastlastInfo);
                                    }
                                }
                            }
                            findList = isFoundAgain;
                        }

                        curSelectResearch.PreconditionList.Add(research.ID);
                    }
                }
                else
                {
                    if (curSelectResearch != null)
                    {
                        // If the ID was not in the list, nothing changed, so the redraw is
                        // skipped.
                        if (!curSelectResearch.PreconditionList.Remove(research.ID))
                        {
                            return;
                        }
                    }
                }
                this.DrawTechTree();
            });
        }
    }


    #endregion

    #region 科技编辑

    /// <summary>
    /// With nothing selected, the inspector is hidden. The three helpers below read
    /// CurSelectResearch without a null check, so they run only after this guard.
    /// </summary>
    private void UpdateInspector()
    {
        if (TechnologyModel.Instance.CurSelectResearch == null)
        {
            mContainer[UIElement.TechInspector].Active = false;
            return;
        }

        mContainer[UIElement.TechInspector].Active = true;

        this.UpdateInspectorInfo();
        this.UpdateValueList();
        this.UpdateFlagList();
    }

    /// <summary>
    /// Refills the basic fields and cost rows from the selected research. Cost, name and
    /// description edits call it again to redraw, so every persistent field removes or replaces its
    /// listener before adding a new one. Otherwise earlier listeners would build up and keep
    /// writing into previously selected research objects.
    /// </summary>
    private void UpdateInspectorInfo()
    {
        TechResearchInfo curResearch = TechnologyModel.Instance.CurSelectResearch;
        mContainer[UIElement.ResearchIdInputField].InputField.text = curResearch.ID;
        mContainer[UIElement.ResearchIdInputField].InputField.onEndEdit.RemoveAllListeners();
        mContainer[UIElement.ResearchIdInputField].InputField.onEndEdit.AddListener(delegate (string value)
        {
        });
        // 初始解锁状态
        mContainer[UIElement.InitStatusToggle].SetToggleOnValueChanged(null);
        mContainer[UIElement.InitStatusToggle].Toggle.isOn = (curResearch.InitStatus == ResearchStatus.Completed) ? true : false;
        mContainer[UIElement.InitStatusToggle].SetToggleOnValueChanged((bool isOn) =>
        {
            curResearch.InitStatus = isOn ? ResearchStatus.Completed : ResearchStatus.Locked;
        });

        mCostItemList.Clear();

        if (curResearch.CostMap != null)
        {
            foreach (KeyValuePair<string, int> item in curResearch.CostMap)
            {
                string itemInfoID = item.Key;
                ItemInfo itemInfo = ItemModel.Instance.GetItemInfoByID(item.Key);
                Transform itemTrans = mCostItemList.InstantiateItem();
                TransformContainer container = mContainer[itemTrans];
                container[UIElement.CostItemText].Text.text = itemInfo.GetName();
                // Replaces this cost's item with one picked in the item selector. The swap happens
                // only if the picked item is different and not already a cost. The new entry
                // starts at amount 1, so {A:5} becomes {B:1}.
                container[UIElement.CostItemBtn].SetButtonOnClick(() =>
                {
                    UIManager.Instance.OpenUnique(PanelEnum.SelectItemInfo, ItemModel.Instance.GetClassifiedItemInfoMap(), new Action<string>(selectedItemInfoID =>
                    {
                        if (!curResearch.CostMap.ContainsKey(selectedItemInfoID) && itemInfoID != selectedItemInfoID)
                        {
                            curResearch.CostMap.Add(selectedItemInfoID, 1);
                            curResearch.CostMap.Remove(itemInfoID);
                            this.UpdateInspectorInfo();
                        }
                    }));
                });
                container[UIElement.CostAmountInputField].InputField.text = item.Value.ToString();
                // An empty entry leaves the stored amount unchanged. The rows are redrawn either
                // way, so the field shows the stored value again.
                container[UIElement.CostAmountInputField].SetInputFieldOnEndEdit((string content) =>
                {
                    if (!String.IsNullOrEmpty(content))
                    {
                        curResearch.CostMap[itemInfoID] = Int32.Parse(content);
                    }
                    this.UpdateInspectorInfo();
                });
                container[UIElement.RemoveCostBtn].SetButtonOnClick(() =>
                {
                    curResearch.CostMap.Remove(itemInfoID);
                    this.UpdateInspectorInfo();
                });

            }
        }
        // The four numeric fields write into the research when editing ends. They are not redrawn
        // afterwards, so the field keeps whatever text was typed.
        mContainer[UIElement.ProgressInput].InputField.text = curResearch.TotalProgress.ToString();
        mContainer[UIElement.ProgressInput].InputField.onEndEdit.RemoveAllListeners();
        mContainer[UIElement.ProgressInput].InputField.onEndEdit.AddListener(delegate (string value)
        {
            curResearch.TotalProgress = Int32.Parse(value);
        });

        mContainer[UIElement.MoneyInput].InputField.text = curResearch.Cost.ToString();
        mContainer[UIElement.MoneyInput].InputField.onEndEdit.RemoveAllListeners();
        mContainer[UIElement.MoneyInput].InputField.onEndEdit.AddListener(delegate (string value)
        {
            curResearch.Cost = Int32.Parse(value);
        });

        mContainer[UIElement.PrestigeInput].InputField.text = curResearch.RequiredPrestige.ToString();
        mContainer[UIElement.PrestigeInput].InputField.onEndEdit.RemoveAllListeners();
        mContainer[UIElement.PrestigeInput].InputField.onEndEdit.AddListener(delegate (string value)
        {
            curResearch.RequiredPrestige = Int32.Parse(value);
        });

        mContainer[UIElement.SchoolLevelInput].InputField.text = curResearch.RequireSchoolLevel.ToString();
        mContainer[UIElement.SchoolLevelInput].InputField.onEndEdit.RemoveAllListeners();
        mContainer[UIElement.SchoolLevelInput].InputField.onEndEdit.AddListener(delegate (string value)
        {
            curResearch.RequireSchoolLevel = Int32.Parse(value);
        });

        TransformContainer nameContainer = mContainer[UIElement.TechNameConfig];
        TransformContainer descContainer = mContainer[UIElement.TechDescConfig];
        nameContainer[UIElement.ContentText].Text.text = curResearch.GetName();
        nameContainer[UIElement.TextIdBtn][UIElement.Text].Text.text = curResearch.GetName();
        // Opens the language editor on the research's language data at the "Name" entry. When it
        // returns, the tree is redrawn as well, because tree nodes show GetName.
        nameContainer[UIElement.TextIdBtn].SetButtonOnClick(() =>
        {
            UIManager.Instance.OpenUnique(PanelEnum.EditorLanguageData, curResearch.GetLanguageData(), new Action<string>(newpath =>
            {
                this.DrawTechTree();
                this.UpdateInspectorInfo();
            }), "Name");
        });
        descContainer[UIElement.ContentText].Text.text = curResearch.GetDesc();
        descContainer[UIElement.TextIdBtn][UIElement.Text].Text.text = curResearch.GetDesc();
        // Same as the name button but for the "Desc" entry. Only the inspector is refreshed, since
        // the tree does not show descriptions.
        descContainer[UIElement.TextIdBtn].SetButtonOnClick(() =>
        {
            UIManager.Instance.OpenUnique(PanelEnum.EditorLanguageData, curResearch.GetLanguageData(), new Action<string>(newpath =>
            {
                this.UpdateInspectorInfo();
            }), "Desc");
        });
    }

    /// <summary>
    /// 添加消耗
    /// </summary>
    private void OnAddCostBtnClick()
    {
        // The research is captured when the button is clicked, so the selector's result goes to
        // that research even if it finishes later. CostMap is created on first use. An item
        // already in the map is ignored, and a new cost starts at amount 1.
        TechResearchInfo curResearch = TechnologyModel.Instance.CurSelectResearch;
        UIManager.Instance.OpenUnique(PanelEnum.SelectItemInfo, ItemModel.Instance.GetClassifiedItemInfoMap(), new Action<string>(selectedItemInfoID =>
        {
            if (curResearch.CostMap == null)
            {
                curResearch.CostMap = new Dictionary<string, int>();
            }
            if (!curResearch.CostMap.ContainsKey(selectedItemInfoID))
            {
                curResearch.CostMap.Add(selectedItemInfoID, 1);
                this.UpdateInspectorInfo();
            }
        }));
    }

    /// <summary>
    /// 刷新数值修改列表
    /// </summary>
    private void UpdateValueList()
    {
        // Builds one row per value effect of the selected research. Each row has a dropdown
        // listing every value item, Ratio and Addition fields that take floats, a delete button,
        // and a description formatted with the row's numbers.
        ItemList valueList = mContainer[UIElement.TechValueList].ItemList;

        valueList.Clear();

        TechResearchInfo curSelectResearch = TechnologyModel.Instance.CurSelectResearch;

        LanguageData languageData = curSelectResearch.GetLanguageData();
        foreach (TechGameValueEffect valueItem in curSelectResearch.ValueList)
        {
            string moduleId = valueItem.ModuleId;
            string itemId = valueItem.ItemId;

            TransformContainer container = new TransformContainer(valueList.InstantiateItem());
            var itemDrop = container[UIElement.ItemDrop].Dropdown;
            Dictionary<string, TechValueItem> allValueMap = TechnologyModel.Instance.mGameData.ValueMap;

            List<Dropdown.OptionData> optionDatas = new List<Dropdown.OptionData>();
            // The listener is removed before options and value are set, so preselecting the
            // effect's current item does not write back into it. If no option's ID matches, the
            // dropdown keeps whatever index it already had.
            itemDrop.onValueChanged.RemoveAllListeners();
            foreach (KeyValuePair<string, TechValueItem> kvp in allValueMap)
            {
                optionDatas.Add(new ItemOption
                {
                    text = kvp.Key,
                    item = kvp.Value
                });
            }
            itemDrop.options = optionDatas;
            for (int p = 0; p < itemDrop.options.Count; p++)
            {
                if ((itemDrop.options[p] as ItemOption).item.ID == itemId)
                {
                    itemDrop.value = p;
                    break;
                }
            }
            // Changing the dropdown only rewrites the effect's ItemId. The description text keeps
            // showing the old item until the rows are rebuilt.
            itemDrop.onValueChanged.AddListener(delegate (int value)
            {
                if (itemDrop.value >= 0)
                {
                    valueItem.ItemId = ((itemDrop.options[itemDrop.value]) as ItemOption).item.ID;
                }
            });
            container[UIElement.Ratio].InputField.text = "" + valueItem.Ratio;
            container[UIElement.Ratio].InputField.onEndEdit.RemoveAllListeners();
            container[UIElement.Ratio].InputField.onEndEdit.AddListener(delegate (string value)
            {
                valueItem.Ratio = float.Parse(value);
            });
            container[UIElement.Addition].InputField.text = "" + valueItem.Addition;
            container[UIElement.Addition].InputField.onEndEdit.RemoveAllListeners();
            container[UIElement.Addition].InputField.onEndEdit.AddListener(delegate (string value)
            {
                valueItem.Addition = float.Parse(value);
            });
            container[UIElement.DeleteBtn].SetButtonOnClick(() =>
            {
                TechnologyModel.Instance.RemoveValueFromResearch(valueItem);
                this.UpdateValueList();
            });

            TransformContainer descContainer = container[UIElement.ValueDesc];

            // The description text comes from the child language entry keyed by the effect's item
            // ID. Ratio and Addition are passed as its format arguments, so the shown text follows
            // the current numbers.
            descContainer[UIElement.ContentText].Text.text = Singleton<LocalizationManager>.Instance.Format(languageData.ChildMap[valueItem.ItemId].GetText("Desc"), valueItem.Ratio, valueItem.Addition);
            descContainer[UIElement.TextIdBtn][UIElement.Text].Text.text = "编辑";
            descContainer[UIElement.TextIdBtn].SetButtonOnClick(() =>
            {
                // Opens the language editor at the path "<ItemId>/Desc" of the research's language
                // data and rebuilds the value rows when it returns.
                UIManager.Instance.OpenUnique(PanelEnum.EditorLanguageData, languageData, new Action<string>(newpath =>
                {
                    this.UpdateValueList();
                }), valueItem.ItemId + "/" + "Desc");
            });
        }
    }

    /// <summary>
    /// 刷新标签列表
    /// </summary>
    private void UpdateFlagList()
    {
        // Builds one row per flag effect in the same way as the value rows, except that there are
        // no numeric fields and the description is shown without formatting.
        ItemList valueList = mContainer[UIElement.TechFlagList].ItemList;

        valueList.Clear();

        TechResearchInfo curSelectResearch = TechnologyModel.Instance.CurSelectResearch;

        LanguageData languageData = curSelectResearch.GetLanguageData();
        // Iterates over a copy because flags that fail ValidModuleAndFlag are removed from the
        // research during the loop. Refreshing this list therefore also drops invalid flags from
        // the model.
        foreach (TechGameFlagEffect flagItem in curSelectResearch.FlagList.ToArray())
        {

            string itemId = flagItem.ItemId;
            if (!TechnologyModel.Instance.ValidModuleAndFlag(itemId))
            {
                TechnologyModel.Instance.RemoveFlagFromResearch(flagItem);
                continue;
            }

            TransformContainer container = new TransformContainer(valueList.InstantiateItem());
            var itemDrop = container[UIElement.ItemDrop].Dropdown;
            Dictionary<string, TechFlagItem> allFlagMap = TechnologyModel.Instance.mGameData.FlagMap;

            itemDrop.onValueChanged.RemoveAllListeners();
            List<Dropdown.OptionData> optionDatas = new List<Dropdown.OptionData>();
            foreach (KeyValuePair<string, TechFlagItem> kvp in allFlagMap)
            {
                optionDatas.Add(new ItemOption
                {
                    text = kvp.Key,
                    item = kvp.Value
                });
            }
            itemDrop.options = optionDatas;
            for (int p = 0; p < itemDrop.options.Count; p++)
            {
                if ((itemDrop.options[p] as ItemOption).item.ID == itemId)
                {
                    itemDrop.value = p;
                    break;
                }
            }
            itemDrop.onValueChanged.AddListener(delegate (int value)
            {
                if (itemDrop.value >= 0)
                {
                    flagItem.ItemId = ((itemDrop.options[itemDrop.value]) as ItemOption).item.ID;
                }
            });
            container[UIElement.DeleteBtn].SetButtonOnClick(() =>
            {
                TechnologyModel.Instance.RemoveFlagFromResearch(flagItem);
                this.UpdateFlagList();
            });
            TransformContainer descContainer = container[UIElement.FlagDesc];

            // Unlike the value rows, the flag description is shown as stored, with no format
            // arguments.
            descContainer[UIElement.ContentText].Text.text = (languageData.ChildMap[flagItem.ItemId]).GetText("Desc");
            descContainer[UIElement.TextIdBtn][UIElement.Text].Text.text = "编辑";
            descContainer[UIElement.TextIdBtn].SetButtonOnClick(() =>
            {
                // Opens the language editor at "<ItemId>/Desc" and rebuilds only the flag rows
                // when it returns.
                UIManager.Instance.OpenUnique(PanelEnum.EditorLanguageData, languageData, new Action<string>(newpath =>
                {
                    this.UpdateFlagList();
                }), flagItem.ItemId + "/" + "Desc");
            });
        }
    }

    #endregion
}
