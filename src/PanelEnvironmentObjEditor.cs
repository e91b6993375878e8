/*
 * Editor panel for environment objects. A catalog tree lists catalogs and the objects under them,
 * and selecting an object fills the info area with its ID, localized texts, comment, catalog and
 * the special interactions for the chosen status. Init wires every control, builds one text row
 * per EnvironmentObjText value and one toggle per status, then loads the tree; Show and Hide do
 * nothing, so the selection persists between openings. mEnvironmentObjInfo and mCurStatus decide
 * what UpdateInteractionList shows, and mInteractionUIMap lets an edit callback refresh a single
 * row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PanelEnvironmentObjEditor : PanelBase
{
    /// <summary>
    /// Rebuilt from the model's catalog list on each call to UpdateCatalogList.
    /// </summary>
    private List<TreeViewData> mTreeViewDataList = new List<TreeViewData>();
    private TreeView mCatalogTree;
    private EnvironmentObjInfo mEnvironmentObjInfo;
    private ItemList mStatusItemlist;
    private ItemList mInteractionList;
    private ItemList mTextList;
    /// <summary>
    /// Maps an interaction ID to its row and is rebuilt with the list. Because Dictionary.Add
    /// throws on a repeated key, an ID must not appear twice in the same interaction list.
    /// </summary>
    private Dictionary<string, TransformContainer> mInteractionUIMap = new Dictionary<string, TransformContainer>();
    /// <summary>
    /// All status toggles start off, so this keeps the enum default until a toggle is switched on.
    /// </summary>
    private EnvironmentObjStatus mCurStatus;

    public override void Init(params object[] args)
    {
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtnClick);
        mContainer["NewObjBtn"].SetButtonOnClick(OnNewObjBtn);
        mContainer["SaveBtn"].SetButtonOnClick(OnSaveBtnClick);
        mContainer["IDRoot"]["EditBtn"].SetButtonOnClick(OnEditIDBtn);
        mContainer["CommentRoot"]["Comment"].InputField.onEndEdit.AddListener(OnEndEditComment);
        mContainer["CatalogInputField"].InputField.onEndEdit.AddListener(OnEndEditCatalog);
        mCatalogTree = mContainer["CatalogTree"].TreeView;
        // Clicking a catalog node hides the info area and clears the selection. Clicking an object
        // node reloads its info from the model by ID and refills every field, including the
        // interaction list for the current status.
        mCatalogTree.onClick.AddListener((TreeViewData treeViewData) =>
        {
            if (treeViewData.mContent is EnvironmentObjEditorCatalog editorCatalog)
            {
                mContainer["InfoRoot"].SetActive(false);
                mEnvironmentObjInfo = null;
            }
            else if (treeViewData.mContent is EnvironmentObjInfo envObjInfo)
            {
                mContainer["InfoRoot"].SetActive(true);
                mEnvironmentObjInfo = SingletonMonoBehaviour<EnvironmentObjModel>.Instance.GetEnvObjInfo(envObjInfo.ID);
                mContainer["InfoRoot"]["ID"].InputField.text = mEnvironmentObjInfo.ID.ToString();
                // GetItem((int)textType) assumes that row i belongs to the text type whose numeric
                // value is i, matching the order in which Init creates the rows.
                for (EnvironmentObjText textType = EnvironmentObjText.DefaultName; textType < EnvironmentObjText.MaxCount; textType++)
                {
                    string textName = textType.ToString();
                    mContainer[mTextList.GetItem((int)textType)]["ContentText"].Text.text = mEnvironmentObjInfo.GetLanguageText(textName);
                }
                mContainer["CommentRoot"]["Comment"].InputField.text = envObjInfo.Comment;
                mContainer["CatalogInputField"].InputField.text = envObjInfo.Catalog;
                UpdateInteractionList();
            }
        });
        mCatalogTree.onEndEditItem.AddListener((TreeViewData treeViewData) =>
        {
            if (treeViewData.mContent is EnvironmentObjEditorCatalog editorCatalog)
            {
                // A catalog is renamed from the selected node's edit field, not from a value
                // carried by the event.
                editorCatalog.Name = mCatalogTree.GetSelectedNode().mEditInputField.text;
            }
        });
        // Dropping a node moves the object's ID from the old catalog's list into the new one at
        // the drop index and updates the object's Catalog name. The as-casts assume the dragged
        // node is an object and both parents are catalogs.
        mCatalogTree.onNodeDragEnd.AddListener((TreeViewData treeViewData, TreeViewData originParentData, TreeViewData curParentData, int index) =>
        {
            EnvironmentObjInfo envObjInfo = (treeViewData.mContent as EnvironmentObjInfo);
            var originParent = (originParentData.mContent as EnvironmentObjEditorCatalog);
            var curParent = (curParentData.mContent as EnvironmentObjEditorCatalog);
            originParent.EnvObjInfoIDList.Remove(envObjInfo.ID);
            curParent.EnvObjInfoIDList.Insert(index, envObjInfo.ID);
            envObjInfo.Catalog = curParent.Name;
            // The catalog field is refreshed only when the dragged object is the one currently
            // shown.
            if(mEnvironmentObjInfo != null && mEnvironmentObjInfo.ID == envObjInfo.ID)
            {
                mContainer["CatalogInputField"].InputField.text = envObjInfo.Catalog;
            }
        });
        mTextList = mContainer["InfoRoot"].ItemList;
        mTextList.Init();
        // Creates one row per text type, from DefaultName up to MaxCount (excluded), each labelled
        // with textType.ToChinese().
        for (EnvironmentObjText textType = EnvironmentObjText.DefaultName; textType < EnvironmentObjText.MaxCount; textType++)
        {
            string textName = textType.ToString();
            TransformContainer container = mContainer[mTextList.InstantiateItem()];
            container["Label"].Text.text = textType.ToChinese();
            // DefaultName has its own handler because a change to it must also update the selected
            // tree node's text.
            if (textType == EnvironmentObjText.DefaultName)
            {
                container["EditBtn"].SetButtonOnClick(() =>
                {
                    Action<string> finishEvent = (string path) =>
                    {
                        mCatalogTree.UpdateSelectedNodeText();
                        container["ContentText"].Text.text = mEnvironmentObjInfo.GetLanguageText("DefaultName");
                    };
                    var languageData = mEnvironmentObjInfo.GetLanguageData();
                    // When the current text is empty, an empty entry is written to the language
                    // map first, so the key exists when the language editor opens for it.
                    if (languageData.GetText("DefaultName").Length == 0)
                    {
                        languageData.Map["DefaultName"] = string.Empty;
                    }        
                    // The editor is opened with the localization type, the object's ID, the finish
                    // callback and the key to edit.
                    SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorLanguageData, LocalizationType.EnvironmentObj, mEnvironmentObjInfo.ID, finishEvent, "DefaultName");
                });
            }
            else
            {
                container["EditBtn"].SetButtonOnClick(() =>
                {
                    Action<string> finishEvent = (string path) =>
                    {
                        container["ContentText"].Text.text = mEnvironmentObjInfo.GetLanguageText(textName);
                    };
                    var languageData = mEnvironmentObjInfo.GetLanguageData();
                    if (languageData.GetText(textName).Length == 0)
                    {
                        languageData.Map[textName] = string.Empty;
                    }
                    SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorLanguageData, LocalizationType.EnvironmentObj, mEnvironmentObjInfo.ID, finishEvent, textName);
                });
            }
        }
        mStatusItemlist = mContainer["StatusItemList"].ItemList;
        mStatusItemlist.Init();
        // One toggle per status value from 0 to Count - 1. Only switching a toggle on changes
        // mCurStatus and rebuilds the interaction list; switching one off does nothing.
        for (int i = 0; i < (int)EnvironmentObjStatus.Count; i++)
        {
            EnvironmentObjStatus status = (EnvironmentObjStatus)i;
            var instantiateItem = mStatusItemlist.InstantiateItem();
            var container = mContainer[instantiateItem];
            container["StatusName"].Text.text = status.ToChinese();
            container.Toggle.isOn = false;
            container.SetToggleOnValueChanged((bool isOn) =>
            {
                if (isOn)
                {
                    mCurStatus = status;
                    UpdateInteractionList();
                }
            });
        }
        mInteractionList = mContainer["MapInteractionList"].ItemList;
        mInteractionList.Init();
        mContainer["AddInteractionBtn"].SetButtonOnClick(OnAddInteractionBtn);
        // The tree is loaded last, after all of its handlers are attached.
        UpdateCatalogList();
    }

    public override void UnInit()
    {

    }

    public override void Show(params object[] args)
    {
    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {

    }

    private void UpdateCatalogList()
    {
        mTreeViewDataList.Clear();
        var catalogList = SingletonMonoBehaviour<EnvironmentObjModel>.Instance.GetCatalogList();
        foreach (EnvironmentObjEditorCatalog editorCatalog in catalogList)
        {
            TreeViewData treeViewData = editorCatalog.Convert();
            mTreeViewDataList.Add(treeViewData);
        }
        // The catalogs, converted to tree data, are passed to the tree's Show together with a true
        // flag.
        mCatalogTree.Show(mTreeViewDataList, true);
    }

    public void OnCloseBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.EnvironmentObjEditor);
    }

    /// <summary>
    /// Does nothing when no node is selected. If the selected node has no parent it becomes the
    /// parent; otherwise its parent is used, so selecting an object adds the new one beside it in
    /// the same catalog.
    /// </summary>
    public void OnNewObjBtn()
    {
        TreeViewNode selectedNode = mCatalogTree.GetSelectedNode();
        if (selectedNode != null)
        {
            EnvironmentObjInfo envObjInfo = SingletonMonoBehaviour<EnvironmentObjModel>.Instance.AddEnvObjInfo();
            TreeViewNode parentNode;
            if (selectedNode.Parent == null)
            {
                parentNode = selectedNode;
            }
            else
            {
                parentNode = selectedNode.Parent;
            }

            // A map entity info of type EnvironmentObj is generated under the new object's ID.
            MapEntityInfo mapEntityInfo = SingletonMonoBehaviour<MapEntityModel>.Instance.GenerateEntityInfo(envObjInfo.ID, MapEntityType.EnvironmentObj);

            // The object is recorded in a catalog only when the parent node holds a catalog; the
            // tree node is added either way.
            if (parentNode.Data.mContent is EnvironmentObjEditorCatalog catalog)
            {
                envObjInfo.Catalog = catalog.Name;
                catalog.EnvObjInfoIDList.Add(envObjInfo.ID);
            }
            mCatalogTree.AddNode(envObjInfo.Convert(), parentNode);

            // 这里自动生成的EntityInfo必须马上保存，否则那些不保存的EnvironmentObject会引用同一个Info。
            SingletonMonoBehaviour<MapEntityModel>.Instance.SaveEntityInfo(mapEntityInfo.ID);
            // The environment object info is saved right after its entity info.
            SingletonMonoBehaviour<EnvironmentObjModel>.Instance.SaveEnvObjInfo(envObjInfo.ID);
        }
    }

    public void OnSaveBtnClick()
    {
        // Saving everything through the model is done only when this button is pressed.
        SingletonMonoBehaviour<EnvironmentObjModel>.Instance.SaveByEditor();
    }

    public void OnEndEditComment(string value)
    {
        mEnvironmentObjInfo.Comment = value;
    }

    public void OnEndEditCatalog(string value)
    {
        // With no object selected, the typed catalog text is ignored.
        if (mEnvironmentObjInfo == null)
        {
            return;
        }
        mEnvironmentObjInfo.Catalog = value;
        // After the change, the whole tree is rebuilt from the model's catalog list.
        UpdateCatalogList();
    }

    private void OnEditIDBtn()
    {
        // A target ID containing an underscore is rejected with an error log. Otherwise the ID
        // field is refreshed only when SetEnvObjID returns true.
        Action<string> endAction = (string targetID) =>
        {
            if(targetID.Contains("_"))
            {
                Debug.LogError("不能包含_");
                return;
            }
            if (SingletonMonoBehaviour<EnvironmentObjModel>.Instance.SetEnvObjID(mEnvironmentObjInfo.ID, targetID))
            {
                mContainer["InfoRoot"]["ID"].InputField.text = mEnvironmentObjInfo.ID.ToString();
            }
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorString, mEnvironmentObjInfo.ID, endAction);
    }

    /// <summary>
    /// Rebuilds the rows for the selected object. The Off status uses OffSpecialInteractions and
    /// every other status uses OnSpecialInteractions; a null list means no rows.
    /// </summary>
    public void UpdateInteractionList()
    {
        mInteractionList.Clear();
        mInteractionUIMap.Clear();
        if (mEnvironmentObjInfo != null)
        {
            List<string> interactionList;
            if (mCurStatus == EnvironmentObjStatus.Off)
            {
                interactionList = mEnvironmentObjInfo.OffSpecialInteractions;
            }
            else
            {
                interactionList = mEnvironmentObjInfo.OnSpecialInteractions;
            }
            if(interactionList != null)
            {
                for (int i = 0; i < interactionList.Count; i++)
                {
                    string ID = interactionList[i];
                    SpecialInteraction mapInteraction = SingletonMonoBehaviour<MapInteractionModel>.Instance.GetSpecialInteraction(ID);
                    TransformContainer container = mContainer[mInteractionList.InstantiateItem()];
                    mInteractionUIMap.Add(ID, container);
                    container["Name"].Text.text = mapInteraction.ID + " - " + mapInteraction.Name;
                    container["Comment"].Text.text = $"注释：{mapInteraction.Comment}";
                    // Editing opens the interaction editor, and its callback refreshes only this
                    // row through mInteractionUIMap instead of rebuilding the list.
                    container["EditBtn"].SetButtonOnClick(() =>
                    {
                        Action finishEvent = () =>
                        {
                            UpdateInteractionInfo(ID);
                        };
                        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditMapInteraction, mapInteraction.ID, finishEvent);
                    });
                    // Deleting removes the first occurrence of the ID. An emptied list is set back
                    // to null on the info, so null, not an empty list, marks a status with no
                    // interactions, and the rows are then rebuilt.
                    container["DeleteBtn"].SetButtonOnClick(() =>
                    {
                        interactionList.Remove(ID);
                        if (interactionList.Count == 0)
                        {
                            if (mCurStatus == EnvironmentObjStatus.Off)
                            {
                                mEnvironmentObjInfo.OffSpecialInteractions = null;
                            }
                            else
                            {
                                mEnvironmentObjInfo.OnSpecialInteractions = null;
                            }
                        }
                        UpdateInteractionList();
                    });
                }
            }
        }

    }

    private void OnAddInteractionBtn()
    {
        // The list for the current status is created if it is null, then every selected ID is
        // appended as is. An ID that is already present becomes a duplicate key when the rows are
        // rebuilt.
        Action<List<string>> finishCallBack = (List<string> addInteractionList) =>
        {
            List<string> interactionList = null;
            if (mCurStatus == EnvironmentObjStatus.Off)
            {
                if (mEnvironmentObjInfo.OffSpecialInteractions == null)
                {
                    mEnvironmentObjInfo.OffSpecialInteractions = new List<string>();
                }
                interactionList = mEnvironmentObjInfo.OffSpecialInteractions;
            }
            else
            {
                if (mEnvironmentObjInfo.OnSpecialInteractions == null)
                {
                    mEnvironmentObjInfo.OnSpecialInteractions = new List<string>();
                }
                interactionList = mEnvironmentObjInfo.OnSpecialInteractions;
            }
            interactionList.AddRange(addInteractionList);
            UpdateInteractionList();
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMapInteraction, mEnvironmentObjInfo.ID, finishCallBack);
    }

    /// <summary>
    /// Returns null when the ID has no row.
    /// </summary>
    private TransformContainer GetSpecialInteractionUI(string interactionID)
    {
        mInteractionUIMap.TryGetValue(interactionID, out var transformContainer);
        return transformContainer;
    }

    /// <summary>
    /// Reloads the interaction from the model and rewrites only the name and comment texts of its
    /// existing row.
    /// </summary>
    private void UpdateInteractionInfo(string ID)
    {
        SpecialInteraction specialInteraction = SingletonMonoBehaviour<MapInteractionModel>.Instance.GetSpecialInteraction(ID);
        var uiContainer = GetSpecialInteractionUI(ID);
        uiContainer["Name"].Text.text = specialInteraction.ID + " - " + specialInteraction.Name;
        uiContainer["Comment"].Text.text = $"注释：{specialInteraction.Comment}";
    }

}
