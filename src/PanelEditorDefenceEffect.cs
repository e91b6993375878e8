/*
 * Edits a copy of one defence effect of a martial skill type and hands that copy back through a
 * callback when OK is pressed. Init runs first and wires every dropdown, input field, toggle and
 * button once. Show then receives the skill type, the effect and the callback, clones the effect,
 * fills the widgets and calls ShowContent. The handlers write straight into the clone. Name and
 * numbered description texts go into language data entries keyed by the skill type,
 * "DefenceEffect" and the effect's ID. Sub-panels for language text, formulas, triggers and
 * modifiers report back through callbacks that update the clone and its labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 防守特效编辑界面
/// </summary>
public class PanelEditorDefenceEffect : PanelBase
{
    /// <summary>
    /// 当前武学类型
    /// </summary>
    MartialSkillType mMartialSkillType;

    /// <summary>
    /// 招数特效副本
    /// </summary>
    DefenceEffect mDefenceEffect;

    /// <summary>
    /// 语言数据
    /// </summary>
    LanguageData mLanguageData;

    /// <summary>
    /// 类型下拉框
    /// </summary>
    Dropdown mTypeDropdown;

    /// <summary>
    /// 变量类型下拉框
    /// </summary>
    Dropdown mValueDropdown;

    /// <summary>
    /// 变量编辑TabGroup
    /// </summary>
    TabGroup mValueEditTabGroup;

    /// <summary>
    /// 变量值
    /// </summary>
    InputField mValueInputField;

    /// <summary>
    /// 气消耗
    /// </summary>
    InputField mMPInputField;

    /// <summary>
    /// 名称输入框
    /// </summary>
    InputField mNameInputField;

    /// <summary>
    /// 等级要求输入框
    /// </summary>
    InputField mLevelInputField;

    /// <summary>
    /// 描述列表
    /// </summary>
    ItemList mDescList;

    /// <summary>
    /// 影响武学类型列表
    /// </summary>
    ItemList mAffectingTypesList;

    /// <summary>
    /// 确认回调
    /// </summary>
    Action<DefenceEffect> mCallback;

    /// <summary>
    /// Runs once before any Show, and the listeners added here read mDefenceEffect and
    /// mLanguageData only when they fire, so they depend on Show having set those fields.
    /// </summary>
    public override void Init(params object[] args)
    {
        mValueEditTabGroup = mContainer["ValueRoot"]["EditRoot"].TabGroup;
        mTypeDropdown = mContainer["TypeRoot"]["Dropdown"].Dropdown;
        mTypeDropdown.ClearOptions();
        // Each option index equals its loop position, and OnTypeDropdownValueChanged casts that
        // index straight back to DefenceEffectType, so the options must follow the enum order from
        // StealMP up to Count.
        for (DefenceEffectType type = DefenceEffectType.StealMP; type < DefenceEffectType.Count; type++)
        {
            Dropdown.OptionData optionData = new Dropdown.OptionData(type.ToChinese());
            mTypeDropdown.options.Add(optionData);
        }
        mTypeDropdown.onValueChanged.AddListener(OnTypeDropdownValueChanged);

        mValueDropdown = mContainer["ValueRoot"]["Dropdown"].Dropdown;
        mValueDropdown.ClearOptions();
        // Uses the same index-to-enum scheme as the type dropdown: the chosen index is cast back
        // to VariableValueType and also picks the tab in mValueEditTabGroup.
        for (VariableValueType type = VariableValueType.Value; type < VariableValueType.Count; type++)
        {
            Dropdown.OptionData optionData = new Dropdown.OptionData(type.FastToString((int)type));
            mValueDropdown.options.Add(optionData);
        }
        mValueDropdown.onValueChanged.AddListener(OnValueDropdownValueChanged);

        mValueInputField = mContainer["ValueRoot"]["Value"].InputField;
        mValueInputField.onEndEdit.AddListener(OnEndEditValue);

        mNameInputField = mContainer["NameRoot"]["InputField"].InputField;
        mNameInputField.onEndEdit.AddListener(value =>
        {
            // Names are stored in language data under a key made of the skill type name,
            // "DefenceEffect" and the ID, so Force with ID 3 gives "ForceDefenceEffect3", entry
            // "Name".
            mLanguageData[mMartialSkillType + "DefenceEffect" + mDefenceEffect.ID].SetText("Name", value);
        });

        mMPInputField = mContainer["MPCostRoot"]["InputField"].InputField;
        mMPInputField.onEndEdit.AddListener(value =>
        {
            // Empty or negative input is replaced with "0" before the field text is parsed, so
            // typing "-5" leaves MaxCostMP at 0.
            if (value.Length == 0 || int.Parse(value) < 0)
            {
                mMPInputField.text = "0";
            }
            mDefenceEffect.MaxCostMP = int.Parse(mMPInputField.text);
        });

        mLevelInputField = mContainer["LevelInputField"].InputField;
        mLevelInputField.onEndEdit.AddListener(value =>
        {
            // Same clamp as the MP field, so RequiredLevel is never set below 0.
            if (value.Length == 0 || int.Parse(value) < 0)
            {
                mLevelInputField.text = "0";
            }
            mDefenceEffect.RequiredLevel = int.Parse(mLevelInputField.text);
        });

        mDescList = mContainer["DescList"].ItemList;
        mDescList.Init();

        mAffectingTypesList = mContainer["AffectTypeRoot"]["ItemList"].ItemList;
        mAffectingTypesList.Init();
        // Creates one toggle per martial skill type in enum order. Show later finds each item by
        // the type's int value, so this order and that lookup must match.
        for (MartialSkillType type = MartialSkillType.Force; type < MartialSkillType.Count; type++)
        {
            // The loop variable is shared across iterations, so it is copied here to give each
            // toggle closure its own type index.
            int typeIndex = (int)type;
            TransformContainer item = mContainer[mAffectingTypesList.InstantiateItem()];
            MartialSkillTypeInfo skillTypeInfo = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillTypeInfo((int)type);
            item["Name"].Text.text = Singleton<LocalizationManager>.Instance.GetText(skillTypeInfo.NameID);
            item.SetToggleOnValueChanged(isOn =>
            {
                if (isOn)
                {
                    // Ticking adds the type only if it is absent, so toggling again never creates
                    // duplicates. Unticking removes it.
                    if (!mDefenceEffect.AffectingTypes.Contains(typeIndex))
                    {
                        mDefenceEffect.AffectingTypes.Add(typeIndex);
                    }
                }
                else
                {
                    mDefenceEffect.AffectingTypes.Remove(typeIndex);
                }
            });
        }

        mContainer["EditDescBtn"].SetButtonOnClick(() =>
        {
            //跳转自定义描述编辑界面
            Action<string> callback = path =>
            {
                // After the language editor closes, the description label is re-read from the
                // clone rather than from the returned path.
                mContainer["DescRoot"]["Desc"].Text.text = mDefenceEffect.GetDesc(mMartialSkillType.ToString());
            };
            // The edited entry is addressed as the language key followed by "/Desc" inside
            // mLanguageData.
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorLanguageData, mLanguageData, callback, mMartialSkillType + "DefenceEffect" + mDefenceEffect.ID + "/Desc");
        });

        mContainer["ValueRoot"]["FormularID"].SetButtonOnClick(() =>
        {
            Action<string> callback = formularID =>
            {
                // The chosen formula ID is kept as the effect value's string and shown on the
                // button label.
                mDefenceEffect.EffectValue.value = formularID;
                mContainer["ValueRoot"]["FormularID"]["Text"].Text.text = formularID;
            };
            SingletonMonoBehaviour<UIManager>.Instance.Open(PanelEnum.EditorFormularList, mDefenceEffect.EffectValue.value, callback);
        });

        mContainer["ConditionTriggerBtn"].SetButtonOnClick(() =>
        {
            Action<string> callback = selectedTriggerID =>
            {
                mDefenceEffect.ConditionTrigger = selectedTriggerID;
                mContainer["ConditionTriggerText"].Text.text = mDefenceEffect.ConditionTrigger;
            };
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectTrigger, mDefenceEffect.ConditionTrigger, callback);
        });

        mContainer["ClearConditionTriggerBtn"].SetButtonOnClick(() =>
        {
            // Clearing stores null in the trigger and shows the same "无" label that Show uses for
            // an empty trigger.
            mDefenceEffect.ConditionTrigger = null;
            mContainer["ConditionTriggerText"].Text.text = "无";
        });

        mContainer["ModifierRoot"]["EditBtn"].SetButtonOnClick(() =>
        {
            Action<string> callback = modifierID =>
            {
                mDefenceEffect.ModifierID = modifierID;
                mContainer["ModifierRoot"]["Name"].Text.text = modifierID;
            };
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorModifier, callback, mDefenceEffect.ModifierID);
        });

        mContainer["OKBtn"].SetButtonOnClick(() =>
        {
            // Before the clone is handed back, fields the chosen type does not use are dropped.
            // ModifierID is nulled unless the type adds a modifier, and EffectValue is nulled for
            // CounterAttack, which also discards the placeholders filled in by Show.
            if (mDefenceEffect.EffectType != DefenceEffectType.AddModifier && mDefenceEffect.EffectType != DefenceEffectType.AddSelfModifier)
            {
                mDefenceEffect.ModifierID = null;
            }
            if (mDefenceEffect.EffectType == DefenceEffectType.CounterAttack)
            {
                mDefenceEffect.EffectValue = null;
            }
            // The caller receives this panel's clone object itself.
            mCallback(mDefenceEffect);
            SingletonMonoBehaviour<UIManager>.Instance.Close(this);
        });

        mContainer["CloseBtn"].SetButtonOnClick(() =>
        {
            SingletonMonoBehaviour<UIManager>.Instance.Close(this);
        });

        mContainer["CastDescRoot"]["AddBtn"].SetButtonOnClick(() =>
        {
            Dictionary<string, string> descMap = mLanguageData[mMartialSkillType + "DefenceEffect" + mDefenceEffect.ID].Map;
            // The code counts two map entries that are not numbered lines, so Count - 2 is the
            // next free index. With those two plus lines "0" and "1", Count is 4 and the new key
            // is "2". The empty line is added before the editor opens, so the path already exists
            // when it does.
            int descInt = descMap.Count - 2;
            descMap.Add(descInt.ToString(), string.Empty);
            Action<string> callback = path =>
            {
                UpdateDefDescList();
            };
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorLanguageData, mLanguageData, callback, mMartialSkillType + "DefenceEffect" + mDefenceEffect.ID + "/" + descInt);
        });
    }

    public override void UnInit()
    {

    }

    public override void Show(params object[] args)
    {
        // args: [0] is the MartialSkillType, [1] is the DefenceEffect to edit, and [2] is the
        // Action<DefenceEffect> called on OK.
        mMartialSkillType = (MartialSkillType)args[0];
        // Edits go to the clone. The language data is taken from the passed effect and attached to
        // the clone, so name and description lookups on the clone use mLanguageData.
        mDefenceEffect = (args[1] as DefenceEffect).CloneObject();
        mLanguageData = (args[1] as DefenceEffect).GetLanguageData();
        mDefenceEffect.SetLanguageData(mLanguageData);
        // A null modifier ID is shown as the text "null". OK turns it back to null for types that
        // do not use a modifier.
        if (mDefenceEffect.ModifierID == null)
        {
            mDefenceEffect.ModifierID = "null";
        }
        // An empty VariableValue stands in for a missing one, so the value dropdown handler and
        // OnEndEditValue can write into it without a null check.
        if (mDefenceEffect.EffectValue == null)
        {
            mDefenceEffect.EffectValue = new VariableValue() { value = string.Empty };
        }
        mCallback = args[2] as Action<DefenceEffect>;

        for (MartialSkillType type = MartialSkillType.Force; type < MartialSkillType.Count; type++)
        {
            // When a toggle's state changes here, its Init listener fires and adds or removes that
            // type, which already matches AffectingTypes.
            mContainer[mAffectingTypesList.GetItem((int)type)].Toggle.isOn = mDefenceEffect.AffectingTypes.Contains((int)type);
        }
        if (string.IsNullOrEmpty(mDefenceEffect.ConditionTrigger))
        {
            mContainer["ConditionTriggerText"].Text.text = "无";
        }
        else
        {
            mContainer["ConditionTriggerText"].Text.text = mDefenceEffect.ConditionTrigger;
        }
        ShowContent();
    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {
        // Drops the clone, the language data and the callback, so nothing from this session is
        // kept between openings.
        mDefenceEffect = null;
        mLanguageData = null;
        mCallback = null;
    }

    /// <summary>
    /// 类型改变时回调
    /// </summary>
    /// <param name="value"></param>
    void OnTypeDropdownValueChanged(int value)
    {
        mDefenceEffect.EffectType = (DefenceEffectType)value;
        // The modifier editor is shown only for AddModifier and AddSelfModifier, and the value
        // editor is hidden for CounterAttack, matching what OK clears.
        mContainer["ModifierRoot"].Active = mDefenceEffect.EffectType == DefenceEffectType.AddModifier || mDefenceEffect.EffectType == DefenceEffectType.AddSelfModifier;
        mContainer["ValueRoot"].Active = mDefenceEffect.EffectType != DefenceEffectType.CounterAttack;
    }

    /// <summary>
    /// 值类型改变时回调
    /// </summary>
    /// <param name="value"></param>
    void OnValueDropdownValueChanged(int value)
    {
        mDefenceEffect.EffectValue.Type = (VariableValueType)value;
        // The tab index equals the VariableValueType index, so each value type must have its tab
        // at the same position.
        mValueEditTabGroup.Switch(value);
        switch (mDefenceEffect.EffectValue.Type)
        {
            case VariableValueType.Value:
                // A plain value is shown in the input field. A formula ID is shown on the button
                // label, with null turned into an empty string first.
                mValueInputField.text = mDefenceEffect.EffectValue.value.ToString();
                break;
            case VariableValueType.Formular:
                if (mDefenceEffect.EffectValue.value == null)
                {
                    mDefenceEffect.EffectValue.value = string.Empty;
                }
                mContainer["ValueRoot"]["FormularID"]["Text"].Text.text = mDefenceEffect.EffectValue.value;
                break;
        }
    }

    /// <summary>
    /// 值修改回调
    /// </summary>
    /// <param name="value"></param>
    void OnEndEditValue(string value)
    {
        // An empty entry becomes "0". The value is kept as text and is not parsed.
        if (value.Length == 0)
        {
            mValueInputField.text = "0";
        }
        mDefenceEffect.EffectValue.value = mValueInputField.text;
    }

    /// <summary>
    /// 显示内容
    /// </summary>
    void ShowContent()
    {
        // Fills the widgets from the clone, so Show must have set mMartialSkillType and the clone
        // first.
        mNameInputField.text = mDefenceEffect.GetName(mMartialSkillType.ToString());
        mContainer["DescRoot"]["Desc"].Text.text = mDefenceEffect.GetDesc(mMartialSkillType.ToString());

        // A Unity Dropdown raises onValueChanged only when its value actually changes. When the
        // dropdown already shows the effect's type, the handler is called directly so the
        // dependent sections are still refreshed.
        if (mTypeDropdown.value == (int)mDefenceEffect.EffectType)
        {
            OnTypeDropdownValueChanged(mTypeDropdown.value);
        }
        else
        {
            mTypeDropdown.value = (int)mDefenceEffect.EffectType;
        }
        // Same reasoning for the value type, which also switches the edit tab and fills the value
        // widgets.
        if (mValueDropdown.value == (int)mDefenceEffect.EffectValue.Type)
        {
            OnValueDropdownValueChanged(mValueDropdown.value);
        }
        else
        {
            mValueDropdown.value = (int)mDefenceEffect.EffectValue.Type;
        }

        mContainer["ModifierRoot"]["Name"].Text.text = mDefenceEffect.ModifierID;
        mMPInputField.text = mDefenceEffect.MaxCostMP.ToString();
        mLevelInputField.text = mDefenceEffect.RequiredLevel.ToString();
        UpdateDefDescList();
    }

    /// <summary>
    /// 刷新描述列表
    /// </summary>
    void UpdateDefDescList()
    {
        // Rebuilds the description list from scratch each time. It is called after every add, edit
        // and delete.
        mDescList.Clear();
        Dictionary<string, string> descMap = mLanguageData[mMartialSkillType + "DefenceEffect" + mDefenceEffect.ID].Map;
        // Lines are keyed "0" up to Count - 3 and read by those keys, so the numbered keys must
        // stay contiguous from 0.
        int descCount = descMap.Count - 2;
        for (int i = 0; i < descCount; i++)
        {
            string indexKey = i.ToString();
            TransformContainer item = mContainer[mDescList.InstantiateItem()];
            item["Text"].Text.text = descMap[indexKey];
            // Each item captures its own indexKey and the map, so a click opens the editor on that
            // line's path.
            item.SetButtonOnClick(() =>
            {
                Action<string> callback = path =>
                {
                    UpdateDefDescList();
                };
                SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorLanguageData, mLanguageData, callback, mMartialSkillType + "DefenceEffect" + mDefenceEffect.ID + "/" + indexKey);
            });
            item.SetOnRightClick((go, eventData) =>
            {
                descMap.Remove(indexKey);
                //后边的逐步的往前挪
                int count = descMap.Count - 2;
                for (int j = int.Parse(indexKey); j < count; j++)
                {
                    descMap[j.ToString()] = descMap[(j + 1).ToString()];
                }
                descMap.Remove(count.ToString());
                UpdateDefDescList();
            });
        }
    }
}
