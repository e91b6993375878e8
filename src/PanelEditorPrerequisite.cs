/*
 * Edits one prerequisite of a martial skill as a list of rows, one per DataMap entry, whose key
 * names a skill, a character property or a nature and whose value is a number. Show stores the
 * skill info, a CloneObject copy of the passed prerequisite and a result callback. The Add and
 * Edit buttons open selection panels whose callbacks change DataMap and then rebuild the rows
 * through UpdateItemList. OK passes the working prerequisite to the callback and Close passes
 * null; both then close the panel. Hide clears all three fields, so Show must run again before any
 * button is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelEditorPrerequisite : PanelBase
{
    private ItemList mItemList;

    private MartialSkillInfo mMartialSkillInfo;

    private MartialPrerequisite mPrerequisite;

    private Action<MartialPrerequisite> mCallback;

    public override void Init(params object[] args)
    {
        mItemList = mContainer["ItemList"].ItemList;
        mItemList.Init();
        mContainer["OKBtn"].SetButtonOnClick(OnOKBtn);
        mContainer["CloseBtn"].SetButtonOnClick(OnClocseBtn);
        mContainer["AddBtn"].SetButtonOnClick(OnAddBtn);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        mMartialSkillInfo = args[0] as MartialSkillInfo;
        // The panel edits the CloneObject result, not the passed object. The caller only receives
        // the edits through the object handed to the callback on OK.
        mPrerequisite = (args[1] as MartialPrerequisite).CloneObject<MartialPrerequisite>();
        // args must hold the skill info, the prerequisite and an Action<MartialPrerequisite>, in
        // that order.
        mCallback = (args[2] as Action<MartialPrerequisite>);

        UpdateItemList();
    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {
        mMartialSkillInfo = null;
        mPrerequisite = null;
        mCallback = null;
    }

    private void OnOKBtn()
    {
        mCallback(mPrerequisite);
        UIManager.Instance.Close(this);
    }

    private void OnClocseBtn()
    {
        // Close reports null instead of the working prerequisite.
        mCallback(null);
        UIManager.Instance.Close(this);
    }

    private void OnAddBtn()
    {
        // The prerequisite type decides which picker opens and how its choice becomes a DataMap
        // key; any type not listed here does nothing.
        var type = mPrerequisite.Type;
        switch(type)
        {
            case PrerequisiteType.MartialLevel:
            case PrerequisiteType.MartialLimit:
                {
                    var map = MartialSkillModel.Instance.GetAllSkillListMap();
                    // The picker also reports a move ID, which is ignored. A skill already in
                    // DataMap is not added again, and a new one starts at value 0.
                    Action<string, int> callback = delegate (string skillID, int moveID)
                    {
                        if (!mPrerequisite.DataMap.ContainsKey(skillID))
                        {
                            mPrerequisite.DataMap[skillID] = 0;
                            UpdateItemList();
                        }
                    };
                    UIManager.Instance.OpenUnique(PanelEnum.SelectMartialSkill, map, callback);
                }
                break;
            case PrerequisiteType.Property:
                {
                    // The chosen CharacterPropertyType arrives as an int and is keyed by its
                    // decimal string, so 3 becomes "3", with a starting value of 0.
                    Action<int> callback = delegate (int property)
                    {
                            string propertyString = property.ToString();
                            if (!mPrerequisite.DataMap.ContainsKey(propertyString))
                            {
                                mPrerequisite.DataMap[propertyString] = 0;
                                UpdateItemList();
                            }
                    };
                    UIManager.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(CharacterPropertyType), 0, callback);
                }
                break;
            case PrerequisiteType.Nature:
                {
                    // For natures, both key and value hold the nature number, because the row
                    // reads its name from the value and its input field is disabled.
                    Action<int> callback = delegate (int nature)
                    {
                        string natureString = nature.ToString();
                        if (!mPrerequisite.DataMap.ContainsKey(natureString))
                        {
                            mPrerequisite.DataMap[natureString] = nature;
                            UpdateItemList();
                        }
                    };
                    UIManager.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(ChrNature), 0, callback);
                }
                break;
        }
    }

    private void OnDeleteBtn(string key)
    {
        // Removing a key that is not present leaves the map unchanged; the rows are rebuilt either
        // way.
        mPrerequisite.DataMap.Remove(key);
        UpdateItemList();
    }

    private void UpdateItemList()
    {
        // Rebuilds every row from DataMap, so a change to the map is shown only after this runs.
        // Each row's buttons capture its key, not its position.
        mItemList.Clear();
        foreach(var item in mPrerequisite.DataMap)
        {
            TransformContainer container = mContainer[mItemList.InstantiateItem()];
            container["EditBtn"].SetButtonOnClick(() => OnEditBtn(item.Key));
            if (mPrerequisite.Type != PrerequisiteType.Nature)
            {
                // The end-edit handler writes the typed number back under this row's key; Nature
                // rows get no handler.
                container["InputField"].SetInputFieldOnEndEdit(a => OnEndEditInputField(container["InputField"].InputField, item.Key));
                container["InputField"].InputField.text = item.Value.ToString();
            }
            else
            {
                container["InputField"].InputField.interactable = false;
            }
            switch(mPrerequisite.Type)
            {
                case PrerequisiteType.MartialLevel:
                case PrerequisiteType.MartialLimit:
                    container["Name"].Text.text = MartialSkillModel.Instance.GetSkillInfoByID(item.Key).GetName();
                    break;
                case PrerequisiteType.Property:
                    int property = 0;
                    // Property keys are parsed back to ints for the label; a key that fails to
                    // parse yields 0.
                    int.TryParse(item.Key, out property);
                    container["Name"].Text.text = ((CharacterPropertyType)property).ToChinese();
                    break;
                case PrerequisiteType.Nature:
                    container["Name"].Text.text = ((ChrNature)item.Value).ToChinese();
                    break;
            }
            container["DeleteBtn"].SetButtonOnClick(() => OnDeleteBtn(item.Key));
        }
    }

    /// <summary>
    /// Edit swaps a row's key but keeps its value: the old entry's value is copied under the newly
    /// picked key, and then the old key is removed. A pick that is already a key, including the
    /// same one, changes nothing.
    /// </summary>
    private void OnEditBtn(string key)
    {
        var type = mPrerequisite.Type;
        switch (type)
        {
            case PrerequisiteType.MartialLevel:
            case PrerequisiteType.MartialLimit:
                {
                    var map = MartialSkillModel.Instance.GetAllSkillListMap();
                    Action <string, int> callback = delegate (string skillID, int moveID)
                    {
                        if (!mPrerequisite.DataMap.ContainsKey(skillID))
                        {
                            mPrerequisite.DataMap[skillID] = mPrerequisite.DataMap[key];
                            mPrerequisite.DataMap.Remove(key);
                            UpdateItemList();
                        }
                    };
                    UIManager.Instance.OpenUnique(PanelEnum.SelectMartialSkill, map, callback);
                }
                break;
            case PrerequisiteType.Property:
                {
                    Action<int> callback = delegate (int property)
                    {
                        string propertyString = property.ToString();
                        if (!mPrerequisite.DataMap.ContainsKey(propertyString))
                        {
                            mPrerequisite.DataMap[propertyString] = mPrerequisite.DataMap[key];
                            mPrerequisite.DataMap.Remove(key);
                            UpdateItemList();
                        }
                    };
                    // The current key, parsed to an int, preselects the enum picker.
                    int.TryParse(key, out int property);
                    UIManager.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(CharacterPropertyType), property, callback);
                }
                break;
            case PrerequisiteType.Nature:
                {
                    Action<int> callback = delegate (int nature)
                    {
                        string natureString = nature.ToString();
                        if (!mPrerequisite.DataMap.ContainsKey(natureString))
                        {
                            // Nature rows take the new nature number as their value too, so key
                            // and value stay equal.
                            mPrerequisite.DataMap[natureString] = nature;
                            mPrerequisite.DataMap.Remove(key);
                            UpdateItemList();
                        }
                    };
                    // The stored value, which equals the nature number, preselects the picker.
                    UIManager.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(ChrNature), mPrerequisite.DataMap[key], callback);
                }
                break;
        }
    }

    private void OnEndEditInputField(InputField inputField, string key)
    {
        // An empty field is treated as 0 and written back as "0" before parsing.
        if (inputField.text.Length == 0)
        {
            inputField.text = "0";
        }
        // For natures, the number indexes CharacterNatureTable. An index outside 0 to Length-1
        // falls back to 0, and the row's Name label, found through the field's parent, shows that
        // entry's localized name.
        if (mPrerequisite.Type == PrerequisiteType.Nature)
        {
            int index = int.Parse(inputField.text);
            if (index < 0 || index >= CharacterModel.Instance.mGameData.CharacterNatureTable.Length)
            {
                index = 0;
                inputField.text = "0";
            }
            var skillNatureInfo = CharacterModel.Instance.mGameData.CharacterNatureTable[index];
            mContainer[inputField.transform.parent]["Name"].Text.text = Singleton<LocalizationManager>.Instance.GetText(skillNatureInfo.NameID);
        }
        // The field's final text, after the corrections above, becomes the entry's value.
        mPrerequisite.DataMap[key] = int.Parse(inputField.text);
    }

}
