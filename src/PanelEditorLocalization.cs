/*
 * Runs an editor panel for localization data held by the LocalizationManager singleton: a class
 * list on the left, the texts of the selected class on the right, and input fields for the
 * selected class and text. Selection is driven by toggles, whose handlers set mCurrentClassIndex
 * or mCurrentTextID and refill the dependent list or fields. Every edit is written straight to the
 * manager and the affected list is then rebuilt from it, so the manager stays the source of truth
 * until Save or Revert. When opened with a text ID and a callback, the panel works as a picker
 * that returns the chosen ID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelEditorLocalization : PanelBase
{
    /// <summary>
    /// Index into the manager's class config list, not a class ID; UpdateLocalizationTexts indexes
    /// the list with it, so it must stay in range.
    /// </summary>
    private int mCurrentClassIndex;
    private ItemList mClassItemList;
    private InputField mStartIndexInputField;
    private InputField mCapacityInputField;
    private InputField mClassNameInputField;
    
    /// <summary>
    /// ID of the text whose toggle was last switched on; -1 means no text is selected, and Remove
    /// and text edits are ignored then.
    /// </summary>
    private int mCurrentTextID;
    /// <summary>
    /// Highest key seen while filling the text list, or StartIndex - 1 for an empty class; Add uses
    /// the next number.
    /// </summary>
    private int mLastTextID;
    private ItemList mTextItemList;
    private InputField mTextInputField;
    private InputField mIDInputField;
    /// <summary>
    /// Texts of the current class, read by the text toggle handlers to fill the edit fields.
    /// </summary>
    private Dictionary<int, string> mCurTextMap;

    /// <summary>
    /// Set only when Show receives a second argument; it receives the chosen text ID on OK, or -1
    /// on Close.
    /// </summary>
    private System.Action<int> mCallback;

    #region Overrides
    public override void Init(params object[] args)
    {
        mClassItemList = mContainer["ClassItemlist"].ItemList;
        mClassItemList.Init();


        mTextItemList = mContainer["TextItemlist"].ItemList;
        mTextItemList.Init();

        mStartIndexInputField = mContainer["StartIndexInputField"].InputField;
        mStartIndexInputField.onEndEdit.AddListener(OnClassInputEndEdit);

        mCapacityInputField = mContainer["CapacityInputField"].InputField;
        mCapacityInputField.onEndEdit.AddListener(OnClassInputEndEdit);

        mClassNameInputField = mContainer["ClassNameInputField"].InputField;
        mClassNameInputField.onEndEdit.AddListener(OnClassInputEndEdit);

        mIDInputField = mContainer["IDInputField"].InputField;
        mIDInputField.onEndEdit.AddListener(OnIDInputFieldEndEdit);

        mTextInputField = mContainer["TextInputField"].InputField;
        mTextInputField.onEndEdit.AddListener(OnTextInputFieldEndEdit);

        mContainer["AddBtn"].SetButtonOnClick(OnAddBtnClick);

        mContainer["RemoveBtn"].SetButtonOnClick(OnRemoveBtnClick);

        mContainer["AddClassBtn"].SetButtonOnClick(OnAddClassBtnClick);

        mContainer["SaveBtn"].SetButtonOnClick(OnSaveBtnClick);
        mContainer["RevertBtn"].SetButtonOnClick(OnRevertBtnClick);

        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtnClick);
        mContainer["OKBtn"].SetButtonOnClick(OnOKBtnClick);
    }

    public override void UnInit()
    {
    }

    /// <summary>
    /// args[0] is an optional text ID to preselect and args[1] an optional System.Action&lt;int&gt;
    /// callback; a wrong type in either throws on the cast.
    /// </summary>
    public override void Show(params object[] args)
    {
        int textID = -1;
        if (args.Length > 0)
        {
            textID = (int)args[0];
        }

        if (args.Length > 1)
        {
            mCallback = (System.Action<int>)args[1];
        }

        // The class list is rebuilt with every toggle off, so the SelectClass call below changes a
        // toggle and runs its handler.
        UpdateLocalizationClassList();

        if (textID >= 0)
        {
            // A text ID may belong to several classes; only the first one returned is opened. If
            // none matches, no class is selected and the text list is left unchanged.
            List<int> classIdx = Singleton<LocalizationManager>.Instance.GetClassByTextID(textID);
            if (classIdx.Count > 0)
            {
                mCurrentClassIndex = classIdx[0];
                // Switching on the class toggle loads that class and selects its first text, and
                // SelectTextByID then moves the selection onto the requested text.
                SelectClass(mCurrentClassIndex);
                int textIndex = SelectTextByID(textID);
                mTextItemList.LookatByIdx(textIndex);
            }
        }
        else
        {
            mCurrentClassIndex = 0;
            mCurrentTextID = -1;
            UpdateLocalizationTexts();
        }

        // OK is shown only in picker mode, since OnOKBtnClick calls mCallback directly.
        if (mCallback != null)
        {
            mContainer["OKBtn"].Active = true;
        }
        else
        {
            mContainer["OKBtn"].Active = false;
        }
    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {
        mCallback = null;
        mCurrentTextID = 0;
        mLastTextID = 0;
    }
    #endregion

    #region Events
    /// <summary>
    /// Switches the manager's language and refills the text list so that the current class shows
    /// its strings in that language.
    /// </summary>
    public void OnLocalizationDropDownValueChanged(int index)
    {
        Singleton<LocalizationManager>.Instance.SetLanguageID(index);

        UpdateLocalizationTexts();
    }

    #endregion

    #region Localization Class
    public void UpdateLocalizationClassList()
    {
        mClassItemList.Clear();

        List<LocalizationClassConfig> localizationClassConfigs = Singleton<LocalizationManager>.Instance.GetClassConfigList();
        for (int i = 0; i < localizationClassConfigs.Count; ++i)
        {
            // Copied because the lambda would otherwise capture the shared loop variable and every
            // toggle would see its final value.
            int classIndex = i;
            var item = mClassItemList.InstantiateItem();
            var itemContainer = mContainer[item];
            LocalizationClassConfig localizationClassConfig = localizationClassConfigs[i];
            itemContainer["StartIndexText"].Text.text = localizationClassConfig.StartIndex.ToString();
            // StartIndex and Capacity give an inclusive range: start 1000 with capacity 500 shows
            // 1000 to 1499.
            int endIndex = localizationClassConfig.StartIndex + localizationClassConfig.Capacity - 1;
            itemContainer["EndIndexText"].Text.text = endIndex.ToString();
            itemContainer["NameText"].Text.text = localizationClassConfig.Name;
            itemContainer["ClassToggle"].Toggle.isOn = false;
            itemContainer["ClassToggle"].SetToggleOnValueChanged((bool isOn) =>
            {
                // Only the switch-on event acts, so the toggle switched off by the same click
                // changes nothing.
                if (isOn)
                {
                    mCurrentClassIndex = classIndex;
                    UpdateSelectedClassConfig();
                    UpdateLocalizationTexts();
                    SelectText(0);
                }
            });
        }
    }

    public void UpdateSelectedClassConfig()
    {
        LocalizationClassConfig localizationClassConfig = Singleton<LocalizationManager>.Instance.GetClassConfigByIndex(mCurrentClassIndex);
        mContainer["StartIndexInputField"].InputField.text = localizationClassConfig.StartIndex.ToString();
        mContainer["CapacityInputField"].InputField.text = localizationClassConfig.Capacity.ToString();
        mContainer["ClassNameInputField"].InputField.text = localizationClassConfig.Name;
    }

    public void SelectClass(int index)
    {
        Transform itemTrans = mClassItemList.GetItem(index);
        if (itemTrans != null)
        {
            mContainer[itemTrans]["ClassToggle"].Toggle.isOn = true;
        }
    }

    /// <summary>
    /// Converts a class ID into its position in the config list, which is what SelectClass and the
    /// item list use.
    /// </summary>
    public void SlectClassByID(int classID)
    {
        int classConfigIndex = Singleton<LocalizationManager>.Instance.GetClassConfigIndexByID(classID);
        SelectClass(classConfigIndex);
    }

    /// <summary>
    /// The edited string is ignored; all three fields are read again so that a change to any one of
    /// them saves the whole class. If start or capacity do not parse as integers, nothing is saved
    /// or refreshed.
    /// </summary>
    public void OnClassInputEndEdit(string content)
    {
        int startIndex = 0;
        if (int.TryParse(mContainer["StartIndexInputField"].InputField.text, out startIndex) == false)
        {
            return;
        }

        int capacity = 0;
        if (int.TryParse(mContainer["CapacityInputField"].InputField.text, out capacity) == false)
        {
            return;
        }

        string className = mContainer["ClassNameInputField"].InputField.text;

        LocalizationClassConfig localizationClassConfig = Singleton<LocalizationManager>.Instance.SetClass(mCurrentClassIndex, className, startIndex, capacity);
        if (localizationClassConfig != null)
        {
            // The index is looked up again from the returned config's ID so that the selection
            // follows the class if its position in the list changed.
            mCurrentClassIndex = Singleton<LocalizationManager>.Instance.GetClassConfigIndexByID(localizationClassConfig.ID);
        }

        UpdateLocalizationClassList();
        UpdateSelectedClassConfig();
        UpdateLocalizationTexts();
    }
    #endregion

    #region Localization Text
    public void UpdateLocalizationTexts()
    {
        mTextItemList.Clear();

        LocalizationClassConfig localizationClassConfig = Singleton<LocalizationManager>.Instance.GetClassConfigList()[mCurrentClassIndex];
        int startIndex = localizationClassConfig.StartIndex;

        mCurTextMap = Singleton<LocalizationManager>.Instance.GetTextsByClassIndex(mCurrentClassIndex);
        // With no texts this stays at StartIndex - 1, so the first Add on a class starting at 100
        // creates ID 100. With keys 100 and 101 it ends at 101 and Add creates 102.
        mLastTextID = startIndex - 1;
        foreach (int textID in mCurTextMap.Keys)
        {
            int currentID = textID;
            mLastTextID = textID;
            var item = mTextItemList.InstantiateItem();
            var itemContainer = mContainer[item];

            itemContainer["IndexText"].Text.text = textID.ToString();
            itemContainer["ContentText"].Text.text = mCurTextMap[textID];
            // Clears any handler already on the toggle, so setting isOn below does not fire one
            // and change the selection.
            itemContainer["TextToggle"].Toggle.onValueChanged.RemoveAllListeners();
            itemContainer["TextToggle"].Toggle.isOn = false;
            itemContainer["TextToggle"].SetToggleOnValueChanged((bool isOn) =>
            {
                if (isOn)
                {
                    mCurrentTextID = currentID;
                    mContainer["TextInputField"].InputField.text = mCurTextMap[currentID];
                    mContainer["IDInputField"].InputField.text = currentID.ToString();
                }
            });
        }
    }

    public void SelectText(int index)
    {
        Transform itemTrans = mTextItemList.GetItem(index);
        if (itemTrans != null)
        {
            mContainer[itemTrans]["TextToggle"].Toggle.isOn = true;
        }
    }

    /// <summary>
    /// Returns the item position of TextID in the current class's key order; if the ID is missing,
    /// the position equals the number of keys.
    /// </summary>
    public int SelectTextByID(int TextID)
    {
        Dictionary<int, string> classifiedMap = Singleton<LocalizationManager>.Instance.GetTextsByClassIndex(mCurrentClassIndex);
        int itemIndex = 0;
        foreach (int id in classifiedMap.Keys)
        {
            if (id == TextID)
            {
                break;
            }
            ++itemIndex;
        }
        SelectText(itemIndex);
        return itemIndex;
    }

    #endregion

    #region Buttons

    public void OnAddBtnClick()
    {
        // Uses the last ID from the latest list rebuild, and the new item is expected at the end
        // of the rebuilt list, which SelectText then switches on.
        mLastTextID = mLastTextID + 1;
        Singleton<LocalizationManager>.Instance.SetText(mLastTextID, string.Empty);

        UpdateLocalizationTexts();
        SelectText(mTextItemList.Count - 1);
    }

    public void OnRemoveBtnClick()
    {
        if (mCurrentTextID < 0)
        {
            return;
        }
        // After removal the list is rebuilt with all toggles off, but mCurrentTextID still holds
        // the removed ID.
        Singleton<LocalizationManager>.Instance.RemoveText(mCurrentTextID);
        UpdateLocalizationTexts();
    }

    public void OnAddClassBtnClick()
    {
        Singleton<LocalizationManager>.Instance.AddClass();
        UpdateLocalizationClassList();
        // The new class is assumed to be last; switching its toggle on loads it through the class
        // toggle handler.
        SelectClass(Singleton<LocalizationManager>.Instance.GetClassCount() - 1);
    }

    public void OnSaveBtnClick()
    {
        Singleton<LocalizationManager>.Instance.Save();
    }

    public void OnRevertBtnClick()
    {
        // Only the class list is refreshed here; the text list keeps its old items until a class
        // toggle is switched on.
        Singleton<LocalizationManager>.Instance.Reset();
        UpdateLocalizationClassList();
    }

    public void OnOKBtnClick()
    {
        // If no text was ever selected, the callback receives -1, the same value Close sends.
        mCallback(mCurrentTextID);
        SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.EditorLocalization);
    }

    public void OnCloseBtnClick()
    {
        if (mCallback != null)
        {
            mCallback(-1);
        }
        SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.EditorLocalization);
    }
    #endregion

    #region InputFields

    /// <summary>
    /// Renames the current text's ID. If the manager refuses, the field is set back to the old ID;
    /// on success the list is rebuilt and the renamed text is selected again.
    /// </summary>
    public void OnIDInputFieldEndEdit(string idText)
    {
        if (!string.IsNullOrEmpty(idText))
        {
            int newID = int.Parse(idText);
            if (newID != mCurrentTextID)
            {
                if (Singleton<LocalizationManager>.Instance.ModifyTextID(mCurrentTextID, newID))
                {
                    mCurrentTextID = newID;
                    UpdateLocalizationTexts();
                    SelectTextByID(mCurrentTextID);
                }
                else
                {
                    mIDInputField.text = mCurrentTextID.ToString();
                }
            }
        }
    }

    public void OnTextInputFieldEndEdit(string content)
    {
        if (mCurrentTextID < 0)
        {
            return;
        }
        // The rebuild below switches every toggle off, while mCurrentTextID still points at the
        // edited text, so further edits keep going to it.
        Singleton<LocalizationManager>.Instance.SetText(mCurrentTextID, content);
        UpdateLocalizationTexts();
    }

    #endregion
}
