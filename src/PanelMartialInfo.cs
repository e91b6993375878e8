/*
 * Fills a martial skill detail panel from the MartialSkillInfo passed to Show. It sets the name,
 * description, grade and types, then builds one row per entry for learning prerequisites, property
 * factors, attack effects, defence effects and active moves. Init binds five ItemLists once, and
 * each Show clears their old rows before the private Show rebuilds them. A pooled string list
 * serves as a scratch buffer for joined text. Show takes it from the pool and Hide returns it, so
 * the two calls must alternate.
 */
using System;
using System.Collections.Generic;
using TMPro;

public class PanelMartialInfo : PanelBase
{
    private ItemList mPrerequisiteList;
    private ItemList mFactorList;
    private ItemList mAttackEffectList;
    private ItemList mDefenceEffectList;
    private ItemList mActiveMovesList;
    private MartialSkillInfo mMartialSkillInfo;
    /// <summary>
    /// Scratch list for names joined with "、". It is reused for types, natures and practice limits,
    /// so each use that follows clears it first.
    /// </summary>
    private List<string> mStrList;

    public override void Init(params object[] args)
    {
        mPrerequisiteList = mContainer["Root/InfoRoot/LearnPrerequisite"].ItemList;
        mFactorList = mContainer["Root/InfoRoot/FactorInfo"].ItemList;
        mAttackEffectList = mContainer["Root/InfoRoot/AttackEffect"].ItemList;
        mDefenceEffectList = mContainer["Root/InfoRoot/DefenceEffect"].ItemList;
        mActiveMovesList = mContainer["Root/InfoRoot/ActiveMoves"].ItemList;
        // Each list needs Init before InstantiateItem or Clear is called on it in Show.
        mPrerequisiteList.Init(null);
        mFactorList.Init(null);
        mAttackEffectList.Init(null);
        mDefenceEffectList.Init(null);
        mActiveMovesList.Init(null);
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Show(params object[] args)
    {
        // The panel instance is reused, so rows left from the previous skill are removed before
        // new ones are added.
        mPrerequisiteList.Clear(true);
        mFactorList.Clear(true);
        mAttackEffectList.Clear(true);
        mDefenceEffectList.Clear(true);
        mActiveMovesList.Clear(true);
        // The "as" cast gives null when args[0] is not a MartialSkillInfo.
        mMartialSkillInfo = args[0] as MartialSkillInfo;
        mStrList = ListPool<string>.Get();
        Show();
    }

    public override void Hide()
    {
        ListPool<string>.Recycle(mStrList);
    }

    public override void UnInit()
    {
    }

    private void Show()
    {
        mContainer["Root/TitleRoot/MartialName"].TextMeshProUGUI.text = mMartialSkillInfo.GetName();
        mContainer["Root/InfoRoot/Desc/Text"].TextMeshProUGUI.text = mMartialSkillInfo.GetDesc();
        mContainer["Root/TitleRoot/Grade"].TextMeshProUGUI.text = mMartialSkillInfo.GetGradeName();
        // Each type ID is turned into its localized name through the skill type info's NameID.
        foreach (int skillTypeID in mMartialSkillInfo.TypeList)
        {
            MartialSkillTypeInfo skillTypeInfo = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillTypeInfo(skillTypeID);
            mStrList.Add(Singleton<LocalizationManager>.Instance.GetText(skillTypeInfo.NameID));
        }
        mContainer["Root/InfoRoot/TypeRoot/TypeInfo/Type"].TextMeshProUGUI.text = string.Join("、", mStrList);
        if (mMartialSkillInfo.PrerequisiteMap != null)
        {
            TransformContainer container;
            // The Nature row lists the natures whose IDs 0 to 4 are absent from DataMap's keys.
            // For example, if DataMap holds keys "1" and "3", the row shows natures 0, 2 and 4.
            // The list is cleared first to drop the type names added above.
            if (mMartialSkillInfo.PrerequisiteMap.TryGetValue("Nature", out var prereq))
            {
                container = mContainer[mPrerequisiteList.InstantiateItem()];
                mStrList.Clear();
                for (int key = 0; key < 5; ++key)
                {
                    if (!prereq.DataMap.ContainsKey(key.ToString()))
                    {
                        CharacterNature characterNature = SingletonMonoBehaviour<CharacterModel>.Instance.GetCharacterNature(key);
                        mStrList.Add(Singleton<LocalizationManager>.Instance.GetText(characterNature.NameID));
                    }
                }
                container["Name"].TextMeshProUGUI.text = "天性：";
                container["Value"].TextMeshProUGUI.text = string.Join("、", mStrList);
            }
            // The Property prerequisite adds one row per DataMap entry. The string key is parsed
            // as a CharacterPropertyType, and int.TryParse leaves result at 0 when parsing fails.
            // The row shows the property name followed by the required value.
            if (mMartialSkillInfo.PrerequisiteMap.TryGetValue("Property", out prereq))
            {
                foreach (KeyValuePair<string, int> keyValuePair in prereq.DataMap)
                {
                    container = mContainer[mPrerequisiteList.InstantiateItem()];
                    // The Zstring block limits the lifetime of the Zstrings built here to the
                    // using scope, so SetText is called inside it.
                    using (var disposableZstring = Zstring.Block())
                    {
                        int.TryParse(keyValuePair.Key, out var result);
                        Zstring zstring = SingletonMonoBehaviour<CharacterModel>.Instance.GetPropertyName((CharacterPropertyType) result).CastZstring() + "：";
                        container["Name"].TextMeshProUGUI.SetText(zstring);
                        container["Value"].TextMeshProUGUI.SetText(keyValuePair.Value.CastZstring());
                    }
                }
            }
            // Each MartialLevel key is looked up as a martial skill ID, and the row shows that
            // skill's name with the entry's value.
            if (mMartialSkillInfo.PrerequisiteMap.TryGetValue("MartialLevel", out prereq))
            {
                foreach (KeyValuePair<string, int> keyValuePair in prereq.DataMap)
                {
                    TransformContainer transformContainer = mContainer[mPrerequisiteList.InstantiateItem()];
                    using (var disposableZstring = Zstring.Block())
                    {
                        Zstring zstring = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillInfoByID(keyValuePair.Key).GetName().CastZstring() + "：";
                        transformContainer["Name"].TextMeshProUGUI.SetText(zstring);
                        transformContainer["Value"].TextMeshProUGUI.SetText(keyValuePair.Value.CastZstring());
                    }
                }
            }
            // The prerequisite list stays visible only if one of the three branches above added at
            // least one row.
            mPrerequisiteList.gameObject.SetActive(mPrerequisiteList.Count>0);
            // The practice limit names the skills in DataMap, inserts them into the
            // ConstText.MartialPracticeLimit format and shows the section. Without that key the
            // section is hidden.
            if (mMartialSkillInfo.PrerequisiteMap.TryGetValue("MartialLimit", out prereq))
            {
                mContainer["Root/InfoRoot/PracticePrerequisite"].Active = true;
                mStrList.Clear();
                foreach (KeyValuePair<string, int> keyValuePair in prereq.DataMap)
                    mStrList.Add(SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillInfoByID(keyValuePair.Key).GetName());
                mContainer["Root/InfoRoot/PracticePrerequisite/Content/PracticePrerequisiteText"].TextMeshProUGUI.text = Singleton<LocalizationManager>.Instance.Format(ConstText.MartialPracticeLimit, string.Join("、", mStrList));
            }
            else
                mContainer["Root/InfoRoot/PracticePrerequisite"].Active = false;
        }
        else
        {
            // With no prerequisite map at all, both the learning and the practice sections are
            // hidden.
            mPrerequisiteList.gameObject.SetActive(false);
            mContainer["Root/InfoRoot/PracticePrerequisite"].Active = false;
        }
        // Walks the MartialPropertySortID values from MPFactor while their integer value is below
        // 13. Only the properties present in the skill's Properties dictionary get a row, keyed by
        // the enum's string form.
        for (MartialPropertySortID key1 = MartialPropertySortID.MPFactor; (int) key1 < 13; ++key1)
        {
            string key2 = key1.FastToString((int) key1);
            if (mMartialSkillInfo.Properties.TryGetValue(key2, out var num))
            {
                TransformContainer container = mContainer[mFactorList.InstantiateItem()];
                using (var disposableZstring = Zstring.Block())
                {
                    Zstring zstring = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetMartialPropertyName(key2).CastZstring() + "：";
                    container["Name"].TextMeshProUGUI.SetText(zstring);
                    container["Value"].TextMeshProUGUI.SetText(num.CastZstring());
                }
            }
        }
        if (mMartialSkillInfo.AttackEffectList != null)
        {
            // A null AttackEffectList hides the section. A non-null but empty one leaves it shown
            // with no rows.
            mAttackEffectList.gameObject.SetActive(true);
            foreach (AttackEffect attackEffect in mMartialSkillInfo.AttackEffectList)
            {
                TransformContainer container = mContainer[mAttackEffectList.InstantiateItem()];
                container["Name"].TextMeshProUGUI.text = attackEffect.GetName();
                // Modifier effects have "[DURATION]" in their description replaced by the effect
                // value. The continue skips the plain description below, and the using block is
                // still disposed when it leaves.
                if (attackEffect.EffectType == AttackEffectType.AddModifier || attackEffect.EffectType == AttackEffectType.AddSelfModifier)
                {
                    using (var disposableZstring = Zstring.Block())
                    {
                        Zstring zstring = attackEffect.GetDesc().CastZstring();
                        zstring = zstring.Replace("[DURATION]", attackEffect.EffectValue.GetValue());
                        container["Value"].TextMeshProUGUI.SetText(zstring);
                        continue;
                    }
                }
                container["Value"].TextMeshProUGUI.text = attackEffect.GetDesc();
            }
        }
        else
            mAttackEffectList.gameObject.SetActive(false);
        if (mMartialSkillInfo.DefenceEffectMap != null)
        {
            mDefenceEffectList.gameObject.SetActive(true);
            // Defence effects are grouped by a string key, and that key is passed to both GetName
            // and GetDesc. Each effect in each group gets its own row.
            foreach (KeyValuePair<string, List<DefenceEffect>> keyValuePair in mMartialSkillInfo.DefenceEffectMap)
            {
                foreach (DefenceEffect defenceEffect in keyValuePair.Value)
                {
                    TransformContainer container = mContainer[mDefenceEffectList.InstantiateItem()];
                    container["Name"].TextMeshProUGUI.text = defenceEffect.GetName(keyValuePair.Key);
                    // This is the same placeholder replacement as for attack effects: only
                    // AddModifier and AddSelfModifier effects get "[DURATION]" filled in.
                    if (defenceEffect.EffectType == DefenceEffectType.AddModifier || defenceEffect.EffectType == DefenceEffectType.AddSelfModifier)
                    {
                        using (var disposableZstring = Zstring.Block())
                        {
                            Zstring zstring = defenceEffect.GetDesc(keyValuePair.Key).CastZstring();
                            zstring = zstring.Replace("[DURATION]", defenceEffect.EffectValue.GetValue());
                            container["Value"].TextMeshProUGUI.SetText(zstring);
                            continue;
                        }
                    }
                    container["Value"].TextMeshProUGUI.text = defenceEffect.GetDesc(keyValuePair.Key);
                }
            }
        }
        else
            mDefenceEffectList.gameObject.SetActive(false);
        // Every move index in every entry of ActiveMovesListMap gets one row, with its name and
        // description taken from the skill's move text.
        foreach (KeyValuePair<int, List<int>> activeMoves in mMartialSkillInfo.ActiveMovesListMap)
        {
            foreach (int index in activeMoves.Value)
            {
                MartialMovesInfo movesInfo = mMartialSkillInfo.GetMovesInfo(index);
                TransformContainer container = mContainer[mActiveMovesList.InstantiateItem()];
                container["Name"].TextMeshProUGUI.text = mMartialSkillInfo.GetMovesText(index, "Name");
                if (movesInfo.PerformInfo.PerformModifiers != null && movesInfo.PerformInfo.PerformModifiers.Count > 0)
                {
                    using (var disposableZstring = Zstring.Block())
                    {
                        Zstring zstring = mMartialSkillInfo.GetMovesText(index, "Desc").CastZstring();
                        // Placeholders are numbered by modifier position. For example, if the
                        // second modifier (index 1) has a Value-type duration, "[DURATION1]" is
                        // replaced with it. Modifiers of any other duration type leave their
                        // placeholder untouched.
                        for (int index1 = 0; index1 < movesInfo.PerformInfo.PerformModifiers.Count; ++index1)
                        {
                            PerformModifierInfo performModifier = movesInfo.PerformInfo.PerformModifiers[index1];
                            if (performModifier.Duration.Type == VariableValueType.Value)
                            {
                                Zstring zstring1 = Zstring.Format("[DURATION{0}]", index1);
                                zstring = zstring.Replace(zstring1, performModifier.Duration.GetValue());
                            }
                        }
                        container["Value"].TextMeshProUGUI.SetText(zstring);
                        continue;
                    }
                }
                container["Value"].TextMeshProUGUI.text = mMartialSkillInfo.GetMovesText(index, "Desc");
            }
        }
        // Unlike the effect lists, the moves list has no null check; it is shown only if at least
        // one move row was created.
        mActiveMovesList.gameObject.SetActive(mActiveMovesList.Count > 0);
    }
}
