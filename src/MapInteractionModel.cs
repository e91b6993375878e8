/*
 * Runs the player's interactions with map entities and keeps a cache of scripted special
 * interactions read from game data. Init binds each general interaction type to the private method
 * whose name matches it, so GeneralInteraction(type) calls methods such as Talk or Steal directly;
 * Init must run first, and LoadGameData runs when the LoadGameData event is broadcast. Most
 * handlers read the entity from MapModel.Instance.InteractingEntity, fill a pooled Context, and
 * fire both the AnyEntityEvent and SpecificEntityEvent triggers. The built-in behaviour and its
 * map message run only when neither trigger reports that it handled the event. Interactions that
 * need a choice open a UI panel with one of the callbacks stored in fields, and those callbacks
 * read the interacting entity again when the player confirms. The special-interaction methods
 * load, cache, add, rename and save SpecialInteraction records under the MapInteraction/ path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Custom;
using UnityEngine;

public class MapInteractionModel : ModelBase<MapInteractionModel> {
    private ILogService mLogService;
    public MapInteractionGameData mGameData;
    /// <summary>
    /// Folder prefix for special-interaction files; a record's path is this prefix plus its ID,
    /// e.g. ID "12" is stored at "MapInteraction/12".
    /// </summary>
    private const string InteractionPath = "MapInteraction/";
    /// <summary>
    /// Cache of special interactions keyed by ID. It holds every record LoadGameData preloaded,
    /// every record added with AddSpecialInteraction, and records renamed by SetMapInteractionID;
    /// SaveAllSpecialInteracion writes exactly this set.
    /// </summary>
    private Dictionary<string, SpecialInteraction>
        mSpecialInteractionMap = new Dictionary<string, SpecialInteraction>();

    /// <summary>
    /// Maps an integer GeneralInteractionType value to its handler. Init fills it, and
    /// GeneralInteraction reads it.
    /// </summary>
    private Dictionary<int, Action> handlerMap;
    /// <summary>
    /// Callbacks are stored in fields so that each panel opening passes the same delegate object
    /// instead of creating a new one on every call. Init assigns them all.
    /// </summary>
    private Action<int, int, bool> onGiveItem;
    private Action<int, int> onBetConfirm;
    private Action<List<int>> onCompeteConfirm;
    private Action<Character, SkillData> onCompeteSkillConfirm;
    private Action<int> onItemPicked;
    private Action<string, string> onRideConfirm;
    private Action<Character, string, ItemData, float> onStealConfirm;
    private Action<int, int, bool> onPutIn;
    private Action<string> onReply;
    private Action<string> onAsk;

    public void Init(ILogService logService) {
        base.Init();

        mLogService = logService;
        mName = "MapInteraction";

        // The handler map is rebuilt from scratch on each Init, so calling Init twice does not hit
        // duplicate-key errors from Add.
        handlerMap = new Dictionary<int, Action>();

        Type modelType = typeof(MapInteractionModel);
        // For every enum value, look for a private instance method with the same name, such as
        // Talk for Talk. A value with no matching parameterless method gets no entry.
        // GeneralInteraction would then throw KeyNotFoundException for that value.
        foreach (var type in Enum.GetValues(typeof(GeneralInteractionType))) {
            var method = modelType.GetMethod(type.ToString(), BindingFlags.NonPublic | BindingFlags.Instance);
            if (method != null) {
                // The delegate is bound to Instance, not to this, so handlers run on whatever
                // object Instance refers to. CreateDelegate throws if a method with the matching
                // name does not fit the Action signature, for example if it takes parameters.
                var action = (Action)Delegate.CreateDelegate(typeof(Action), Instance, method);
                handlerMap.Add((int)type, action);
            }
        }

        // Method-group conversions happen once here. Every panel opened later receives these same
        // delegate objects.
        onCompeteConfirm = OnCompeteConfirm;
        onCompeteSkillConfirm = OnCompeteSkillConfirm;
        onGiveItem = OnGiveItem;
        onItemPicked = OnItemPicked;
        onRideConfirm = OnRideConfirm;
        onStealConfirm = OnStealConfirm;
        onBetConfirm = OnBetConfirm;
        onPutIn = OnPutIn;
        onReply = OnReply;
        onAsk = OnAsk;

        // The data load is deferred until the LoadGameData event fires, so mGameData stays null
        // until then. GetGeneralInteractionName needs it to be loaded.
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
    }

    /// <summary>
    /// Loads the main interaction table and then preloads every special interaction found under the
    /// MapInteraction/ folder into the cache.
    /// </summary>
    public void LoadGameData() {
        mGameData = Singleton<DataManager>.Instance.Load<MapInteractionGameData>(mName, DataType.Game);
        // If the main data fails to load, the method logs the error and returns before the folder
        // scan, so the special-interaction cache stays empty.
        if (mGameData == null) {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
            return;
        }

        // The file-name list is borrowed from a pool, and the using declaration returns it when
        // the method exits.
        using var block = ListPool<string>.Block(out var fileNameList);
        Singleton<DataManager>.Instance.GetAllFileName(ref fileNameList, InteractionPath, DataType.Game);
        for (int i = 0; i < fileNameList.Count; i++) {
            var ID = fileNameList[i];
            // Each file name is treated as an ID. Its result is discarded because
            // GetSpecialInteraction already stores every successful load in the cache.
            GetSpecialInteraction(ID);
        }
    }

    /// <summary>
    /// Cached lookup. A load that returns null is not stored, so the next call retries the load
    /// from disk.
    /// </summary>
    public SpecialInteraction GetSpecialInteraction(string ID) {
        //先从缓存里找 找到直接返回
        mSpecialInteractionMap.TryGetValue(ID, out var special);
        // A miss from TryGetValue leaves special at null. A null value stored under a key counts
        // as a miss in the same way.
        if (special == null) {
            //找不到 加载 放缓存里
            special = LoadSpecialInteraction(ID);
            if (special != null) {
                // The indexer is used instead of Add, so this write cannot throw on an existing
                // key.
                mSpecialInteractionMap[ID] = special;
            }
        }

        // Returns null when the ID is neither cached nor loadable, and callers must handle that.
        return special;
    }

    /// <summary>
    /// 从硬盘中加载数据
    /// </summary>
    public SpecialInteraction LoadSpecialInteraction(string ID) {
        //加载整个文件 里面包含多个步骤(交互动作ActionSet)
        string path = InteractionPath + ID;
        // Reads the record from disk every time it is called and does not touch the cache. Use
        // GetSpecialInteraction for cached access.
        SpecialInteraction special = Singleton<DataManager>.Instance.Load<SpecialInteraction>(path, DataType.Game);
        return special;
    }

    /// <summary>
    /// 将单个交互数据存入硬盘 单独操作可能造成数据不一样
    /// </summary>
    /// <param name="ID"></param>
    public void SaveSpecialInteracion(string ID) {
        // The ID must resolve to a record. A null from the lookup is passed straight to the
        // overload below, and that overload reads interaction.ID.
        SpecialInteraction special = GetSpecialInteraction(ID);
        SaveSpecialInteracion(special);
    }

    /// <summary>
    /// 将单个交互存入硬盘 单独操作可能造成数据不一样
    /// </summary>
    /// <param name="interaction"></param>
    public void SaveSpecialInteracion(SpecialInteraction interaction) {
        // The save path comes from the record's own ID, so a record whose ID was changed without
        // SetMapInteractionID is written to a new file. The old file is left in place.
        string path = InteractionPath + interaction.ID;
        Singleton<DataManager>.Instance.Save(path, interaction, DataType.Game);
    }

    /// <summary>
    /// 将缓存的所有交互存入磁盘
    /// </summary>
    public void SaveAllSpecialInteracion() {
        // Writes the cache only. A special interaction that was never loaded or added is not
        // touched.
        foreach (var keyValuePair in mSpecialInteractionMap) {
            SaveSpecialInteracion(keyValuePair.Value);
        }
    }

    /// <summary>
    /// 放一个空的交互进去
    /// </summary>
    /// <param name="ID"></param>
    /// <returns></returns>
    public SpecialInteraction AddSpecialInteraction(string ID) {
        // A null or empty ID is replaced by the current cache size as a string. For example, with
        // 3 cached records the new ID is "3".
        if (string.IsNullOrEmpty(ID)) {
            ID = GetAllSpecialInteractions().Count.ToString();
        }

        SpecialInteraction softStruggle =
            new SpecialInteraction() {
                ID = ID,
                Comment = string.Empty,
                TriggerID = string.Empty,
                Name = string.Empty
            };
        // Dictionary.Add throws ArgumentException if the ID is already cached. This includes a
        // generated count ID that collides, e.g. "3" when a record named "3" already exists. The
        // new record exists only in memory until it is saved.
        mSpecialInteractionMap.Add(softStruggle.ID, softStruggle);

        return softStruggle;
    }

    /// <summary>
    /// 得到所有交互的缓存字典
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, SpecialInteraction> GetAllSpecialInteractions() {
        return mSpecialInteractionMap;
    }

    #region 交互相关

    /// <summary>
    /// Handles talking to the interacting entity. Triggers come first; the random-quest talk hook
    /// is next. After that, ordinary characters give a chat line, and IdleMan entities run a
    /// favor-changing chat with a chosen party member.
    /// </summary>
    private void Talk() {
        MapEntityData target = MapModel.Instance.InteractingEntity;
        Character leader = CharacterModel.Instance.GetLeader();

        Context context = ContextModel.Instance.GetContext();
        context.SetIntArg(ContextArgType.TriggerMapEntityEvent, (int)EntityEvent.Talk);
        context.SetObjectArg(ContextArgType.TriggerMapEntity, target);
        context.SetObjectArg(ContextArgType.TriggerPlayer, leader);
        // Each trigger call is stored in its own variable before the results are combined, so both
        // trigger kinds always fire even when the first one reports that it handled the event.
        bool isAnyEntityEvent =
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.AnyEntityEvent, context);
        bool isSpecificEntityEvent =
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.SpecificEntityEvent, context);
        // The context goes back to its pool right after the triggers run. Nothing below may read
        // it.
        ContextModel.Instance.Recycle(context);

        if (!isAnyEntityEvent && !isSpecificEntityEvent) {
            var chr = target.GetTarget<Character>();
            var info = MapEntityModel.Instance.GetEntityInfo(target.InfoID);

            // A random quest that accepts this talk interaction replaces all of the default
            // dialogue below.
            if (!RandomQuestModel.Instance.TryInteraction(RandomQuestInteractionType.Talk, target.ID)) {
                if (!info.CheckAttributes(EntityAttributes.IdleMan)) {
                    var lang = info.GetChatLanguage(EntityChatType.Reply);
                    // With no reply lines configured, the character's nature supplies one generic
                    // talk text.
                    if (lang.Map.Count == 0) {
                        using (Zstring.Block()) {
                            var nature = CharacterModel.Instance.GetCharacterNature(chr.GetNature());
                            Zstring text = Singleton<LocalizationManager>.Instance.GetText(nature.TalkID);
                            text = text.ReplaceParam("ENTITY", chr.GetName())
                                .ReplaceParam("SELFRUDE",
                                    Singleton<LocalizationManager>.Instance.GetSelfRudeAppellation(chr));
                            EventDispatcher.Broadcast(EventString.Map_AddMessage, "#008080", text.ToString());
                        }
                    }
                    else {
                        // Random.Range with ints excludes the upper bound, so index runs from 0 to
                        // Count-1. The reply entries are looked up by these index strings.
                        var index = UnityEngine.Random.Range(0, lang.Map.Count);
                        using (Zstring.Block()) {
                            Zstring text = lang.GetText(index.ToString());
                            text = text.ReplaceParam("ENTITY", chr.GetName())
                                .ReplaceParam("RESPECT",
                                    Singleton<LocalizationManager>.Instance.GetRespectAppellation(chr, leader))
                                .ReplaceParam("RUDE",
                                    Singleton<LocalizationManager>.Instance.GetRudeAppellation(chr, leader))
                                .ReplaceParam("SELFRUDE",
                                    Singleton<LocalizationManager>.Instance.GetSelfRudeAppellation(chr));
                            EventDispatcher.Broadcast(EventString.Map_AddMessage, "#008080", text.ToString());
                        }
                    }
                }
                else {
                    // IdleMan chats use the first enrolment action for their energy cost and favor
                    // formula. The energy checked and spent belongs to the entity being talked to,
                    // not to the player.
                    EnrollAction action = SchoolModel.Instance.mGameData.EnrollActionList[0];
                    if (chr.GetCurrentValue(CharacterPropertyType.Energy) >= action.CostEnergy) {
                        // Runs only when the player confirms a character in the selection panel.
                        // The energy is therefore deducted here, not when the panel opens, and
                        // only the first selected ID is used.
                        Action<List<int>> confirm = chrIDList => {
                            chr.ChangeStatRawValue(CharacterPropertyType.Energy, -action.CostEnergy);
                            var player = CharacterModel.Instance.GetChrByID(chrIDList[0]);
                            int intrest = chr.GetCurrentValue(CharacterPropertyType.TalkIntrest);
                            StringBuilder textBuilder = Util.GetStringBuilder();
                            // Favor change is BaseFavor plus the ceiling of interest times Factor
                            // times a random factor in 0.8 to 1.2. For example, BaseFavor 5,
                            // interest 40 and Factor 0.5 give 5 plus ceil(16 to 24), which is 21
                            // to 29.
                            int factor = action.BaseFavor + Mathf.CeilToInt(
                                intrest * action.Factor * UnityEngine.Random.Range(0.8f, 1.2f));
                            var playerNature = CharacterModel.Instance.GetCharacterNature(chr.Nature);
                            int inclusiveness = chr.GetCurrentValue(CharacterPropertyType.Inclusiveness);
                            // Success happens when a random roll scaled by the entity's
                            // inclusiveness falls below the nature-pair chance. With inclusiveness
                            // 50 and chance 0.25, the test is value*0.5 < 0.25, which succeeds for
                            // value < 0.5. A higher inclusiveness lowers the success rate.
                            if (UnityEngine.Random.value * inclusiveness / 100f <
                                playerNature.NatureTalkChanceMap[player.Nature]) {
                                chr.ChangeStatRawValue(CharacterPropertyType.Favor, factor);
                                textBuilder.Append(
                                        Singleton<LocalizationManager>.Instance.GetText(
                                            ConstText.IdleMan_TalkSuccess))
                                    .Append("\n");
                                textBuilder.Append(
                                        Singleton<LocalizationManager>.Instance.GetText(
                                            ConstText.IdleMan_FavorIncrease))
                                    .Append("\n");
                            }
                            else {
                                // On failure the same computed amount is subtracted from favor, so
                                // the shown VALUE is the absolute size in both cases.
                                chr.ChangeStatRawValue(CharacterPropertyType.Favor, -factor);
                                textBuilder.Append(
                                        Singleton<LocalizationManager>.Instance.GetText(
                                            ConstText.IdleMan_TalkFailed))
                                    .Append("\n");
                                textBuilder.Append(
                                        Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_FavorReduce))
                                    .Append("\n");
                            }

                            // Each chat, successful or not, reveals one still-locked
                            // characteristic chosen at random. Nothing happens when all are
                            // unlocked or the map is null.
                            if (chr.playerCharacterData.CharacteristicUnlockMap != null) {
                                using (ListPool<int>.Block(out var unuseCharacteristicList)) {
                                    foreach (var pair in chr.playerCharacterData.CharacteristicUnlockMap) {
                                        if (pair.Value == false) {
                                            unuseCharacteristicList.Add(pair.Key);
                                        }
                                    }

                                    if (unuseCharacteristicList.Count > 0) {
                                        int unlockCharacteristicID = unuseCharacteristicList.GetRandomValue();
                                        Characteristic characteristic
                                            = CharacterModel.Instance.GetCharacteristic(unlockCharacteristicID);
                                        // The chosen ID is marked unlocked in the map itself, so
                                        // it cannot be picked again on later chats.
                                        chr.playerCharacterData.CharacteristicUnlockMap[unlockCharacteristicID] = true;
                                        textBuilder.Append(
                                                Singleton<LocalizationManager>.Instance.GetText(
                                                    ConstText.IdleMan_UnlockCharacteristic))
                                            .Append("\n");
                                        // The placeholder is replaced right after the unlock text
                                        // is appended, and that text is the only one in this
                                        // builder that uses it.
                                        textBuilder.ReplaceParam("Characteristic", characteristic.GetDesc());
                                    }
                                }
                            }

                            //增加熟识度
                            if (chr.GetCurrentValue(CharacterPropertyType.Familiarity) < 100) {
                                chr.ChangeStatRawValue(CharacterPropertyType.Familiarity, 50);
                                textBuilder.Append(
                                        Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_UpdateDetail))
                                    .Append("\n");
                            }

                            // Placeholders are replaced once over the whole combined text, so
                            // every line appended above can use PLAYER, ENTITY, School and VALUE.
                            textBuilder.ReplaceParam("PLAYER", player.GetName())
                                .ReplaceParam("ENTITY", chr.GetName())
                                .ReplaceParam("School", SchoolModel.Instance.mUserData.SchoolName)
                                .ReplaceParam("VALUE", Mathf.Abs(factor).ToZstring());
                            EventDispatcher.Broadcast(EventString.Map_AddMessage, "", textBuilder.ToString());
                            Util.RecycleStringBuiler(textBuilder);
                        };
                        // Labels each selectable party member with their nature name in the
                        // selection panel.
                        Func<int, string> getTextFlag = chrID => {
                            Character selectedChr = CharacterModel.Instance.GetChrByID(chrID);
                            CharacterNature nature = CharacterModel.Instance.GetCharacterNature(selectedChr.Nature);
                            using (Zstring.Block()) {
                                Zstring flag = Zstring.Format(
                                    Singleton<LocalizationManager>.Instance.GetText(ConstText.SelectChrFlag_Nature),
                                    nature.GetName());
                                return flag.ToString();
                            }
                        };
                        // Candidates are listed in ascending character ID order.
                        Comparison<int> sortFunc = (chrID1, chrID2) => chrID1.CompareTo(chrID2);
                        // Only characters in the dispatched list are offered for selection.
                        UIManager.Instance.OpenUnique(PanelEnum.SelectCharacter, 1, confirm, getTextFlag, sortFunc, false,
                            MapModel.Instance.mUserData.DispatchedChrIDList);
                    }
                    else {
                        using (Zstring.Block()) {
                            Zstring text = Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_NoEnergy);
                            text = text.ReplaceParam("ENTITY", chr.GetName());
                            EventDispatcher.Broadcast(EventString.Map_AddMessage, "", text.ToString());
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Wakes the interacting entity. The default wake-up message appears only when no trigger
    /// handled the event.
    /// </summary>
    private void WakeUp() {
        MapEntityData target = MapModel.Instance.InteractingEntity;
        Character leader = CharacterModel.Instance.GetLeader();

        Context context = ContextModel.Instance.GetContext();
        context.SetIntArg(ContextArgType.TriggerMapEntityEvent, (int)EntityEvent.WakenUp);
        context.SetObjectArg(ContextArgType.TriggerMapEntity, target);
        context.SetObjectArg(ContextArgType.TriggerPlayer, leader);
        bool isAnyEntityEvent =
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.AnyEntityEvent, context);
        bool isSpecificEntityEvent =
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.SpecificEntityEvent, context);
        ContextModel.Instance.Recycle(context);

        if (!isAnyEntityEvent && !isSpecificEntityEvent) {
            using (Zstring.Block()) {
                Zstring text = Singleton<LocalizationManager>.Instance.GetText(ConstText.WakeUpMsg);
                text = text.ReplaceParam("ENTITY", target.GetName());
                EventDispatcher.Broadcast(EventString.Map_AddMessage, "", text.ToString());
            }
        }
    }

    /// <summary>
    /// Asks the player to choose a party member to challenge the interacting entity; the choice
    /// arrives in OnCompeteConfirm.
    /// </summary>
    private void Compete() {
        // Labels each candidate with the name of their rank.
        Func<int, string> getFlagText = chrID => {
            int rank = CharacterModel.Instance.GetChrByID(chrID).GetRank();
            using (Zstring.Block()) {
                Zstring flag = Zstring.Format(
                    Singleton<LocalizationManager>.Instance.GetText(ConstText.SelectChrFlag_Rank),
                    MartialSkillModel.Instance.GetSkillRankName(rank));
                return flag.ToString();
            }
        };
        Comparison<int> sortFunc = (chrID1, chrID2) => {
            int rank1 = CharacterModel.Instance.GetChrByID(chrID1).GetRank();
            int rank2 = CharacterModel.Instance.GetChrByID(chrID2).GetRank();
            // Comparing rank2 with rank1 sorts candidates in descending rank order, highest first.
            return rank2.CompareTo(rank1);
        };
        UIManager.Instance.OpenUnique(PanelEnum.SelectCharacter, 1, onCompeteConfirm, getFlagText, sortFunc, false,
            MapModel.Instance.mUserData.DispatchedChrIDList);
    }

    private void CompeteSkill() {
        // Skill competitions use the second enrolment action. Here only its energy cost is checked
        // against the target; OnCompeteSkillConfirm deducts it.
        EnrollAction action = SchoolModel.Instance.mGameData.EnrollActionList[1];
        var target = MapModel.Instance.InteractingEntity;
        var chr = target.GetTarget<Character>();
        if (chr.GetCurrentValue(CharacterPropertyType.Energy) >= action.CostEnergy) {
            UIManager.Instance.OpenUnique(PanelEnum.SelectCompeteSkill, onCompeteSkillConfirm);
        }
        else {
            using (Zstring.Block()) {
                Zstring text = Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_NoEnergy);
                text = text.ReplaceParam("ENTITY", target.GetName());
                EventDispatcher.Broadcast(EventString.Map_AddMessage, "", text.ToString());
            }
        }
    }

    /// <summary>
    /// Strikes the interacting entity. A comatose target is killed outright. Any other target
    /// reacts, may raise the criminal value, and then tries to kill the player.
    /// </summary>
    private void Hit() {
        var leader = CharacterModel.Instance.GetLeader();
        var target = MapModel.Instance.InteractingEntity;

        Context context = ContextModel.Instance.GetContext();
        context.SetIntArg(ContextArgType.TriggerMapEntityEvent, (int)EntityEvent.Hit);
        context.SetObjectArg(ContextArgType.TriggerMapEntity, target);
        context.SetObjectArg(ContextArgType.TriggerPlayer, leader);
        bool isAnyEntityEvent =
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.AnyEntityEvent, context);
        bool isSpecificEntityEvent =
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.SpecificEntityEvent, context);
        ContextModel.Instance.Recycle(context);

        if (!isAnyEntityEvent && !isSpecificEntityEvent) {
            // Killing a comatose target also reports a kill to the random-quest system. The reply
            // and retaliation in the other branch are skipped.
            if (target.State == EntityState.Comatose) {
                target.Die();
                RandomQuestModel.Instance.TryInteraction(RandomQuestInteractionType.Kill, target.ID);
            }
            else {
                var character = target.GetTarget<Character>();
                var chrName = character.GetName();
                var hisRudeTo = Singleton<LocalizationManager>.Instance.GetRudeAppellation(character, leader);

                var builder = Util.GetStringBuilder();
                builder.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.HitMsg))
                    .ReplaceParam("ENTITY", chrName);
                EventDispatcher.Broadcast(EventString.Map_AddMessage, EventString.FirstLevelAlertColor,
                    builder.ToString());

                // The alliance of the struck character decides the penalty, and only a positive
                // GainCriminalValue is added.
                var targetChr = target.GetTarget<Character>();
                var allianceInfo = AllianceModel.Instance.GetAllianceInfo(targetChr.AllianceID);
                if (allianceInfo.GainCriminalValue > 0) {
                    CriminalModel.Instance.AddCriminalValue(allianceInfo.GainCriminalValue);
                }

                // Characters whose gender is Costume stay silent. Everyone else says a random line
                // from BeHitReply, with indexes from 0 to Length-1.
                if (targetChr.GetGender() != (int)Gender.Costume) {
                    // The builder is cleared and reused for the reply, then recycled once below
                    // whichever path is taken.
                    builder.Clear();
                    int replyIndex = UnityEngine.Random.Range(0, ConstText.BeHitReply.Length);
                    builder.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.BeHitReply[replyIndex]))
                        .ReplaceParam("ENTITY", chrName).ReplaceParam("RUDE", hisRudeTo);
                    EventDispatcher.Broadcast(EventString.Map_AddMessage, EventString.SystemNotifyColor,
                        builder.ToString());
                }

                Util.RecycleStringBuiler(builder);

                // Retaliation happens after both messages, whatever the gender check decided.
                target.AttemptToKillPlayer();
            }
        }
    }

    private void Give() {
        // Lets the player pick a backpack item or money to hand over. OnGiveItem handles the
        // result.
        UIManager.Instance.OpenUnique(PanelEnum.SelectBackpack, onGiveItem);
    }

    /// <summary>
    /// Opens the trade panel only for entities with shop info. Otherwise the interaction silently
    /// does nothing.
    /// </summary>
    private void Trade() {
        var target = MapModel.Instance.InteractingEntity;
        var info = ShopModel.Instance.GetShopInfo(target.InfoID);
        if (info != null) {
            UIManager.Instance.OpenUnique(PanelEnum.Trade);
        }
    }

    private void Pick() {
        var itemData = MapModel.Instance.InteractingEntity.GetTarget<ItemData>();
        // A stack of exactly one is picked up at once. Larger stacks open a panel to choose the
        // amount, which then goes to OnItemPicked.
        if (itemData.Amount == 1) {
            MapModel.Instance.InteractingEntity.PickedUp(1);
        }
        else {
            UIManager.Instance.OpenUnique(PanelEnum.PickItem, itemData, onItemPicked);
        }
    }

    private void Ask() {
        var entity = MapModel.Instance.InteractingEntity;
        // WellInformed entities open the random-quest inquiry panel. All others take free text
        // that OnAsk handles.
        if (MapEntityModel.Instance.GetEntityInfo(entity.InfoID).CheckAttributes(EntityAttributes.WellInformed)) {
            UIManager.Instance.OpenUnique(PanelEnum.AskRandomQuest, entity);
        }
        else {
            UIManager.Instance.OpenUnique(PanelEnum.Say, onAsk);
        }
    }

    /// <summary>
    /// Opens the stable selection panel. The chosen destination goes to OnRideConfirm, which
    /// travels by cart.
    /// </summary>
    private void Ride() {
        UIManager.Instance.OpenUnique(PanelEnum.SelectStable, onRideConfirm);
    }

    private void Steal() {
        // The cast assumes the interacting entity is a CharacterEntity. Any other type throws
        // InvalidCastException here.
        var entity = (CharacterEntity)MapModel.Instance.InteractingEntity;
        // The item panel opens only when the target carries something. It receives the entity ID,
        // so the confirm step can look the entity up again.
        if (entity.BackPackList.Count > 0) {
            var srcEntityID = MapModel.Instance.InteractingEntity.ID;
            UIManager.Instance.OpenUnique(PanelEnum.SelectStolenItem, srcEntityID, onStealConfirm);
        }
        else {
            string msg = Singleton<LocalizationManager>.Instance.GetText(ConstText.NothingToSteal);
            msg = msg.ReplaceParam("ENTITY", MapModel.Instance.InteractingEntity.GetName());
            EventDispatcher.Broadcast(EventString.Map_AddMessage, "", msg);
        }
    }

    private void Bet() {
        UIManager.Instance.OpenUnique(PanelEnum.Gamble, onBetConfirm);
    }

    /// <summary>
    /// Starts a Go game whose kifu is tied to the entity's info ID. A return of -1 means there is
    /// none, and a finished kifu is not offered again.
    /// </summary>
    private void PlayWeiqi() {
        int kifuIndex = WeiqiModel.Instance.GetMapEntityKifu(MapModel.Instance.InteractingEntity.InfoID);
        if (kifuIndex != -1 && WeiqiModel.Instance.GetKifuFinish(kifuIndex) == false) {
            var kifu = WeiqiModel.Instance.GetKifu(kifuIndex);
            UIManager.Instance.OpenUnique(PanelEnum.Weiqi, kifu);
        }
    }

    /// <summary>
    /// Examines the entity. Triggers win first; a container with items lists its contents next; a
    /// bounty board opens its panel after that; anything else reports that nothing was found.
    /// </summary>
    private void Investigate() {
        var target = MapModel.Instance.InteractingEntity;
        var leader = CharacterModel.Instance.GetLeader();

        Context context = ContextModel.Instance.GetContext();
        context.SetIntArg(ContextArgType.TriggerMapEntityEvent, (int)EntityEvent.Investigate);
        context.SetObjectArg(ContextArgType.TriggerMapEntity, target);
        context.SetObjectArg(ContextArgType.TriggerPlayer, leader);
        bool isAnyEntityEvent =
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.AnyEntityEvent, context);
        bool isSpecificEntityEvent =
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.SpecificEntityEvent, context);
        ContextModel.Instance.Recycle(context);

        // If any trigger handled the investigation, none of the default results below appear.
        if (isAnyEntityEvent || isSpecificEntityEvent) return;

        var info = MapEntityModel.Instance.GetEntityInfo(target.InfoID);
        // Only EnvironmentEntity holders with at least one item list their contents. An empty
        // container falls through to the bounty-board check.
        if (target is EnvironmentEntity environment && environment.BackPackList.Count > 0) {
            var msg = Util.GetStringBuilder();
            msg.AppendFormat(Singleton<LocalizationManager>.Instance.GetText(ConstText.InvestigateResultDesc),
                target.GetName());
            msg.AppendLine();
            // Each backpack entry is an item-data ID. It is resolved to its item record so that
            // its current amount is shown with its unit.
            for (int i = 0; i < environment.BackPackList.Count; i++) {
                var item = SingletonMonoBehaviour<ItemModel>.Instance
                    .GetItemDataByID(environment.BackPackList[i]);
                var amount = item.Amount;
                var itemStr = SingletonMonoBehaviour<ItemModel>.Instance
                    .GetItemNameWithUnitByDataID(item.ID, amount);
                msg.AppendLine(itemStr);
            }

            EventDispatcher.Broadcast(EventString.Map_AddMessage, "", msg.ToString());

            Util.RecycleStringBuiler(msg);
        }
        else if (info.CheckAttributes(EntityAttributes.BountyBoard)) {
            UIManager.Instance.OpenUnique(PanelEnum.BountyBoard);
        }
        else {
            string text = Singleton<LocalizationManager>.Instance
                .Format(ConstText.InvestigateNothingDesc, target.GetName());
            EventDispatcher.Broadcast(EventString.Map_AddMessage, "", text);
        }
    }

    /// <summary>
    /// Lets the player choose a backpack item or money to place into the entity. OnPutIn handles
    /// the result.
    /// </summary>
    private void PutIn() {
        UIManager.Instance.OpenUnique(PanelEnum.SelectBackpack, onPutIn);
    }

    private void TakeOut() {
        UIManager.Instance.OpenUnique(PanelEnum.Container);
    }

    /// <summary>
    /// Gathering works only on an environment object that is currently off. It fires the triggers,
    /// ignores their results, and then switches the object on. A second gather is refused until
    /// something switches it off.
    /// </summary>
    private void Gather() {
        var target = MapModel.Instance.InteractingEntity;
        if (target is EnvironmentEntity environment) {
            if (!environment.GetTarget<EnvironmentObjData>().IsOn) {
                var leader = CharacterModel.Instance.GetLeader();

                Context context = ContextModel.Instance.GetContext();
                context.SetIntArg(ContextArgType.TriggerMapEntityEvent, (int)EntityEvent.Gather);
                context.SetObjectArg(ContextArgType.TriggerMapEntity, target);
                context.SetObjectArg(ContextArgType.TriggerPlayer, leader);
                TriggerModel.Instance.TriggerEvent(CustomFunctionType.AnyEntityEvent, context);
                TriggerModel.Instance.TriggerEvent(CustomFunctionType.SpecificEntityEvent, context);
                ContextModel.Instance.Recycle(context);

                // The switch happens even when a trigger reported that it handled the event.
                environment.Switch();
            }
            else {
                string text = Singleton<LocalizationManager>.Instance.Format(ConstText.GatherNothingDesc);
                EventDispatcher.Broadcast(EventString.Map_AddMessage, "", text);
            }
        }
    }

    private void Reply() {
        UIManager.Instance.OpenUnique(PanelEnum.Say, onReply);
    }

    /// <summary>
    /// Looks up a ferry by the entity's location and then its region. A matching entry charges the
    /// fare and moves the party. An entity with no ferry entry only fires the Ship triggers.
    /// </summary>
    private void Ship() {
        var entity = MapModel.Instance.InteractingEntity;
        if (MapModel.Instance.mGameData.ferryInfoMap.TryGetValue(entity.LocationID, out var regionDict) &&
            regionDict.TryGetValue(entity.RegionID, out var ferry)) {
            // The fare is deducted before travel. Having exactly the fare is enough, so money can
            // reach zero.
            if (ItemModel.Instance.GetMoney() >= ferry.Cost) {
                ItemModel.Instance.AddMoney(-ferry.Cost);

                var msg = Util.GetStringBuilder();
                // MoveToBoat ferries first put the party on the boat by ship transfer. The others
                // move them straight to the destination.
                if (ferry.MoveToBoat) {
                    msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.PayForShip))
                        .ReplaceParam("ENTITY", entity.GetName());
                    EventDispatcher.Broadcast(EventString.Map_AddMessage, "", msg.ToString());

                    MapModel.Instance.TransferByShip(ferry.LocationID, ferry.RegionID);
                }
                else {
                    msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.TakeBoat));
                    EventDispatcher.Broadcast(EventString.Map_AddMessage, "", msg.ToString());

                    MapModel.Instance.MoveTo(ferry.LocationID, ferry.RegionID,true);
                }

                Util.RecycleStringBuiler(msg);
            }
            else {
                string text = Singleton<LocalizationManager>.Instance
                    .GetText(ConstText.NotEnoughMoneyForTransport)
                    .ReplaceParam("ENTITY", entity.GetName());
                EventDispatcher.Broadcast(EventString.Map_AddMessage, "#008080", text);
            }
        }
        else {
            var leader = CharacterModel.Instance.GetLeader();

            Context context = ContextModel.Instance.GetContext();
            context.SetIntArg(ContextArgType.TriggerMapEntityEvent, (int)EntityEvent.Ship);
            context.SetObjectArg(ContextArgType.TriggerMapEntity, entity);
            context.SetObjectArg(ContextArgType.TriggerPlayer, leader);
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.AnyEntityEvent, context);
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.SpecificEntityEvent, context);
            ContextModel.Instance.Recycle(context);
        }
    }

    /// <summary>
    /// SwitchOn and SwitchOff both call the same toggle, so the result depends on the entity's
    /// current state, not on which interaction was chosen.
    /// </summary>
    private void SwitchOn() {
        var entity = MapModel.Instance.InteractingEntity;
        entity.Switch();
    }

    private void SwitchOff() {
        var entity = MapModel.Instance.InteractingEntity;
        entity.Switch();
    }

    /// <summary>
    /// Only CorpseEntity targets can be beheaded. The refresh event passes the corpse entity's ID
    /// so its item display can update.
    /// </summary>
    private void Decapitate() {
        var entity = MapModel.Instance.InteractingEntity;
        if (entity is CorpseEntity corpseEntity) {
            var corpse = corpseEntity.GetTarget<CorpseData>();
            CorpseModel.Instance.Decapitate(corpse, entity.LocationID, entity.RegionID);

            EventDispatcher.Broadcast(EventString.Map_RefreshEntityItem, corpseEntity.ID);
        }
    }

    #endregion

    /// <summary>
    /// Called when the player confirms a challenger. The target is checked again because it may
    /// have changed state or moved away while the panel was open. Then the triggers run with the
    /// chosen member as the player.
    /// </summary>
    private void OnCompeteConfirm(List<int> chrIDList) {
        var target = MapModel.Instance.InteractingEntity;
        if (target != null && target.State == EntityState.Normal &&
            MapModel.Instance.IsPlayerPosition(target.LocationID, target.RegionID)) {
            // Only the first selected ID is used.
            var player = CharacterModel.Instance.GetChrByID(chrIDList[0]);

            Context context = ContextModel.Instance.GetContext();
            context.SetIntArg(ContextArgType.TriggerMapEntityEvent, (int)EntityEvent.Compete);
            context.SetObjectArg(ContextArgType.TriggerMapEntity, target);
            context.SetObjectArg(ContextArgType.TriggerPlayer, player);
            bool isAnyEntityEvent =
                TriggerModel.Instance.TriggerEvent(CustomFunctionType.AnyEntityEvent, context);
            bool isSpecificEntityEvent =
                TriggerModel.Instance.TriggerEvent(CustomFunctionType.SpecificEntityEvent, context);
            ContextModel.Instance.Recycle(context);

            if (!isAnyEntityEvent && !isSpecificEntityEvent) {
                var character = target.GetTarget<Character>();
                if (player != null) {
                    string playerName = player.GetName();
                    string chrName = character.GetName();
                    string selfSelfAppellation = Singleton<LocalizationManager>.Instance.GetSelfPoliteAppellation(player);

                    StringBuilder msg = Util.GetStringBuilder();
                    // The leader and other party members get different invite texts, index 0 and
                    // index 1.
                    if (player.ID == CharacterModel.Instance.mUserData.LeaderChrID) {
                        msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.CompeteInvite[0]));
                    }
                    else {
                        msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.CompeteInvite[1]));
                    }

                    msg.ReplaceParam("PLAYER", playerName)
                        .ReplaceParam("ENTITY", chrName)
                        .ReplaceParam("SELF", selfSelfAppellation);
                    EventDispatcher.Broadcast(EventString.Map_AddMessage, "", msg.ToString());

                    var info = MapEntityModel.Instance.GetEntityInfo(target.InfoID);
                    // A non-IdleMan target of rank 0 cannot compete at all. An IdleMan target
                    // skips this rank rule.
                    if (info.CheckAttributes(EntityAttributes.IdleMan) == false && character.GetRank() == 0) {
                        string respectAppellation =
                            Singleton<LocalizationManager>.Instance.GetRespectAppellation(character, player);
                        string selfPoliteAppellation =
                            Singleton<LocalizationManager>.Instance.GetSelfPoliteAppellation(character);
                        msg.Clear();
                        msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.UnableCompete));
                        msg.ReplaceParam("ENTITY", chrName)
                            .ReplaceParam("RESPECT", respectAppellation)
                            .ReplaceParam("SELF", selfPoliteAppellation);
                        EventDispatcher.Broadcast(EventString.Map_AddMessage, EventString.SystemNotifyColor, msg.ToString());
                    }
                    else if (character.GetStat(CharacterPropertyType.HP).CurrentValueNormalized < 0.5f) {
                        string refuse = Singleton<LocalizationManager>.Instance.GetText(ConstText.CompeteRefused);
                        refuse = refuse.ReplaceParam("ENTITY", chrName);
                        EventDispatcher.Broadcast(EventString.Map_AddMessage, EventString.SystemNotifyColor, refuse);
                    }
                    else {
                        bool compete = true;
                        if (info.CheckAttributes(EntityAttributes.IdleMan)) {
                            // IdleMan targets also need enough energy for the third enrolment
                            // action. This branch only checks the energy; it does not deduct it.
                            EnrollAction action = SchoolModel.Instance.mGameData.EnrollActionList[2];
                            if (character.GetCurrentValue(CharacterPropertyType.Energy) < action.CostEnergy) {
                                compete = false;
                                string noEnergy = Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_NoEnergy);
                                noEnergy = noEnergy.ReplaceParam("ENTITY", chrName);
                                EventDispatcher.Broadcast(EventString.Map_AddMessage, "", noEnergy);
                            }
                        }

                        if (compete) {
                            msg.Clear();
                            string respectAppellation =
                                Singleton<LocalizationManager>.Instance.GetRespectAppellation(character, player);
                            string selfPoliteAppellation =
                                Singleton<LocalizationManager>.Instance.GetSelfPoliteAppellation(character);
                            msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.CompeteAccepted));
                            msg.ReplaceParam("ENTITY", chrName)
                                .ReplaceParam("RESPECT", respectAppellation)
                                .ReplaceParam("SELF", selfPoliteAppellation);
                            EventDispatcher.Broadcast(EventString.Map_AddMessage, EventString.SystemNotifyColor, msg.ToString());

                            // The challenger's ID is stored on MapModel before CompetePlayer is
                            // called, so the competition can find out who is fighting.
                            MapModel.Instance.mCompetePlayerChrID = player.ID;
                            target.CompetePlayer();
                        }
                    }

                    Util.RecycleStringBuiler(msg);
                }
            }
        }
    }

    /// <summary>
    /// Resolves a skill competition with an IdleMan. The energy is spent first. A hated skill or a
    /// target whose own level is higher costs 50 favor; otherwise favor rises by the enrolment
    /// formula.
    /// </summary>
    private void OnCompeteSkillConfirm(Character character, SkillData skillData) {
        var action = SchoolModel.Instance.mGameData.EnrollActionList[1];
        var msg = Util.GetStringBuilder();
        var target = MapModel.Instance.InteractingEntity;
        var chr = target.GetTarget<Character>();
        // Reads the target's own record for the chosen skill type through the dictionary indexer.
        // A target with no such record throws KeyNotFoundException.
        var playerData = chr.playerCharacterData.skillDatas[skillData.Type];
        chr.ChangeStatRawValue(CharacterPropertyType.Energy, -action.CostEnergy);
        var skill = SkillModel.Instance.GetSkillInfoByID(skillData.Type);
        int intrest = chr.GetCurrentValue((CharacterPropertyType)skill.RelateInrest);
        bool hasHateCharacteristic = false;
        if (chr.playerCharacterData.CharacteristicUnlockMap != null) {
            // Every characteristic key counts here, locked or unlocked, and the loop stops at the
            // first one that hates this skill.
            foreach (var keyValuePair in chr.playerCharacterData.CharacteristicUnlockMap) {
                if (CharacterModel.Instance.GetCharacteristic(keyValuePair.Key).HateSkill == skillData.Type) {
                    hasHateCharacteristic = true;
                    break;
                }
            }
        }

        int factor;
        if (hasHateCharacteristic) {
            factor = -50;
            msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_CompeteSkillHate))
                .Append("\n");
            msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_FavorReduce));
        }
        else {
            // The player wins when the target's level is no higher than the chosen skill's level.
            // For example, target 3 against skill 3 wins, and target 4 against skill 3 loses.
            if (playerData.Level <= skillData.Level) {
                // Uses the same favor formula as the IdleMan chat, but the interest comes from the
                // stat that the skill info names in RelateInrest.
                factor = action.BaseFavor + Mathf.CeilToInt(intrest * action.Factor * UnityEngine.Random.Range(0.8f, 1.2f));
                msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_CompeteSkillSuccess))
                    .Append("\n");
                msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_FavorIncrease));
            }
            else {
                factor = -50;
                msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_CompeteSkillFailed))
                    .Append("\n");
                msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_FavorReduce));
            }
        }

        // A single favor change covers all three outcomes, and VALUE below shows its absolute
        // size.
        chr.ChangeStatRawValue(CharacterPropertyType.Favor, factor);

        msg.ReplaceParam("PLAYER", character.GetName())
            .ReplaceParam("ENTITY", target.GetName())
            .ReplaceParam("School", SchoolModel.Instance.mUserData.SchoolName)
            .ReplaceParam("SKILL", skill.GetName())
            .ReplaceParam("VALUE", Mathf.Abs(factor).ToZstring())
            .ReplaceParam("SELF", Singleton<LocalizationManager>.Instance.GetSelfPoliteAppellation(chr))
            .ReplaceParam("RESPECT", Singleton<LocalizationManager>.Instance.GetRespectAppellation(chr, character));
        EventDispatcher.Broadcast(EventString.Map_AddMessage, "", msg.ToString());

        Util.RecycleStringBuiler(msg);
    }

    /// <summary>
    /// Handles a chosen gift. Triggers are tried first, then bounty submission and random quests
    /// for items, then IdleMan favor rules; any other entity refuses the gift. Money and items
    /// share the message and favor steps but fire different trigger arguments.
    /// </summary>
    private void OnGiveItem(int itemID, int amount, bool isMoney) {
        // An itemID of -1 with isMoney false means no item was chosen, so nothing happens.
        if (!isMoney && itemID == -1) return;

        var target = MapModel.Instance.InteractingEntity;
        // The target must still exist, be in the Normal state and share the player's position.
        // Otherwise only the missed-target message at the end appears.
        if (target != null && target.State == EntityState.Normal &&
            MapModel.Instance.IsPlayerPosition(target.LocationID, target.RegionID)) {
            var leader = CharacterModel.Instance.GetLeader();
            var trg = target.GetTarget<Character>();
            var targetName = target.GetName();
            string itemStr;
            if (!isMoney) {
                itemStr = SingletonMonoBehaviour<ItemModel>.Instance.GetItemNameWithUnitByDataID(itemID, amount);
            }
            else {
                var moneyInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(
                    SingletonMonoBehaviour<ItemModel>.Instance.mGameData.MoneyID);
                itemStr = SingletonMonoBehaviour<ItemModel>.Instance.GetItemNameWithUnitByInfo(moneyInfo, amount);
            }

            string text = Singleton<LocalizationManager>.Instance
                .Format(ConstText.GiveItemDesc, itemStr, targetName);
            EventDispatcher.Broadcast(EventString.Map_AddMessage, "", text);

            // The item record is looked up even for money, where itemID does not name a backpack
            // item. That value is used only in the item branches.
            var givedItem = SingletonMonoBehaviour<ItemModel>.Instance.GetItemDataByID(itemID);


            if (!isMoney) {
                Context context = ContextModel.Instance.GetContext();
                context.SetIntArg(ContextArgType.TriggerMapEntityEvent, (int)EntityEvent.Given);
                context.SetObjectArg(ContextArgType.TriggerMapEntity, target);
                context.SetObjectArg(ContextArgType.TriggerPlayer, leader);
                context.SetObjectArg(ContextArgType.ManipulatedItem, givedItem);
                context.SetIntArg(ContextArgType.ManipulatedItemAmount, amount);
                bool isAnyEntityEvent =
                    TriggerModel.Instance.TriggerEvent(CustomFunctionType.AnyEntityEvent, context);
                bool isSpecificEntityEvent =
                    TriggerModel.Instance.TriggerEvent(CustomFunctionType.SpecificEntityEvent, context);
                ContextModel.Instance.Recycle(context);

                // Each early return below skips the gift favor and the consumption at the end of
                // this method.
                if (isAnyEntityEvent || isSpecificEntityEvent) {
                    return;
                }

                //悬赏
                if (BountyModel.Instance.Submit(target, givedItem)) {
                    return;
                }

                //送东西给指定NPC随机任务
                if (RandomQuestModel.Instance.TryInteraction(RandomQuestInteractionType.Give, target.ID, givedItem)) {
                    return;
                }
            }
            else {
                Context context = ContextModel.Instance.GetContext();
                context.SetIntArg(ContextArgType.TriggerMapEntityEvent, (int)EntityEvent.Given);
                context.SetObjectArg(ContextArgType.TriggerMapEntity, target);
                context.SetObjectArg(ContextArgType.TriggerPlayer, leader);
                context.SetIntArg(ContextArgType.GivedMoney, amount);
                bool isAnyEntityEvent =
                    TriggerModel.Instance.TriggerEvent(CustomFunctionType.AnyEntityEvent, context);
                bool isSpecificEntityEvent =
                    TriggerModel.Instance.TriggerEvent(CustomFunctionType.SpecificEntityEvent, context);
                ContextModel.Instance.Recycle(context);

                if (isAnyEntityEvent || isSpecificEntityEvent) {
                    return;
                }
            }

            //赠礼
            var info = MapEntityModel.Instance.GetEntityInfo(target.InfoID);
            // Only IdleMan entities accept gifts for favor. Every other entity gives its nature's
            // refusal text, and nothing is consumed.
            if (info.CheckAttributes(EntityAttributes.IdleMan)) {
                bool success = false;
                int factor;
                StringBuilder msg = Util.GetStringBuilder();

                int value;
                if (!isMoney) {
                    value = givedItem.GetProperty(ItemProperty.Value);
                }
                else {
                    // For money the amount itself is the gift's value.
                    value = amount;
                }

                // Damaged items and gifts worth under 10 cost 250 favor and leave success false,
                // so the gift is kept.
                if ((!isMoney && givedItem.CheckDamaged()) || value < 10) {
                    factor = -250;
                    msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_LowValueGift))
                        .Append("\n");
                }
                else {
                    success = true;
                    bool like = false;
                    bool hate = false;
                    if (!isMoney && trg.playerCharacterData.CharacteristicUnlockMap != null) {
                        var itemInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(givedItem.InfoID);
                        foreach (var keyValuePair in trg.playerCharacterData.CharacteristicUnlockMap) {
                            Characteristic characteristic =
                                SingletonMonoBehaviour<CharacterModel>.Instance.GetCharacteristic(keyValuePair.Key);
                            // Like and hate are matched on the item's sub type across every
                            // characteristic key, locked or not. If both match, like wins below.
                            if (characteristic.FavorItemType == itemInfo.SubType) {
                                like = true;
                            }

                            if (characteristic.HateItemType == itemInfo.SubType) {
                                hate = true;
                            }
                        }
                    }

                    // Integer division: a value of 55 gives 5, which becomes 10 if liked or 2 if
                    // hated. A hated gift worth 10 to 19 gives 1/2 = 0, so favor stays the same
                    // and no favor line is added.
                    factor = value / 10;
                    if (like) {
                        factor *= 2;
                        msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_LikeGift))
                            .Append("\n");
                    }
                    else if (hate) {
                        factor /= 2;
                        msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_HateGift))
                            .Append("\n");
                    }
                    else {
                        msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_NormalGift))
                            .Append("\n");
                    }
                }

                if (factor > 0) {
                    msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_FavorIncrease));
                    trg.ChangeStatRawValue(CharacterPropertyType.Favor, factor);
                }
                else if (factor < 0) {
                    msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.IdleMan_FavorReduce));
                    trg.ChangeStatRawValue(CharacterPropertyType.Favor, factor);
                }

                msg.ReplaceParam("ENTITY", trg.GetName())
                    .ReplaceParam("RESPECT", Singleton<LocalizationManager>.Instance.GetRespectAppellation(trg, leader))
                    .ReplaceParam("SELF", Singleton<LocalizationManager>.Instance.GetSelfPoliteAppellation(trg))
                    .ReplaceParam("School", SchoolModel.Instance.mUserData.SchoolName)
                    .ReplaceParam("VALUE", Mathf.Abs(factor).ToZstring());

                EventDispatcher.Broadcast(EventString.Map_AddMessage, "", msg.ToString());

                Util.RecycleStringBuiler(msg);
                // Only a gift that passed the value check is removed from the backpack or purse.
                if (success) {
                    if (!isMoney) {
                        SingletonMonoBehaviour<ItemModel>.Instance.ConsumeBackpackItemByDataID(itemID, amount, true);
                    }
                    else {
                        SingletonMonoBehaviour<ItemModel>.Instance.AddMoney(-amount);
                    }
                }
            }
            else {
                using (Zstring.Block()) {
                    var charNature = CharacterModel.Instance.GetCharacterNature(trg.GetNature());
                    Zstring rejectText = Singleton<LocalizationManager>.Instance.GetText(charNature.RejectItemID);
                    rejectText = rejectText.ReplaceParam("ENTITY", targetName)
                        .ReplaceParam("SELFRUDE", Singleton<LocalizationManager>.Instance.GetSelfRudeAppellation(trg))
                        .ReplaceParam("SELF", Singleton<LocalizationManager>.Instance.GetSelfPoliteAppellation(trg));
                    EventDispatcher.Broadcast(EventString.Map_AddMessage, EventString.SystemNotifyColor, rejectText.ToString());
                }
            }
        }
        else {
            string text = Singleton<LocalizationManager>.Instance.GetText(ConstText.GivingTargetMissed);
            EventDispatcher.Broadcast(EventString.Map_AddMessage, "", text);
        }
    }

    /// <summary>
    /// Picks up the amount chosen in the panel from the entity that is interacting now.
    /// </summary>
    private void OnItemPicked(int amount) {
        MapModel.Instance.InteractingEntity.PickedUp(amount);
    }

    private void OnRideConfirm(string locationID, string regionID) {
        MapModel.Instance.TransferByCart(locationID, regionID);
    }

    /// <summary>
    /// Starts a theft after the player picks an item. The triggers receive the leader as player,
    /// not the thief. Every dispatched member loses 3 moral, the Stealing state is set, and the
    /// outcome waits for a timer unless the target is comatose.
    /// </summary>
    private void OnStealConfirm(Character thief, string entityID, ItemData itemData, float successRate) {
        var leader = CharacterModel.Instance.GetLeader();
        // The target is looked up again by the ID the panel passed in, not taken from
        // InteractingEntity.
        var targetEntity = MapEntityModel.Instance.GetEntityData(entityID);

        Context context = ContextModel.Instance.GetContext();
        context.SetIntArg(ContextArgType.TriggerMapEntityEvent, (int)EntityEvent.Steal);
        context.SetObjectArg(ContextArgType.TriggerMapEntity, targetEntity);
        context.SetObjectArg(ContextArgType.TriggerPlayer, leader);
        bool isAnyEntityEvent =
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.AnyEntityEvent, context);
        bool isSpecificEntityEvent =
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.SpecificEntityEvent, context);
        ContextModel.Instance.Recycle(context);

        if (!isAnyEntityEvent && !isSpecificEntityEvent) {
            var builder = Util.GetStringBuilder();
            if (thief.ID == CharacterModel.Instance.mUserData.LeaderChrID) {
                builder.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.StartStealing[0]));
            }
            else {
                builder.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.StartStealing[1]))
                    .ReplaceParam("PLAYER", thief.GetName());
            }

            builder.ReplaceParam("ENTITY", MapModel.Instance.InteractingEntity.GetName());
            EventDispatcher.Broadcast(EventString.Map_AddMessage, "#00ffff",
                builder.ToString());
            Util.RecycleStringBuiler(builder);

            // The moral loss applies to every dispatched party member, not only the thief.
            foreach (var chrID in MapModel.Instance.mUserData.DispatchedChrIDList) {
                CharacterModel.Instance.GetChrByID(chrID).ChangeStatRawValue(CharacterPropertyType.Moral, -3);
            }

            using (Zstring.Block()) {
                Zstring moralText = Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.ReduceMoral), 3);
                EventDispatcher.Broadcast(EventString.Map_AddMessage, "",
                    moralText.ToString());
            }

            // OnStealComplete removes this state and then goes ahead only if the player is idle
            // again.
            MapModel.Instance.AddState(MapPlayerState.Stealing);

            // An awake target delays the outcome through a timer that calls OnStealComplete with
            // the same arguments. A comatose one resolves at once.
            if (targetEntity.State != EntityState.Comatose) {
                TimerManager.Instance.NewTimer(0f, 3f, true,
                    () => OnStealComplete(thief, entityID, itemData, successRate));
            }
            else {
                OnStealComplete(thief, entityID, itemData, successRate);
            }
        }
    }

    private void OnBetConfirm(int betType, int stake) {
        // Places the bet only when the money covers the stake; having exactly the stake is enough.
        if (ItemModel.Instance.GetMoney() >= stake) {
            GambleModel.Instance.Bet(MapModel.Instance.InteractingEntity.ID,
                CharacterModel.Instance.mUserData.LeaderChrID, betType, stake);
        }
        else {
            string text = Singleton<LocalizationManager>.Instance.Format(ConstText.NotEnoughMoneyAtTravel,
                ItemModel.Instance.GetMoneyName());
            EventDispatcher.Broadcast(EventString.Map_AddMessage, EventString.SystemNotifyColor, text);
        }
    }

    /// <summary>
    /// Places an item or money into the interacting entity's backpack after the same target checks
    /// as giving. The triggers fire, but their results do not stop the move.
    /// </summary>
    private void OnPutIn(int itemID, int amount, bool isMoney) {
        var target = MapModel.Instance.InteractingEntity;
        if (target != null && target.State == EntityState.Normal &&
            MapModel.Instance.IsPlayerPosition(target.LocationID, target.RegionID)) {
            ItemData itemData;
            var leader = CharacterModel.Instance.GetLeader();
            var targetName = target.GetName();
            string itemStr;
            if (!isMoney) {
                itemStr = SingletonMonoBehaviour<ItemModel>.Instance.GetItemNameWithUnitByDataID(itemID, amount);
                // Items are taken from the player's own data. Money has no data record, so the
                // other branch creates a money item for the amount and uses its first entry.
                itemData = SingletonMonoBehaviour<ItemModel>.Instance.GetItemDataByID(itemID);
            }
            else {
                var info = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(
                    SingletonMonoBehaviour<ItemModel>.Instance.mGameData.MoneyID);
                itemStr = SingletonMonoBehaviour<ItemModel>.Instance.GetItemNameWithUnitByInfo(info, amount);

                using var block = ListPool<ItemData>.Block(out var itemList);
                SingletonMonoBehaviour<ItemModel>.Instance.GenerateItemDataFromInfo(
                    SingletonMonoBehaviour<ItemModel>.Instance.mGameData.MoneyID, itemList, amount);
                itemData = itemList[0];
            }

            string text = Singleton<LocalizationManager>.Instance
                .Format(ConstText.PutInItemDesc, itemStr, targetName);
            EventDispatcher.Broadcast(EventString.Map_AddMessage, "", text);

            Context context = ContextModel.Instance.GetContext();
            context.SetIntArg(ContextArgType.TriggerMapEntityEvent, (int)EntityEvent.PutIn);
            context.SetObjectArg(ContextArgType.TriggerMapEntity, target);
            context.SetObjectArg(ContextArgType.TriggerPlayer, leader);
            context.SetObjectArg(ContextArgType.ManipulatedItem, itemData);
            context.SetIntArg(ContextArgType.ManipulatedItemAmount, amount);
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.AnyEntityEvent, context);
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.SpecificEntityEvent, context);
            ContextModel.Instance.Recycle(context);

            if (!isMoney) {
                var destList = target.GetBackpackList();
                // An entity without a backpack list gets nothing moved, although the put-in
                // message has already been broadcast.
                if (destList != null) {
                    var backpackType = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(
                        itemData.InfoID).Type;
                    // The source list is the player's backpack for the item's type, which the item
                    // info supplies.
                    var sourceList = SingletonMonoBehaviour<ItemModel>.Instance.mUserData.BackpackDict[backpackType];
                    SingletonMonoBehaviour<ItemModel>.Instance.MoveItem(itemData, amount, sourceList, destList);
                }
            }
            else {
                // Money moves from an empty pooled source list, so only the destination receives
                // an entry; the amount leaves the player's purse.
                using (ListPool<int>.Block(out var sourceList)) {
                    var destList = target.GetBackpackList();
                    if (destList != null) {
                        SingletonMonoBehaviour<ItemModel>.Instance.MoveItem(itemData, amount, sourceList, destList);
                        SingletonMonoBehaviour<ItemModel>.Instance.AddMoney(-amount);
                    }
                }
            }
        }
        else {
            string text = Singleton<LocalizationManager>.Instance.GetText(ConstText.PutInTargetMissed);
            EventDispatcher.Broadcast(EventString.Map_AddMessage, "", text);
        }
    }

    /// <summary>
    /// Echoes the player's reply text, passes it to the triggers as TriggerReply, and shows a
    /// do-nothing response when no trigger handles it.
    /// </summary>
    private void OnReply(string reply) {
        var entity = MapModel.Instance.InteractingEntity;
        var leader = CharacterModel.Instance.GetLeader();
        string entityName = entity.GetName();
        string text = Singleton<LocalizationManager>.Instance
            .Format(ConstText.ReplyDesc, entityName, reply);
        EventDispatcher.Broadcast(EventString.Map_AddMessage, "", text);

        Context context = ContextModel.Instance.GetContext();
        context.SetIntArg(ContextArgType.TriggerMapEntityEvent, (int)EntityEvent.Reply);
        context.SetObjectArg(ContextArgType.TriggerMapEntity, entity);
        context.SetObjectArg(ContextArgType.TriggerPlayer, leader);
        context.SetObjectArg(ContextArgType.TriggerReply, reply);
        bool isAnyEntityEvent =
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.AnyEntityEvent, context);
        bool isSpecificEntityEvent =
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.SpecificEntityEvent, context);
        ContextModel.Instance.Recycle(context);

        if (!isAnyEntityEvent && !isSpecificEntityEvent) {
            StringBuilder replyText = Util.GetStringBuilder();
            // Characters and other entities get different no-reaction texts.
            if (entity is CharacterEntity) {
                replyText.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.ReplyChrNothingDesc));
            }
            else {
                replyText.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.ReplyEnvObjNothingDesc));
            }

            replyText.ReplaceParam("ENTITY", entityName);
            EventDispatcher.Broadcast(EventString.Map_AddMessage, "", replyText.ToString());
            Util.RecycleStringBuiler(replyText);
        }
    }

    /// <summary>
    /// Echoes the player's question, passes it to the triggers as TriggerAsk, and gives one random
    /// no-answer line when no trigger handles it.
    /// </summary>
    private void OnAsk(string ask) {
        var entity = MapModel.Instance.InteractingEntity;
        var leader = CharacterModel.Instance.GetLeader();
        string entityName = entity.GetName();
        string text = Singleton<LocalizationManager>.Instance
            .Format(ConstText.AskDesc, entityName, ask);
        EventDispatcher.Broadcast(EventString.Map_AddMessage, "", text);

        Context context = ContextModel.Instance.GetContext();
        context.SetIntArg(ContextArgType.TriggerMapEntityEvent, (int)EntityEvent.Ask);
        context.SetObjectArg(ContextArgType.TriggerMapEntity, entity);
        context.SetObjectArg(ContextArgType.TriggerPlayer, leader);
        context.SetObjectArg(ContextArgType.TriggerAsk, ask);
        bool isAnyEntityEvent =
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.AnyEntityEvent, context);
        bool isSpecificEntityEvent =
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.SpecificEntityEvent, context);
        ContextModel.Instance.Recycle(context);

        if (!isAnyEntityEvent && !isSpecificEntityEvent) {
            StringBuilder replyText = Util.GetStringBuilder();
            var idx = UnityEngine.Random.Range(0, ConstText.NoAnswerTextForAsk.Length);
            int tagID = ConstText.NoAnswerTextForAsk[idx];
            replyText.Append(Singleton<LocalizationManager>.Instance.GetText(tagID));

            replyText.ReplaceParam("ENTITY", entityName);
            EventDispatcher.Broadcast(EventString.Map_AddMessage, "", replyText.ToString());
            Util.RecycleStringBuiler(replyText);
        }
    }

    /// <summary>
    /// Settles a theft. The Stealing state is removed first, and nothing happens unless the player
    /// is then idle. A target that is gone, moved, hidden or dead is reported as missed. Otherwise
    /// a roll against successRate decides between taking the item and being caught.
    /// </summary>
    private void OnStealComplete(Character thief, string targetEntityID, ItemData stealItem, float successRate) {
        MapModel.Instance.RemoveState(MapPlayerState.Stealing);
        // Any other state still active after the removal cancels the outcome with no message.
        if (MapModel.Instance.CurrentState != MapPlayerState.Idle) return;

        var targetEntity = MapEntityModel.Instance.GetEntityData(targetEntityID);
        if (targetEntity != null && MapModel.Instance.IsPlayerPosition(targetEntity.LocationID,
                targetEntity.RegionID)) {
            if (targetEntity.State == EntityState.Hide || targetEntity.State == EntityState.Dead) {
                EventDispatcher.Broadcast(EventString.Map_AddMessage, "",
                    Singleton<LocalizationManager>.Instance.GetText(ConstText.StealingTargetMissed));
            }
            else if (UnityEngine.Random.value <= successRate) {
                using (Zstring.Block()) {
                    ((CharacterEntity)targetEntity).BackPackList.Remove(stealItem.ID);
                }

                // The whole stack of the chosen item is taken.
                int amount = stealItem.Amount;
                var itemStr = SingletonMonoBehaviour<ItemModel>.Instance
                    .GetItemNameWithUnitByDataID(stealItem.ID, amount);
                var msg = Util.GetStringBuilder();
                msg.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.SucceedStealing))
                    .ReplaceParam("ItemWithUnit", itemStr);
                EventDispatcher.Broadcast(EventString.Map_AddMessage, "", msg.ToString());
                Util.RecycleStringBuiler(msg);

                bool addSuccess =
                    SingletonMonoBehaviour<ItemModel>.Instance.TryAddBackpackItem(stealItem, amount, true);
                // If the player's backpack cannot hold the item, it is turned into map entities
                // under its existing ID and placed at the target's location.
                if (!addSuccess) {
                    using var block = ListPool<MapEntityData>.Block(out var mapEntityDataList);
                    MapEntityModel.Instance.CreateEntityData(stealItem.InfoID, amount, mapEntityDataList, stealItem.ID);
                    for (int i = 0; i < mapEntityDataList.Count; i++) {
                        MapModel.Instance.MoveEntity(targetEntity.LocationID, targetEntity.RegionID, mapEntityDataList[i]);
                    }

                    if (thief.ID == CharacterModel.Instance.mUserData.LeaderChrID) {
                        string text = Singleton<LocalizationManager>.Instance.GetText(
                            ConstText.FailedStealingForOverload[0]);
                        EventDispatcher.Broadcast(EventString.Map_AddMessage, "", text);
                    }
                    else {
                        string text = Singleton<LocalizationManager>.Instance.GetText(
                            ConstText.FailedStealingForOverload[1]);
                        text = text.ReplaceParam("PLAYER", thief.GetName());
                        EventDispatcher.Broadcast(EventString.Map_AddMessage, "", text);
                    }
                }
            }
            else {
                var itemName = stealItem.GetName();
                if (thief.ID == CharacterModel.Instance.mUserData.LeaderChrID) {
                    string text = Singleton<LocalizationManager>.Instance.GetText(ConstText.FailedStealing[0]);
                    EventDispatcher.Broadcast(EventString.Map_AddMessage, EventString.FirstLevelAlertColor, text);
                }
                else {
                    string text = Singleton<LocalizationManager>.Instance.GetText(ConstText.FailedStealing[1]);
                    text = text.ReplaceParam("PLAYER", thief.GetName());
                    EventDispatcher.Broadcast(EventString.Map_AddMessage, EventString.FirstLevelAlertColor, text);
                }

                // A caught thief raises the criminal value by the target alliance's amount, when
                // that amount is positive.
                var allianceInfo = AllianceModel.Instance.GetAllianceInfo(
                    targetEntity.GetTarget<Character>().AllianceID);
                if (allianceInfo.GainCriminalValue > 0) {
                    CriminalModel.Instance.AddCriminalValue(allianceInfo.GainCriminalValue);
                }

                StringBuilder builder = Util.GetStringBuilder();
                if (thief.ID == CharacterModel.Instance.mUserData.LeaderChrID) {
                    builder.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.DiscoverStealing[0]));
                }
                else {
                    builder.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.DiscoverStealing[1]));
                    builder.ReplaceParam("PLAYER", thief.GetName());
                }

                builder.ReplaceParam("ENTITY", targetEntity.GetName())
                    .ReplaceParam("ITEM", itemName)
                    .ReplaceParam("RUDE",
                        Singleton<LocalizationManager>.Instance.GetRudeAppellation(targetEntity.GetTarget<Character>(),
                            thief));
                EventDispatcher.Broadcast(EventString.Map_AddMessage, "#ffff00",
                    builder.ToString());

                // The target retaliates after the discovery message is broadcast.
                targetEntity.AttemptToKillPlayer();

                // Being caught stealing from the current challenger also records a rumor and costs
                // the school 50 prestige.
                if (ChallengeModel.Instance.GetChallengerID().Equals(targetEntity.ID)) {
                    builder.Clear();
                    builder.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.StealChallenger));
                    builder.ReplaceParam("PLAYER", thief.GetName())
                        .ReplaceParam("School", SchoolModel.Instance.mUserData.SchoolName)
                        .ReplaceParam("ENTITY", targetEntity.GetName());
                    RecordModel.Instance.AddRecord(RecordType.Rumor, builder.ToString());
                    SchoolModel.Instance.ChangePrestige(-50);
                }

                Util.RecycleStringBuiler(builder);
            }
        }
        else {
            EventDispatcher.Broadcast(EventString.Map_AddMessage, "",
                Singleton<LocalizationManager>.Instance.GetText(ConstText.StealingTargetMissed));
        }
    }

    /// <summary>
    /// Looks up the localization key for the integer type in the loaded game data. It needs
    /// LoadGameData to have succeeded, and an unknown type throws KeyNotFoundException.
    /// </summary>
    public string GetGeneralInteractionName(int type) {
        return Singleton<LocalizationManager>.Instance.GetText(mGameData.InteractionNameMap[type]);
    }

    /// <summary>
    /// Runs the handler Init bound for this type. A type with no method of the same name has no
    /// entry and throws.
    /// </summary>
    public void GeneralInteraction(int type) {
        handlerMap[type]();
    }

    public void SaveByEditor() {
        // Writes the main interaction table back to disk under the model's name.
        Singleton<DataManager>.Instance.Save(mName, mGameData, DataType.Game);
    }

    /// <summary>
    /// Renames a special interaction. It returns false and logs if targetID is already cached.
    /// Otherwise it re-keys the cache, deletes the old directory, saves under the new ID, and
    /// rewrites references to srcID in entity and environment-object infos.
    /// </summary>
    public bool SetMapInteractionID(string srcID, string targetID) {
        // srcID must resolve to a record, because its ID is written below without a null check.
        SpecialInteraction special = GetSpecialInteraction(srcID);
        if (mSpecialInteractionMap.ContainsKey(targetID) == false) {
            special.ID = targetID;
            mSpecialInteractionMap.Remove(srcID);
            mSpecialInteractionMap.Add(targetID, special);
            // The old directory is deleted before the new file is written, so only the new path
            // remains on disk.
            Singleton<DataManager>.Instance.DeleteDir(InteractionPath + srcID, DataType.Game);
            SaveSpecialInteracion(targetID);
            //地图里包含交互的也要改
            bool save;
            foreach (var keyValuePair in MapEntityModel.Instance.GetALLMapEntityInfoMap()) {
                var ID = keyValuePair.Key;
                var info = keyValuePair.Value;
                save = false;
                if (info.SpecialInteractions != null) {
                    // IndexOf replaces only the first occurrence of srcID in each list. Only infos
                    // that actually changed are saved.
                    var index = info.SpecialInteractions.IndexOf(srcID);
                    if (index >= 0) {
                        info.SpecialInteractions[index] = targetID;
                        save = true;
                    }
                }

                if (save) {
                    MapEntityModel.Instance.SaveEntityInfo(info);
                }
            }

            foreach (var keyValuePair in EnvironmentObjModel.Instance.GetAllEnvObjInfoMap()) {
                var ID = keyValuePair.Key;
                var info = keyValuePair.Value;
                save = false;
                // Environment objects keep separate lists for the on state and the off state, and
                // a change in either one causes the info to be saved.
                if (info.OnSpecialInteractions != null) {
                    var index = info.OnSpecialInteractions.IndexOf(srcID);
                    if (index >= 0) {
                        info.OnSpecialInteractions[index] = targetID;
                        save = true;
                    }
                }

                if (info.OffSpecialInteractions != null) {
                    var index = info.OffSpecialInteractions.IndexOf(srcID);
                    if (index >= 0) {
                        info.OffSpecialInteractions[index] = targetID;
                        save = true;
                    }
                }

                if (save) {
                    EnvironmentObjModel.Instance.SaveEnvObjInfo(ID);
                }
            }

            return true;
        }
        else {
            Debug.Log("交互[" + targetID + "]已存在");
        }

        return false;
    }
}
