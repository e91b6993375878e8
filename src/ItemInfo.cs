/*
 * Describes one item kind from config: named integer properties, attribute and gender bit flags,
 * timed modifiers, additional properties, attack effects, injury healing and building values. Its
 * text comes from a LanguageData whose ChildMap also holds one entry per modifier ID and one per
 * attack effect ("AttackEffect" plus the effect's ID). The editing methods (adding and removing
 * attack effects, renaming modifier or formula IDs) change the lists and ChildMap together so the
 * two stay matched. The Get...Detail methods build display text in a pooled StringBuilder and hand
 * it back to Util once the string is taken. SetLanguageData has to run before any text getter or
 * AddAttackEffect, which use mLanguageData without a null check.
 */
using Config;
using Config.ItemAsset;
using Custom;
using System;
using System.Collections.Generic;
using System.Text;



public class ItemInfo : IModifierIDCheck, IFormularIDCheck
{
    public string ID;



    public string containMartial;
    public int Type;
    public int SubType;
    public int Grade;
    public int MaxStack;

    public ItemInfoAttributes Attributes;
    public Dictionary<string, int> Properties;

    public ItemGenderFlag GenderFlag;
    public Dictionary<string, int> Modifiers;
    public List<AdditionalProperty> AddProperties;
    public List<AttackEffect> AttackEffectList;

    public Dictionary<string, int> HealInjuryMap;
    public Dictionary<string, int> BuildingProperties;

    public Dictionary<string, int> RepairMaterialMap;

    private LanguageData mLanguageData;
    public void SetLanguageData(LanguageData languageData)
    {
        mLanguageData = languageData;
    }
    public LanguageData GetLanguageData()
    {
        return mLanguageData;
    }

    public string GetName()
    {
        return mLanguageData.GetText("Name");
    }
    public string GetDesc()
    {
        return mLanguageData.GetText("Desc");
    }
    public string GetEffectiveUseDesc()
    {
        return mLanguageData.GetText("EffectiveUseDesc");
    }
    public string GetInvalidUseDesc()
    {
        return mLanguageData.GetText("InvalidUseDesc");
    }
    public string GetModifierDesc(string modifierID)
    {
        return mLanguageData[modifierID].GetText("Desc");
    }

    /// <summary>
    /// Converts the enum to its property key and uses the string lookup, so both overloads share
    /// one dictionary.
    /// </summary>
    public int GetProperty(ItemProperty propType)
    {
        return GetProperty(propType.FastToString((int)propType));
    }
    /// <summary>
    /// An absent key gives -1, not 0. ItemData.GetProperty falls back to this, so a copy of a kind
    /// with no MaxDurability reads -1 and counts as having no durability. A null Properties map
    /// throws here.
    /// </summary>
    public int GetProperty(string propName)
    {
        return !Properties.TryGetValue(propName, out int value) ? -1 : value;
    }
    /// <summary>
    /// Unlike ItemData.SetProperty, this creates no dictionary, so Properties has to exist already.
    /// </summary>
    public void SetProperty(string propName, int value)
    {
        Properties[propName] = value;
    }

    public int GetBuildingProperty(ItemProperty propType)
    {
        return GetBuildingProperty(propType.FastToString((int)propType));
    }
    /// <summary>
    /// An absent map or key gives 0 here, not the -1 that GetProperty returns.
    /// </summary>
    public int GetBuildingProperty(string propName)
    {
        int value = 0;
        if (BuildingProperties != null)
        {
            BuildingProperties.TryGetValue(propName, out value);
        }
        return value;
    }

    /// <summary>
    /// True only when every requested bit is set. With Attributes = A|B, asking for A is true,
    /// asking for A|C is false, and asking for no bits is always true.
    /// </summary>
    public bool CheckAttributes(ItemInfoAttributes itemInfoAttributes)
    {
        return (Attributes & itemInfoAttributes) == itemInfoAttributes;
    }

    public bool CheckGenderFlag(ItemGenderFlag flag)
    {
        return (GenderFlag & flag) == flag;
    }
    /// <summary>
    /// Maps the character's gender to the matching flag bit. Any value outside the four cases
    /// returns false, so the item then fits no one.
    /// </summary>
    public bool IsMatchGender(int gender)
    {
        switch ((GenderType)gender)
        {
            case GenderType.Male:
                return CheckGenderFlag(ItemGenderFlag.Male);
            case GenderType.Female:
                return CheckGenderFlag(ItemGenderFlag.Female);
            case GenderType.NonHuman:
                return CheckGenderFlag(ItemGenderFlag.NonHuman);
            case GenderType.Eunuch:
                return CheckGenderFlag(ItemGenderFlag.Eunuch);
            default:
                return false;
        }
    }

    /// <summary>
    /// Sets the given bits and leaves the others unchanged; RemoveAttributes clears only the given
    /// bits.
    /// </summary>
    public void AddAttributes(ItemInfoAttributes itemInfoAttributes)
    {
        Attributes |= itemInfoAttributes;
    }
    public void RemoveAttributes(ItemInfoAttributes itemInfoAttributes)
    {
        Attributes &= ~itemInfoAttributes;
    }

    /// <summary>
    /// Appends an HPDamage effect with an empty value and creates its blank Name and Desc text
    /// under "AttackEffect" plus its ID in ChildMap.
    /// </summary>
    public void AddAttackEffect()
    {
        if (AttackEffectList == null)
        {
            AttackEffectList = new List<AttackEffect>();
        }
        AttackEffect attackEffect = new AttackEffect()
        {
            EffectType = AttackEffectType.HPDamage,
            EffectValue = new VariableValue
            {
                value = string.Empty,
            }
        };
        // The new ID is one more than the last effect's ID, not one more than the list's count.
        // With IDs 0,1,2, removing the last one and adding again reuses ID 2, whose ChildMap entry
        // was removed with it. Dictionary.Add throws if that key is still present.
        if (AttackEffectList.Count == 0)
        {
            attackEffect.ID = 0;
        }
        else
        {
            attackEffect.ID = AttackEffectList[AttackEffectList.Count - 1].ID + 1;
        }
        AttackEffectList.Add(attackEffect);
        
        LanguageData languageData = new LanguageData
        {
            ID = "AttackEffect" + attackEffect.ID,
            Map = new Dictionary<string, string>(),
        };
        languageData.SetText("Name", string.Empty);
        languageData.SetText("Desc", string.Empty);
        if (mLanguageData.ChildMap == null)
        {
            mLanguageData.ChildMap = new Dictionary<string, LanguageData>();
        }
        mLanguageData.ChildMap.Add(languageData.ID, languageData);

        // The effect gets the item's own LanguageData, not the child entry created just above.
        attackEffect.SetLanguageData(mLanguageData);
    }
    /// <summary>
    /// idx has to be a valid list index. Removing the last effect sets the list and an empty
    /// ChildMap to null, so code that checks for null treats them as absent.
    /// </summary>
    public void RemoveAttackEffect(int idx)
    {
        AttackEffect attackEffect = AttackEffectList[idx];
        AttackEffectList.RemoveAt(idx);
        mLanguageData.ChildMap.Remove("AttackEffect" + attackEffect.ID);
        if(AttackEffectList.Count == 0)
        {
            AttackEffectList = null;
        }
        if (mLanguageData.ChildMap.Count == 0)
        {
            mLanguageData.ChildMap = null;
        }
    }

    /// <summary>
    /// Moves the modifier's value and its ChildMap text entry from oldID to newID and sets that
    /// entry's ID to match. The ChildMap indexer throws if no entry exists for oldID. Attack
    /// effects that refer to oldID get newID as well. The result is true if any of these changed.
    /// </summary>
    public bool UpdateModifierID(string oldID, string newID)
    {
        bool updated = false;
        if (Modifiers != null && Modifiers.TryGetValue(oldID, out int value))
        {
            Modifiers[newID] = value;
            Modifiers.Remove(oldID);
            mLanguageData.ChildMap[newID] = mLanguageData.ChildMap[oldID];
            mLanguageData.ChildMap[newID].ID = newID;
            mLanguageData.ChildMap.Remove(oldID);
            updated = true;
        }
        if (AttackEffectList != null)
        {
            foreach (var elem in AttackEffectList)
            {
                if (oldID.Equals(elem.ModifierID))
                {
                    elem.ModifierID = newID;
                    updated = true;
                }
            }
        }
        return updated;
    }
    /// <summary>
    /// Passes the rename to every additional property value and every attack effect, with no early
    /// exit, so all of them are updated. The result is true if any one reported a change.
    /// </summary>
    public bool UpdateFormualrID(string oldID, string newID)
    {
        bool updated = false;
        if (AddProperties != null)
        {
            foreach (var elem in AddProperties)
            {
                if (elem.Value.UpdateFormualrID(oldID, newID))
                {
                    updated = true;
                }
            }
        }
        if (AttackEffectList != null)
        {
            foreach (var elem in AttackEffectList)
            {
                if (elem.UpdateFormualrID(oldID, newID))
                {
                    updated = true;
                }
            }
        }
        return updated;
    }

    #region 显示物品详细信息
    /// <summary>
    /// First line: "type: type name※subtype name". Collectable kinds then get a collected or
    /// not-collected marker. It counts as collected if the martial skill it contains is collected
    /// or its recipe is. A kind without ContainRecipe passes -1 to the recipe check.
    /// </summary>
    public string GetBaseDetail()
    {
        var sb = Util.GetStringBuilder();
        ItemTypeInfo typeInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetItemTypeInfo(Type);
        string typename = Singleton<LocalizationManager>.Instance.GetText(ConstText.ItemTypeText);
        string typeName = Singleton<LocalizationManager>.Instance.GetText(typeInfo.NameID);
        SubItemTypeInfo subInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetSubItemTypeInfo(SubType);
        string subtypeName = Singleton<LocalizationManager>.Instance.GetText(subInfo.NameID);
        sb.AppendFormat("{0}：{1}※{2}", typename, typeName, subtypeName);
        if (CheckAttributes(ItemInfoAttributes.Collectable))
        {
            if (SingletonMonoBehaviour<MartialSkillModel>.Instance.HasCollectMartial(containMartial) || SingletonMonoBehaviour<RecipeModel>.Instance.HasCollected(GetProperty(ItemProperty.ContainRecipe)))
            {
                sb.Append("(已收藏)");
            }
            else
            {
                sb.Append("(未收藏)");
            }
        }
        sb.Append("\n");
        // Equipment shows durability as max/max, since a kind has not been worn. The maximum is
        // worked out from Tenacity and the WeaponDurability factor of quality 0, and that
        // quality's name is shown as well.
        if (Type == (int)ItemType.Equipment)
        {
            ItemQualityInfo qualityInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetQualityInfo(0);
            int maxDurability = SingletonMonoBehaviour<ItemModel>.Instance.CalcMaxDurability(GetProperty("Tenacity"), qualityInfo.GetEffectFactor(QualityEffect.WeaponDurability));
            using (Zstring.Block())
            {
                sb.AppendFormat("{0}：{1} /{2}", SingletonMonoBehaviour<ItemModel>.Instance.GetPropertyName("Durability"), (Zstring)maxDurability, (Zstring)maxDurability);
                sb.Append("\n");
            }
            sb.AppendFormat("{0}：{1}", SingletonMonoBehaviour<ItemModel>.Instance.GetPropertyName("Quality"), Singleton<LocalizationManager>.Instance.GetText(qualityInfo.NameID));
            sb.Append("\n");
        }
        // Each Zstring conversion stays inside a using block, which is disposed before the string
        // is read at the end.
        using (Zstring.Block())
        {
            int valueProp = GetProperty(ItemProperty.Value);
            sb.AppendFormat("{0}：{1}", SingletonMonoBehaviour<ItemModel>.Instance.GetPropertyName("Value"), (Zstring)valueProp);
        }
        // The string is taken before the builder goes back to the pool, because a recycled builder
        // can be reused elsewhere.
        string detail = sb.ToString();
        Util.RecycleStringBuiler(sb);
        return detail;
    }
    /// <summary>
    /// Walks every ItemProperty from EquipType up to Max, in enum order. It lists only properties
    /// marked for material use that this kind sets, one per line. The Properties indexer is not
    /// used, so missing keys are skipped.
    /// </summary>
    public string GetMaterialDetail()
    {
        var sb = Util.GetStringBuilder();
        for (ItemProperty prop = ItemProperty.EquipType; prop < ItemProperty.Max; prop++)
        {
            if (prop.CheckUsage(ItemPropertyType.Material))
            {
                string propName = prop.FastToString((int)prop);
                if (Properties.TryGetValue(propName, out int value))
                {
                    using (Zstring.Block())
                    {
                        sb.AppendFormat("{0}：{1}", SingletonMonoBehaviour<ItemModel>.Instance.GetPropertyName(propName), (Zstring)value);
                        sb.Append("\n");
                    }
                }
            }
        }
        string detail = sb.ToString();
        Util.RecycleStringBuiler(sb);
        return detail;
    }
    /// <summary>
    /// Picks the type-specific section and its heading. typeName stays empty when there is no
    /// heading: books without PaperMartialType get a body but no heading. Production materials
    /// other than subtypes 0 and 37, and types not listed, return an empty section.
    /// </summary>
    public string GetExtraDetail(out string typeName)
    {
        typeName = string.Empty;
        switch ((ItemType)Type)
        {
            case ItemType.ProduceMaterial:
                if (SubType == 0 || SubType == 37)
                {
                    typeName = Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyDetailName);
                    return GetCommonExtraDetail();
                }
                else
                {
                    return string.Empty;
                }
            case ItemType.Equipment:
                typeName = Singleton<LocalizationManager>.Instance.GetText(ConstText.EquipmentDetailName);
                return GetEquipmentExtraDetail();
            case ItemType.Medicine:
                typeName = Singleton<LocalizationManager>.Instance.GetText(ConstText.UseDetailName);
                return GetCommonExtraDetail();
            case ItemType.CookedFood:
                typeName = Singleton<LocalizationManager>.Instance.GetText(ConstText.UseDetailName);
                return GetCommonExtraDetail();
            case ItemType.Book:
                if (Properties.ContainsKey("PaperMartialType"))
                {
                    typeName = Singleton<LocalizationManager>.Instance.GetText(ConstText.PaperDetailName);
                }
                return GetCollectionExtraDetail();
            case ItemType.Decoration:
                typeName = Singleton<LocalizationManager>.Instance.GetText(ConstText.ItemDecorationName);
                return GetDecorationExtraDetail();
            case ItemType.Other:
                typeName = Singleton<LocalizationManager>.Instance.GetText(ConstText.UseDetailName);
                return GetCommonExtraDetail();
            default:
                return string.Empty;
        }
    }
    /// <summary>
    /// Lines come in a fixed order: success rate, injuries healed, additional properties, modifier
    /// descriptions, then attack effects.
    /// </summary>
    public string GetCommonExtraDetail()
    {
        var sb = Util.GetStringBuilder();
        if (Properties.TryGetValue("SuccessRate", out int value))
        {
            using (Zstring.Block())
            {
                sb.AppendFormat("<color=#FFFF00>{0}：{1}%</color>", Singleton<LocalizationManager>.Instance.GetText(ConstText.ItemUseSuccessRate), (Zstring)value);
                sb.Append("\n");
            }
        }
        if (HealInjuryMap != null)
        {
            foreach (KeyValuePair<string, int> data in HealInjuryMap)
            {
                InjuryInfo injuryInfo = SingletonMonoBehaviour<InjuryModel>.Instance.GetInjuryInfoByID(data.Key);
                // Integer division truncates, so a stored 25500 shows as "-25%" and anything under
                // 1000 shows as 0%.
                int percentProb = data.Value / 1000;
                sb.AppendFormat("<color=#A8E283>{0} -{1}%</color>", injuryInfo.GetName(), Extension.ToZstring(percentProb));
                sb.Append("\n");
            }
        }
        if (AddProperties != null)
        {
            foreach (AdditionalProperty additionalProperty in AddProperties)
            {
                sb.Append(additionalProperty.GetDetail());
                sb.Append("\n");
            }
        }
        if (Modifiers != null)
        {
            foreach (KeyValuePair<string, int> modifierStat in Modifiers)
            {
                // Each modifier gets its own pooled builder so its placeholders can be replaced
                // before it is added. The builder is returned after each entry.
                StringBuilder editorDescSb = Util.GetStringBuilder();
                editorDescSb.AppendFormat("<color=#C8C8C8>{0}</color>", GetModifierDesc(modifierStat.Key));
                // Placeholders are matched by position: the first of the modifier's properties
                // fills [VALUE0], the second [VALUE1], and so on. A non-constant value is
                // described as 0.
                ModifierInfo modifierInfo = SingletonMonoBehaviour<ModifierModel>.Instance.GetModifierInfoByID(modifierStat.Key);
                if (modifierInfo.Properties != null)
                {
                    int idx = 0;
                    foreach (AdditionalProperty additionalProperty in modifierInfo.Properties)
                    {
                        int value_val = 0;
                        if (additionalProperty.Value.Type == VariableValueType.Constant)
                        {
                            value_val = additionalProperty.Value.GetValue();
                        }
                        using (Zstring.Block())
                        {
                            string key = Zstring.Format("[VALUE{0}]", (Zstring)idx);
                            editorDescSb.Replace(key, additionalProperty.GetDescDetail(value_val));
                        }
                        idx++;
                    }
                }
                // [DURATION] is filled with this item's value for the modifier, not with anything
                // from the modifier's own info.
                editorDescSb.Replace("[DURATION]", modifierStat.Value.ToZstring());
                sb.Append(editorDescSb.ToString());
                sb.Append("\n");
                Util.RecycleStringBuiler(editorDescSb);
            }
        }
        if (AttackEffectList != null)
        {
            foreach (AttackEffect attackEffect in AttackEffectList)
            {
                sb.AppendFormat("{0}：<color=#C8C8C8>{1}</color>",attackEffect.GetName(), attackEffect.GetDesc());
                sb.Append("\n");
            }
        }
        string detail = sb.ToString();
        Util.RecycleStringBuiler(sb);
        return detail;
    }
    /// <summary>
    /// Only weapons get attack and required-level lines. Attack is worked out from Weight and
    /// EquipType with 0 as the middle argument; the required level comes from Weight alone.
    /// Additional properties and attack effects follow, as in the common section.
    /// </summary>
    public string GetEquipmentExtraDetail()
    {
        var sb = Util.GetStringBuilder();
        if (CheckAttributes(ItemInfoAttributes.IsWeapon))
        {
            using (Zstring.Block())
            {
                int weightProp = GetProperty(ItemProperty.Weight);
                int equipType = GetProperty(ItemProperty.EquipType);
                Zstring z_atk = (Zstring)SingletonMonoBehaviour<ItemModel>.Instance.CalcWeaponAtk(weightProp, 0, equipType);
                sb.AppendFormat("{0}：{1}", Singleton<LocalizationManager>.Instance.GetText(ConstText.WeaponAttack), z_atk);
                sb.Append("\n");
                z_atk = (Zstring)SingletonMonoBehaviour<ItemModel>.Instance.CalcWeaponRequiredLvli(weightProp);
                sb.AppendFormat("{0}：{1}", Singleton<LocalizationManager>.Instance.GetText(ConstText.RequiredLvli), z_atk);
                sb.Append("\n");
            }
        }
        if (AddProperties != null)
        {
            foreach (AdditionalProperty additionalProperty in AddProperties)
            {
                sb.Append(additionalProperty.GetDetail());
                sb.Append("\n");
            }
        }
        if (AttackEffectList != null)
        {
            foreach (AttackEffect attackEffect in AttackEffectList)
            {
                sb.AppendFormat("{0}：<color=#C8C8C8>{1}</color>", attackEffect.GetName(), attackEffect.GetDesc());
                sb.Append("\n");
            }
        }
        string detail = sb.ToString();
        Util.RecycleStringBuiler(sb);
        return detail;
    }
    /// <summary>
    /// Runs only when PaperMartialType is set. That value is turned into a basic martial skill,
    /// whose name is shown. PaperMinLevel, PaperMaxLevel and PaperExp are then read with the
    /// indexer, so a kind missing any of them throws.
    /// </summary>
    public string GetCollectionExtraDetail()
    {
        var sb = Util.GetStringBuilder();
        if (Properties.TryGetValue("PaperMartialType", out int value))
        {
            string martialID = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetBasicMartialSkillID(value);
            MartialSkillInfo martialSkillInfo = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillInfoByID(martialID);
            sb.AppendFormat("{0}：{1}", Singleton<LocalizationManager>.Instance.GetText(ConstText.PaperMartialType), martialSkillInfo.GetName());
            sb.Append("\n");
            using (Zstring.Block())
            {
                int minLevel = Properties["PaperMinLevel"];
                sb.AppendFormat("{0}：{1}", Singleton<LocalizationManager>.Instance.GetText(ConstText.PaperMinLevel), (Zstring)minLevel);
                sb.Append("\n");

                int maxLevel = Properties["PaperMaxLevel"];
                sb.AppendFormat("{0}：{1}", Singleton<LocalizationManager>.Instance.GetText(ConstText.PaperMaxLevel), (Zstring)maxLevel);
                sb.Append("\n");

                int exp = Properties["PaperExp"];
                sb.AppendFormat("{0}：{1}", Singleton<LocalizationManager>.Instance.GetText(ConstText.PaperExp), (Zstring)exp);
            }
        }
        string detail = sb.ToString();
        Util.RecycleStringBuiler(sb);
        return detail;
    }
    /// <summary>
    /// One highlighted line per building property, in dictionary order, with names from
    /// BuildingModel rather than ItemModel.
    /// </summary>
    public string GetDecorationExtraDetail()
    {
        var sb = Util.GetStringBuilder();
        if (BuildingProperties != null)
        {
            foreach (KeyValuePair<string, int> buildingProperty in BuildingProperties)
            {
                string propName = buildingProperty.Key;
                int propValue = buildingProperty.Value;
                using (Zstring.Block())
                {
                    sb.AppendFormat("<color=#FFFF00>{0}：{1}</color>", SingletonMonoBehaviour<BuildingModel>.Instance.GetPropertyName(propName), (Zstring)propValue);
                    sb.Append("\n");
                }
            }
        }
        string detail = sb.ToString();
        Util.RecycleStringBuiler(sb);
        return detail;
    }
    #endregion
}
