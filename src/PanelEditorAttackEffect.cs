/*
 * Edits a clone of an AttackEffect, and only OK hands that clone to the callback; Close simply
 * drops it. Init builds the dropdowns, input handlers and buttons once, and each of them writes to
 * whatever clone mAttackEffect currently holds. Show makes the clone, fills in defaults for
 * missing fields, and calls ShowContent to push its values into the controls. Name and description
 * texts live in the effect's language data under the AttackEffect{ID} entry and are edited through
 * the EditorLanguageData panel. Before handing the clone back, OK clears the modifier and value
 * fields that the chosen effect type does not use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelEditorAttackEffect : PanelBase
{
    private AttackEffect mAttackEffect;
    private Dropdown mTypeDropdown;
    private Dropdown mValueDropdown;
    private TabGroup mValueEditTabGroup;
    private InputField mValueInputField;
    private InputField mMPInputField;
    private InputField mNameInputField;
    private InputField mLevelInputField;
    private ItemList mDescList;
    private ItemList RequireResultList;
    private ItemList RequireActionList;
    private Action<AttackEffect> mCallback;
    public override void Init(params object[] args)
    {
        mValueEditTabGroup = mContainer["ValueRoot"]["EditRoot"].TabGroup;
        mTypeDropdown = mContainer["TypeRoot"]["Dropdown"].Dropdown;
        mTypeDropdown.ClearOptions();
        // Options are added in enum order, and the change handler casts the option index straight
        // back to AttackEffectType, so each option's position must equal its enum's integer value.
        for (AttackEffectType type = AttackEffectType.HPDamage; (int)type < 6; type++)
        {
            Dropdown.OptionData optionData = new Dropdown.OptionData(type.ToChinese());
            mTypeDropdown.options.Add(optionData);
        }
        mTypeDropdown.onValueChanged.AddListener(OnTypeDropdownValueChanged);
        mValueDropdown = mContainer["ValueRoot"]["Dropdown"].Dropdown;
        mValueDropdown.ClearOptions();
        // The same index-equals-enum rule applies here, and the handler also uses the index to
        // pick the edit tab.
        for (VariableValueType type = VariableValueType.Value; (int)type < 2; type++)
        {
            Dropdown.OptionData optionData = new Dropdown.OptionData(type.FastToString((int)type));
            mValueDropdown.options.Add(optionData);
        }
        mValueDropdown.onValueChanged.AddListener(OnValueDropdownValueChanged);
        mValueInputField = mContainer["ValueRoot"]["Value"].InputField;
        mValueInputField.onEndEdit.AddListener(OnEndEditValue);
        mNameInputField = mContainer["NameRoot"]["InputField"].InputField;
        // Name edits go straight into the language data entry rather than into a field of the
        // effect.
        mNameInputField.onEndEdit.AddListener(delegate (string value)
        {
            mAttackEffect.GetLanguageData()[$"AttackEffect{mAttackEffect.ID}"].SetText("Name", value);
        });
        mMPInputField = mContainer["MPCostRoot"]["InputField"].InputField;
        mMPInputField.onEndEdit.AddListener(delegate (string value)
        {
            // Empty or negative input is reset to "0" before parsing, so "-3" becomes 0 and this
            // handler never stores a negative cost.
            if (value.Length == 0 || int.Parse(value) < 0)
            {
                mMPInputField.text = "0";
            }
            mAttackEffect.MPCost = int.Parse(mMPInputField.text);
        });
        mLevelInputField = mContainer["LevelInputField"].InputField;
        mLevelInputField.onEndEdit.AddListener(delegate (string value)
        {
            // Uses the same reset-to-zero rule as the MP cost, applied to RequiredLevel.
            if (value.Length == 0 || int.Parse(value) < 0)
            {
                mLevelInputField.text = "0";
            }
            mAttackEffect.RequiredLevel = int.Parse(mLevelInputField.text);
        });
        mDescList = mContainer["DescList"].ItemList;
        mDescList.Init();
        RequireResultList = mContainer["RequireResultRoot"].ItemList;
        RequireResultList.Init();
        RequireActionList = mContainer["RequireActionRoot"].ItemList;
        RequireActionList.Init();
        mContainer["EditDescBtn"].SetButtonOnClick(delegate
        {
            Action<string> modifyCallback = delegate (string path) {
                // Once the language editor reports a change, only the displayed description is
                // refreshed from the effect.
                mContainer["DescRoot"]["Desc"].Text.text = mAttackEffect.GetDesc();
            };
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorLanguageData, mAttackEffect.GetLanguageData(), modifyCallback, $"AttackEffect{mAttackEffect.ID}/Desc");
        });
        mContainer["FormularID"].SetButtonOnClick(delegate
        {
            Action<string> callback = delegate (string formularID)
            {
                // The chosen formula ID is stored in the same string field that holds a plain
                // number in Value mode.
                mAttackEffect.EffectValue.value = formularID;
                mContainer["FormularID"]["Text"].Text.text = formularID;
            };
            SingletonMonoBehaviour<UIManager>.Instance.Open(PanelEnum.EditorFormularList, mAttackEffect.EffectValue.value, callback);
        });
        mContainer["ConditionTriggerBtn"].SetButtonOnClick(delegate
        {
            Action<string> selectCallback = delegate (string selectedTriggerID)
            {
                mAttackEffect.ConditionTrigger = selectedTriggerID;
                mContainer["ConditionTriggerText"].Text.text = mAttackEffect.ConditionTrigger;
            };
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectTrigger, mAttackEffect.ConditionTrigger, selectCallback);
        });
        mContainer["ClearConditionTriggerBtn"].SetButtonOnClick(delegate
        {
            // Clearing sets the trigger to null, which Show displays the same way as an empty
            // trigger.
            mAttackEffect.ConditionTrigger = null;
            mContainer["ConditionTriggerText"].Text.text = "无";
        });
        mContainer["ModifierRoot"]["EditBtn"].SetButtonOnClick(delegate
        {
            Action<string> selectCallback = delegate (string modifierID)
            {
                mAttackEffect.ModifierID = modifierID;
                mContainer["ModifierRoot"]["Name"].Text.text = modifierID;
            };
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorModifier, selectCallback, mAttackEffect.ModifierID);
        });
        mContainer["OKBtn"].SetButtonOnClick(delegate
        {
            // A modifier ID is kept only for the two add-modifier types, and Disarm carries no
            // value, so these unused fields are dropped from the clone before it is handed back.
            if (mAttackEffect.EffectType != AttackEffectType.AddModifier && mAttackEffect.EffectType != AttackEffectType.AddSelfModifier)
            {
                mAttackEffect.ModifierID = null;
            }
            if (mAttackEffect.EffectType == AttackEffectType.Disarm)
            {
                mAttackEffect.EffectValue = null;
            }
            mCallback(mAttackEffect);
            SingletonMonoBehaviour<UIManager>.Instance.Close(this);
        });
        mContainer["CloseBtn"].SetButtonOnClick(delegate
        {
            SingletonMonoBehaviour<UIManager>.Instance.Close(this);
        });
        mContainer["CastDescRoot"]["AddBtn"].SetButtonOnClick(delegate {
            Dictionary<string, string> dataMap = mAttackEffect.GetLanguageData()[$"AttackEffect{mAttackEffect.ID}"].Map;
            // New descriptions are keyed by the next index, and the code counts every entry beyond
            // two as a numbered description; with 5 entries (keys "0" to "2") the new key is "3".
            int index = dataMap.Count - 2;
            dataMap.Add(index.ToString(), string.Empty);
            Action<string> modifyCallback = delegate (string path) {
                UpdateDescList();
            };
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorLanguageData, mAttackEffect.GetLanguageData(), modifyCallback, $"AttackEffect{mAttackEffect.ID}/{index}");
        });
    }
    public override void UnInit()
    {

    }
    public override void Show(params object[] args)
    {
        // Edits go to a clone rather than to args[0], and the clone is then given the source
        // effect's language data.
        mAttackEffect = (args[0] as AttackEffect).CloneObject(true);
        mAttackEffect.SetLanguageData((args[0] as AttackEffect).GetLanguageData());
        if (mAttackEffect.ModifierID == null)
        {
            // A null modifier is shown as the text "null"; OK sets it back to null unless the type
            // adds a modifier.
            mAttackEffect.ModifierID = "null";
        }
        if (mAttackEffect.EffectValue == null)
        {
            // A missing value gets an empty one so the value handlers have something to write to;
            // OK removes it again for Disarm.
            mAttackEffect.EffectValue = new VariableValue()
            {
                value = string.Empty,
            };
        }
        mCallback = args[1] as Action<AttackEffect>;
        if (string.IsNullOrEmpty(mAttackEffect.ConditionTrigger))
        {
            mContainer["ConditionTriggerText"].Text.text = "无";
        }
        else
        {
            mContainer["ConditionTriggerText"].Text.text = mAttackEffect.ConditionTrigger;
        }
        ShowContent();
    }
    public override void Refresh(params object[] args)
    {

    }
    public override void Hide()
    {
        mAttackEffect = null;
        mCallback = null;
    }
    private void OnTypeDropdownValueChanged(int value)
    {
        mAttackEffect.EffectType = (AttackEffectType)value;
        // Shows the modifier section only for the two add-modifier types, and hides the value
        // section for Disarm.
        mContainer["ModifierRoot"].Active = mAttackEffect.EffectType == AttackEffectType.AddModifier || mAttackEffect.EffectType == AttackEffectType.AddSelfModifier;
        mContainer["ValueRoot"].Active = mAttackEffect.EffectType != AttackEffectType.Disarm;
    }
    private void OnValueDropdownValueChanged(int value)
    {
        // Switching the value type keeps the same stored string, so a number typed in Value mode
        // appears as the formula ID, and the reverse.
        mAttackEffect.EffectValue.Type = (VariableValueType)value;
        mValueEditTabGroup.Switch(value);
        switch ((VariableValueType)value)
        {
            case VariableValueType.Value:
                mValueInputField.text = mAttackEffect.EffectValue.value;
                break;
            case VariableValueType.Formular:
                if (mAttackEffect.EffectValue.value == null)
                {
                    mAttackEffect.EffectValue.value = string.Empty;
                }
                mContainer["FormularID"]["Text"].Text.text = mAttackEffect.EffectValue.value;
                break;
        }
    }
    private void OnEndEditValue(string value)
    {
        // Empty input becomes "0"; any other text is stored as typed, without parsing.
        if (value.Length == 0)
        {
            mValueInputField.text = "0";
        }
        mAttackEffect.EffectValue.value = mValueInputField.text;
    }
    private void ShowContent()
    {
        mNameInputField.text = mAttackEffect.GetName();
        mContainer["DescRoot"]["Desc"].Text.text = mAttackEffect.GetDesc();
        // Unity's Dropdown fires onValueChanged only when its value actually changes, so when it
        // already matches, the handler is called directly to update the visible sections.
        if (mTypeDropdown.value == (int)mAttackEffect.EffectType)
        {
            OnTypeDropdownValueChanged(mTypeDropdown.value);
        }
        else
        {
            mTypeDropdown.value = (int)mAttackEffect.EffectType;
        }
        if (mValueDropdown.value == (int)mAttackEffect.EffectValue.Type)
        {
            OnValueDropdownValueChanged(mValueDropdown.value);
        }
        else
        {
            mValueDropdown.value = (int)mAttackEffect.EffectValue.Type;
        }
        mContainer["ModifierRoot"]["Name"].Text.text = mAttackEffect.ModifierID;
        mMPInputField.text = mAttackEffect.MPCost.ToString();
        mLevelInputField.text = mAttackEffect.RequiredLevel.ToString();
        RequireResultList.Clear();
        foreach (BattleActionResult result in Enum.GetValues(typeof(BattleActionResult)))
        {
            TransformContainer tc = mContainer[RequireResultList.InstantiateItem()];
            tc["Text"].Text.text = result.ToChinese();
            // Old listeners are removed before isOn is set, and the new listener is added
            // afterwards, so restoring the checked state here does not itself add or remove any
            // entries.
            tc.Toggle.onValueChanged.RemoveAllListeners();
            tc.Toggle.isOn = mAttackEffect.RequireResult != null && mAttackEffect.RequireResult.Contains(result);
            tc.Toggle.onValueChanged.AddListener(delegate (bool isOn)
            {
                // The list is created on the first check and set back to null when the last item
                // is unchecked, so null means no required result, which matches the isOn test
                // above.
                if (isOn)
                {
                    if (mAttackEffect.RequireResult == null)
                    {
                        mAttackEffect.RequireResult = new List<BattleActionResult>();
                    }
                    mAttackEffect.RequireResult.Add(result);
                }
                else
                {
                    mAttackEffect.RequireResult.Remove(result);
                    if (mAttackEffect.RequireResult.Count == 0)
                    {
                        mAttackEffect.RequireResult = null;
                    }
                }
            });
        }
        RequireActionList.Clear();
        foreach (BattleActionType action in Enum.GetValues(typeof(BattleActionType)))
        {
            TransformContainer tc = mContainer[RequireActionList.InstantiateItem()];
            tc["Text"].Text.text = action.ToChinese();
            tc.Toggle.onValueChanged.RemoveAllListeners();
            tc.Toggle.isOn = mAttackEffect.RequireAction != null && mAttackEffect.RequireAction.Contains(action);
            tc.Toggle.onValueChanged.AddListener(delegate (bool isOn)
            {
                // Follows the same null-when-empty rule as RequireResult.
                if (isOn)
                {
                    if (mAttackEffect.RequireAction == null)
                    {
                        mAttackEffect.RequireAction = new List<BattleActionType>();
                    }
                    mAttackEffect.RequireAction.Add(action);
                }
                else
                {
                    mAttackEffect.RequireAction.Remove(action);
                    if (mAttackEffect.RequireAction.Count == 0)
                    {
                        mAttackEffect.RequireAction = null;
                    }
                }
            });
        }
        UpdateDescList();
    }
    private void UpdateDescList()
    {
        mDescList.Clear();
        // descMap is the language entry's own map, so the handlers below change it in place.
        Dictionary<string, string> descMap = mAttackEffect.GetLanguageData()[$"AttackEffect{mAttackEffect.ID}"].Map;
        // Entries beyond the first two are read as descriptions keyed "0" up to descNum-1; for
        // example, 5 entries give 3 rows.
        int descNum = descMap.Count - 2;
        for (int i = 0; i < descNum; i++)
        {
            // indexKey is created fresh on each iteration, so each row's handlers target their own
            // key.
            string indexKey = i.ToString();
            TransformContainer tc = mContainer[mDescList.InstantiateItem()];
            tc["Text"].Text.text = descMap[indexKey];
            tc.SetButtonOnClick(delegate {
                Action<string> modifyCallback = delegate (string path) {
                    UpdateDescList();
                };
                SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorLanguageData, mAttackEffect.GetLanguageData(), modifyCallback, $"AttackEffect{mAttackEffect.ID}/{indexKey}");
            });
            // Right-click deletes this description and shifts later ones down to keep the keys
            // contiguous: with keys 0, 1 and 2, removing "1" leaves count 2, so "1" takes the text
            // of "2" and then "2" is removed.
            tc.SetOnRightClick(delegate (GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
            {
                descMap.Remove(indexKey);
                int count = descMap.Count - 2;
                for (int j = int.Parse(indexKey); j < count; j++)
                {
                    descMap[j.ToString()] = descMap[(j + 1).ToString()];
                }
                descMap.Remove(count.ToString());
                UpdateDescList();
            });
        }
    }
}
