/*
 * Shows a detail panel for the map entity the player is currently interacting with. Show reads
 * that entity from MapModel, looks up its MapEntityInfo, then fills three areas in turn. ShowInfo
 * writes the name, description and, for characters, age, status, rank, appearance and equipment,
 * and calls ShowIdleManInfo for idle-man entities. ShowCommonInteractions and ShowMapInteractions
 * each rebuild a list of interaction buttons. Show and Hide set and clear the two entity fields
 * that every helper reads, and raise and lower GameTempValue.MapMoveHotKeyLock as a counter, so
 * each Show should be matched by one Hide.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class PanelEntityDetail : PanelBase
{
    /// <summary>
    /// Each list is initialised once in Init and cleared before it is refilled, so showing the
    /// panel again replaces the rows rather than appending to them.
    /// </summary>
    public ItemList mEquipList;
    public ItemList mCommonInteractionList;
    public ItemList mSpecialInteractionList;
    public ItemList mChrSettingList;
    public ItemList mSkillList;
    public ItemList mCharacteristicList;
    public ItemList mPropertyList;

    public TextMeshProUGUI EnergyText;
    public TextMeshProUGUI FavorDegreeText;
    public TextMeshProUGUI TitleText;
    public TextMeshProUGUI EnrollTitleText;
    public TextMeshProUGUI RankText;

    /// <summary>
    /// Both entity fields are valid only between Show and Hide; the helpers and OnEnrollBtn
    /// dereference them without null checks.
    /// </summary>
    private MapEntityInfo mEntityInfo;
    private MapEntityData mEntityData;

    public override void Init(params object[] args)
    {
        // The lists must be initialised here, before Show calls InstantiateItem on them.
        mEquipList.Init();
        mCommonInteractionList.Init();
        mSpecialInteractionList.Init();
        mChrSettingList.Init();
        mSkillList.Init();
        mPropertyList.Init();
        mCharacteristicList.Init();
        // mContainer looks up child objects by these names, so the keys must match the names in
        // the panel's hierarchy.
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
        mContainer["Enroll"].SetButtonOnClick(OnEnrollBtn);
    }

    public override void UnInit()
    {

    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {
        // Dropping the references here keeps a closed panel from holding on to the last entity it
        // showed.
        mEntityInfo = null;
        mEntityData = null;
        // This decrement undoes the increment at the end of Show; a Hide without a matching Show
        // would leave the lock count one lower than before.
        GameTempValue.MapMoveHotKeyLock--;
    }

    public override void Show(params object[] args)
    {
        // The panel always shows whatever entity MapModel is interacting with at the moment Show
        // runs, so that entity must be set before the panel is opened.
        mEntityData = SingletonMonoBehaviour<MapModel>.Instance.InteractingEntity;
        mEntityInfo = SingletonMonoBehaviour<MapEntityModel>.Instance.GetEntityInfo(mEntityData.InfoID);
        // Enrolment is offered only for entities with the IdleMan attribute whose state is Normal;
        // any other state hides the button even for idle men.
        mContainer["Enroll"].Active = mEntityInfo.CheckAttributes(EntityAttributes.IdleMan) && mEntityData.State == EntityState.Normal;
        ShowInfo();
        ShowCommonInteractions();
        ShowMapInteractions();
        // The hotkey lock is raised only once all content has been built.
        GameTempValue.MapMoveHotKeyLock++;
    }

    public void OnCloseBtn()
    {
        SingletonMonoBehaviour<UIManager>.Instance.Close(this);
    }

    private void OnEnrollBtn()
    {
        // The entity's ID is passed to SchoolModel, and the panel is then closed the same way as
        // with the close button.
        SingletonMonoBehaviour<SchoolModel>.Instance.EnrollChr(mEntityData.ID);
        SingletonMonoBehaviour<UIManager>.Instance.Close(this);
    }

    private void ShowInfo()
    {
        // Idle-man entities are treated as characters here: energy and favour are read through
        // GetTarget<Character>, and the enrolment section is filled by ShowIdleManInfo.
        if (mEntityInfo.CheckAttributes(EntityAttributes.IdleMan))
        {
            mContainer["Energy"].Active = true;
            mContainer["FavorDegree"].Active = true;
            EnergyText.SetText(mEntityData.GetTarget<Character>().GetStatValueZstring(CharacterPropertyType.Energy));
            FavorDegreeText.SetText(mEntityData.GetTarget<Character>().GetStatValueZstring(CharacterPropertyType.Favor));
            mContainer["EnrollInfoRoot"].Active = true;
            ShowIdleManInfo();
        }
        else
        {
            mContainer["Energy"].Active = false;
            mContainer["FavorDegree"].Active = false;
            mContainer["EnrollInfoRoot"].Active = false;
        }

        // Title and introduction are written for every entity type, whatever branch ran above.
        TitleText.text = mEntityData.GetFullName();
        mContainer["Introduction"].TextMeshProUGUI.text = mEntityData.GetDesc();

        // Only character entities get age, status, rank, appearance and equipment rows; the else
        // branch hides all of them.
        if (mEntityInfo.Type == MapEntityType.Character)
        {
            Character character = mEntityData.GetTarget<Character>();
            GenderTypeInfo genderInfo = character.GetGenderInfo();
            mContainer["Age"].SetActive(true);
            // The key "Satus" is the child object's name as it stands and must match it.
            mContainer["Satus"].SetActive(true);
            int age = character.GetAge();
            // The Zstring values built inside this block are used only within it.
            using (Zstring.Block())
            {
                // The localized gender word prefixes the age, status and appearance lines and is
                // passed as the first argument to the rank and equipment formats.
                Zstring Gender = (Zstring)Singleton<LocalizationManager>.Instance.GetText(genderInfo.PersonID);
                string ageDesc = Singleton<LocalizationManager>.Instance.GetAgeDesc(age);
                // The age line is the gender word followed directly by the localized age
                // description, with no separator added here.
                mContainer["Age"].TextMeshProUGUI.SetText((Zstring)(Gender + (Zstring)ageDesc));
                mContainer["Satus"].TextMeshProUGUI.SetText((Zstring)(Gender + (Zstring)character.GetHealthDesc()));
                // For the neutral gender, rank and appearance are hidden.
                if (genderInfo.ID != PreDefineGender.neutral)
                {
                    RankText.gameObject.SetActive(true);
                    mContainer["Appearance"].SetActive(true);
                    string nearSkillRank = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillRankName(character.GetRank());
                    // The RankDesc format receives the gender word first and the rank name, taken
                    // from the character's rank, second.
                    RankText.SetText(Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.RankDesc), Gender, nearSkillRank));
                    mContainer["Appearance"].TextMeshProUGUI.SetText((Zstring)(Gender + (Zstring)Singleton<LocalizationManager>.Instance.GetAppearanceDesc(genderInfo.ID, character.GetCurrentValue(CharacterPropertyType.Appearance))));
                }
                else
                {
                    RankText.gameObject.SetActive(false);
                    mContainer["Appearance"].SetActive(false);
                }
                // Each entry's Value is an item data ID. A null or empty map hides the equipment
                // list and leaves its old rows in place, since Clear runs only in the non-empty
                // branch.
                var equipMap = character.EquipMap;
                if (equipMap != null && equipMap.Count > 0)
                {
                    mEquipList.Clear();
                    mContainer["EquipList"].TextMeshProUGUI.SetText(Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.EntityEuqipText), Gender));
                    mEquipList.gameObject.SetActive(true);
                    var enumerator = equipMap.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        // Each equipped item is resolved in this order: item data by ID, then its
                        // ItemInfo, then the equipment type taken from the info's EquipType
                        // property.
                        ItemData itemData = SingletonMonoBehaviour<ItemModel>.Instance.GetItemDataByID(enumerator.Current.Value);
                        ItemInfo itemInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(itemData.InfoID);
                        EquipmentTypeInfo equipInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetEquipmentTypeInfo(itemInfo.GetProperty(ItemProperty.EquipType));
                        // Quality is read from the item data rather than the info, so two items
                        // with the same info can show different qualities.
                        ItemQualityInfo qualityInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetQualityInfo(itemData.GetProperty(ItemProperty.Quality));
                        // The row text comes from the equipment type's ShowFormatTextID, formatted
                        // with the item name and the quality name.
                        mContainer[mEquipList.InstantiateItem()].TextMeshProUGUI.text = Singleton<LocalizationManager>.Instance.Format(equipInfo.ShowFormatTextID, itemData.GetName(), qualityInfo.GetName());
                    }
                }
                else
                    mEquipList.gameObject.SetActive(false);
            }

        }
        else
        {
            // Non-character entities hide every character-only row, including the equipment list.
            mContainer["Age"].SetActive(false);
            mContainer["Satus"].SetActive(false);
            RankText.gameObject.SetActive(false);
            mContainer["Appearance"].SetActive(false);
            mEquipList.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds one button per general interaction of the entity, using a pooled list that is
    /// returned when the using block ends.
    /// </summary>
    private void ShowCommonInteractions()
    {
        mCommonInteractionList.Clear();
        using (ListPool<GeneralInteraction>.Block(out var generalInteractions))
        {
            var infoID = mEntityData.InfoID;
            // Button labels come from this info's GetGeneralInteractionName, indexed by the
            // interaction type as an int.
            MapEntityInfo mapEntityInfo = SingletonMonoBehaviour<MapEntityModel>.Instance.GetEntityInfo(infoID);
            mEntityData.GetGeneralInteractions(generalInteractions);
            foreach (var item in generalInteractions)
            {
                TransformContainer container = mContainer[mCommonInteractionList.InstantiateItem()];
                container["Name"].TextMeshProUGUI.text = mapEntityInfo.GetGeneralInteractionName((int)item.Type);
                // Clicking closes the panel first, so it closes even when the interaction is
                // refused. The interaction then runs only if the player is Idle or Navigating; in
                // any other state a CannotInteract message is broadcast instead.
                container.SetButtonOnClick(() =>
                {
                    SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.EntityDetail);
                    MapPlayerState playerState = SingletonMonoBehaviour<MapModel>.Instance.CurrentState;
                    if (playerState == MapPlayerState.Idle || playerState == MapPlayerState.Navigating)
                    {
                        SingletonMonoBehaviour<MapInteractionModel>.Instance.GeneralInteraction((int)item.Type);
                    }
                    else
                    {
                        EventDispatcher.Broadcast("Map.AddMessage", "", Singleton<LocalizationManager>.Instance.GetText(ConstText.CannotInteract));
                    }
                });
            }
        }
    }

    /// <summary>
    /// Same button pattern as ShowCommonInteractions, but for special interactions listed by string
    /// ID.
    /// </summary>
    private void ShowMapInteractions()
    {
        mSpecialInteractionList.Clear();
        using (ListPool<string>.Block(out var interactionIDList))
        {
            mEntityData.GetSpecialInteractions(interactionIDList);
            foreach (var item in interactionIDList)
            {
                TransformContainer container = mContainer[mSpecialInteractionList.InstantiateItem()];
                // Each SpecialInteraction is looked up once, while the list is built, and the
                // click handler captures that object and calls Execute on it.
                SpecialInteraction interaction = SingletonMonoBehaviour<MapInteractionModel>.Instance.GetSpecialInteraction(item);
                container["Name"].TextMeshProUGUI.text = interaction.Name;
                container.SetButtonOnClick(() =>
                {
                    SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.EntityDetail);
                    MapPlayerState playerState = SingletonMonoBehaviour<MapModel>.Instance.CurrentState;
                    if (playerState == MapPlayerState.Idle || playerState == MapPlayerState.Navigating)
                    {
                        interaction.Execute();
                    }
                    else
                    {
                        EventDispatcher.Broadcast("Map.AddMessage", "", Singleton<LocalizationManager>.Instance.GetText(ConstText.CannotInteract));
                    }
                });
            }
        }
    }

    /// <summary>
    /// Fills the enrolment section for an idle man. Detail depends on familiarity: at 50 or more,
    /// required prestige, rank and talent values are shown; at 100 or more, skill levels and
    /// setting descriptions too. For example, familiarity 70 shows property values but only
    /// "【name】？" for each skill. Characteristics depend on their own unlock flags, not on
    /// familiarity.
    /// </summary>
    private void ShowIdleManInfo()
    {
        Character character = mEntityData.GetTarget<Character>();
        GenderTypeInfo genderInfo = character.GetGenderInfo();
        string gender = Singleton<LocalizationManager>.Instance.GetText(genderInfo.PersonID);
        string pronoun = Singleton<LocalizationManager>.Instance.GetText(genderInfo.NameID);
        // The age is turned into text by the localization manager rather than printed as a plain
        // integer.
        string age = Singleton<LocalizationManager>.Instance.GetChineseNumber(character.GetAge());
        CharacterNature nature = SingletonMonoBehaviour<CharacterModel>.Instance.mGameData.CharacterNatureTable[character.GetNature()];
        using (Zstring.Block())
        {
            EnrollTitleText.text = Singleton<LocalizationManager>.Instance.Format(ConstText.EnrollTitle, character.GetName());
            int familiarity = character.GetCurrentValue(CharacterPropertyType.Familiarity);
            string text1 = Singleton<LocalizationManager>.Instance.GetText(ConstText.MainHallBasicDesc);
            int moral = character.GetCurrentValue(CharacterPropertyType.Moral);
            // MainHallBasicDesc receives five arguments in this order: gender word, age text,
            // pronoun, nature name and the moral value.
            mContainer["BasicDesc"].TextMeshProUGUI.SetText(Zstring.Format(text1, gender, age, pronoun, Singleton<LocalizationManager>.Instance.GetText(nature.NameID), moral));
            //熟识我时，显示更多的数值
            if (familiarity >= 50)
            {
                // Prestige and rank have their own inner Zstring block, nested inside the outer
                // one.
                int requiredPrestigeLevel = character.GetCurrentValue(CharacterPropertyType.RequiredPrestige);
                using (Zstring.Block())
                {
                    mContainer["RequiredPrestige"].TextMeshProUGUI.SetText(Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_RequiredPrestige), requiredPrestigeLevel));
                    string rankValue = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillRankName(character.GetRank());
                    mContainer["Rank"].TextMeshProUGUI.SetText(Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_Rank), rankValue));
                }
            }
            else
            {
                // Below 50 familiarity, both values are replaced by question-mark placeholders.
                mContainer["RequiredPrestige"].TextMeshProUGUI.text = "？？？？";
                mContainer["Rank"].TextMeshProUGUI.text = "？？？？";
            }

            //属性
            mPropertyList.Clear();
            // One row per entry of TalentPropertyList; each iteration has its own Zstring block,
            // so the strings of one row do not carry into the next.
            foreach (var type in SingletonMonoBehaviour<CharacterModel>.Instance.mGameData.TalentPropertyList)
            {
                using (Zstring.Block())
                {
                    string typeName = SingletonMonoBehaviour<CharacterModel>.Instance.GetPropertyName(type);
                    TransformContainer propContainer = mContainer[mPropertyList.InstantiateItem()];
                    if (familiarity >= 50)
                    {
                        int value = character.GetCurrentValue(type);
                        propContainer.TextMeshProUGUI.SetText(Zstring.Format("【{0}】<color=#00ff00>{1}</color>", typeName, value));
                    }
                    else
                        propContainer.TextMeshProUGUI.SetText(Zstring.Format("【{0}】？", typeName));
                }
            }
            //技能
            mSkillList.Clear();
            // Each skill row is created with InstantiateItem(-1, false) and made active explicitly
            // once its text is set, at the end of the loop.
            for (int i = 0; i < character.playerCharacterData.skillDatas.Length; i++)
            {
                SkillData skillData = character.playerCharacterData.skillDatas[i];
                TransformContainer skillContainer = mContainer[mSkillList.InstantiateItem(-1, false)];
                SkillInfo skillInfo = SingletonMonoBehaviour<SkillModel>.Instance.GetSkillInfoByID(skillData.Type);
                string skillName = Singleton<LocalizationManager>.Instance.GetText(skillInfo.NameID);
                // At 100 or more familiarity the level is shown in green; a forbidden skill shows
                // "-" instead of its level.
                if (familiarity >= 100)
                {
                    if (!skillData.Forbidden)
                    {
                        skillContainer.TextMeshProUGUI.SetText(Zstring.Format("【{0}】<color=#00ff00>{1}</color>", skillName, skillData.Level));
                    }
                    else
                    {
                        skillContainer.TextMeshProUGUI.SetText(Zstring.Format("【{0}】<color=#00ff00>-</color>", skillName));
                    }
                }
                else
                {
                    skillContainer.TextMeshProUGUI.SetText(Zstring.Format("【{0}】？", skillName));
                }
                skillContainer.Active = true;
            }
            //设定
            mChrSettingList.Clear();
            for (int i = 0; i < character.playerCharacterData.characterSettings.Length; i++)
            {
                CharacterSettingData chrSettingData = character.playerCharacterData.characterSettings[i];
                // The setting is found by type and index. Its description then has the PLAYER
                // placeholder replaced with the character's name and IT with the gender word.
                CharacterSetting setting = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrSetting(chrSettingData.type, chrSettingData.index);
                Zstring desc = (Zstring)Singleton<LocalizationManager>.Instance.GetText(setting.DescID);
                desc = desc.ReplaceParam("PLAYER", character.GetName());
                desc = desc.ReplaceParam("IT", gender);
                TransformContainer container = mContainer[mChrSettingList.InstantiateItem(-1, false)];
                // The type label comes from CharacterSettingNameTable, indexed by the setting type
                // as an int.
                container["TypeName"].TextMeshProUGUI.text = Singleton<LocalizationManager>.Instance.GetText(SingletonMonoBehaviour<CharacterModel>.Instance.mGameData.CharacterSettingNameTable[(int)chrSettingData.type]);
                if (familiarity >= 100)
                {
                    container["Desc"].TextMeshProUGUI.SetText(desc);
                    container["Detail"].Active = true;
                    // The tooltip is set up only when the description is revealed; otherwise the
                    // Detail child is hidden so it cannot open.
                    container["Detail"].GetComponent<ToolTip>().Init(PanelEnum.ChrSettingInfo, character.GetName(), gender, setting);
                }
                else
                {
                    container["Desc"].TextMeshProUGUI.text = "？？？？";
                    container["Detail"].Active = false;
                }
                container.Active = true;
            }

            //特性
            mCharacteristicList.Clear();
            // A null unlock map adds no rows; the list was cleared just above, so the root below
            // is then hidden.
            if (character.playerCharacterData.CharacteristicUnlockMap != null)
            {
                foreach (var item in character.playerCharacterData.CharacteristicUnlockMap)
                {
                    Characteristic characteristic = SingletonMonoBehaviour<CharacterModel>.Instance.GetCharacteristic(item.Key);
                    TransformContainer container = mContainer[mCharacteristicList.InstantiateItem()];
                    // A true value means the characteristic is unlocked; locked ones show a
                    // placeholder name and no tooltip.
                    if (item.Value)
                    {
                        container["Name"].TextMeshProUGUI.text = Singleton<LocalizationManager>.Instance.GetText(characteristic.NameID);
                        container["Detail"].Active = true;
                        container["Detail"].GetComponent<ToolTip>().Init(PanelEnum.CharacteristicDetail, character, characteristic);
                    }
                    else
                    {
                        container["Name"].TextMeshProUGUI.text = "？？？？";
                        container["Detail"].Active = false;
                    }
                }
            }
            // The characteristic section is shown only when at least one row was added.
            mContainer["CharacteristicRoot"].Active = mCharacteristicList.Count != 0;
        }
    }
}
