/*
 * A Unity editor panel for martial skill data: it lists every skill, edits the selected skill's
 * fields, types, prerequisites, attack and defence effects and its moves, and previews move
 * animations with their timed effects on a battle entity. Init wires every control once, Show
 * attaches the preview scene, and turning on a skill's list toggle sets mCurMartialSkillInfo and
 * drives UpdateMartialInfo and UpdateMovesList. Clicking a node in one of the three moves trees
 * sets mCurrentMoves and calls UpdateMovesInfo. Most handlers write straight into those two shared
 * objects, and only the save buttons hand them to the model for storage. Before a value is set
 * from code, its listener is detached so that filling the panel does not write back into the data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

/// <summary>
/// Every handler reads or writes mCurMartialSkillInfo and, for move fields, mCurrentMoves, so the
/// move controls assume a move has been picked in a tree first.
/// </summary>
public class PanelEditorMartialSkill : PanelBase
{
    #region 全部技能方式
    /// <summary>
    /// Runs once and fixes the item order that later refresh code depends on. Type toggles are
    /// indexed by MartialSkillType value, perform effect toggles follow Enum.GetValues order, and
    /// body part toggles follow BodyPartList order. The skill list is filled and the moves widgets
    /// are wired before the first skill is selected at the end.
    /// </summary>
    public override void Init(params object[] args)
    {
        mMovesToggleGroup = mContainer["SkillMovesRoot"].GetComponent<CustomToggleGroup>();

        mMartialSkillItemList = mContainer["MartialSkillItemList"].ItemList;
        mMartialSkillItemList.Init();

        mContainer["SkillNameIDBtn"].SetButtonOnClick(OnSkillNameBtnClick);
        mContainer["SkillDescIDBtn"].SetButtonOnClick(OnSkillDescBtnClick);
        mContainer["AddSkillBtn"].SetButtonOnClick(OnAddSkillBtnClick);
        mContainer["CloneSkillBtn"].SetButtonOnClick(OnCloneSkillBtn);

        mTypeItemList = mContainer["TypeItemList"].ItemList;
        mTypeItemList.Init();
        // One toggle per skill type value from 0 up to All, so item i stands for type i;
        // UpdateMartialInfo later reads these items with GetItem(i).
        for (int i = 0; i < (int)MartialSkillType.All; ++i)
        {
            var item = mTypeItemList.InstantiateItem();
            MartialSkillTypeInfo typeInfo = MartialSkillModel.Instance.GetSkillTypeInfo(i);
            mContainer[item]["TypeNameText"].Text.text = LocalizationManager.Instance.GetText(typeInfo.NameID);
        }

        mPrerequisiteItemList = mContainer["PrerequisiteItemList"].ItemList;
        mPrerequisiteItemList.Init();

        mAttackEffectItemList = mContainer["HitEffectList"].ItemList;
        mAttackEffectItemList.Init();
        mContainer["AddHitEffectBtn"].SetButtonOnClick(OnAddHitEffectBtn);

        mForceDefenceEffectList = mContainer["ForceDefenceEffectList"].ItemList;
        mForceDefenceEffectList.Init();
        mContainer["AddForceDefenceEffectBtn"].SetButtonOnClick(OnAddForceDefenceEffectBtn);

        mDodgeDefenceEffectList = mContainer["DodgeDefenceEffectList"].ItemList;
        mDodgeDefenceEffectList.Init();
        mContainer["AddDodgeDefenceEffectBtn"].SetButtonOnClick(OnAddDodgeDefenceEffectBtn);

        mParryDefenceEffectList = mContainer["ParryDefenceEffectList"].ItemList;
        mParryDefenceEffectList.Init();
        mContainer["AddParryDefenceEffectBtn"].SetButtonOnClick(OnAddParryDefenceEffectBtn);

        mMartialPropertiesItemList = mContainer["MartialPropertiesItemList"].ItemList;
        mMartialPropertiesItemList.Init();

        mAnimItemList = mContainer["root/bg/ContentRoot/BasicInfoRoot/AnimRoot"].ItemList;
        mAnimItemList.Init();

        mEffectItemList = mContainer["PerformEffectRoot"].ItemList;
        mEffectItemList.Init();

        // One toggle per PerformEffect value. The listener keeps the bit for that value in the
        // current move's PerformEffect mask, and the Combo bit also drives the combo count editor.
        foreach (PerformEffect value in Enum.GetValues(typeof(PerformEffect)))
        {
            var item = mEffectItemList.InstantiateItem();
            TransformContainer toggleContainer = mContainer[item];
            toggleContainer["Label"].Text.text = value.ToChinese();
            toggleContainer.Toggle.onValueChanged.AddListener((isOn) => {
                if (isOn)
                {
                    // Turning the flag on ORs its bit into the mask. Turning it off ANDs with the
                    // complement, so only that bit is cleared and the other effects stay set.
                    mCurrentMoves.PerformInfo.PerformEffect |= value;
                }
                else
                {
                    mCurrentMoves.PerformInfo.PerformEffect &= ~value;
                }
                // The combo count editor is shown only while Combo is on. Turning Combo off drops
                // ComboCount to null, so a move without the flag stores no count.
                if (value == PerformEffect.Combo)
                {
                    mContainer["ComboCountRoot"].Active = isOn;
                    if (!isOn)
                    {
                        mCurrentMoves.PerformInfo.ComboCount = null;
                    }
                    else
                    {
                        // A move that just gained Combo gets an empty VariableValue, whose Type
                        // then picks which editor the dropdown shows.
                        if (mCurrentMoves.PerformInfo.ComboCount == null)
                        {
                            mCurrentMoves.PerformInfo.ComboCount = new VariableValue();
                        }
                        // A Unity Dropdown does not raise onValueChanged when it is given the
                        // value it already has, so in that case the handler is called directly.
                        // Otherwise setting the value raises it.
                        if (mComboValueDropdown.value == (int)mCurrentMoves.PerformInfo.ComboCount.Type)
                        {
                            OnComboValueDropdownValueChanged(mComboValueDropdown.value);
                        }
                        else
                        {
                            mComboValueDropdown.value = (int)mCurrentMoves.PerformInfo.ComboCount.Type;
                        }
                    }
                }
            });
        }

        mDodgeToggle = mContainer["DodgeToggle"].Toggle;
        mParryToggle = mContainer["ParryToggle"].Toggle;
        mForceResistToggle = mContainer["ForceResistToggle"].Toggle;
        mShakeSceneToggle = mContainer["ShakeSceneToggle"].Toggle;

        // Each clear button sets its formula or injury ID on the current move's PerformInfo back
        // to null and empties the matching field. UpdateMovesInfo shows null and empty IDs as an
        // empty field.
        mContainer["PhysicalDamageFormularClearBtn"].SetButtonOnClick(() =>
        {
            mCurrentMoves.PerformInfo.PhysicalDamageFormularID = null;
            mContainer["PhysicalDamageFormularInputField"].InputField.text = string.Empty;
        });
        mContainer["ForceDamageFormularClearBtn"].SetButtonOnClick(() =>
        {
            mCurrentMoves.PerformInfo.ForceDamageFormularID = null;
            mContainer["ForceDamageFormularInputField"].InputField.text = string.Empty;
        });
        mContainer["MovesInjuryIDClearBtn"].SetButtonOnClick(() =>
        {
            mCurrentMoves.PerformInfo.InjuryID = null;
            mContainer["MovesInjuryIDInputField"].InputField.text = string.Empty;
        });
        mContainer["HitFormularClearBtn"].SetButtonOnClick(() =>
        {
            mCurrentMoves.PerformInfo.HitFormularID = null;
            mContainer["HitFormularInputField"].InputField.text = string.Empty;
        });
        mContainer["PoZhaoFormularClearBtn"].SetButtonOnClick(() =>
        {
            mCurrentMoves.PerformInfo.PoZhaoFormularID = null;
            mContainer["PoZhaoFormularInputField"].InputField.text = string.Empty;
        });
        mContainer["ForcePenetrationFormularClearBtn"].SetButtonOnClick(() =>
        {
            mCurrentMoves.PerformInfo.ForcePenetrationFormularID = null;
            mContainer["ForcePenetrationFormularInputField"].InputField.text = string.Empty;
        });

        // The modifier list is created on first use. The new entry gets a fresh Duration value
        // before the list is redrawn.
        mContainer["AddModifierBtn"].SetButtonOnClick(() => {
            PerformModifierInfo performModifier = new PerformModifierInfo();
            performModifier.Duration = new VariableValue();
            performModifier.ModifierID = "null";
            if (mCurrentMoves.PerformInfo.PerformModifiers == null)
            {
                mCurrentMoves.PerformInfo.PerformModifiers = new List<PerformModifierInfo>();
            }
            mCurrentMoves.PerformInfo.PerformModifiers.Add(performModifier);
            UpdatePerformModifierList();
        });

        mModifierItemList = mContainer["ModifierList"].ItemList;
        mModifierItemList.Init();

        mMovesPropertiesItemList = mContainer["MovesPropertiesItemList"].ItemList;
        mMovesPropertiesItemList.Init();

        mBodyPartList = mContainer["BodyPartList"].ItemList;
        mBodyPartList.Init();
        // Body part toggles are created in BodyPartList order; each listener stores bodyPart.ID.
        for (int i = 0; i < CharacterModel.Instance.mGameData.BodyPartList.Length; ++i)
        {
            BodyPart bodyPart = CharacterModel.Instance.mGameData.BodyPartList[i];
            var item = mBodyPartList.InstantiateItem();
            var bodyPartContainer = mContainer[item];
            bodyPartContainer["Label"].Text.text = LocalizationManager.Instance.GetText(bodyPart.TextID);
            // The Contains checks keep BodyParts free of duplicates and make repeated on or off
            // events harmless, including the events raised when UpdateMovesInfo sets the toggles
            // from data.
            bodyPartContainer.Toggle.onValueChanged.AddListener((value) =>
            {
                if (value)
                {
                    if (!mCurrentMoves.BodyParts.Contains(bodyPart.ID))
                    {
                        mCurrentMoves.BodyParts.Add(bodyPart.ID);
                    }
                }
                else
                {
                    if (mCurrentMoves.BodyParts.Contains(bodyPart.ID))
                    {
                        mCurrentMoves.BodyParts.Remove(bodyPart.ID);
                    }
                }
            });
        }
        // Setting each toggle on raises its listener, which adds that body part's ID, so the data
        // is filled through the same path as a manual click.
        mContainer["SelectAllBtn"].SetButtonOnClick(() =>
        {
            for (int i = 0; i < mBodyPartList.Count; ++i)
            {
                Transform item = mBodyPartList.GetItem(i);
                mContainer[item].Toggle.isOn = true;
            }
        });
        mContainer["UnSelectAllBtn"].SetButtonOnClick(() =>
        {
            for (int i = 0; i < mBodyPartList.Count; ++i)
            {
                Transform item = mBodyPartList.GetItem(i);
                mContainer[item].Toggle.isOn = false;
            }
            // After the toggles are turned off, the list is also cleared, which drops any stored
            // ID that has no toggle in the list.
            mCurrentMoves.BodyParts.Clear();
        });

        mAttackTypeItemList = mContainer["AttackTypeRoot"].ItemList;
        mAttackTypeItemList.Init();
        // Items are made from the enum names in the order GetNames returns them. UpdateMovesInfo
        // pairs item i with the flag value 2 to the power i, so this order has to line up with the
        // flag bits.
        string[] names = Enum.GetNames(typeof(MartialMovesAttackType));
        foreach (var name in names)
        {
            MartialMovesAttackType result;
            if (Enum.TryParse(name, out result))
            {
                var item = mAttackTypeItemList.InstantiateItem();
                mContainer[item]["Name"].Text.text = result.ToChinese();
            }
        }

        // The injury editor is opened with the current generic injury ID and a callback that
        // stores the chosen value in the skill and shows it in the field.
        mContainer["InjuryIDBtn"].SetButtonOnClick(() => {
            Action<string> callback = (string newValue) => {
                mCurMartialSkillInfo.GenericInjuryID = newValue;
                mContainer["InjuryIDInputField"].InputField.text = newValue;
            };
            UIManager.Instance.OpenUnique(PanelEnum.EditorInjury, callback, mCurMartialSkillInfo.GenericInjuryID);
        });
        mContainer["ClearInjuryIDBtn"].SetButtonOnClick(()=> {
            mCurMartialSkillInfo.GenericInjuryID = null;
            mContainer["InjuryIDInputField"].InputField.text = string.Empty;
        });

        mContainer["AddNormalMovesBtn"].SetButtonOnClick(OnAddNormalMovesBtn);
        mContainer["AddActiveMovesBtn"].SetButtonOnClick(OnAddActiveMovesBtn);
        mContainer["AddPassiveMovesBtn"].SetButtonOnClick(OnAddPassiveMovesBtn);
        mContainer["RemoveNormalMovesBtn"].SetButtonOnClick(OnRemoveNormalMovesBtn);
        mContainer["RemoveActiveMovesBtn"].SetButtonOnClick(OnRemoveActiveMovesBtn);
        mContainer["RemovePassiveMovesBtn"].SetButtonOnClick(OnRemovePassiveMovesBtn);

        mContainer["SaveAllBtn"].SetButtonOnClick(OnSaveAllBtnClick);
        mContainer["SaveMartialBtn"].SetButtonOnClick(OnSaveMartialBtnClick);
        mContainer["RevertBtn"].SetButtonOnClick(OnRevertBtnClick);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtnClick);
        mContainer["FixBtn"].SetButtonOnClick(OnFixBtnClick);

        // UpdateMartialItemList builds the skill rows and InitMovesInfo builds the move controls.
        // Both run before the tree listeners are added and before the first skill is selected
        // below.
        UpdateMartialItemList();
        InitMovesInfo();

        mNormalMovesTree = mContainer["NormalMovesTree"].TreeView;
        // Each tree sets mMovesTreeFlag (0 normal, 1 active, 2 passive), which tells the paste
        // shortcut in Update which list and move type to use. A root node only hides the move
        // panel. A move node loads that move, refreshes the panel and plays its animation.
        mNormalMovesTree.onClick.AddListener((treeViewData) => {
            mMovesTreeFlag = 0;
            if (treeViewData.mContent is EditorMovesRoot)
            {
                mContainer["MovesInfoRoot"].SetActive(false);
            }
            else if (treeViewData.mContent is EditorMovesData)
            {
                EditorMovesData content = treeViewData.mContent as EditorMovesData;
                mCurrentMoves = mCurMartialSkillInfo.GetMovesInfo(content.MovesID);
                UpdateMovesInfo();
                OnMovesAnimPlayBtnClick();
            }
        });
        mActiveMovesTree = mContainer["ActiveMovesTree"].TreeView;
        mActiveMovesTree.onClick.AddListener((treeViewData) => {
            mMovesTreeFlag = 1;
            if (treeViewData.mContent is EditorMovesRoot)
            {
                mContainer["MovesInfoRoot"].SetActive(false);
            }
            else if (treeViewData.mContent is EditorMovesData)
            {
                EditorMovesData content = treeViewData.mContent as EditorMovesData;
                mCurrentMoves = mCurMartialSkillInfo.GetMovesInfo(content.MovesID);
                UpdateMovesInfo();
                OnMovesAnimPlayBtnClick();
            }
        });
        mPassiveMovesTree = mContainer["PassiveMovesTree"].TreeView;
        mPassiveMovesTree.onClick.AddListener((treeViewData) => {
            mMovesTreeFlag = 2;
            if (treeViewData.mContent is EditorMovesRoot)
            {
                mContainer["MovesInfoRoot"].SetActive(false);
            }
            else if (treeViewData.mContent is EditorMovesData)
            {
                EditorMovesData content = treeViewData.mContent as EditorMovesData;
                mCurrentMoves = mCurMartialSkillInfo.GetMovesInfo(content.MovesID);
                UpdateMovesInfo();
                OnMovesAnimPlayBtnClick();
            }
        });

        // Switch-off is allowed only while the first row is turned on from code. Turning it on
        // raises its handler, which selects that skill. Afterwards the group again keeps exactly
        // one skill selected. With an empty list, GetItem returns null and nothing is selected.
        mContainer["MartialSkillItemList"].ToggleGroup.allowSwitchOff = true;
        var firstItem = mMartialSkillItemList.GetItem(0);
        if (firstItem != null)
        {
            mContainer[firstItem]["Toggle"].Toggle.isOn = true;
        }
        mContainer["MartialSkillItemList"].ToggleGroup.allowSwitchOff = false;
    }

    public override void UnInit() { }

    /// <summary>
    /// If the first argument is an Action&lt;string&gt;, the OK button is shown, and pressing it
    /// hands back the selected skill's ID. With no arguments the OK button stays hidden.
    /// </summary>
    public override void Show(params object[] args) {
        if (args.Length > 0)
        {
            mCallback = args[0] as Action<string>;
            mContainer["OKBtn"].Active = true;
            mContainer["OKBtn"].SetButtonOnClick(OnOKBtnClick);
        }
        else
        {
            mContainer["OKBtn"].Active = false;
        }

        // The preview root is looked up by name. If none is found, it is instantiated and given
        // the same name, so the next Show finds and reuses it instead of making another copy.
        GameObject go = Custom.Util.Find(PreviewPrefab);
        if (go == null)
        {
            go = Singleton<ResourcesManager>.Instance.GetInstance(PreviewPrefab) as GameObject;
            go.name = PreviewPrefab;
        }
        mPreviewRoot = new TransformContainer(go.transform);
        mPreviewRoot.Active = true;

        ShowPreview();
    }

    public override void Refresh(params object[] args) { }

    /// <summary>
    /// Hiding deactivates the shared preview root and destroys the previewed entity. ShowPreview
    /// makes a new entity on the next Show.
    /// </summary>
    public override void Hide()
    {
        mPreviewRoot.Active = false;
        if (mEntityTrans != null)
        {
            GameObject.Destroy(mEntityTrans.gameObject);
        }
    }

    /// <summary>
    /// Rebuilds one row per skill from the model's full skill map and maps each skill ID to its row
    /// container. Switch-off is allowed while rows are made, so rows set to off while none is on
    /// are not forced on by the group.
    /// </summary>
    public void UpdateMartialItemList()
    {
        var toggleGroup = mContainer[mMartialSkillItemList.transform].ToggleGroup;
        toggleGroup.allowSwitchOff = true;
        mMartialSkillInfoMap = MartialSkillModel.Instance.GetAllMartialSkillInfos();
        mMartialSkillItemList.Clear(true);
        mMartialUIMap.Clear();
        foreach (var kv in mMartialSkillInfoMap)
        {
            string martialID = kv.Key;
            MartialSkillInfo martialInfo = kv.Value;
            var item = mMartialSkillItemList.InstantiateItem();
            var martialContainer = mContainer[item];
            mMartialUIMap[martialID] = martialContainer;
            UpdateMartialItem(martialID, martialInfo);
        }
        toggleGroup.allowSwitchOff = false;
    }

    /// <summary>
    /// Does nothing for an ID that has no row. The listener is detached before isOn is set, so
    /// restoring the highlight of the current skill does not run the selection handler again.
    /// </summary>
    public void UpdateMartialItem(string martialID, MartialSkillInfo martialInfo)
    {
        if (mMartialUIMap.TryGetValue(martialID, out TransformContainer container))
        {
            container["MartialSkillID"].Text.text = martialInfo.ID.ToString();
            container["MartialSkillNameText"].Text.text = martialInfo.GetName();
            container["Toggle"].SetToggleOnValueChanged(null);
            container["Toggle"].Toggle.isOn = mCurMartialSkillInfo != null && mCurMartialSkillInfo.ID.Equals(martialID);
            container["Toggle"].SetToggleOnValueChanged((isOn) =>
            {
                // Only the turn-on event acts. It switches the shared current skill and its
                // language data, hides the move panel because no move of the new skill is picked
                // yet, and redraws the skill fields and moves trees.
                if (isOn)
                {
                    mCurMartialSkillInfo = martialInfo;
                    mCurMartialLanguageData = martialInfo.GetLanguageData();
                    mContainer["MovesInfoRoot"].SetActive(false);
                    UpdateMartialInfo();
                    UpdateMovesList();
                }
            });
        }
    }

    /// <summary>
    /// Fills every skill-level control from mCurMartialSkillInfo and reattaches its handlers. It is
    /// called again after most skill-level edits, so it has to stay safe to run repeatedly: each
    /// listener is cleared before its value is set.
    /// </summary>
    public void UpdateMartialInfo()
    {
        mContainer["IDInputField"].SetInputFieldOnEndEdit(null);
        mContainer["IDInputField"].InputField.text = mCurMartialSkillInfo.ID.ToString();
        mContainer["IDInputField"].SetInputFieldOnEndEdit((newID) => {
            // An empty ID is ignored. If the model accepts the rename, tree caches keyed by the
            // old ID are dropped and the row is re-keyed under the new ID. If the model refuses,
            // the panel is redrawn, which puts the current ID back in the field.
            if (!string.IsNullOrEmpty(newID))
            {
                string lastID = mCurMartialSkillInfo.ID;
                if (MartialSkillModel.Instance.SetMartialID(lastID, newID))
                {
                    RemoveMovesTreeCache(lastID);
                    UpdateMovesList();
                    if (mMartialUIMap.TryGetValue(lastID, out TransformContainer container))
                    {
                        mMartialUIMap.Remove(lastID);
                        mMartialUIMap[newID] = container;
                        UpdateMartialItem(newID, mCurMartialSkillInfo);
                    }
                }
                else
                {
                    UpdateMartialInfo();
                }
            }
        });
        mContainer["SkillNameInputField"].InputField.text = mCurMartialLanguageData.GetText("Name");
        mContainer["SkillDescInputField"].InputField.text = mCurMartialLanguageData.GetText("Desc");

        if (!string.IsNullOrEmpty(mCurMartialSkillInfo.GenericInjuryID))
        {
            mContainer["InjuryIDInputField"].InputField.text = mCurMartialSkillInfo.GenericInjuryID;
        }
        else
        {
            mContainer["InjuryIDInputField"].InputField.text = string.Empty;
        }

        UpdatePrerequisiteList();
        UpdateAttackEffectList();
        UpdateForceDefenceEffectList();
        UpdateDodgeDefenceEffectList();
        UpdateParryDefenceEffectList();

        mContainer["GradeInputField"].SetInputFieldOnEndEdit(null);
        mContainer["GradeInputField"].InputField.text = mCurMartialSkillInfo.Grade.ToString();
        mContainer["GradeInputField"].SetInputFieldOnEndEdit((content) => {
            // Text that does not parse leaves Grade as it was, although the field keeps showing
            // the typed text until the next redraw.
            if (Int32.TryParse(content, out int result))
            {
                mCurMartialSkillInfo.Grade = result;
            }
        });

        mContainer["ConversionFactorInputField"].SetInputFieldOnEndEdit(null);
        mContainer["ConversionFactorInputField"].InputField.text = mCurMartialSkillInfo.ConversionFactor.ToString();
        mContainer["ConversionFactorInputField"].SetInputFieldOnEndEdit((content) => {
            if (float.TryParse(content, out float result))
            {
                mCurMartialSkillInfo.ConversionFactor = result;
            }
        });

        // Type toggles are reused rather than rebuilt. Item i is bound to type i, and skillType is
        // copied per pass so that each closure keeps its own type.
        for (int i = 0; i < (int)MartialSkillType.All; ++i)
        {
            int skillType = i;
            var item = mTypeItemList.GetItem(i);
            var itemContainer = mContainer[item];
            itemContainer.SetToggleOnValueChanged(null);
            itemContainer.Toggle.isOn = mCurMartialSkillInfo.TypeList.Contains(i);
            itemContainer.SetToggleOnValueChanged((isOn) =>
            {
                if (isOn)
                {
                    // Adding a type seeds any property it includes with 0, keeping existing
                    // values. It also gives the type empty normal, active and passive move lists,
                    // plus a new root node in each tree, cached under the key "skillID,type".
                    mCurMartialSkillInfo.TypeList.Add(skillType);

                    MartialSkillTypeInfo typeInfo = MartialSkillModel.Instance.GetSkillTypeInfo(skillType);
                    foreach (var property in typeInfo.IncludedProperties)
                    {
                        if (!mCurMartialSkillInfo.Properties.ContainsKey(property.ToString()))
                        {
                            mCurMartialSkillInfo.Properties[property.ToString()] = 0;
                        }
                    }

                    string typeKey = $"{mCurMartialSkillInfo.ID},{skillType}";
                    mCurMartialSkillInfo.NormalMovesListMap[skillType] = new List<int>();
                    TreeViewData normalRootTreeViewData = new EditorMovesRoot
                    {
                        SkillType = skillType
                    }.Convert();
                    mNormalMovesTreeCacheMap[typeKey] = normalRootTreeViewData;
                    mNormalMovesTree.AddNode(normalRootTreeViewData);

                    mCurMartialSkillInfo.ActiveMovesListMap[skillType] = new List<int>();
                    TreeViewData activeRootTreeViewData = new EditorMovesRoot
                    {
                        SkillType = skillType
                    }.Convert();
                    mActiveMovesTreeCacheMap[typeKey] = activeRootTreeViewData;
                    mActiveMovesTree.AddNode(activeRootTreeViewData);

                    mCurMartialSkillInfo.PassiveMovesListMap[skillType] = new List<int>();
                    TreeViewData passiveRootTreeViewData = new EditorMovesRoot
                    {
                        SkillType = skillType
                    }.Convert();
                    mPassiveMovesTreeCacheMap[typeKey] = passiveRootTreeViewData;
                    mPassiveMovesTree.AddNode(passiveRootTreeViewData);
                }
                else
                {
                    mCurMartialSkillInfo.TypeList.Remove(skillType);

                    // Properties are rebuilt to hold only keys included by the types that remain,
                    // with their current values kept. A key missing from Properties comes back as
                    // 0 through TryGetValue. For example, if the removed type alone included some
                    // property, that key is dropped.
                    var properties = DictionaryPool<string, int>.Get();
                    foreach (var type in mCurMartialSkillInfo.TypeList)
                    {
                        MartialSkillTypeInfo typeInfo = MartialSkillModel.Instance.GetSkillTypeInfo(type);
                        foreach (var property in typeInfo.IncludedProperties)
                        {
                            mCurMartialSkillInfo.Properties.TryGetValue(property.ToString(), out var value);
                            properties[property.ToString()] = value;
                        }
                    }
                    mCurMartialSkillInfo.Properties.Clear();
                    foreach (var kv in properties)
                    {
                        mCurMartialSkillInfo.Properties[kv.Key] = kv.Value;
                    }
                    DictionaryPool<string, int>.Recycle(properties);

                    // The removed type's move lists and its three tree roots are dropped. The
                    // roots are found through the cache entry made when the type was added or when
                    // UpdateMovesList built the trees.
                    string typeKey = $"{mCurMartialSkillInfo.ID},{skillType}";
                    mCurMartialSkillInfo.NormalMovesListMap.Remove(skillType);
                    mNormalMovesTree.RemoveNode(mNormalMovesTreeCacheMap[typeKey]);
                    mNormalMovesTreeCacheMap.Remove(typeKey);

                    mCurMartialSkillInfo.ActiveMovesListMap.Remove(skillType);
                    mActiveMovesTree.RemoveNode(mActiveMovesTreeCacheMap[typeKey]);
                    mActiveMovesTreeCacheMap.Remove(typeKey);

                    mCurMartialSkillInfo.PassiveMovesListMap.Remove(skillType);
                    mPassiveMovesTree.RemoveNode(mPassiveMovesTreeCacheMap[typeKey]);
                    mPassiveMovesTreeCacheMap.Remove(typeKey);
                }

                // A full redraw here rebuilds the property rows so that they match the new type
                // set.
                UpdateMartialInfo();
            });
        }

        // Anim rows are rebuilt on each redraw, one for each AvatarAnimType from Idle up to All.
        // Each play button captures the anim ID read at build time, so after a new ID is chosen
        // the redraw in the callback rebinds the buttons.
        mAnimItemList.Clear(true);
        for (AvatarAnimType animType = AvatarAnimType.Idle; animType < AvatarAnimType.All; animType++)
        {
            int animTypeValue = (int)animType;
            var item = mAnimItemList.InstantiateItem();
            var animContainer = mContainer[item];
            animContainer["Label"].Text.text = animType.ToChinese();
            int animID = mCurMartialSkillInfo.GetAnimID(animType);
            animContainer["AnimIDText"].Text.text = animID.ToString();
            animContainer["AnimIDBtn"].SetButtonOnClick(() => {
                Action<int> callback = (int selectedAnimID) => {
                    // CommonAnimIDMap is created on first use and keyed by the anim type's int
                    // value.
                    if (mCurMartialSkillInfo.CommonAnimIDMap == null)
                    {
                        mCurMartialSkillInfo.CommonAnimIDMap = new Dictionary<int, int>();
                    }
                    mCurMartialSkillInfo.CommonAnimIDMap[animTypeValue] = selectedAnimID;
                    UpdateMartialInfo();
                };
                UIManager.Instance.OpenUnique(PanelEnum.EditorCharacterAvatar, callback, mCurMartialSkillInfo.ID, animID);
            });
            animContainer["AnimPlayBtn"].SetButtonOnClick(() => {
                PlayAnim(animID);
            });
        }

        mMartialPropertiesItemList.Clear(true);
        // A pooled list removes duplicates when several selected types include the same property,
        // so each property gets one row. Any property missing from the data is written in as 0, so
        // every shown row has a stored value.
        var list = ListPool<string>.Get();
        foreach (var type in mCurMartialSkillInfo.TypeList)
        {
            MartialSkillTypeInfo typeInfo = MartialSkillModel.Instance.GetSkillTypeInfo(type);
            foreach (var property in typeInfo.IncludedProperties)
            {
                string key = property.ToString();
                if (!list.Contains(key))
                {
                    list.Add(key);
                    var item = mMartialPropertiesItemList.InstantiateItem();
                    TransformContainer container = mContainer[item];
                    container["LabelText"].Text.text = property.ToChinese();
                    if (!mCurMartialSkillInfo.Properties.TryGetValue(key, out int value))
                    {
                        value = 0;
                        mCurMartialSkillInfo.Properties[key] = 0;
                    }
                    container["ValueInputField"].InputField.text = value.ToString();
                    container["ValueInputField"].SetInputFieldOnEndEdit((content) => {
                        // An empty or negative entry is first rewritten to "0" and then the field
                        // text is parsed and stored. For example, typing "-5" stores 0 and shows
                        // "0".
                        if (content.Length == 0 || Int32.Parse(content) < 0)
                        {
                            container["ValueInputField"].InputField.text = "0";
                        }
                        mCurMartialSkillInfo.Properties[key] = Int32.Parse(container["ValueInputField"].InputField.text);
                    });
                }
            }
        }
        ListPool<string>.Recycle(list);
    }

    /// <summary>
    /// One row per PrerequisiteType from MartialLimit up to All, keyed by the type's name in
    /// PrerequisiteMap. A row with a stored entry can be edited or removed. An empty row makes a
    /// new entry before opening the editor.
    /// </summary>
    private void UpdatePrerequisiteList()
    {
        mPrerequisiteItemList.Clear(true);
        for (PrerequisiteType type = PrerequisiteType.MartialLimit; type < PrerequisiteType.All; type++)
        {
            var item = mPrerequisiteItemList.InstantiateItem();
            string key = type.ToString();
            var itemContainer = mContainer[item];
            itemContainer["Type"].Text.text = type.ToChinese();
            if (mCurMartialSkillInfo.PrerequisiteMap != null && mCurMartialSkillInfo.PrerequisiteMap.TryGetValue(key, out var martialPrerequisite))
            {
                itemContainer["Name"].Text.text = "条件" + (int)type;
                itemContainer["RemoveBtn"].SetButtonOnClick(() =>
                {
                    mCurMartialSkillInfo.RemovePrerequisite(key);
                    UpdatePrerequisiteList();
                });
                itemContainer["Button"].SetButtonOnClick(() =>
                {
                    // A null result from the editor leaves the stored prerequisite unchanged. A
                    // non-null one replaces it and the rows are redrawn.
                    Action<MartialPrerequisite> callback = (prerequisite) =>
                    {
                        if (prerequisite != null)
                        {
                            mCurMartialSkillInfo.PrerequisiteMap[key] = prerequisite;
                            UpdatePrerequisiteList();
                        }
                    };
                    UIManager.Instance.OpenUnique(PanelEnum.EditorPrerequisite, mCurMartialSkillInfo, martialPrerequisite, callback);
                });
            }
            else
            {
                itemContainer["Name"].Text.text = "无";
                itemContainer["Button"].SetButtonOnClick(() =>
                {
                    // The entry is added before the editor opens, so the editor works on a real
                    // object. A null result removes that entry again, so cancelling leaves no
                    // empty prerequisite behind.
                    Action<MartialPrerequisite> callback = (prerequisite) =>
                    {
                        if (prerequisite != null)
                        {
                            mCurMartialSkillInfo.PrerequisiteMap[key] = prerequisite;
                            UpdatePrerequisiteList();
                        }
                        else
                        {
                            mCurMartialSkillInfo.RemovePrerequisite(key);
                        }
                    };
                    var newPrerequisite = mCurMartialSkillInfo.AddPrerequisite(key);
                    UIManager.Instance.OpenUnique(PanelEnum.EditorPrerequisite, mCurMartialSkillInfo, newPrerequisite, callback);
                });
            }
        }
    }

    /// <summary>
    /// Each row captures its list index. Both edit and remove change the list by that index and
    /// then rebuild every row, which keeps row indices and list indices lined up after a removal.
    /// </summary>
    private void UpdateAttackEffectList()
    {
        mAttackEffectItemList.Clear(true);
        if (mCurMartialSkillInfo.AttackEffectList != null)
        {
            for (int i = 0; i < mCurMartialSkillInfo.AttackEffectList.Count; i++)
            {
                int idx = i;
                AttackEffect attackEffect = mCurMartialSkillInfo.AttackEffectList[i];
                var item = mAttackEffectItemList.InstantiateItem();
                var itemContainer = mContainer[item];
                itemContainer["Name"].Text.text = attackEffect.GetName();
                itemContainer["Button"].SetButtonOnClick(() => {
                    Action<AttackEffect> callback = (AttackEffect newAttackEffect) => {
                        mCurMartialSkillInfo.AttackEffectList[idx] = newAttackEffect;
                        UpdateAttackEffectList();
                    };
                    UIManager.Instance.OpenUnique(PanelEnum.EditorAttackEffect, mCurMartialSkillInfo.AttackEffectList[idx], callback);
                });
                itemContainer["RemoveBtn"].SetButtonOnClick(() => {
                    mCurMartialSkillInfo.RemoveAttackEffect(idx);
                    UpdateAttackEffectList();
                });
            }
        }
    }

    /// <summary>
    /// Force defence effects are stored under the key "Force" in DefenceEffectMap. When there is no
    /// map or no such key, no rows are drawn. The edit callback writes into the same list object
    /// taken from the map.
    /// </summary>
    private void UpdateForceDefenceEffectList()
    {
        mForceDefenceEffectList.Clear(true);
        if (mCurMartialSkillInfo.DefenceEffectMap != null && mCurMartialSkillInfo.DefenceEffectMap.TryGetValue("Force", out var effectList))
        {
            for (int i = 0; i < effectList.Count; i++)
            {
                int idx = i;
                DefenceEffect defenceEffect = effectList[i];
                var item = mForceDefenceEffectList.InstantiateItem();
                var itemContainer = mContainer[item];
                itemContainer["Name"].Text.text = defenceEffect.GetName(MartialSkillType.Force.ToString());
                itemContainer["Button"].SetButtonOnClick(() =>
                {
                    Action<DefenceEffect> callback = (DefenceEffect newDefenceEffect) =>
                    {
                        effectList[idx] = newDefenceEffect;
                        UpdateForceDefenceEffectList();
                    };
                    UIManager.Instance.OpenUnique(PanelEnum.EditorDefenceEffect, MartialSkillType.Force, effectList[idx], callback);
                });
                itemContainer["RemoveBtn"].SetButtonOnClick(() =>
                {
                    mCurMartialSkillInfo.RemoveDefenceEffect(MartialSkillType.Force, idx);
                    UpdateForceDefenceEffectList();
                });
            }
        }
    }

    /// <summary>
    /// Same as the force list, but for the "Dodge" entry.
    /// </summary>
    private void UpdateDodgeDefenceEffectList()
    {
        mDodgeDefenceEffectList.Clear(true);
        if (mCurMartialSkillInfo.DefenceEffectMap != null && mCurMartialSkillInfo.DefenceEffectMap.TryGetValue("Dodge", out var effectList))
        {
            for (int i = 0; i < effectList.Count; i++)
            {
                int idx = i;
                DefenceEffect defenceEffect = effectList[i];
                var item = mDodgeDefenceEffectList.InstantiateItem();
                var itemContainer = mContainer[item];
                itemContainer["Name"].Text.text = defenceEffect.GetName(MartialSkillType.Dodge.ToString());
                itemContainer["Button"].SetButtonOnClick(() =>
                {

                    Action<DefenceEffect> callback = (DefenceEffect newDefenceEffect) =>
                    {
                        effectList[idx] = newDefenceEffect;
                        UpdateDodgeDefenceEffectList();
                    };
                    UIManager.Instance.OpenUnique(PanelEnum.EditorDefenceEffect, MartialSkillType.Dodge, effectList[idx], callback);
                });
                itemContainer["RemoveBtn"].SetButtonOnClick(() =>
                {
                    mCurMartialSkillInfo.RemoveDefenceEffect(MartialSkillType.Dodge, idx);
                    UpdateDodgeDefenceEffectList();
                });
            }
        }
    }

    /// <summary>
    /// Same as the force list, but for the "Parry" entry.
    /// </summary>
    private void UpdateParryDefenceEffectList()
    {
        mParryDefenceEffectList.Clear(true);
        if (mCurMartialSkillInfo.DefenceEffectMap != null && mCurMartialSkillInfo.DefenceEffectMap.TryGetValue("Parry", out var effectList))
        {
            for (int i = 0; i < effectList.Count; i++)
            {
                int idx = i;
                DefenceEffect defenceEffect = effectList[i];
                var item = mParryDefenceEffectList.InstantiateItem();
                var itemContainer = mContainer[item];
                itemContainer["Name"].Text.text = defenceEffect.GetName(MartialSkillType.Parry.ToString());
                itemContainer["Button"].SetButtonOnClick(() =>
                {
                    Action<DefenceEffect> callback = (DefenceEffect newDefenceEffect) =>
                    {
                        effectList[idx] = newDefenceEffect;
                        UpdateParryDefenceEffectList();
                    };
                    UIManager.Instance.OpenUnique(PanelEnum.EditorDefenceEffect, MartialSkillType.Parry, effectList[idx], callback);
                });
                itemContainer["RemoveBtn"].SetButtonOnClick(() =>
                {
                    mCurMartialSkillInfo.RemoveDefenceEffect(MartialSkillType.Parry, idx);
                    UpdateParryDefenceEffectList();
                });
            }
        }
    }

    /// <summary>
    /// Builds the three trees for the current skill, with one root per selected type. Roots are
    /// cached by "skillID,type", for example "A,2" for type 2 of skill A. A cached root is reused
    /// with its current children, and a missing one is built from the move ID lists. This is why
    /// the cache must be dropped whenever those lists are reloaded or the skill ID changes.
    /// </summary>
    public void UpdateMovesList()
    {
        var normalMovesTreeViewDataList = ListPool<TreeViewData>.Get();
        var activeMovesTreeViewDataList = ListPool<TreeViewData>.Get();
        var passiveMovesTreeViewDataList = ListPool<TreeViewData>.Get();

        foreach (var type in mCurMartialSkillInfo.TypeList)
        {
            string key = $"{mCurMartialSkillInfo.ID},{type}";
            if (!mNormalMovesTreeCacheMap.TryGetValue(key, out var normalRootTreeViewData))
            {
                normalRootTreeViewData = new EditorMovesRoot
                {
                    SkillType = type
                }.Convert();
                // For the active tree only chain heads are listed, so a rebuilt root gets only the
                // first move of each chain as a direct child.
                foreach (int movesID in mCurMartialSkillInfo.NormalMovesListMap[type])
                {
                    new EditorMovesData
                    {
                        SkillID = mCurMartialSkillInfo.ID,
                        MovesID = movesID
                    }.Convert().SetParent(normalRootTreeViewData);
                }
                mNormalMovesTreeCacheMap[key] = normalRootTreeViewData;
            }
            normalMovesTreeViewDataList.Add(normalRootTreeViewData);

            if (!mActiveMovesTreeCacheMap.TryGetValue(key, out var activeRootTreeViewData))
            {
                activeRootTreeViewData = new EditorMovesRoot
                {
                    SkillType = type
                }.Convert();
                foreach (int movesID in mCurMartialSkillInfo.ActiveMovesListMap[type])
                {
                    new EditorMovesData
                    {
                        SkillID = mCurMartialSkillInfo.ID,
                        MovesID = movesID
                    }.Convert().SetParent(activeRootTreeViewData);
                }
                mActiveMovesTreeCacheMap[key] = activeRootTreeViewData;
            }
            activeMovesTreeViewDataList.Add(activeRootTreeViewData);

            if (!mPassiveMovesTreeCacheMap.TryGetValue(key, out var passiveRootTreeViewData))
            {
                passiveRootTreeViewData = new EditorMovesRoot
                {
                    SkillType = type
                }.Convert();
                foreach (int movesID in mCurMartialSkillInfo.PassiveMovesListMap[type])
                {
                    new EditorMovesData
                    {
                        SkillID = mCurMartialSkillInfo.ID,
                        MovesID = movesID
                    }.Convert().SetParent(passiveRootTreeViewData);
                }
                mPassiveMovesTreeCacheMap[key] = passiveRootTreeViewData;
            }
            passiveMovesTreeViewDataList.Add(passiveRootTreeViewData);
        }

        mNormalMovesTree.Show(normalMovesTreeViewDataList);
        mActiveMovesTree.Show(activeMovesTreeViewDataList);
        mPassiveMovesTree.Show(passiveMovesTreeViewDataList);

        ListPool<TreeViewData>.Recycle(normalMovesTreeViewDataList);
        ListPool<TreeViewData>.Recycle(activeMovesTreeViewDataList);
        ListPool<TreeViewData>.Recycle(passiveMovesTreeViewDataList);
    }

    /// <summary>
    /// With a root selected, the new normal move goes under that root. With a move selected, it
    /// becomes a sibling under the same root. In both cases its ID joins that root type's list and
    /// the move takes the root's skill type.
    /// </summary>
    private void OnAddNormalMovesBtn()
    {
        TreeViewNode node = mNormalMovesTree.GetSelectedNode();
        if (node != null)
        {
            MartialMovesInfo movesInfo = MartialSkillModel.Instance.AddMoves(mCurMartialSkillInfo.ID, MartialMovesType.Normal);
            EditorMovesData editorMovesData = new EditorMovesData
            {
                SkillID = mCurMartialSkillInfo.ID,
                MovesID = movesInfo.ID
            };
            if (node.Parent == null)
            {
                mNormalMovesTree.AddNode(editorMovesData.Convert(), node);
                var editorMovesRoot = node.Data.mContent as EditorMovesRoot;
                mCurMartialSkillInfo.NormalMovesListMap[editorMovesRoot.SkillType].Add(movesInfo.ID);
                movesInfo.SkillType = editorMovesRoot.SkillType;
            }
            else
            {
                mNormalMovesTree.AddNode(editorMovesData.Convert(), node.Parent);
                var editorMovesRoot = node.Parent.Data.mContent as EditorMovesRoot;
                mCurMartialSkillInfo.NormalMovesListMap[editorMovesRoot.SkillType].Add(movesInfo.ID);
                movesInfo.SkillType = editorMovesRoot.SkillType;
            }
        }
    }

    /// <summary>
    /// Only nodes marked as removable are handled, and the parent is taken to be a type root. The
    /// move is removed from the type list, from the skill's move map and from the language data,
    /// and then its node is removed.
    /// </summary>
    private void OnRemoveNormalMovesBtn()
    {
        TreeViewNode node = mNormalMovesTree.GetSelectedNode();
        if (node != null && node.Data.CheckAttributes(TreeViewAttributes.Remove))
        {
            var editorMovesRoot = node.Data.mParent.mContent as EditorMovesRoot;
            var editorMovesData = node.Data.mContent as EditorMovesData;
            LanguageData languageData = MartialSkillModel.Instance.GetSkillInfoByID(editorMovesData.SkillID).GetLanguageData();
            mCurMartialSkillInfo.NormalMovesListMap[editorMovesRoot.SkillType].Remove(editorMovesData.MovesID);
            mCurMartialSkillInfo.MovesInfoMap.Remove(editorMovesData.MovesID);
            languageData.RemoveChild(editorMovesData.MovesID.ToString());
            mNormalMovesTree.RemoveNode(node);
        }
    }


    /// <summary>
    /// Active moves form chains. A root selection starts a new chain whose head is listed under the
    /// root's type. A move selection walks first children down to the chain's last move and hangs
    /// the new move under it, sets that move's NextMove to the new ID and copies its skill type. A
    /// move added to a chain is not put in the type list.
    /// </summary>
    private void OnAddActiveMovesBtn()
    {
        TreeViewNode node = mActiveMovesTree.GetSelectedNode();
        if (node != null)
        {
            MartialMovesInfo movesInfo = MartialSkillModel.Instance.AddMoves(mCurMartialSkillInfo.ID, MartialMovesType.Active);
            EditorMovesData editorMovesData = new EditorMovesData
            {
                SkillID = mCurMartialSkillInfo.ID,
                MovesID = movesInfo.ID
            };
            if (node.Parent == null)
            {
                mActiveMovesTree.AddNode(editorMovesData.Convert(), node);
                var editorMovesRoot = node.Data.mContent as EditorMovesRoot;
                mCurMartialSkillInfo.ActiveMovesListMap[editorMovesRoot.SkillType].Add(movesInfo.ID);
                movesInfo.SkillType = editorMovesRoot.SkillType;
            }
            else
            {
                // 记录nextMove的关系
                TreeViewData latestData = node.Data;
                while (latestData.mChildren.Count > 0)
                {
                    latestData = latestData.mChildren[0];
                }
                TreeViewNode latestNode = mActiveMovesTree.GetNodeByData(latestData);
                mActiveMovesTree.AddNode(editorMovesData.Convert(), latestNode);
                var prevData = latestData.mContent as EditorMovesData;
                MartialMovesInfo prevMovesInfo = MartialSkillModel.Instance.GetMoves(prevData.SkillID, prevData.MovesID);
                prevMovesInfo.SetProperty(MartialMovesProperty.NextMove, movesInfo.ID);
                movesInfo.SkillType = prevMovesInfo.SkillType;
            }
        }
    }
    /// <summary>
    /// Removes the selected active move and every move after it. It follows NextMove until a
    /// negative ID, removing each one from the move map and the language data. For example,
    /// removing B in A→B→C removes B and C and sets A's NextMove to -1. Only a chain head is also
    /// removed from the type list.
    /// </summary>
    private void OnRemoveActiveMovesBtn()
    {
        TreeViewNode node = mActiveMovesTree.GetSelectedNode();
        if (node != null && node.Data.CheckAttributes(TreeViewAttributes.Remove))
        {
            var editorMovesData = node.Data.mContent as EditorMovesData;
            MartialMovesInfo movesInfo = MartialSkillModel.Instance.GetMoves(editorMovesData.SkillID, editorMovesData.MovesID);
            LanguageData languageData = MartialSkillModel.Instance.GetSkillInfoByID(editorMovesData.SkillID).GetLanguageData();
            var editorMovesRoot = node.Data.mParent.mContent as EditorMovesRoot;
            if (editorMovesRoot != null)
            {
                mCurMartialSkillInfo.ActiveMovesListMap[editorMovesRoot.SkillType].Remove(editorMovesData.MovesID);
            }
            int childMovesID = movesInfo.GetProperty(MartialMovesProperty.NextMove);
            while (childMovesID >= 0)
            {
                var childMoves = MartialSkillModel.Instance.GetMoves(editorMovesData.SkillID, childMovesID);
                mCurMartialSkillInfo.MovesInfoMap.Remove(childMoves.ID);
                languageData.RemoveChild(childMovesID.ToString());
                childMovesID = childMoves.GetProperty(MartialMovesProperty.NextMove);
            }
            mCurMartialSkillInfo.MovesInfoMap.Remove(movesInfo.ID);
            languageData.RemoveChild(movesInfo.ID.ToString());
            var prevEditorMovesData = node.Data.mParent.mContent as EditorMovesData;
            if (prevEditorMovesData != null)
            {
                var prevMovesInfo = MartialSkillModel.Instance.GetMoves(prevEditorMovesData.SkillID, prevEditorMovesData.MovesID);
                prevMovesInfo.SetProperty(MartialMovesProperty.NextMove, -1);
            }
            mActiveMovesTree.RemoveNode(node);
        }
    }

    /// <summary>
    /// Same two-level layout as normal moves: a root selection adds a child and a move selection
    /// adds a sibling, both listed under the root's type.
    /// </summary>
    private void OnAddPassiveMovesBtn()
    {
        TreeViewNode node = mPassiveMovesTree.GetSelectedNode();
        if (node != null)
        {
            MartialMovesInfo movesInfo = MartialSkillModel.Instance.AddMoves(mCurMartialSkillInfo.ID, MartialMovesType.Passive);
            EditorMovesData editorMovesData = new EditorMovesData
            {
                SkillID = mCurMartialSkillInfo.ID,
                MovesID = movesInfo.ID
            };
            if (node.Parent == null)
            {
                mPassiveMovesTree.AddNode(editorMovesData.Convert(), node);
                var editorMovesRoot = node.Data.mContent as EditorMovesRoot;
                mCurMartialSkillInfo.PassiveMovesListMap[editorMovesRoot.SkillType].Add(movesInfo.ID);
                movesInfo.SkillType = editorMovesRoot.SkillType;
            }
            else
            {
                mPassiveMovesTree.AddNode(editorMovesData.Convert(), node.Parent);
                var editorMovesRoot = node.Parent.Data.mContent as EditorMovesRoot;
                mCurMartialSkillInfo.PassiveMovesListMap[editorMovesRoot.SkillType].Add(movesInfo.ID);
                movesInfo.SkillType = editorMovesRoot.SkillType;
            }
        }
    }
    /// <summary>
    /// Mirrors normal move removal for the passive tree and its type lists.
    /// </summary>
    private void OnRemovePassiveMovesBtn()
    {
        TreeViewNode node = mPassiveMovesTree.GetSelectedNode();
        if (node != null && node.Data.CheckAttributes(TreeViewAttributes.Remove))
        {
            var editorMovesRoot = node.Data.mParent.mContent as EditorMovesRoot;
            var editorMovesData = node.Data.mContent as EditorMovesData;
            LanguageData languageData = MartialSkillModel.Instance.GetSkillInfoByID(editorMovesData.SkillID).GetLanguageData();
            mCurMartialSkillInfo.PassiveMovesListMap[editorMovesRoot.SkillType].Remove(editorMovesData.MovesID);
            mCurMartialSkillInfo.MovesInfoMap.Remove(editorMovesData.MovesID);
            languageData.RemoveChild(editorMovesData.MovesID.ToString());
            mPassiveMovesTree.RemoveNode(node);
        }
    }

    /// <summary>
    /// Wires the move editor controls once. Each handler acts on whatever mCurrentMoves is when it
    /// runs, so the same listeners serve every move that is later selected.
    /// </summary>
    public void InitMovesInfo()
    {
        mContainer["MovesNameIDBtn"].SetButtonOnClick(OnMovesNameIDBtnClick);
        mContainer["MovesDescIDBtn"].SetButtonOnClick(OnMovesDescIDBtnClick);
        mContainer["MovesCastDescIDBtn"].SetButtonOnClick(OnMovesCastDescIDBtnClick);
        mContainer["MovesHitDescBtn"].SetButtonOnClick(OnMovesHitDescIDBtnClick);
        mContainer["MovesMissDescBtn"].SetButtonOnClick(OnMovesMissDescIDBtnClick);
        mContainer["MovesLevelInputField"].InputField.onEndEdit.AddListener(OnMovesLevelInputFieldEndEdit);
        mContainer["MovesAnimIDBtn"].SetButtonOnClick(OnMovesAnimIDBtnClick);
        mContainer["MovesAnimPlayBtn"].SetButtonOnClick(OnMovesAnimPlayBtnClick);
        mContainer["TrailPresetBtn"].SetButtonOnClick(OnTrailPresetBtnClick);
        mContainer["ClearTrailBtn"].SetButtonOnClick(OnClearTrailBtnClick);
        mContainer["HitFormularIDBtn"].SetButtonOnClick(() =>
        {
            // The formula picker opens with the current ID. The callback stores the new ID and
            // shows the formula's Name, not its ID, in the field. The other four formula buttons
            // below follow the same pattern for their own fields.
            Action<string> selectCallback = (newFormularID) =>
            {
                mCurrentMoves.PerformInfo.HitFormularID = newFormularID;
                var formular = FormularModel.Instance.GetFormular(newFormularID);
                mContainer["HitFormularInputField"].InputField.text = formular.Name;
            };
            UIManager.Instance.Open(PanelEnum.EditorFormularList, mCurrentMoves.PerformInfo.HitFormularID, selectCallback);
        });
        mContainer["PoZhaoFormularIDBtn"].SetButtonOnClick(() =>
        {
            Action<string> selectCallback = (newFormularID) =>
            {
                mCurrentMoves.PerformInfo.PoZhaoFormularID = newFormularID;
                var formular = FormularModel.Instance.GetFormular(newFormularID);
                mContainer["PoZhaoFormularInputField"].InputField.text = formular.Name;
            };
            UIManager.Instance.Open(PanelEnum.EditorFormularList, mCurrentMoves.PerformInfo.PoZhaoFormularID, selectCallback);
        });
        mContainer["ForcePenetrationFormularIDBtn"].SetButtonOnClick(() =>
        {
            Action<string> selectCallback = (newFormularID) =>
            {
                mCurrentMoves.PerformInfo.ForcePenetrationFormularID = newFormularID;
                var formular = FormularModel.Instance.GetFormular(newFormularID);
                mContainer["ForcePenetrationFormularInputField"].InputField.text = formular.Name;
            };
            UIManager.Instance.Open(PanelEnum.EditorFormularList, mCurrentMoves.PerformInfo.ForcePenetrationFormularID, selectCallback);
        });
        mContainer["PhysicalDamageFormularIDBtn"].SetButtonOnClick(() =>
        {
            Action<string> selectCallback = (newFormularID) =>
            {
                mCurrentMoves.PerformInfo.PhysicalDamageFormularID = newFormularID;
                var formular = FormularModel.Instance.GetFormular(newFormularID);
                mContainer["PhysicalDamageFormularInputField"].InputField.text = formular.Name;
            };
            UIManager.Instance.Open(PanelEnum.EditorFormularList, mCurrentMoves.PerformInfo.PhysicalDamageFormularID, selectCallback);
        });
        mContainer["ForceDamageFormularIDBtn"].SetButtonOnClick(() =>
        {
            Action<string> selectCallback = (newFormularID) =>
            {
                mCurrentMoves.PerformInfo.ForceDamageFormularID = newFormularID;
                var formular = FormularModel.Instance.GetFormular(newFormularID);
                mContainer["ForceDamageFormularInputField"].InputField.text = formular.Name;
            };
            UIManager.Instance.Open(PanelEnum.EditorFormularList, mCurrentMoves.PerformInfo.ForceDamageFormularID, selectCallback);
        });
        mContainer["MovesInjuryIDBtn"].SetButtonOnClick(() => {
            Action<string> callback = (string newValue) => {
                mCurrentMoves.PerformInfo.InjuryID = newValue;
                mContainer["MovesInjuryIDInputField"].InputField.text = newValue;
            };
            UIManager.Instance.OpenUnique(PanelEnum.EditorInjury, callback, mCurrentMoves.PerformInfo.InjuryID);
        });

        mComboValueDropdown = mContainer["ComboCountRoot"]["Dropdown"].Dropdown;
        mComboValueDropdown.ClearOptions();
        // Options are added from Value up to All, so the dropdown index is the VariableValueType
        // value that OnComboValueDropdownValueChanged casts back.
        for (VariableValueType type = VariableValueType.Value; type < VariableValueType.All; ++type)
        {
            Dropdown.OptionData optionData = new Dropdown.OptionData(type.ToString());
            mComboValueDropdown.options.Add(optionData);
        }
        mComboValueDropdown.onValueChanged.AddListener(OnComboValueDropdownValueChanged);
        // An empty entry is shown as "0" and stored as the text "0". The combo value is kept as a
        // string for both the number and the formula forms.
        mContainer["ComboCountRoot"]["Value"].InputField.onEndEdit.AddListener((value) => {
            if (value.Length == 0)
            {
                mContainer["ComboCountRoot"]["Value"].InputField.text = "0";
            }
            mCurrentMoves.PerformInfo.ComboCount.value = mContainer["ComboCountRoot"]["Value"].InputField.text;
        });
        mContainer["ComboCountRoot"]["FormularID"].SetButtonOnClick(() => {
            Action<string> selectCallback = (formularID) =>
            {
                mCurrentMoves.PerformInfo.ComboCount.value = formularID;
                mContainer["ComboCountRoot"]["FormularID"]["Text"].Text.text = formularID;
            };
            UIManager.Instance.Open(PanelEnum.EditorFormularList, mCurrentMoves.PerformInfo.ComboCount.value, selectCallback);
        });

        mTargetTypeDropdown = mContainer["TargetTypeDropdown"].Dropdown;
        mTargetTypeDropdown.ClearOptions();
        for (BattleActionTargetType type = BattleActionTargetType.SpecificEnemy; type < BattleActionTargetType.All; ++type)
        {
            Dropdown.OptionData optionData = new Dropdown.OptionData(type.ToChinese());
            mTargetTypeDropdown.options.Add(optionData);
        }
        // The dropdown index is stored as-is. Options start at SpecificEnemy, so index 0 means
        // SpecificEnemy. The cast position dropdown below does the same from Target.
        mTargetTypeDropdown.onValueChanged.AddListener((value) => {
            mCurrentMoves.SetProperty(MartialMovesProperty.TargetType, value);
        });
        mCastPositionDropdown = mContainer["CastPositionDropdown"].Dropdown;
        mCastPositionDropdown.ClearOptions();
        for (BattleCastPosition type = BattleCastPosition.Target; type < BattleCastPosition.All; ++type)
        {
            Dropdown.OptionData optionData = new Dropdown.OptionData(type.ToChinese());
            mCastPositionDropdown.options.Add(optionData);
        }
        mCastPositionDropdown.onValueChanged.AddListener((value) => {
            mCurrentMoves.SetProperty(MartialMovesProperty.CastPosition, value);
        });
        mBodyHurtAnimTypeDropdown = mContainer["BodyHurtAnimTypeDropdown"].Dropdown;
        mBodyHurtAnimTypeDropdown.ClearOptions();
        // Options run from Hurt_Up through Hurt_Down inclusive, and the stored value is the index
        // from Hurt_Up, not the AvatarAnimType value. Index 0 is Hurt_Up.
        for (AvatarAnimType type = AvatarAnimType.Hurt_Up; type <= AvatarAnimType.Hurt_Down; type++)
        {
            Dropdown.OptionData optionData = new Dropdown.OptionData(type.ToChinese());
            mBodyHurtAnimTypeDropdown.options.Add(optionData);
        }
        mBodyHurtAnimTypeDropdown.onValueChanged.AddListener((value) => {
            mCurrentMoves.SetProperty(MartialMovesProperty.BodyHurtAnimType, value);
        });
        mDamageTypeDropdown = mContainer["DamageTypeDropdown"].Dropdown;
        mDamageTypeDropdown.ClearOptions();
        for (DamageType type = DamageType.GeShang; type < DamageType.All; ++type)
        {
            Dropdown.OptionData optionData = new Dropdown.OptionData(type.ToChinese());
            mDamageTypeDropdown.options.Add(optionData);
        }
        mDamageTypeDropdown.onValueChanged.AddListener((value) => {
            mCurrentMoves.DamageType = value;
        });

        // One row for each move property whose CheckShowFlag passes. UpdateMovesInfo fills these
        // rows with its own counter over the same filtered loop, so both loops must filter the
        // same way. An edit is stored through the model under the property's name.
        for (MartialMovesProperty movesProp = MartialMovesProperty.Hit; movesProp < MartialMovesProperty.All; movesProp++)
        {
            if (movesProp.CheckShowFlag())
            {
                string propKey = movesProp.ToString();
                var item = mMovesPropertiesItemList.InstantiateItem();
                var itemContainer = mContainer[item];
                itemContainer["LabelText"].Text.text = movesProp.ToChinese();
                itemContainer["ValueInputField"].InputField.onEndEdit.AddListener((content) => {
                    int value = Int32.Parse(content);
                    MartialSkillModel.Instance.SetMovesProperty(mCurMartialSkillInfo.ID, mCurrentMoves.ID, propKey, value);
                });
            }
        }
    }

    /// <summary>
    /// Fills the move panel from mCurrentMoves, with texts taken from the language data child named
    /// by the move ID. The perform section is filled only for active moves and hidden for the rest.
    /// Toggle listeners are removed before isOn is set, so loading a move does not change its data.
    /// </summary>
    public void UpdateMovesInfo()
    {
        mContainer["MovesInfoRoot"].Active = true;
        mContainer["MovesNameInputField"].InputField.text = mCurMartialLanguageData[mCurrentMoves.ID.ToString()].GetText("Name");
        mContainer["MovesDescInputField"].InputField.text = mCurMartialLanguageData[mCurrentMoves.ID.ToString()].GetText("Desc");
        mContainer["MovesCastDescText"].Text.text = mCurMartialLanguageData[mCurrentMoves.ID.ToString()].GetText("CastDesc");
        mContainer["MovesHitDescText"].Text.text = mCurMartialLanguageData[mCurrentMoves.ID.ToString()].GetText("HitDesc");
        mContainer["MovesMissDescText"].Text.text = mCurMartialLanguageData[mCurrentMoves.ID.ToString()].GetText("MissDesc");
        mContainer["MovesLevelInputField"].InputField.text = mCurrentMoves.Level.ToString();
        mTargetTypeDropdown.value = mCurrentMoves.GetProperty(MartialMovesProperty.TargetType);
        mCastPositionDropdown.value = mCurrentMoves.GetProperty(MartialMovesProperty.CastPosition);
        mBodyHurtAnimTypeDropdown.value = mCurrentMoves.GetProperty(MartialMovesProperty.BodyHurtAnimType);
        mDamageTypeDropdown.value = mCurrentMoves.DamageType;
        mContainer["MovesAnimIDText"].Text.text = mCurrentMoves.AnimInfoID.ToString();
        mContainer["TrailPresetText"].Text.text = mCurrentMoves.TrailPreset;
        for (int i = 0; i < mAttackTypeItemList.Count; i++)
        {
            // Item i is paired with the flag 2 to the power i: item 0 with 1, item 1 with 2, item
            // 2 with 4. type is copied per pass so each closure keeps its own flag.
            int type = (int)Mathf.Pow(2, i);
            var itemContainer = mContainer[mAttackTypeItemList.GetItem(i)];
            itemContainer.Toggle.onValueChanged.RemoveAllListeners();
            itemContainer.Toggle.isOn = mCurrentMoves.CheckAttackType((MartialMovesAttackType)type);
            itemContainer.SetToggleOnValueChanged((isOn) =>
            {
                if (isOn)
                {
                    mCurrentMoves.AttackType |= (MartialMovesAttackType)type;
                }
                else
                {
                    mCurrentMoves.AttackType &= ~((MartialMovesAttackType)type);
                }
            });
        }

        mShakeSceneToggle.onValueChanged.RemoveAllListeners();
        mShakeSceneToggle.isOn = mCurrentMoves.ShakeScene;
        mShakeSceneToggle.onValueChanged.AddListener((isOn) => {
            mCurrentMoves.ShakeScene = mShakeSceneToggle.isOn;
        });

        if (mCurrentMoves.MovesType != MartialMovesType.Active)
        {
            mContainer["PerformRoot"].Active = false;
        }
        else
        {
            // Each hit check toggle owns one bit of HitCheckType. The listener ORs the bit in when
            // on and ANDs it out when off.
            mDodgeToggle.onValueChanged.RemoveAllListeners();
            mDodgeToggle.isOn = mCurrentMoves.PerformInfo.HitCheck(HitCheckType.Dodge);
            mDodgeToggle.onValueChanged.AddListener((isOn) => {
                if (isOn)
                {
                    mCurrentMoves.PerformInfo.HitCheckType |= HitCheckType.Dodge;
                }
                else
                {
                    mCurrentMoves.PerformInfo.HitCheckType &= ~HitCheckType.Dodge;
                }
            });
            mParryToggle.onValueChanged.RemoveAllListeners();
            mParryToggle.isOn = mCurrentMoves.PerformInfo.HitCheck(HitCheckType.Parry);
            mParryToggle.onValueChanged.AddListener((isOn) => {
                if (isOn)
                {
                    mCurrentMoves.PerformInfo.HitCheckType |= HitCheckType.Parry;
                }
                else
                {
                    mCurrentMoves.PerformInfo.HitCheckType &= ~HitCheckType.Parry;
                }
            });
            mForceResistToggle.onValueChanged.RemoveAllListeners();
            mForceResistToggle.isOn = mCurrentMoves.PerformInfo.HitCheck(HitCheckType.ForceResist);
            mForceResistToggle.onValueChanged.AddListener((isOn) => {
                if (isOn)
                {
                    mCurrentMoves.PerformInfo.HitCheckType |= HitCheckType.ForceResist;
                }
                else
                {
                    mCurrentMoves.PerformInfo.HitCheckType &= ~HitCheckType.ForceResist;
                }
            });
            mContainer["PerformRoot"].Active = true;
            Array allEffects = Enum.GetValues(typeof(PerformEffect));
            int effectIdx = 0;
            // Unity does not raise onValueChanged when isOn is set to the value it already holds,
            // so each effect's listener is invoked directly. That rewrites the same mask bit and
            // also shows or hides the combo editor and resets ComboCount for this move. Items are
            // read in the same Enum.GetValues order Init used to make them.
            foreach (PerformEffect effect in allEffects)
            {
                var itemContainer = mContainer[mEffectItemList.GetItem(effectIdx)];
                itemContainer.Active = false;
                // An effect counts as on only if all of its bits are set in the mask. For example,
                // with a mask of 5, effect 4 is on and effect 2 is off.
                bool isOn = (mCurrentMoves.PerformInfo.PerformEffect & effect) == effect;
                itemContainer.Toggle.isOn = isOn;
                itemContainer.Toggle.onValueChanged.Invoke(isOn);
                itemContainer.Active = true;
                effectIdx++;
            }
            // A set formula ID is shown as the formula's Name. An empty or null ID clears the
            // field. The next four blocks follow the same rule.
            if (!string.IsNullOrEmpty(mCurrentMoves.PerformInfo.HitFormularID))
            {
                var formula = FormularModel.Instance.GetFormular(mCurrentMoves.PerformInfo.HitFormularID);
                mContainer["HitFormularInputField"].InputField.text = formula.Name;
            }
            else
            {
                mContainer["HitFormularInputField"].InputField.text = string.Empty;
            }
            if (!string.IsNullOrEmpty(mCurrentMoves.PerformInfo.PoZhaoFormularID))
            {
                var formula = FormularModel.Instance.GetFormular(mCurrentMoves.PerformInfo.PoZhaoFormularID);
                mContainer["PoZhaoFormularInputField"].InputField.text = formula.Name;
            }
            else
            {
                mContainer["PoZhaoFormularInputField"].InputField.text = string.Empty;
            }
            if (!string.IsNullOrEmpty(mCurrentMoves.PerformInfo.ForcePenetrationFormularID))
            {
                var formula = FormularModel.Instance.GetFormular(mCurrentMoves.PerformInfo.ForcePenetrationFormularID);
                mContainer["ForcePenetrationFormularInputField"].InputField.text = formula.Name;
            }
            else
            {
                mContainer["ForcePenetrationFormularInputField"].InputField.text = string.Empty;
            }
            if (!string.IsNullOrEmpty(mCurrentMoves.PerformInfo.PhysicalDamageFormularID))
            {
                var formula = FormularModel.Instance.GetFormular(mCurrentMoves.PerformInfo.PhysicalDamageFormularID);
                mContainer["PhysicalDamageFormularInputField"].InputField.text = formula.Name;
            }
            else
            {
                mContainer["PhysicalDamageFormularInputField"].InputField.text = string.Empty;
            }
            if (!string.IsNullOrEmpty(mCurrentMoves.PerformInfo.ForceDamageFormularID))
            {
                var formula = FormularModel.Instance.GetFormular(mCurrentMoves.PerformInfo.ForceDamageFormularID);
                mContainer["ForceDamageFormularInputField"].InputField.text = formula.Name;
            }
            else
            {
                mContainer["ForceDamageFormularInputField"].InputField.text = string.Empty;
            }
            if (!string.IsNullOrEmpty(mCurrentMoves.PerformInfo.InjuryID))
            {
                mContainer["MovesInjuryIDInputField"].InputField.text = mCurrentMoves.PerformInfo.InjuryID;
            }
            else
            {
                mContainer["MovesInjuryIDInputField"].InputField.text = string.Empty;
            }
            UpdatePerformModifierList();
        }

        // Item i belongs to BodyPartList[i], matching the order in Init. Setting isOn raises the
        // body part listeners, whose Contains checks keep the stored list as it is.
        for (int i = 0; i < mBodyPartList.Count; ++i)
        {
            Transform item = mBodyPartList.GetItem(i);
            mContainer[item].Toggle.isOn = mCurrentMoves.BodyParts.Contains(CharacterModel.Instance.mGameData.BodyPartList[i].ID);
        }

        int proIdx = 0;
        for (MartialMovesProperty movesProp = MartialMovesProperty.Hit; movesProp < MartialMovesProperty.All; movesProp++)
        {
            if (movesProp.CheckShowFlag())
            {
                string propKey = movesProp.ToString();
                int value;
                // A property missing from the move shows as 0, since TryGetValue leaves the
                // default in value.
                mCurrentMoves.Properties.TryGetValue(propKey, out value);
                mContainer[mMovesPropertiesItemList.GetItem(proIdx)]["ValueInputField"].InputField.text = value.ToString();
                proIdx++;
            }
        }
    }

    /// <summary>
    /// Rebuilds one row per modifier. When removal empties the list, it is set back to null, so a
    /// move with no modifiers stores null rather than an empty list. A null ModifierID shows a
    /// fixed default label.
    /// </summary>
    private void UpdatePerformModifierList()
    {
        mModifierItemList.Clear(true);
        if (mCurrentMoves.PerformInfo.PerformModifiers != null)
        {
            foreach (var performModifier in mCurrentMoves.PerformInfo.PerformModifiers)
            {
                var item = mModifierItemList.InstantiateItem();
                TransformContainer container = mContainer[item];
                if (performModifier.ModifierID != null)
                {
                    container["Name"].Text.text = ModifierModel.Instance.GetModifierInfoByID(performModifier.ModifierID).GetName();
                }
                else
                {
                    container["Name"].Text.text = "缺省";
                }
                container["ModifierBtn"].SetButtonOnClick(() => {
                    // The editor changes the passed modifier object in place, so the callback only
                    // rereads its name for this row.
                    Action callback = () => {
                        container["Name"].Text.text = ModifierModel.Instance.GetModifierInfoByID(performModifier.ModifierID).GetName();
                    };
                    UIManager.Instance.OpenUnique(PanelEnum.EditorPerformModifier, callback, performModifier);
                });
                container["RemoveBtn"].SetButtonOnClick(() => {
                    mCurrentMoves.PerformInfo.PerformModifiers.Remove(performModifier);
                    if (mCurrentMoves.PerformInfo.PerformModifiers.Count == 0)
                    {
                        mCurrentMoves.PerformInfo.PerformModifiers = null;
                    }
                    UpdatePerformModifierList();
                });
            }
        }
    }

    public void OnMovesNameIDBtnClick()
    {
        // After the name is edited, the text of the selected tree nodes is refreshed so that the
        // tree shows the new name, and then the panel is redrawn.
        Action<string> callback = (path) =>
        {
            foreach (var toggle in mMovesToggleGroup.ActiveToggles())
            {
                toggle.transform.GetComponentInParent<TreeViewNode>().mTreeView.UpdateSelectedNodeText();
            }
            var child = mCurMartialLanguageData.ChildMap[mCurrentMoves.ID.ToString()];
            UpdateMovesInfo();
        };
        // Language keys have the form "moveID/field". Move 12 edits "12/Name".
        string key = mCurrentMoves.ID + "/Name";
        UIManager.Instance.OpenUnique(PanelEnum.EditorLanguageData, mCurMartialSkillInfo.GetLanguageData(), callback, key);
    }

    public void OnMovesDescIDBtnClick()
    {
        Action<string> callback = (path) =>
        {
            UpdateMovesInfo();
        };
        string key = mCurrentMoves.ID + "/Desc";
        UIManager.Instance.OpenUnique(PanelEnum.EditorLanguageData, mCurMartialSkillInfo.GetLanguageData(), callback, key);
    }

    public void OnMovesCastDescIDBtnClick()
    {
        Action<string> callback = (path) =>
        {
            UpdateMovesInfo();
        };
        string key = mCurrentMoves.ID + "/CastDesc";
        UIManager.Instance.OpenUnique(PanelEnum.EditorLanguageData, 1, mCurMartialSkillInfo.ID, callback, key);
    }

    public void OnMovesHitDescIDBtnClick()
    {
        Action<string> callback = (path) =>
        {
            UpdateMovesInfo();
        };
        string key = mCurrentMoves.ID + "/HitDesc";
        UIManager.Instance.OpenUnique(PanelEnum.EditorLanguageData, 1, mCurMartialSkillInfo.ID, callback, key);
    }

    public void OnMovesMissDescIDBtnClick()
    {
        Action<string> callback = (path) =>
        {
            UpdateMovesInfo();
        };
        string key = mCurrentMoves.ID + "/MissDesc";
        UIManager.Instance.OpenUnique(PanelEnum.EditorLanguageData, 1, mCurMartialSkillInfo.ID, callback, key);
    }

    /// <summary>
    /// The text is parsed as an int and the level is set through the model, not directly on
    /// mCurrentMoves.
    /// </summary>
    public void OnMovesLevelInputFieldEndEdit(string content)
    {
        int level = int.Parse(content);
        MartialSkillModel.Instance.SetMovesLevel(mCurMartialSkillInfo.ID, mCurrentMoves.ID, level);
    }

    private void OnMovesAnimPlayBtnClick()
    {
        PlayAnim(mCurrentMoves.AnimInfoID);
    }

    /// <summary>
    /// The chosen anim ID is stored on the move and shown at once. It is not played until the play
    /// button is pressed or the move is selected again.
    /// </summary>
    public void OnMovesAnimIDBtnClick()
    {
        Action<int> callback = (animID) =>
        {
            mCurrentMoves.AnimInfoID = animID;
            mContainer["MovesAnimIDText"].Text.text = animID.ToString();
        };
        UIManager.Instance.OpenUnique(PanelEnum.EditorCharacterAvatar, callback, mCurMartialSkillInfo.ID, mCurrentMoves.AnimInfoID);
    }

    private void OnTrailPresetBtnClick()
    {
        Action<string> callback = (preset) =>
        {
            mCurrentMoves.TrailPreset = preset;
            UpdateMovesInfo();
        };
        UIManager.Instance.OpenUnique(PanelEnum.SelectTrailPreset, callback);
    }

    private void OnClearTrailBtnClick()
    {
        mCurrentMoves.TrailPreset = null;
        UpdateMovesInfo();
    }

    /// <summary>
    /// A new skill is saved right away and the list is rebuilt. The current selection is kept
    /// because rows are highlighted by mCurMartialSkillInfo.
    /// </summary>
    public void OnAddSkillBtnClick()
    {
        MartialSkillInfo martialInfo = MartialSkillModel.Instance.AddMartialSkill();
        MartialSkillModel.Instance.SaveMartialInfo(martialInfo);
        UpdateMartialItemList();
    }

    /// <summary>
    /// Cloning needs a selected skill. The copy is saved and listed, but the selection stays on the
    /// source skill.
    /// </summary>
    public void OnCloneSkillBtn()
    {
        if (mCurMartialSkillInfo != null)
        {
            MartialSkillInfo martialInfo = MartialSkillModel.Instance.CloneMartial(mCurMartialSkillInfo);
            MartialSkillModel.Instance.SaveMartialInfo(martialInfo);
            UpdateMartialItemList();
        }
    }

    /// <summary>
    /// The list is rebuilt as well as the skill panel because the row shows the skill's name.
    /// </summary>
    public void OnSkillNameBtnClick()
    {
        Action<string> callback = (path) =>
        {
            UpdateMartialItemList();
            UpdateMartialInfo();
        };
        string key = "Name";
        UIManager.Instance.OpenUnique(PanelEnum.EditorLanguageData, 1, mCurMartialSkillInfo.ID, callback, key);
    }

    public void OnSkillDescBtnClick()
    {
        Action<string> callback = (path) =>
        {
            UpdateMartialInfo();
        };
        string key = "Desc";
        UIManager.Instance.OpenUnique(PanelEnum.EditorLanguageData, 1, mCurMartialSkillInfo.ID, callback, key);
    }

    /// <summary>
    /// Clamps the grade to 1..10, with empty text meaning 10. For example, "15" is stored as 10 and
    /// "0" as 1. It is saved through the model and then the panel is redrawn.
    /// </summary>
    public void OnGradeInputFieldEndEdit(string content)
    {
        if (content.Length == 0)
        {
            content = "10";
        }
        int value = Int32.Parse(content);
        if (value < 1)
        {
            value = 1;
        }
        else if (value > 10)
        {
            value = 10;
        }
        MartialSkillModel.Instance.SetGrade(mCurMartialSkillInfo.ID, value);
        UpdateMartialInfo();
    }

    /// <summary>
    /// The effect is added to the data and the list is rebuilt, so the new row can be opened for
    /// editing. The three defence add buttons below work the same way for their own lists.
    /// </summary>
    private void OnAddHitEffectBtn()
    {
        mCurMartialSkillInfo.AddAttackEffect();
        UpdateAttackEffectList();
    }

    private void OnAddForceDefenceEffectBtn()
    {
        mCurMartialSkillInfo.AddDefenceEffect(MartialSkillType.Force);
        UpdateForceDefenceEffectList();
    }

    private void OnAddDodgeDefenceEffectBtn()
    {
        mCurMartialSkillInfo.AddDefenceEffect(MartialSkillType.Dodge);
        UpdateDodgeDefenceEffectList();
    }

    private void OnAddParryDefenceEffectBtn()
    {
        mCurMartialSkillInfo.AddDefenceEffect(MartialSkillType.Parry);
        UpdateParryDefenceEffectList();
    }

    /// <summary>
    /// The callback gets the selected skill's ID only when both exist. The panel closes in any
    /// case.
    /// </summary>
    private void OnOKBtnClick()
    {
        if (mCallback != null && mCurMartialSkillInfo != null)
        {
            mCallback(mCurMartialSkillInfo.ID);
        }
        UIManager.Instance.Close(this);
    }

    /// <summary>
    /// Saves only the selected skill, together with the formula data that its moves refer to.
    /// </summary>
    private void OnSaveMartialBtnClick()
    {
        MartialSkillModel.Instance.SaveMartialInfo(mCurMartialSkillInfo);
        FormularModel.Instance.SaveByEditor();
    }

    public void OnSaveAllBtnClick()
    {
        MartialSkillModel.Instance.SaveAllMartialInfos();
        FormularModel.Instance.SaveByEditor();
    }

    public void OnRevertBtnClick()
    {
        // Revert reloads the skill from storage. The cached roots for this skill are dropped so
        // UpdateMovesList rebuilds them from the reloaded data.
        mCurMartialSkillInfo = MartialSkillModel.Instance.LoadSkillInfoByID(mCurMartialSkillInfo.ID);
        mCurMartialLanguageData = mCurMartialSkillInfo.GetLanguageData();
        RemoveMovesTreeCache(mCurMartialSkillInfo.ID);
        UpdateMartialInfo();
        UpdateMovesList();
    }

    public void OnCloseBtnClick()
    {
        UIManager.Instance.Close(this);
    }

    /// <summary>
    /// Drops every cached root of the given skill from all three caches, trying each type from 0 up
    /// to All, so the next UpdateMovesList builds the trees again from data.
    /// </summary>
    private void RemoveMovesTreeCache(string skillID)
    {
        for (int i = 0; i < (int)MartialSkillType.All; ++i)
        {
            string key = $"{skillID},{i}";
            mNormalMovesTreeCacheMap.Remove(key);
            mActiveMovesTreeCacheMap.Remove(key);
            mPassiveMovesTreeCacheMap.Remove(key);
        }
    }

    public void OnFixBtnClick()
    {
        MartialSkillModel.Instance.FixData();
    }
    #endregion

    #region 点击键盘方式
    /// <summary>
    /// Alt+C copies the move under the first active toggle of the moves toggle group, if that node
    /// allows copying. Alt+V clones the copied move into the current skill at the active node. The
    /// second half of the method plays the timed effects of the last previewed animation.
    /// </summary>
    private void Update()
    {
        if (UnityEngine.Input.GetKey(KeyCode.LeftAlt) && UnityEngine.Input.GetKeyDown(KeyCode.C))
        {
            foreach (var toggle in mMovesToggleGroup.ActiveToggles())
            {
                TreeViewNode node = toggle.transform.GetComponentInParent<TreeViewNode>();
                if (!node.Data.CheckAttributes(TreeViewAttributes.Copy))
                {
                    break;
                }
                mCopiedMoves = mCurMartialSkillInfo.GetMovesInfo((node.Data.mContent as EditorMovesData).MovesID);
                break;
            }
        }
        else if (UnityEngine.Input.GetKey(KeyCode.LeftAlt) && UnityEngine.Input.GetKeyDown(KeyCode.V))
        {
            if (mCopiedMoves != null)
            {
                TreeViewNode node = null;
                foreach (var toggle in mMovesToggleGroup.ActiveToggles())
                {
                    node = toggle.transform.GetComponentInParent<TreeViewNode>();
                    break;
                }
                if (node != null)
                {
                    MartialMovesInfo movesInfo = MartialSkillModel.Instance.CloneMoves(mCurMartialSkillInfo, mCopiedMoves);
                    // mMovesTreeFlag is cast straight to MartialMovesType, so its 0, 1 and 2
                    // numbering is tied to that enum's values.
                    movesInfo.MovesType = (MartialMovesType)mMovesTreeFlag;
                    EditorMovesData editorMovesData = new EditorMovesData
                    {
                        SkillID = mCurMartialSkillInfo.ID,
                        MovesID = movesInfo.ID
                    };
                    // Pasting follows the same placement rules as the add buttons. A root gets a
                    // new direct child listed under its type. A move in the normal or passive tree
                    // gets a sibling. A move in the active tree gets the clone added at the end of
                    // its chain.
                    if (node.Parent == null)
                    {
                        node.mTreeView.AddNode(editorMovesData.Convert(), node);
                        var editorMovesRoot = node.Data.mContent as EditorMovesRoot;
                        switch (mMovesTreeFlag)
                        {
                            case 0:
                                mCurMartialSkillInfo.NormalMovesListMap[editorMovesRoot.SkillType].Add(movesInfo.ID);
                                break;
                            case 1:
                                mCurMartialSkillInfo.ActiveMovesListMap[editorMovesRoot.SkillType].Add(movesInfo.ID);
                                break;
                            case 2:
                                mCurMartialSkillInfo.PassiveMovesListMap[editorMovesRoot.SkillType].Add(movesInfo.ID);
                                break;
                        }
                    }
                    else
                    {
                        switch (mMovesTreeFlag)
                        {
                            case 0:
                                node.mTreeView.AddNode(editorMovesData.Convert(), node.Parent);
                                var editorMovesRoot = node.Parent.Data.mContent as EditorMovesRoot;
                                mCurMartialSkillInfo.NormalMovesListMap[editorMovesRoot.SkillType].Add(movesInfo.ID);
                                break;
                            case 1:
                                // 记录nextMove的关系
                                TreeViewData parentData = node.Data;
                                // The collapse toggle is turned on for each node along the
                                // first-child chain down to the last move, which becomes the
                                // parent of the pasted move and gets its NextMove set to the
                                // clone's ID.
                                node.mCollapseToggle.isOn = true;
                                TreeViewNode parentNode = node;
                                while (parentData.mChildren.Count > 0)
                                {
                                    parentData = parentData.mChildren[0];
                                    parentNode = mActiveMovesTree.GetNodeByData(parentData);
                                    parentNode.mCollapseToggle.isOn = true;
                                }
                                mActiveMovesTree.AddNode(editorMovesData.Convert(), parentNode);
                                var prevData = parentData.mContent as EditorMovesData;
                                MartialMovesInfo prevMovesInfo = MartialSkillModel.Instance.GetMoves(prevData.SkillID, prevData.MovesID);
                                prevMovesInfo.SetProperty(MartialMovesProperty.NextMove, movesInfo.ID);
                                break;
                            case 2:
                                node.mTreeView.AddNode(editorMovesData.Convert(), node.Parent);
                                var editorMovesRoot2 = node.Parent.Data.mContent as EditorMovesRoot;
                                mCurMartialSkillInfo.PassiveMovesListMap[editorMovesRoot2.SkillType].Add(movesInfo.ID);
                                break;
                        }
                    }
                }
            }
        }

        // mDuration counts seconds since the last PlayAnim. Effect delays and durations are in
        // milliseconds, hence the factor 0.001. An effect with Delay 250 spawns once 0.25 s have
        // passed.
        mDuration = mDuration + Time.deltaTime;
        if (mAvatarEffectList != null)
        {
            for (int idx = 0; idx < mAvatarEffectList.Count; idx++)
            {
                BattleEffectConfig effect = mAvatarEffectList[idx];
                // Only effects with Type 0 are spawned here. mUsedAvatarEffectList records each
                // spawned index, so each effect fires once per play. An index is also recorded
                // when its instance could not be made.
                if (effect.Type == 0)
                {
                    if (!mUsedAvatarEffectList.Contains(idx))
                    {
                        if (mDuration >= effect.Delay * 0.001f)
                        {
                            GameObject go = Singleton<ResourcesManager>.Instance.GetInstance(effect.Name) as GameObject;
                            if (go != null)
                            {
                                // The effect is attached at zero local position and rotation under
                                // the named child of the preview root. It is handed back to
                                // ResourcesManager after its duration.
                                Transform parent = mPreviewRoot[effect.Parent].transform;
                                go.transform.SetParent(parent, false);
                                go.transform.localPosition = Vector3.zero;
                                go.transform.localEulerAngles = Vector3.zero;
                                Singleton<ResourcesManager>.Instance.ReleaseInstance(go, effect.Duration * 0.001f);
                            }
                            mUsedAvatarEffectList.Add(idx);
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region 动画特效预览
    /// <summary>
    /// Replaces the previewed entity with a new battle entity under the preview root. Its
    /// BattleEntityView component is disabled and given the sprite transform and trail. The
    /// animator is wrapped in an override controller so that PlayAnim can swap the clip. The effect
    /// schedule is reset.
    /// </summary>
    private void ShowPreview()
    {
        if (mEntityTrans != null)
        {
            GameObject.Destroy(mEntityTrans.gameObject);
        }

        string resName = "BattleEntity.prefab";
        GameObject go = Singleton<ResourcesManager>.Instance.GetInstance(resName) as GameObject;
        BattleEntityView entityView = go.GetComponent<BattleEntityView>();
        entityView.enabled = false;
        mEntityTrans = go.transform;
        mEntityTrans.SetParent(mPreviewRoot.transform);
        mEntityTrans.localPosition = Vector3.zero;
        mAnimator = mEntityTrans.GetChild(0).GetComponent<Animator>();
        mSpriteTrans = Custom.Util.FindChild(mEntityTrans, "AvatarSprite");
        entityView.mSpriteTrans = mSpriteTrans;
        entityView.mSpriteTrail = entityView.mSpriteTrans.GetComponent<SpriteTrail.SpriteTrail>();
        mOverrideController = new AnimatorOverrideController(mAnimator.runtimeAnimatorController);
        mAnimator.runtimeAnimatorController = mOverrideController;
        mDuration = 0.0f;
        mAvatarEffectList = null;
        mUsedAvatarEffectList.Clear();
    }

    /// <summary>
    /// Does nothing without a selected skill or a matching anim info. The clip named by the anim
    /// info is placed in the "move_000" slot, the positions are reset, the trail is set for the
    /// current move, and the Play trigger fires. The timer and effect list are reset so that Update
    /// replays the effects from zero.
    /// </summary>
    private void PlayAnim(int animInfoID)
    {
        if (mCurMartialSkillInfo != null)
        {
            AvatarAnimInfo animInfo = mCurMartialSkillInfo.GetAnimInfo(animInfoID);
            if (animInfo != null)
            {
                var animClip = Singleton<ResourcesManager>.Instance.GetPrefab<AnimationClip>(animInfo.ClipName + ".anim");
                mOverrideController["move_000"] = animClip;
                mAnimator.transform.localPosition = Vector3.zero;
                mSpriteTrans.localPosition = Vector3.zero;
                BattleManager.Instance.SetTail(mEntityTrans.GetComponent<BattleEntityView>(), mCurrentMoves);
                mAnimator.SetInteger("AnimID", 0);
                mAnimator.SetTrigger("Play");
                mDuration = 0.0f;
                mAvatarEffectList = animInfo.EffectList;
                mUsedAvatarEffectList.Clear();
            }
        }
    }

    /// <summary>
    /// Sets the combo count type from the dropdown index and switches the edit area to the child
    /// with that index. A null value becomes empty text. Value mode shows the text in the number
    /// field and Formular mode shows it as the formula ID.
    /// </summary>
    private void OnComboValueDropdownValueChanged(int value)
    {
        mCurrentMoves.PerformInfo.ComboCount.Type = (VariableValueType)value;
        mContainer["ComboCountRoot"]["EditRoot"].Switch(value);
        if (mCurrentMoves.PerformInfo.ComboCount.value == null)
        {
            mCurrentMoves.PerformInfo.ComboCount.value = string.Empty;
        }
        switch ((VariableValueType)value)
        {
            case VariableValueType.Value:
                mContainer["ComboCountRoot"]["Value"].InputField.text = mCurrentMoves.PerformInfo.ComboCount.value.ToString();
                break;
            case VariableValueType.Formular:
                mContainer["ComboCountRoot"]["FormularID"]["Text"].Text.text = mCurrentMoves.PerformInfo.ComboCount.value;
                break;
        }
    }
    #endregion

    #region UI控件
    private TreeView mNormalMovesTree;
    private TreeView mActiveMovesTree;
    private TreeView mPassiveMovesTree;
    /// <summary>
    /// Tree roots per skill and type, keyed "skillID,type". They hold edits made in the trees until
    /// the skill is reverted, renamed or a type is removed.
    /// </summary>
    private Dictionary<string, TreeViewData> mNormalMovesTreeCacheMap = new Dictionary<string, TreeViewData>();
    private Dictionary<string, TreeViewData> mActiveMovesTreeCacheMap = new Dictionary<string, TreeViewData>();
    private Dictionary<string, TreeViewData> mPassiveMovesTreeCacheMap = new Dictionary<string, TreeViewData>();

    /// <summary>
    /// The move that Alt+C copied. It stays set across skill changes, so it can be pasted into
    /// another skill.
    /// </summary>
    private MartialMovesInfo mCopiedMoves;
    private MartialMovesInfo mCurrentMoves;
    private CustomToggleGroup mMovesToggleGroup;
    /// <summary>
    /// Which tree was clicked last: 0 normal, 1 active, 2 passive. The paste shortcut reads it.
    /// </summary>
    private int mMovesTreeFlag;

    private Dictionary<string, MartialSkillInfo> mMartialSkillInfoMap;
    /// <summary>
    /// Skill ID to list row container. It is rebuilt by UpdateMartialItemList and re-keyed when a
    /// skill ID is renamed.
    /// </summary>
    private Dictionary<string, TransformContainer> mMartialUIMap = new Dictionary<string, TransformContainer>();
    private ItemList mMartialSkillItemList;

    private MartialSkillInfo mCurMartialSkillInfo;
    private LanguageData mCurMartialLanguageData;

    private ItemList mTypeItemList;
    private ItemList mPrerequisiteItemList;
    private ItemList mAttackEffectItemList;
    private ItemList mForceDefenceEffectList;
    private ItemList mDodgeDefenceEffectList;
    private ItemList mParryDefenceEffectList;
    private ItemList mMartialPropertiesItemList;
    private ItemList mMovesPropertiesItemList;
    private ItemList mBodyPartList;
    private ItemList mAttackTypeItemList;
    private ItemList mModifierItemList;

    private ItemList mAnimItemList;

    private ItemList mEffectItemList;
    private Dropdown mTargetTypeDropdown;
    private Dropdown mCastPositionDropdown;
    private Dropdown mDamageTypeDropdown;
    private Dropdown mComboValueDropdown;
    private Dropdown mBodyHurtAnimTypeDropdown;
    private Toggle mDodgeToggle;
    private Toggle mParryToggle;
    private Toggle mForceResistToggle;
    private Toggle mShakeSceneToggle;
    #endregion

    #region 动画效果
    private Transform mEntityTrans;
    private Transform mSpriteTrans;
    private Animator mAnimator;
    private AnimatorOverrideController mOverrideController;
    private TransformContainer mPreviewRoot;
    /// <summary>
    /// Used both as the object name that Show looks up and as the resource name it instantiates
    /// from.
    /// </summary>
    private string PreviewPrefab = "EditorMartialPreviewRoot.prefab";
    /// <summary>
    /// Seconds since the last PlayAnim or ShowPreview. Update compares it against effect delays.
    /// </summary>
    private float mDuration;
    private List<BattleEffectConfig> mAvatarEffectList;
    /// <summary>
    /// Indices into mAvatarEffectList that have already spawned during the current play.
    /// </summary>
    private List<int> mUsedAvatarEffectList = new List<int>();
    #endregion

    #region 外部回调
    /// <summary>
    /// Set by Show when an opener passes a callback. The OK button sends it the selected skill's
    /// ID.
    /// </summary>
    private Action<string> mCallback;
    #endregion
}
