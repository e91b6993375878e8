/*
 * Builds a developer debug panel: a scrollable list of buttons, each running one cheat or test
 * action against the game's singleton models. Init fills two parallel lists, one of button labels
 * and one of actions, where equal indexes belong together. Show rebuilds the buttons from those
 * lists. Many actions chain picker panels through UIManager.OpenUnique, passing nested local
 * functions or lambdas as confirm callbacks, so each later step captures the choices made before
 * it. Pooled lists from ListPool are returned once they have been used.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PanelDebug : PanelBase
{
    /// <summary>
    /// Button labels, kept index-aligned with mActionList; UpdateOperationList pairs entry i of
    /// each list, so an add to one list needs a matching add to the other.
    /// </summary>
    private List<string> mOperationList = new List<string>();
    /// <summary>
    /// Click handlers, index-aligned with mOperationList.
    /// </summary>
    private List<UnityAction> mActionList = new List<UnityAction>();
    private ItemList mOperationItemList;
    #region 系统
    #region inherit
    /// <summary>
    /// Both lists are only appended to here and never cleared, so a second Init on the same
    /// instance would add every button twice.
    /// </summary>
    public override void Init(params object[] args)
    {
        // The item list must be looked up and initialised before Show calls UpdateOperationList,
        // which instantiates items from it.
        mOperationItemList = mContainer["OperationItemList"].ItemList;
        mOperationItemList.Init();

        // Each line adds a label and its handler together to keep the two lists aligned.
        mOperationList.Add("全建筑+掌门武功"); mActionList.Add(TestBtn);
        mOperationList.Add("全角色武功"); mActionList.Add(SetAllChrMartial);
        mOperationList.Add("饥饿"); mActionList.Add(SetHunger);
        mOperationList.Add("声望"); mActionList.Add(SetPrestige);

        mOperationList.Add("Move"); mActionList.Add(MoveBtn);
        mOperationList.Add("TestTech"); mActionList.Add(ShowTechTestBtn);
        mOperationList.Add("CreateChr"); mActionList.Add(CreateChr);
        mOperationList.Add("TriggerSchoolEvent"); mActionList.Add(TriggerSchoolEvent);

        mOperationList.Add("添加武功"); mActionList.Add(AddMartial);
        mOperationList.Add("添加所有武功"); mActionList.Add(AddAllMartial);
        mOperationList.Add("添加仓库物品"); mActionList.Add(AddItem);
        mOperationList.Add("添加全部物品"); mActionList.Add(AddAllItem);
        mOperationList.Add("添加背包物品"); mActionList.Add(AddItemToBackpack);

        mOperationList.Add("设置角色武功等级"); mActionList.Add(SetChrMartialLevel);
        mOperationList.Add("设置角色属性"); mActionList.Add(SetChrProperty);
        mOperationList.Add("设置角色生产技能等级"); mActionList.Add(SetChrSkillLevel);
        mOperationList.Add("设置时间"); mActionList.Add(SetTime);
        mOperationList.Add("开始围棋"); mActionList.Add(PlayWeiqi);

        mOperationList.Add("设置阵营关系"); mActionList.Add(SetAllianceRelation);
        mOperationList.Add("指定阵营入侵"); mActionList.Add(Invade);
        mOperationList.Add("尝试阵营入侵"); mActionList.Add(TryInvade);

        mOperationList.Add("设置任务状态"); mActionList.Add(SetQuestState);
        mOperationList.Add("设置当前交互NPC"); mActionList.Add(SetNPC);
        mOperationList.Add("设置当前交互NPC武器"); mActionList.Add(SetNPCWeapon);
        mOperationList.Add("添加伤势"); mActionList.Add(AddInjury);
        mOperationList.Add("恢复玩家状态"); mActionList.Add(RecoverPlayer);

        mOperationList.Add("完成全部研究"); mActionList.Add(FinishAllResearch);
        mOperationList.Add("刷新悬赏令"); mActionList.Add(UpdateBountyBoard);
        mOperationList.Add("生成随机任务"); mActionList.Add(GenerateRandomQuest);

        mOperationList.Add("生成Error"); mActionList.Add(GenerateError);

        // The close button closes this panel via CloseUnique by its enum, while the operation
        // buttons close it by instance in UpdateOperationList.
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtnClick);
    }
    public override void UnInit()
    {

    }
    public override void Show(params object[] args)
    {
        // Buttons are rebuilt on every Show rather than once in Init.
        UpdateOperationList();
    }
    public override void Refresh(params object[] args)
    {
    }
    public override void Hide()
    {
    }
    #endregion
    /// <summary>
    /// Clears existing items first, so calling this again on each Show does not stack duplicate
    /// buttons.
    /// </summary>
    private void UpdateOperationList()
    {
        mOperationItemList.Clear(true);
        for(int i = 0; i < mOperationList.Count; i++)
        {
            Transform trans = mOperationItemList.InstantiateItem();
            TransformContainer container = mContainer[trans];
            // Item i gets action i from mActionList, and the extra listener then closes this
            // panel, so every operation button also dismisses the debug panel.
            container.SetButtonOnClick(mActionList[i]);
            container.Button.onClick.AddListener(() =>
            {
                UIManager.Instance.Close(this);
            });
            container["Text"].Text.text = mOperationList[i];
        }
    }
    private void OnCloseBtnClick()
    {
        UIManager.Instance.CloseUnique(PanelEnum.Debug);
    }
    /// <summary>
    /// Adds each building in the ID list that the player does not yet own, marks it built, then
    /// grants money and raises the leader's martial skills.
    /// </summary>
    private void TestBtn()
    {
        int[] buildingInfoIDList = new int[] { 19, 0, 1, 2, 3, 4, 5, 6, 7, 8, 10, 11, 14, 17, 18 };
        for(int i = 0; i < buildingInfoIDList.Length; i++)
        {
            // Skips any ID whose count is above zero, so repeated presses add no duplicate
            // buildings.
            if (BuildingModel.Instance.GetBuildingCount(buildingInfoIDList[i]) > 0) { continue; }

            BuildingData building = BuildingModel.Instance.AddBuilding(buildingInfoIDList[i]);
            building.BuildStatus = (int)CityBuildStatus.Done;
            // The per-info model may be absent; the null-conditional call then skips registration
            // without failing.
            BuildingModel.Instance.GetModel(building.InfoID)?.AddBuilding(building.ID);

            EventDispatcher.Broadcast(Events.Building.AddBuilding, building.ID);

            // The context comes from a pool and goes back to it after TriggerEvent, so it must not
            // be held beyond this loop pass.
            var context = ContextModel.Instance.GetContext();
            context.SetObjectArg(ContextArgType.TriggerBuilding, building);
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.SpecificBuildingDone, context);
            ContextModel.Instance.Recycle(context);
        }
        // Broadcast once after the loop, not per building.
        EventDispatcher.Broadcast(Events.MainCity.ActiveTravelButton);


        ItemModel.Instance.AddMoney(2000);

        string basicMartialID;
        Character chr = CharacterModel.Instance.GetChrByID(CharacterModel.Instance.mUserData.LeaderChrID);
        // Walks every MartialSkillType from Force up to but not including Count, raising that
        // type's basic skill by 250 with no alter mode given.
        for(MartialSkillType type = MartialSkillType.Force; type < MartialSkillType.Count; type++)
        {
            basicMartialID = MartialSkillModel.Instance.GetBasicMartialSkillID((int)type);
            chr.ChangeMartialSkillLevel(basicMartialID, 250);
        }

        chr.ChangeMartialSkillLevel(MartialSkillModel.MartialID.QixingJianfa, 250);
        chr.ChangeMartialSkillLevel(MartialSkillModel.MartialID.BaguaXinfa, 250);
        chr.ChangeMartialSkillLevel(MartialSkillModel.MartialID.FeiyanZoubi, 250);
    }

    /// <summary>
    /// For every player character, sets all basic skills and five named skills to 500 with
    /// ValueAlterMode.Set, then equips four of them in their type slots.
    /// </summary>
    private void SetAllChrMartial()
    {
        Character chr;
        string basicMartialID;
        foreach (var id in CharacterModel.Instance.mUserData.PlayerChrIDList)
        {
            chr = CharacterModel.Instance.GetChrByID(id);
            for (MartialSkillType type = MartialSkillType.Force; type < MartialSkillType.Count; type++)
            {
                basicMartialID = MartialSkillModel.Instance.GetBasicMartialSkillID((int)type);
                // Set mode makes the result 500 no matter what the level was before, so pressing
                // again changes nothing.
                chr.ChangeMartialSkillLevel(basicMartialID, 500, ValueAlterMode.Set);
            }

            chr.ChangeMartialSkillLevel(MartialSkillModel.MartialID.KuangfengJian, 500, ValueAlterMode.Set);
            chr.ChangeMartialSkillLevel(MartialSkillModel.MartialID.FeiyanHuixiang, 500, ValueAlterMode.Set);
            chr.ChangeMartialSkillLevel(MartialSkillModel.MartialID.ZixiaShengong, 500, ValueAlterMode.Set);
            chr.ChangeMartialSkillLevel(MartialSkillModel.MartialID.DuguJiujian, 500, ValueAlterMode.Set);
            chr.ChangeMartialSkillLevel(MartialSkillModel.MartialID.DagouBang, 500, ValueAlterMode.Set);

            // Equipping comes after the level changes, so each equipped skill is already at 500
            // when it is equipped.
            chr.EquipMartialSkill((int)MartialSkillType.Force, MartialSkillModel.MartialID.ZixiaShengong);
            chr.EquipMartialSkill((int)MartialSkillType.Sword, MartialSkillModel.MartialID.DuguJiujian);
            chr.EquipMartialSkill((int)MartialSkillType.Staff, MartialSkillModel.MartialID.DagouBang);
            chr.EquipMartialSkill((int)MartialSkillType.Dodge, MartialSkillModel.MartialID.FeiyanHuixiang);
        }
    }
    private void SetHunger()
    {
        Character chr;
        foreach (var id in CharacterModel.Instance.mUserData.PlayerChrIDList)
        {
            chr = CharacterModel.Instance.GetChrByID(id);
            // Writes the raw stat value 29999 directly for each player character.
            chr.SetStatRawValue(CharacterPropertyType.Hunger, 29999);
        }
    }
    private void SetPrestige()
    {
        SchoolModel.Instance.ChangePrestige(6000);
    }
    private void MoveBtn()
    {
        // The picker hands back the chosen map and region IDs; the current location and region are
        // passed to it as starting values.
        Action<string, string> confirmFunc = (selectedMapID, selectedRegionID) =>
        {
            MapModel.Instance.MoveTo(selectedMapID, selectedRegionID, true);
        };
        UIManager.Instance.OpenUnique(PanelEnum.SelectAllRegion, MapModel.Instance.mUserData.LocationID, MapModel.Instance.mUserData.RegionID, confirmFunc);
    }
    private void ShowTechTestBtn()
    {
        UIManager.Instance.Open(PanelEnum.TechTest);
    }
    private void CreateChr()
    {
        // Runs chrCount times, so zero or a negative count creates no characters.
        void CreateFunc(int chrCount)
        {
            for(int i = 0; i < chrCount; i++)
            {
                // Random.Range with int arguments excludes the upper bound, so gender is 0 or 1.
                int gender = UnityEngine.Random.Range(0, 2);

                float realmValue;
                CharacterPointsSet pointSet = SchoolModel.Instance.GetRandomPointSet(out realmValue);
                // Filled with one random setting ID per ChrSettingType from Family up to Count, in
                // enum order, using the same gender.
                List<int> trainingSettingIDList = ListPool<int>.Get();
                for(ChrSettingType type = ChrSettingType.Family; type < ChrSettingType.Count; type++)
                {
                    trainingSettingIDList.Add(CharacterModel.Instance.GetRandomChrSettingID(type, gender));
                }

                Character chr = CharacterModel.Instance.CreateRecruit(gender, trainingSettingIDList, pointSet);
                CharacterModel.Instance.AddPlayerChr(chr);
                // The pooled list is returned only after CreateRecruit and AddPlayerChr have used
                // it.
                ListPool<int>.Recycle(trainingSettingIDList);
            }
        }
        // The integer editor opens with 1 as its starting value and calls CreateFunc with the
        // confirmed number.
        UIManager.Instance.OpenUnique(PanelEnum.EditorInteger, 1, (Action<int>)CreateFunc);
    }
    private void TriggerSchoolEvent()
    {
        // Sets NextEventTime to 0 so the school event time becomes the earliest possible value.
        SchoolModel.Instance.mUserData.NextEventTime = 0;
    }

    private void AddMartial()
    {
        Dictionary<int, List<string>> martialIDMap = MartialSkillModel.Instance.GetAllSkillListMap();
        // The picker also returns a move ID, which is ignored; only the skill is collected.
        Action<string, int> confirmFunc = (martialID, moveID) =>
        {
            MartialSkillModel.Instance.CollectMartialSkill(martialID);
        };
        UIManager.Instance.OpenUnique(PanelEnum.SelectMartialSkill, martialIDMap, confirmFunc);
    }
    /// <summary>
    /// Collects every skill ID in every list of the skill map, whatever its type key.
    /// </summary>
    private void AddAllMartial()
    {
        foreach(var martialList in MartialSkillModel.Instance.GetAllSkillListMap().Values)
        {
            foreach(var martialID in martialList)
            {
                MartialSkillModel.Instance.CollectMartialSkill(martialID);
            }
        }
    }
    private void AddItem()
    {
        // Second step of a two-step flow: after an item type is chosen, asks for an amount
        // (starting at 1) and creates that many in the inventory.
        void ConfirmFunc(string itemInfoID)
        {
            Action<int> CreateFunc = (amount) =>
            {
                ItemModel.Instance.CreateItemInInventory(itemInfoID, amount);
            };
            UIManager.Instance.OpenUnique(PanelEnum.EditorInteger, 1, (Action<int>)CreateFunc);
        }
        var itemInfoMap = ItemModel.Instance.GetClassifiedItemInfoMap();
        UIManager.Instance.OpenUnique(PanelEnum.SelectItemInfo, itemInfoMap, (Action<string>)ConfirmFunc);
    }
    private void AddAllItem()
    {
        // Creates each item type in the info map at its MaxStack amount.
        foreach(var kvp in ItemModel.Instance.GetAllItemInfoMap())
        {
            string infoID = kvp.Key;
            int maxStack = ItemModel.Instance.GetItemInfoByID(infoID).MaxStack;
            ItemModel.Instance.CreateItemInInventory(infoID, maxStack);
        }
    }
    private void AddItemToBackpack()
    {
        // Same flow as AddItem, except the items go to the backpack instead of the inventory.
        void ConfirmFunc(string itemInfoID)
        {
            Action<int> CreateFunc = (amount) =>
            {
                ItemModel.Instance.CreateItemInBackpack(itemInfoID, amount);
            };
            UIManager.Instance.OpenUnique(PanelEnum.EditorInteger, 1, (Action<int>)CreateFunc);
        }
        var itemInfoMap = ItemModel.Instance.GetClassifiedItemInfoMap();
        UIManager.Instance.OpenUnique(PanelEnum.SelectItemInfo, itemInfoMap, (Action<string>)ConfirmFunc);
    }
    private void SetChrMartialLevel()
    {
        // Step two of three: after characters are chosen, pick a skill, then a level; the
        // innermost lambda captures chrIDList and martialID from the outer steps.
        void ConfirmChrFunc(List<int> chrIDList)
        {
            Dictionary<int, List<string>> martialIDMap = MartialSkillModel.Instance.GetAllSkillListMap();
            Action<string, int> confirmSkillFunc = (martialID, moveID) =>
            {
                Action<int> ChangeLevelFunc = (level) =>
                {
                    foreach(var chrID in chrIDList)
                    {
                        // Set mode applies the same level to each selected character.
                        CharacterModel.Instance.GetChrByID(chrID).ChangeMartialSkillLevel(martialID, level, ValueAlterMode.Set);
                    }
                };
                // Level editor starts at 0.
                UIManager.Instance.OpenUnique(PanelEnum.EditorInteger, 0, (Action<int>)ChangeLevelFunc);
            };
            UIManager.Instance.OpenUnique(PanelEnum.SelectMartialSkill, martialIDMap, confirmSkillFunc);
        }
        // Returns an empty string for each ID, and the comparer sorts IDs in ascending order.
        Func<int, string> getStringFunc = (chrID) => { return string.Empty; };
        Comparison<int> compareFunc = (chrID1, chrID2) => { return chrID1.CompareTo(chrID2); };

        // int.MaxValue as the selection limit allows any number of player characters to be picked.
        UIManager.Instance.OpenUnique(PanelEnum.SelectCharacter, int.MaxValue, (Action<List<int>>)ConfirmChrFunc, getStringFunc, compareFunc, true, CharacterModel.Instance.GetPlayerChrIDList());
    }
    private void SetChrProperty()
    {
        // Three steps: pick characters, pick a CharacterPropertyType from the enum editor as an
        // int, then enter a value written raw to that stat on every selected character.
        void ConfirmChrFunc(List<int> chrIDList)
        {
            Action<int> confirmPropertyFunc = (chrProperty) =>
            {
                Action<int> setFunc = (value) =>
                {
                    foreach(var chrID in chrIDList)
                    {
                        // The enum editor returns an int, which is cast back to
                        // CharacterPropertyType here.
                        CharacterModel.Instance.GetChrByID(chrID).SetStatRawValue((CharacterPropertyType)chrProperty, value);
                    }
                };
                UIManager.Instance.OpenUnique(PanelEnum.EditorInteger, 0, (Action<int>)setFunc);
            };
            UIManager.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(CharacterPropertyType), 0, (Action<int>)confirmPropertyFunc);
        }
        Func<int, string> getStringFunc = (chrID) => { return string.Empty; };
        Comparison<int> compareFunc = (chrID1, chrID2) => { return chrID1.CompareTo(chrID2); };

        UIManager.Instance.OpenUnique(PanelEnum.SelectCharacter, int.MaxValue, (Action<List<int>>)ConfirmChrFunc, getStringFunc, compareFunc, true, CharacterModel.Instance.GetPlayerChrIDList());
    }
    private void SetChrSkillLevel()
    {
        // Same three-step flow as SetChrProperty, but over SkillType, changing each selected
        // character's skill level with Set mode.
        void ConfirmChrFunc(List<int> chrIDList)
        {
            Action<int> confirmSkillFunc = (skill) =>
            {
                Action<int> ChangeSkillFunc = (value) =>
                {
                    foreach (var chrID in chrIDList)
                    {
                        CharacterModel.Instance.GetChrByID(chrID).ChangeSkillLevel(skill, value, ValueAlterMode.Set);
                    }
                };
                UIManager.Instance.OpenUnique(PanelEnum.EditorInteger, 0, (Action<int>)ChangeSkillFunc);
            };
            UIManager.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(SkillType), 0, (Action<int>)confirmSkillFunc);
        }
        Func<int, string> getStringFunc = (chrID) => { return string.Empty; };
        Comparison<int> compareFunc = (chrID1, chrID2) => { return chrID1.CompareTo(chrID2); };

        UIManager.Instance.OpenUnique(PanelEnum.SelectCharacter, int.MaxValue, (Action<List<int>>)ConfirmChrFunc, getStringFunc, compareFunc, true, CharacterModel.Instance.GetPlayerChrIDList());
    }
    private void SetTime()
    {
        // Converts the picked time into total quarters and stores quarters × 15 × 60 as mGameNow;
        // for example, 4 quarters gives 3600.
        Action<int> confirmFunc = (timeNumber) =>
        {

            // Logs the raw value from the time editor before it is converted.
            Debug.Log(timeNumber);
            int quarters = TimeModel.Instance.CalcTotalQuarters(timeNumber);
            TimeModel.Instance.mUserData.mGameNow = quarters * 15 * 60;
        };
        UIManager.Instance.OpenUnique(PanelEnum.EditorTime, 0, (Action<int>)confirmFunc);
    }
    private void PlayWeiqi()
    {
        UIManager.Instance.OpenUnique(PanelEnum.Weiqi);
    }
    private void SetAllianceRelation()
    {
        // Step one receives the picked alliance; step two picks an AllianceRelationLevel and sets
        // the relation to that level's MaxValue.
        void SetRelationFunc(int allianceID)
        {
            void RelationLevelFunc(int level)
            {
                // Uses the level's upper bound as the target, so the value lands at the top of the
                // chosen level.
                int target = AllianceModel.Instance.GetRelationInfo((AllianceRelationLevel)level).MaxValue;
                SchoolModel.Instance.ChangeAllianceRelationValue(allianceID, target, ValueAlterMode.Set, true);
            }
            UIManager.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(AllianceRelationLevel), 0, (Action<int>)RelationLevelFunc);
        }
        UIManager.Instance.OpenUnique(PanelEnum.SelectAlliance, 0, (Action<int>)SetRelationFunc);
    }
    private void Invade()
    {
        void InvadeFunc(int allianceID)
        {
            void RankFunc(int rank)
            {
                // Invades with the chosen alliance and a rank entered in the integer editor, which
                // starts at 1.
                AllianceModel.Instance.Invade(allianceID, rank);
            }
            UIManager.Instance.OpenUnique(PanelEnum.EditorInteger, 1, (Action<int>)RankFunc);
        }
        UIManager.Instance.OpenUnique(PanelEnum.SelectAlliance, 0, (Action<int>)InvadeFunc);
    }
    private void TryInvade()
    {
        // Sets NextInvadeTime one quarter past the current TotalQuarters; for example, 100 gives
        // 101.
        SchoolModel.Instance.mUserData.NextInvadeTime = TimeModel.Instance.TotalQuarters + 1;
    }
    private void SetQuestState()
    {

    }
    private void SetNPC()
    {
        // Acts only when the entity being interacted with exists and is a character; otherwise it
        // returns without opening anything.
        MapEntityData entity = MapModel.Instance.InteractingEntity;
        if (entity == null || entity.GetEntityType() != MapEntityType.Character)
        {
            return;
        }

        Character npc = entity.GetTarget<Character>();
        UIManager.Instance.OpenUnique(PanelEnum.SetDummy, npc);
    }
    private void SetNPCWeapon()
    {
        // Same guard as SetNPC; the entity is captured now, and its Character is fetched only when
        // an item type is confirmed.
        MapEntityData entity = MapModel.Instance.InteractingEntity;
        if (entity == null || entity.GetEntityType() != MapEntityType.Character)
        {
            return;
        }
        Action<string> confirmFunc = (itemInfoID) =>
        {
            Character npc = entity.GetTarget<Character>();

            List<ItemData> itemList;

            // The pooled list is rented for the using block and returned when the block ends.
            using (ListPool<ItemData>.Block(out itemList))
            {
                ItemModel.Instance.GenerateItemDataFromInfo(itemInfoID, itemList);

                // Equips only the first generated item, so generation must yield at least one; the
                // item it replaces, if any, is removed from ItemModel.
                ItemData originData = npc.EquipItem(itemList[0], true);
                if(originData != null)
                {
                    ItemModel.Instance.RemoveItem(originData.ID);
                }
            }
        };
        var itemInfoMap = ItemModel.Instance.GetClassifiedItemInfoMap();
        UIManager.Instance.OpenUnique(PanelEnum.SelectItemInfo, itemInfoMap, (Action<string>)confirmFunc);
    }
    private void AddInjury()
    {
        // The selection limit of 1 means only chrIDList[0] is used.
        void ConfirmChrFunc(List<int> chrIDList)
        {
            Character chr = CharacterModel.Instance.GetChrByID(chrIDList[0]);
            void AddInjuryFunc(string injuryID)
            {
                // Every injury picked in the editor is added to that character with the fixed
                // amount 10000.
                chr.AddInjury(injuryID, 10000);
            }
            UIManager.Instance.OpenUnique(PanelEnum.EditorInjury, (Action<string>)AddInjuryFunc);
        }
        Func<int, string> getStringFunc = (chrID) => { return string.Empty; };
        Comparison<int> compareFunc = (chrID1, chrID2) => { return chrID1.CompareTo(chrID2); };

        UIManager.Instance.OpenUnique(PanelEnum.SelectCharacter, 1, (Action<List<int>>)ConfirmChrFunc, getStringFunc, compareFunc, true, CharacterModel.Instance.GetPlayerChrIDList());
    }
    private void RecoverPlayer()
    {
        void ConfirmChrFunc(List<int> chrIDList)
        {
            // Recovers one chosen character: releases its modifiers, clears injuries, recomputes
            // stats, then fills HP and MP.
            Character chr = CharacterModel.Instance.GetChrByID(chrIDList[0]);

            // 清空修饰
            if(chr.ModifierIDMap != null)
            {
                // Each modifier ID is recycled through ModifierModel before the map is cleared, so
                // none are left unreleased.
                foreach (var kvp in chr.ModifierIDMap)
                {
                    foreach (var modifierID in kvp.Value)
                    {
                        ModifierModel.Instance.RecycleModifier(modifierID);
                    }
                }
                chr.ModifierIDMap.Clear();
            }

            // 清空伤势
            if(chr.InjuryMap != null)
            {
                chr.InjuryMap.Clear();
            }

            // Stats are recomputed after modifiers and injuries are removed and before the
            // maximums are read, so HP and MP are filled to the new maximums.
            CharacterStatUtility.Instance.UpdateAllStat(chr);

            // 满血满内力
            chr.SetStatRawValue(CharacterPropertyType.HP, chr.GetMaxValue(CharacterPropertyType.HP));
            chr.SetStatRawValue(CharacterPropertyType.MP, chr.GetMaxValue(CharacterPropertyType.MP));
        }
        Func<int, string> getStringFunc = (chrID) => { return string.Empty; };
        Comparison<int> compareFunc = (chrID1, chrID2) => { return chrID1.CompareTo(chrID2); };

        UIManager.Instance.OpenUnique(PanelEnum.SelectCharacter, 1, (Action<List<int>>)ConfirmChrFunc, getStringFunc, compareFunc, true, CharacterModel.Instance.GetPlayerChrIDList());
    }
    private void FinishResearch()
    {
    }
    private void FinishAllResearch()
    {
        // Collects every current research into a pooled list and finishes each with the flag true,
        // then returns the list to the pool.
        List<TechResearchData> researchList = ListPool<TechResearchData>.Get();
        TechnologyModel.Instance.GetAllResearches(researchList);
        for(int i = 0; i < researchList.Count; i++)
        {
            TechnologyModel.Instance.OnResearchFinish(researchList[i], true);
        }
        ListPool<TechResearchData>.Recycle(researchList);
    }
    private void UpdateBountyBoard()
    {
        // Sets NextBountyTime to the current TotalQuarters.
        BountyModel.Instance.mUserData.NextBountyTime = TimeModel.Instance.TotalQuarters;
    }
    private void GenerateRandomQuest()
    {
        RandomQuestModel.Instance.GenerateQuestData();
    }
    private void GenerateError()
    {
        // Throws on purpose; the message includes Time.time so each thrown error can be told
        // apart.
        throw new Exception($"{Time.time}：error test");
    }
    #endregion
}
