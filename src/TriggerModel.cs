/*
 * Manages the game's triggers: static triggers loaded one per directory from game data, and
 * per-save state (switch flags, variables and dynamic trigger instances) loaded from user data.
 * Init subscribes to the load and save events. LoadGameData fills mTriggerMap, and LoadUserData
 * must come after it, because it rebuilds the event registrations from the switch flags of the
 * triggers already loaded. Each trigger event becomes a bracketed string key, built once from the
 * event's configured arguments (GenerateRegisterEventKey) and once from the runtime Context
 * (GenerateTriggerEventKey). TriggerEvent matches the two keys by exact string equality, checks
 * conditions and then runs actions. AddTriggerFunction must run before TriggerEvent can find a
 * match, since it creates the per-type filter map. The rest of the class handles editor work:
 * creating, copying, renaming, bulk-editing, saving and deleting triggers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Singleton model; its Instance is the target that AddTriggerFunction binds its filter delegates
/// to.
/// </summary>
public class TriggerModel : ModelBase<TriggerModel>{
    /// <summary>
    /// Each trigger is stored at TriggerPath + ID + "/" + ID, and LoadGameData treats every
    /// directory name under this path as a trigger ID.
    /// </summary>
    public string TriggerPath = "Trigger/";
    public string CatalogPath = "Trigger/Catalog/";
    private ILogService mLogService;
    /// <summary>
    /// Game-wide data. GetVariableName reads variable names from it, and SaveByEditor writes it
    /// back.
    /// </summary>
    public TriggerGameData mGameData;
    /// <summary>
    /// Per-save data: switch flags keyed by trigger ID, variable values, dynamic triggers and the
    /// counter for the next dynamic trigger ID. Save writes it.
    /// </summary>
    public TriggerUserData mUserData;
    /// <summary>
    /// Loaded triggers keyed by ID. It is filled at load time, lazily by GetTrigger, and by the
    /// editor methods; removals only take effect on disk at SaveByEditor.
    /// </summary>
    private Dictionary<string, Trigger> mTriggerMap;
    /// <summary>
    /// Event key, then dynamic trigger ID, then indices into that dynamic trigger's mEvents that
    /// produced the key. It mirrors mRegisteredTriggerMap for dynamic triggers.
    /// </summary>
    public Dictionary<string, Dictionary<int, List<int>>> mRegistedDynamicMap;
    //tab统计的已注册触发器数量 内存数据 Event,TriggerId,EventIndex的List
    private Dictionary<string, Dictionary<string, List<int>>> mRegisteredTriggerMap;
    /// <summary>
    /// Maps an event's CustomFunctionType (as int) to a private filter method that decides whether
    /// a registered event really fires for a context beyond the key match. It stays null until
    /// AddTriggerFunction runs.
    /// </summary>
    private Dictionary<int, Func<CustomFunction, Context, bool>> mEventFuncMap;
    /// <summary>
    /// Pending registration changes: trigger ID mapped to the state it should be registered in. An
    /// entry exists only while the requested state differs from the one last applied.
    /// </summary>
    private Dictionary<String, bool> SwitchedTriggerMap = new Dictionary<string, bool>();

    /// <summary>
    /// Resets the in-memory maps and subscribes to the data events. It does not create
    /// mEventFuncMap; AddTriggerFunction does that.
    /// </summary>
    public void Init(ILogService logService){
        base.Init();
        mLogService = logService;
        mName = "Trigger";
        mTriggerMap = new Dictionary<string, Trigger>();
        mRegisteredTriggerMap = new Dictionary<string, Dictionary<string, List<int>>>();
        mRegistedDynamicMap = new Dictionary<string, Dictionary<int, List<int>>>();
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
    }

    /// <summary>
    /// Loads the game-wide data, then loads every trigger found as a subdirectory of TriggerPath.
    /// If the game data is missing, it logs an error and loads no triggers.
    /// </summary>
    public void LoadGameData(){
        mGameData = DataManager.Instance.Load<TriggerGameData>(mName, DataType.Game, -1);
        if (mGameData == null){
            mLogService.LogError(mName + "Model 游戏数据加载失败");
            return;
        }

        // Pooled list, filled by GetAllDirName and handed back to the pool once every trigger is
        // loaded.
        List<string> tmpDirNameList = ListPool<string>.Get();
        DataManager.Instance.GetAllDirName(ref tmpDirNameList, TriggerPath, DataType.Game, -1);
        for (int i = 0; i < tmpDirNameList.Count; i++) {
            string dirName = tmpDirNameList[i];
            LoadTriggerByID(dirName);
        }
        ListPool<string>.Recycle(tmpDirNameList);
    }

    /// <summary>
    /// Rebuilds all runtime registrations for save slot index. Both registration maps are cleared
    /// first, so entries from the previously loaded save do not carry over.
    /// </summary>
    public void LoadUserData(int index){
        mRegisteredTriggerMap.Clear();
        mRegistedDynamicMap.Clear();
        mUserData = DataManager.Instance.Load<TriggerUserData>(mName, DataType.User, index);
        if (mUserData == null){
            // No save in this slot yields empty maps and a dynamic ID counter of 0.
            mUserData = new TriggerUserData{
                TriggerSwitchMap = new Dictionary<string, bool>(),
                VariableMap = new Dictionary<int, int>(),
                DynamicTriggerMap = new Dictionary<int, DynamicTrigger>(),
                NextDynamicTriggerID = 0
            };
        }

        // tmpDict starts with every saved switch key, and each key belonging to a loaded trigger
        // is removed from it, so only keys of triggers that no longer exist remain and get pruned
        // below. Example: saved {A:false, B:true} with triggers A and C loaded gives A kept false
        // and unregistered, C added with its own Enable flag, and B deleted.
        using (DictionaryPool<string, bool>.Block(out Dictionary<string, bool> tmpDict)){
            foreach (var item in mUserData.TriggerSwitchMap) {
                tmpDict[item.Key] = true;
            }
            foreach (var item in mTriggerMap) {
                tmpDict.Remove(item.Key);
                // A trigger with no saved flag takes its default Enable value, and that value is
                // written into the save so TriggerEvent's indexer lookup finds it.
                if (!mUserData.TriggerSwitchMap.TryGetValue(item.Key, out bool enable)) {
                    enable = item.Value.Enable;
                    mUserData.TriggerSwitchMap[item.Key] = item.Value.Enable;
                }
                if (enable) {
                    RegisterEvent(item.Value);
                }
            }
            foreach (var item in tmpDict) {
                mUserData.TriggerSwitchMap.Remove(item.Key);
            }
        }
        // Dynamic triggers register from their stored mRegistedEventKey list; keys are not
        // recomputed here.
        foreach (var item in mUserData.DynamicTriggerMap) {
            DynamicTrigger dynamicTrigger = item.Value;
            RegisterDynamicTrigger(dynamicTrigger);
        }
    }

    /// <summary>
    /// Builds mEventFuncMap from every function name that FunctionModel lists with return type
    /// "TriggerEvent". Each name is looked up as a non-public instance method of TriggerModel
    /// (TimeEvent is one) and bound to Instance. Names without such a method get no filter, so
    /// events of that type match on the key alone. Calling it again replaces the whole map, so a
    /// repeat call does not hit duplicate-key errors from Add.
    /// </summary>
    public void AddTriggerFunction(){
        mEventFuncMap = new Dictionary<int, Func<CustomFunction, Context, bool>>();
        var triggerModel = typeof(TriggerModel);
        var triggerEventList = FunctionModel.Instance.GetFuncListByReturnType("TriggerEvent");
        foreach (var funcName in triggerEventList) {
            //遍历方法查找功能对应的支持方法
            var method = triggerModel.GetMethod(funcName, BindingFlags.NonPublic | BindingFlags.Instance);
            Enum.TryParse(funcName, out CustomFunctionType type);
            if (method != null) {
                // CreateDelegate throws if the method's signature is not (CustomFunction, Context)
                // returning bool, and Add throws if two names parse to the same type.
                mEventFuncMap.Add((int)type, (Func<CustomFunction, Context,bool>)Delegate.CreateDelegate(typeof(Func<CustomFunction, Context, bool>),
                                                                     TriggerModel.Instance, method));
            }
        }
    }
 
    /// <summary>
    /// Saves user data only. Trigger definitions and game data are written by SaveByEditor.
    /// </summary>
    public void Save(int index){
        DataManager.Instance.Save(mName, mUserData, DataType.User, index);
    }
 
    /// <summary>
    /// Returns the cached trigger, or tries to load it from disk. Null or empty IDs return null,
    /// and an ID with no data on disk returns null without being cached.
    /// </summary>
    public Trigger GetTrigger(string triggerID){
        if (!String.IsNullOrEmpty(triggerID)){
            if (!mTriggerMap.TryGetValue(triggerID, out Trigger trigger)){
                trigger = LoadTriggerByID(triggerID);
            }

            return trigger;
        }

        return null;
    }

    /// <summary>
    /// Picks the smallest i for which "New" + i is free and reuses i in the display name. Example:
    /// with New0 and New1 taken, it returns New2, named with suffix 2. The trigger exists only in
    /// memory until SaveByEditor.
    /// </summary>
    public Trigger CreateTrigger() {
        int i = 0;
        string id = "New" + i;
        while (mTriggerMap.ContainsKey(id)) {
            i++;
            id = "New" + i;
        }

        string name = "未命名触发器" + i;
        Trigger trigger = new Trigger() {
            ID = id,
            Enable = true,
            mEvents = new List<CustomFunction>(),
            mConditions = new List<CustomFunction>(),
            mActions = new List<CustomFunction>(),
            TriggerName = name,
            Comment = string.Empty
        };
        var languageData = new LanguageData {
            ID = id,
            Type = (int) LocalizationType.Trigger,
            Map = new Dictionary<string, string>(),
            ChildMap = new Dictionary<string, LanguageData>()
        };
        trigger.SetLanguageData(languageData);
        mTriggerMap[id] = trigger;
        return trigger;
    }
 
    /// <summary>
    /// Returns null if targetID is already taken. Otherwise the copy gets targetID as both its ID
    /// and its language data ID. triggerID must already be in mTriggerMap, or the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public Trigger CopyTrigger(string triggerID, string targetID) {
        if (!mTriggerMap.ContainsKey(targetID)) {
            Trigger trigger = mTriggerMap[triggerID].CloneObject(true);
            int i = 0;
            string id = targetID;
            while (mTriggerMap.ContainsKey(id)) {
                i++;
                id = "New" + i;
            }
            trigger.ID = id;
            trigger.GetLanguageData().ID = id;

            mTriggerMap[id] = trigger;
            return trigger;
        }

        return null;
    }

    /// <summary>
    /// Example: ID "Intro" loads from "Trigger/Intro/Intro". A successful load attaches the
    /// trigger's localization data and caches it; a failed load returns null and leaves the map
    /// untouched.
    /// </summary>
    public Trigger LoadTriggerByID(string ID){
        var path = TriggerPath + ID + "/" + ID;
        var trigger = DataManager.Instance.Load<Trigger>(path, DataType.Game, -1);
        if (trigger != null){
            var languageData = LocalizationManager.Instance.GetLanguageData(LocalizationType.Trigger, ID);
            trigger.SetLanguageData(languageData);
            mTriggerMap[ID] = trigger;
        }

        return trigger;
    }
    /// <summary>
    /// Returns the live dictionary, not a copy; ReplaceTriggerProperty iterates it directly.
    /// </summary>
    public Dictionary<string, Trigger> GetAllTriggers() {
        return mTriggerMap;
    }
    /// <summary>
    /// Returns null when no dynamic trigger has this ID.
    /// </summary>
    public DynamicTrigger GetDynamicTrigger(int ID) {
        mUserData.DynamicTriggerMap.TryGetValue(ID, out var dyanmicTrigger);
        return dyanmicTrigger;
    }
 
    /// <summary>
    /// Throws if the key has never been loaded into TriggerSwitchMap. Registration is not changed
    /// here; it is deferred to the end of the next TriggerEvent. Switching a trigger and switching
    /// it back before then cancels the pending request.
    /// </summary>
    public void SetTriggerState(string key, bool enable){
        bool oldState = mUserData.TriggerSwitchMap[key];
        mUserData.TriggerSwitchMap[key] = enable;
        // Example: an enabled trigger set to false queues {key:false}. Setting it back to true
        // before the next TriggerEvent finds that entry, and Remove returns true, so nothing is
        // queued.
        if (oldState != enable) {
            if (!SwitchedTriggerMap.Remove(key)) {
                SwitchedTriggerMap[key] = enable;
            }
        }
    }
    /// <summary>
    /// Variables never set read as 0.
    /// </summary>
    public int GetVariableValue(int variableID) {
        mUserData.VariableMap.TryGetValue(variableID, out int v);
        return v;
    }
 
    public void SetVariableValue(int variableID, int value){
        mUserData.VariableMap[variableID] = value;
    }
    /// <summary>
    /// Variable names are keyed by the decimal string of the ID; an undefined ID returns null.
    /// </summary>
    public string GetVariableName(int variableID) {
        mGameData.DefinedVariableMap.TryGetValue(variableID.ToString(), out string variableName);
        return variableName;
    }
 
    /// <summary>
    /// Adds one entry per event of the trigger: its key, then the trigger ID, then the event's
    /// index in mEvents. Example: events with keys [K1, K2, K1] produce K1 → {ID:[0,2]} and K2 →
    /// {ID:[1]}. Registering an already registered trigger appends the indices again, so
    /// TriggerEvent would count each match twice. LoadUserData clears first, and SetTriggerID
    /// unregisters first.
    /// </summary>
    public void RegisterEvent(Trigger trigger){
        int eventIndex = 0;
        foreach (CustomFunction triggerEvent in trigger.mEvents) {
            string eventName = GenerateRegisterEventKey(triggerEvent);
            if (!mRegisteredTriggerMap.TryGetValue(eventName, out Dictionary<string, List<int>> registeredTriggerMap)) {
                registeredTriggerMap = new Dictionary<string, List<int>>();
                mRegisteredTriggerMap[eventName] = registeredTriggerMap;
            }
            if (!registeredTriggerMap.TryGetValue(trigger.ID, out List<int> eventIndexList)) {
                eventIndexList = new List<int>();
                registeredTriggerMap[trigger.ID] = eventIndexList;
            }
            eventIndexList.Add(eventIndex++);
        }
    }
 
    /// <summary>
    /// Removes the trigger's whole index list under each key and drops key buckets left empty. The
    /// keys are recomputed from the events' current arguments, so this must run before those
    /// arguments change, or entries under the old keys stay.
    /// </summary>
    public void UnRegisterEvent(Trigger trigger){
        foreach (CustomFunction triggerEvent in trigger.mEvents) {
            string eventName = GenerateRegisterEventKey(triggerEvent);
            if (mRegisteredTriggerMap.TryGetValue(eventName, out Dictionary<string, List<int>> registeredTriggerMap)) {
                registeredTriggerMap.Remove(trigger.ID);
                if (registeredTriggerMap.Count==0) {
                    mRegisteredTriggerMap.Remove(eventName);
                }
            }
        }
    }
    
    /// <summary>
    /// Builds the registration key "[Type]" followed by one bracketed part per identifying
    /// argument, read with a null context. Its output must equal GenerateTriggerEventKey's for the
    /// same occurrence. Example: a QuestEvent configured with quest "Q1" and stage 2 gives
    /// "[QuestEvent][Q1][2]". Types not listed in the switch get only "[Type]", so they match every
    /// occurrence of that type.
    /// </summary>
    public string GenerateRegisterEventKey(CustomFunction triggerEvent) {
        var stringBuilder = Custom.Util.GetStringBuilder();
        Enum.TryParse(triggerEvent.FuncType, out CustomFunctionType eventType);
        stringBuilder.AppendFormat("[{0}]", eventType);
        switch (eventType) {
            case CustomFunctionType.AnyEntityEvent: {
                // Each argument value is copied out before its return data goes back to
                // FunctionModel's pool; the pooled object must not be read after
                // RecycleReturnData.
                var eventArg = triggerEvent.GetArg(0).GetValue(null);
                int mapEntityEvent = eventArg.IntValue;
                FunctionModel.Instance.RecycleReturnData(eventArg);
                EntityEvent entityEventEnum = (EntityEvent) mapEntityEvent;
                stringBuilder.AppendFormat("[{0}]", entityEventEnum.FastToString(mapEntityEvent));
                break;
            }
            case CustomFunctionType.SpecificEntityEvent: {
                var eventArg = triggerEvent.GetArg(0).GetValue(null);
                string mapEntityID = eventArg.ObjectValue as string;
                FunctionModel.Instance.RecycleReturnData(eventArg);
                eventArg = triggerEvent.GetArg(1).GetValue(null);
                int mapEntityEvent = eventArg.IntValue;
                FunctionModel.Instance.RecycleReturnData(eventArg);
                stringBuilder.AppendFormat("[{0}]", mapEntityID);
                EntityEvent entityEventEnum = (EntityEvent) mapEntityEvent;
                stringBuilder.AppendFormat("[{0}]", entityEventEnum.FastToString(mapEntityEvent));
                break;
            }
            case CustomFunctionType.TimeElapsedEvent: {
                var eventArg = triggerEvent.GetArg(0).GetValue(null);
                int quarter = eventArg.IntValue;
                FunctionModel.Instance.RecycleReturnData(eventArg);
                stringBuilder.AppendFormat("[{0}]", quarter.ToZstring());
                break;
            }
            case CustomFunctionType.SpecificBuildingStart: {
                using var zstr = Zstring.Block();
                var eventArg = triggerEvent.GetArg(0).GetValue(null);
                var buildingID = (Zstring) eventArg.IntValue;
                FunctionModel.Instance.RecycleReturnData(eventArg);
                stringBuilder.AppendFormat("[{0}]", buildingID.ToString());
                break;
            }
            case CustomFunctionType.SpecificBuildingDone: {
                using var zstr = Zstring.Block();
                var eventArg = triggerEvent.GetArg(0).GetValue(null);
                var buildingID = (Zstring) eventArg.IntValue;
                FunctionModel.Instance.RecycleReturnData(eventArg);
                stringBuilder.AppendFormat("[{0}]", buildingID.ToString());
                break;
            }
            case CustomFunctionType.PlayerMoveEvent: {
                var eventArg = triggerEvent.GetArg(0).GetValue(null);
                string id = eventArg.ObjectValue as string;
                FunctionModel.Instance.RecycleReturnData(eventArg);
                // The configured ID is split on '/' into one bracketed part per segment, to line
                // up with the runtime side, which appends LocationID and then RegionID. Example:
                // "L1/R2" gives "[PlayerMoveEvent][L1][R2]".
                var keys = id.Split('/');
                foreach (var key in keys) {
                    stringBuilder.AppendFormat("[{0}]", key);
                }

                break;
            }
            case CustomFunctionType.EnterMapnEvent: {
                var eventArg = triggerEvent.GetArg(0).GetValue(null);
                string locationID = eventArg.ObjectValue as string;
                FunctionModel.Instance.RecycleReturnData(eventArg);
                stringBuilder.AppendFormat("[{0}]", locationID);
                break;
            }
            case CustomFunctionType.DialogClickEvent: {
                var eventArg = triggerEvent.GetArg(0).GetValue(null);
                string dialogID = eventArg.ObjectValue as string;
                FunctionModel.Instance.RecycleReturnData(eventArg);
                stringBuilder.AppendFormat("[{0}]", dialogID);
                break;
            }
            case CustomFunctionType.QuestEvent: {
                var eventArg = triggerEvent.GetArg(0).GetValue(null);
                string questID = eventArg.ObjectValue as string;
                FunctionModel.Instance.RecycleReturnData(eventArg);
                eventArg = triggerEvent.GetArg(1).GetValue(null);
                int stageID = eventArg.IntValue;
                FunctionModel.Instance.RecycleReturnData(eventArg);
                stringBuilder.AppendFormat("[{0}]", questID);
                stringBuilder.AppendFormat("[{0}]", stageID);
                break;
            }
            case CustomFunctionType.GenericEntitySpecificMovesStart:
            case CustomFunctionType.GenericEntitySpecificMovesHit:
            case CustomFunctionType.GenericEntitySpecificMovesPoZhao:
            case CustomFunctionType.GenericEntitySpecificMovesPoQi:
            case CustomFunctionType.GenericEntitySpecificMovesAllHit:
            case CustomFunctionType.GenericEntitySpecificMovesCrit:
            case CustomFunctionType.GenericEntitySpecificMovesMiss:
            case CustomFunctionType.GenericEntitySpecificMovesEnd:
            case CustomFunctionType.GenericEntitySpecificMovesDamage: {
                var eventArg = triggerEvent.GetArg(0).GetValue(null);
                string id = eventArg.ObjectValue as string;
                FunctionModel.Instance.RecycleReturnData(eventArg);
                // Same split as the player move case. The runtime side appends the attacking
                // martial ID and then the move ID, so the configured value takes the form
                // martial/move.
                var keys = id.Split('/');
                foreach (var key in keys) {
                    stringBuilder.AppendFormat("[{0}]", key);
                }
                break;
            }
            case CustomFunctionType.ModifierAdded:
            case CustomFunctionType.ModifierTurnStart:
            case CustomFunctionType.ModifierOver:
            case CustomFunctionType.ModifierStacked:
            case CustomFunctionType.ModifierCostMP:
            {
                var eventArg = triggerEvent.GetArg(0).GetValue(null);
                string id = eventArg.ObjectValue as string;
                FunctionModel.Instance.RecycleReturnData(eventArg);
                stringBuilder.AppendFormat("[{0}]", id);
                break;
            }
        }

        string result = stringBuilder.ToString();
        // The builder goes back to its pool only after ToString has copied its contents.
        Custom.Util.RecycleStringBuiler(stringBuilder);
        return result;
    }
    //注册动态触发器
    public void RegisterDynamicTrigger(DynamicTrigger dynamicTrigger) {
        // Uses the stored keys, not fresh ones, so mRegistedEventKey must hold at least as many
        // entries as mEvents, index for index.
        for (int i = 0; i < dynamicTrigger.mEvents.Count; i++) {
            string eventName = dynamicTrigger.mRegistedEventKey[i];
            if (!mRegistedDynamicMap.TryGetValue(eventName, out var dyanmicRegisterMap)) {
                dyanmicRegisterMap = new Dictionary<int, List<int>>();
                mRegistedDynamicMap[eventName] = dyanmicRegisterMap;
            }
            if (!dyanmicRegisterMap.TryGetValue(dynamicTrigger.ID, out List<int> eventIndexList)) {
                eventIndexList = new List<int>();
                dyanmicRegisterMap[dynamicTrigger.ID] = eventIndexList;
            }
            eventIndexList.Add(i);
        }
    }
    //根据触发器添加
    public DynamicTrigger AddDynamicTrigger(string triggerID,List<CustomFunction> events = null) {
        // The ID comes from a counter kept in user data, so IDs stay unique within a save and are
        // never reused after removal.
        int id = mUserData.NextDynamicTriggerID++;
        var dynamicTrigger = new DynamicTrigger {
            ID = id,
            mEvents = new List<CustomFunction>(),
            TriggerID = triggerID,
            mRegistedEventKey = new List<string>()
        };
        // triggerID must resolve to a trigger; a null trigger makes the AddRange below throw.
        Trigger trigger = GetTrigger(dynamicTrigger.TriggerID);
        if (events!=null) {
          // Extra events go first, so indices 0 to n-1 are the extra events and the trigger's own
          // events follow. Example: 2 extra and 3 own events give 5 events and 5 keys.
          dynamicTrigger.mEvents.AddRange(events);  
        }
        dynamicTrigger.mEvents.AddRange(trigger.mEvents);
        for (int i = 0; i < dynamicTrigger.mEvents.Count; i++) {
            CustomFunction triggerEvent = dynamicTrigger.mEvents[i];
            string eventName = GenerateRegisterEventKey(triggerEvent);
            dynamicTrigger.mRegistedEventKey.Add(eventName);
        }
        mUserData.DynamicTriggerMap[id] = dynamicTrigger;
        RegisterDynamicTrigger(dynamicTrigger);
        return dynamicTrigger;
    }

    /// <summary>
    /// Unknown IDs do nothing. Keys are recomputed from the events rather than read from
    /// mRegistedEventKey, and emptied key buckets stay in mRegistedDynamicMap.
    /// </summary>
    public void RemoveDynamicTrigger(int dynamicTriggerID) {
        if (mUserData.DynamicTriggerMap.TryGetValue(dynamicTriggerID, out DynamicTrigger dynamicTrigger)) {
            for (int i = 0; i < dynamicTrigger.mEvents.Count; i++) {
                CustomFunction triggerEvent = dynamicTrigger.mEvents[i];
                string eventName = GenerateRegisterEventKey(triggerEvent);
                if (mRegistedDynamicMap.TryGetValue(eventName, out var dyanmicRegisterMap)) {
                    if (dyanmicRegisterMap.ContainsKey( dynamicTriggerID)) {
                        dyanmicRegisterMap.Remove(dynamicTriggerID);
                    }
                    
                }
            }
            mUserData.DynamicTriggerMap.Remove(dynamicTriggerID);
        }
    }
    /// <summary>
    /// Runtime counterpart of GenerateRegisterEventKey. It reads the identifying values from the
    /// context arguments for the given type, except for TimeElapsedEvent, PlayerMoveEvent and
    /// EnterMapnEvent, which read current global state from TimeModel or MapModel. A missing
    /// context argument makes the property access throw.
    /// </summary>
    public string GenerateTriggerEventKey(CustomFunctionType eventType,Context context) {
        using var stringBuilder = Zstring.Block();
        Zstring builder = Zstring.Format("[{0}]", eventType.FastToString((int)eventType));
        switch (eventType) {
            case CustomFunctionType.AnyEntityEvent:
                EntityEvent entityEventEnum = (EntityEvent) context.GetIntArg(ContextArgType.TriggerMapEntityEvent);
                builder += Zstring.Format("[{0}]", entityEventEnum.FastToString((int)entityEventEnum));
                break;
            case CustomFunctionType.SpecificEntityEvent:
                builder += Zstring.Format("[{0}]", context.GetObjectArg<MapEntityData>(ContextArgType.TriggerMapEntity).ID);
                EntityEvent entityEventEnum2 = (EntityEvent) context.GetIntArg(ContextArgType.TriggerMapEntityEvent);
                builder += Zstring.Format("[{0}]", entityEventEnum2.FastToString((int) entityEventEnum2));
                break;
            case CustomFunctionType.TimeElapsedEvent:
                // Matches a TimeElapsedEvent registered with that exact quarter count. Example: a
                // registration "[TimeElapsedEvent][100]" fires only while TotalQuarters is 100.
                builder += Zstring.Format("[{0}]", TimeModel.Instance.TotalQuarters);
                break;
            case CustomFunctionType.SpecificBuildingStart:
                builder += Zstring.Format("[{0}]", context.GetObjectArg<BuildingData>(ContextArgType.TriggerBuilding).InfoID);
                break;
            case CustomFunctionType.SpecificBuildingDone:
                builder += Zstring.Format("[{0}]", context.GetObjectArg<BuildingData>(ContextArgType.TriggerBuilding).InfoID);
                break;
            case CustomFunctionType.PlayerMoveEvent:
                builder += Zstring.Format("[{0}]", MapModel.Instance.mUserData.LocationID);
                builder += Zstring.Format("[{0}]", MapModel.Instance.mUserData.RegionID);
                break;
            case CustomFunctionType.EnterMapnEvent:
                builder += Zstring.Format("[{0}]", MapModel.Instance.mUserData.LocationID);
                break;
            case CustomFunctionType.DialogClickEvent:
                builder += Zstring.Format("[{0}]", context.GetObjectArg<string>(ContextArgType.ClickedDialogID));
                break;
            case CustomFunctionType.QuestEvent:
                builder += Zstring.Format("[{0}]", context.GetObjectArg<string>(ContextArgType.TriggerQuest));
                builder += Zstring.Format("[{0}]", context.GetIntArg(ContextArgType.TriggerQuestStage));
                break;
            case CustomFunctionType.GenericEntitySpecificMovesStart:
            case CustomFunctionType.GenericEntitySpecificMovesHit:
            case CustomFunctionType.GenericEntitySpecificMovesPoZhao:
            case CustomFunctionType.GenericEntitySpecificMovesPoQi:
            case CustomFunctionType.GenericEntitySpecificMovesAllHit:
            case CustomFunctionType.GenericEntitySpecificMovesCrit:
            case CustomFunctionType.GenericEntitySpecificMovesMiss:
            case CustomFunctionType.GenericEntitySpecificMovesEnd:
            case CustomFunctionType.GenericEntitySpecificMovesDamage:
                BattleEntity battleEnttiy = context.GetObjectArg<BattleEntity>(ContextArgType.TriggerBattleEntity);
                builder += Zstring.Format("[{0}]", battleEnttiy.CurrentAction.AtkMartialInfo.ID);
                builder += Zstring.Format("[{0}]", battleEnttiy.CurrentAction.AtkMovesInfo.ID);
                break;  
            case CustomFunctionType.ModifierAdded:
            case CustomFunctionType.ModifierTurnStart:
            case CustomFunctionType.ModifierOver:
            case CustomFunctionType.ModifierStacked:
            case CustomFunctionType.ModifierCostMP:
                builder += Zstring.Format("[{0}]", context.GetObjectArg<Modifier>(ContextArgType.Modifier).InfoID);
                break;
        }

        return builder.ToString();
    }

    //执行自定义事件
    public bool ExecuteIgnoreEvent(string triggerID ,bool showFailedMsg,Context context, bool ignoreCondition = false) {
        bool executed = false;
        Trigger trigger = GetTrigger(triggerID);
        if (trigger!=null && (ignoreCondition||CheckCondition(trigger, showFailedMsg,context))) {
            executed = true;
            ExecuteAction(trigger,context);
        } 

        return executed;
    }
    /// <summary>
    /// Works in two phases. First it counts, per trigger and per dynamic trigger, how many
    /// registered events under this occurrence's key pass the type's filter. Conditions are checked
    /// once, at the first passing event. Then actions run once per counted event. Example: trigger
    /// T registered at indices 0 and 2 under the key, both passing, with conditions true, runs its
    /// actions twice. Returns true if any condition check passed.
    /// </summary>
    public bool TriggerEvent(CustomFunctionType eventType, Context context){
        bool executed = false;
        Dictionary<string, int> triggerCountMap = DictionaryPool<string, int>.Get();
        string regEventKey = GenerateTriggerEventKey(eventType, context);
        if (mRegisteredTriggerMap.TryGetValue(regEventKey, out Dictionary<string, List<int>> registeredTriggerMap)) {
            // func is null when no filter exists for this type, and then every registered event
            // under the key counts.
            mEventFuncMap.TryGetValue((int)eventType, out Func<CustomFunction, Context, bool> func);
            foreach (var item in registeredTriggerMap) {
                // Registrations are only made for triggers that have a switch entry, so the
                // indexer finds the key. A disabled trigger still registered, pending
                // unregistration, is skipped here.
                if (mUserData.TriggerSwitchMap[item.Key]) {
                    Trigger curTrigger = GetTrigger(item.Key);
                    foreach (int eventIdx in item.Value) {
                        if (func == null || func(curTrigger.mEvents[eventIdx], context)) {
                            if (!triggerCountMap.TryGetValue(curTrigger.ID, out int count)) {
                                // On a failed condition the break leaves only this trigger's index
                                // loop, so none of its other events count and no entry is created
                                // for it.
                                if (!CheckCondition(curTrigger, false, context)) break;
                                executed = true;
                                triggerCountMap[curTrigger.ID] = 1;
                            }
                            else {
                                triggerCountMap[curTrigger.ID] = count + 1;   
                            }
                        }
                    }
                }
            }
        }
        Dictionary<int, int> dynamicTriggerCountMap = DictionaryPool<int, int>.Get();
        if (mRegistedDynamicMap.TryGetValue(GenerateTriggerEventKey(eventType,context), out Dictionary<int, List<int>> dynamicRegisteredTriggerMap)) {
            mEventFuncMap.TryGetValue((int)eventType, out Func<CustomFunction, Context, bool> func);
            foreach (var item in dynamicRegisteredTriggerMap) {
                int dynamicTriggerId = item.Key;
                List<int> eventList = item.Value;
                // Dynamic triggers have no switch flag. They are skipped only if no longer present
                // in user data.
                if (mUserData.DynamicTriggerMap.TryGetValue(dynamicTriggerId,out DynamicTrigger dynamicTrigger)) {
                    foreach (int i in eventList) {
                        CustomFunction triggerEvent = dynamicTrigger.mEvents[i];
                        if (func == null || func(triggerEvent, context)) {
                            Trigger trigger = GetTrigger(dynamicTrigger.TriggerID);
                            if (!dynamicTriggerCountMap.TryGetValue(dynamicTriggerId, out int count)) {
                                // A dynamic trigger is judged by the conditions of the static
                                // trigger it was created from.
                                if (!CheckCondition(trigger, false, context)) break;
                                executed = true;
                                dynamicTriggerCountMap[dynamicTriggerId] = 1;
                            }
                            else {
                                dynamicTriggerCountMap[dynamicTriggerId] = count + 1;   
                            }
                        }
                    }
                }
            }
        }
        // Actions run only after every condition has been evaluated, so all conditions for this
        // occurrence see the state from before any action ran.
        foreach (var item in triggerCountMap) {
            string triggerId = item.Key;
            Trigger trigger = GetTrigger(triggerId);
            int count = item.Value;
            for (int i = 0; i < count; i++) {
                ExecuteAction(trigger, context);
            }
        }
        foreach (var item in dynamicTriggerCountMap) {
            int dynamicTriggerId = item.Key;
            // A dynamic trigger removed by an action that ran earlier in this pass is skipped
            // here.
            if (mUserData.DynamicTriggerMap.TryGetValue(dynamicTriggerId, out DynamicTrigger dynamicTrigger)) {
                Trigger trigger = GetTrigger(dynamicTrigger.TriggerID);
                int count = item.Value;
                // Tells the actions which dynamic instance fired. The argument keeps the last
                // value after this call.
                context.SetIntArg(ContextArgType.CurDynamicTrigger, dynamicTrigger.ID);
                for (int i = 0; i < count; i++) {
                    ExecuteAction(trigger, context);
                }
            }
        }
        // Pending switches are applied after all actions, so a trigger switched on by an action
        // does not react to the occurrence that switched it.
        if (SwitchedTriggerMap.Count>0){
            foreach (var item in SwitchedTriggerMap){
                Trigger curTrigger = GetTrigger(item.Key);
                if (item.Value) {
                    RegisterEvent(curTrigger);
                }
                else {
                    UnRegisterEvent(curTrigger);
                }
            }

            SwitchedTriggerMap.Clear();
        }
        
        // Both counting dictionaries go back to their pools; they must not be used after this
        // point.
        DictionaryPool<string, int>.Recycle(triggerCountMap);
        DictionaryPool<int, int>.Recycle(dynamicTriggerCountMap);
        return executed;
    }

    /// <summary>
    /// Filter bound by AddTriggerFunction under the name TimeEvent. Argument 0 is the comparison
    /// mode and argument 1 a quarter value that CalcTotalQuarters converts. FunctionModel.Compare
    /// then checks the current total quarters against it in that mode.
    /// </summary>
    private bool TimeEvent(CustomFunction triggerEvent,Context context) {
        var eventArg = triggerEvent.GetArg(0).GetValue(context);
        int quarterModeEnum = eventArg.IntValue;
        FunctionModel.Instance.RecycleReturnData(eventArg);
        eventArg = triggerEvent.GetArg(1).GetValue(context);
        int quarter = eventArg.IntValue;
        FunctionModel.Instance.RecycleReturnData(eventArg);
        int quarterToCompare = TimeModel.Instance.TotalQuarters;
        int quarterFromEvent = TimeModel.Instance.CalcTotalQuarters(quarter);
        return FunctionModel.Instance.Compare(quarterToCompare,quarterFromEvent,quarterModeEnum);
    }

    /// <summary>
    /// Sets CurTrigger so conditions can read it, then evaluates the conditions in order and stops
    /// at the first false one. Only that one shows its failure description. An empty list returns
    /// true.
    /// </summary>
    public bool CheckCondition(Trigger trigger, bool showFailedMsg, Context context) {
        bool result = true;
        context.SetObjectArg(ContextArgType.CurTrigger, trigger); 
        for (int i = 0; i < trigger.mConditions.Count; i++) {
            var conditionResult = trigger.mConditions[i].Execute(context);
            result = conditionResult.BoolValue;
            FunctionModel.Instance.RecycleReturnData(conditionResult);
            if (!result) {
                if (showFailedMsg) {
                    trigger.mConditions[i].ShowFailedDesc(trigger.GetLanguageData());
                }
                break;
            }
        }

        return result;
    }
 
    private void ExecuteAction(Trigger trigger,Context context) {
        // CurTrigger is reset for each run, because conditions or actions of other triggers in the
        // same context may have replaced it.
        context.SetObjectArg(ContextArgType.CurTrigger,trigger); 
        for (int i = 0; i < trigger.mActions.Count; i++){
            trigger.mActions[i].Execute(context);
        }
    }
 
 
    /// <summary>
    /// Writes the definition and its localization data separately; both are keyed by the trigger's
    /// current ID.
    /// </summary>
    public void SaveTrigger(Trigger trigger) {
        DataManager.Instance.Save("Trigger/" + trigger.ID + "/" + trigger.ID, trigger, DataType.Game, -1);
        LocalizationManager.Instance.SaveLanguageData(LocalizationType.Trigger, trigger.ID, trigger.GetLanguageData());
    }
    
    /// <summary>
    /// Deletes the directories of removed triggers before saving the loaded ones. That way, a
    /// removed ID that was created again (CreateTrigger reuses "New" + i names) is saved after the
    /// deletion and survives.
    /// </summary>
    public void SaveByEditor() {
        foreach (var key in TriggerEditorModel.Instance.NeedDeleteList) {
            DataManager.Instance.DeleteDir("Trigger/" + key + "/", DataType.Game, -1);
        }
        TriggerEditorModel.Instance.NeedDeleteList.Clear();
        foreach (var item in mTriggerMap) {
            SaveTrigger(item.Value);
        }
        DataManager.Instance.Save(mName, mGameData, DataType.Game, -1);
    }

    /// <summary>
    /// Removes the trigger from memory only. Its directory is queued for deletion at the next
    /// SaveByEditor.
    /// </summary>
    public void RemoveTrigger(string id) {
        mTriggerMap.Remove(id);
        TriggerEditorModel.Instance.NeedDeleteList.Add(id);
    }
    /// <summary>
    /// For every trigger, walks the actions, conditions and events breadth-first through nested
    /// FunctionValue arguments. Any argument of type prop whose value equals srcValue is set to
    /// targetValue. Equality is chosen by srcValue's runtime type: int, bool, float or string; any
    /// other type never matches. Example: prop P, src 5, target 7 rewrites every P argument holding
    /// 5 to 7. Nothing is saved here. Returns whether any argument changed.
    /// </summary>
    public bool ReplaceTriggerProperty(FunctionArgType prop, object srcValue, object targetValue) {
        bool hasChange = false;
        foreach (var trigger in GetAllTriggers().Values) {
            List<CustomFunction> funcList = new List<CustomFunction>();
            funcList.AddRange(trigger.mActions);
            funcList.AddRange(trigger.mConditions);
            funcList.AddRange(trigger.mEvents);
            // Each pass handles one nesting level and collects the functions of the next; the loop
            // ends when a level has no nested functions.
            do {
                List<CustomFunction> nextFuncList = new List<CustomFunction>();
                foreach (var func in funcList) {
                    foreach (var arg in func.ArgList) {
                        // ArgType is stored as a string and compared with the enum's name.
                        if (arg.ArgType.Equals(prop.FastToString((int) prop))) {
                            if (srcValue.GetType() == typeof(int) && arg.IntValue == (int) srcValue) {
                                arg.Value = targetValue;
                                hasChange = true;
                            }
                            if (srcValue.GetType() == typeof(bool) &&arg.BoolValue == (bool) srcValue) {
                                arg.Value = targetValue;
                                hasChange = true;
                            }
                            if (srcValue.GetType() == typeof(float) && arg.FloatValue == (float) srcValue) {
                                arg.Value = targetValue;
                                hasChange = true;
                            }
                            if (srcValue.GetType() == typeof(string) && string.Equals(arg.StringValue, (string) srcValue)) {
                                arg.Value = targetValue;
                                hasChange = true;
                            }
                        }
                        if (arg.FunctionValue != null) {
                            nextFuncList.Add(arg.FunctionValue);
                        }
                    }

                }
                funcList = nextFuncList;
            } while (funcList.Count > 0);
        }
        return hasChange;
    }
    
    /// <summary>
    /// Renames in memory, saves under the new path, deletes the old directory, then rewrites every
    /// reference that the code below knows of: map exits, special interactions, school events and
    /// item attack effects. The trigger's event registrations and saved switch state move to
    /// targetID.
    /// </summary>
    public bool SetTriggerID(string oldID,string targetID) {
        // oldID must resolve to a trigger. If targetID is taken, nothing changes, the name clash
        // is logged and false is returned.
        Trigger trigger = GetTrigger(oldID);
        if (!mTriggerMap.ContainsKey(targetID)) {
            // Unregistration must happen while trigger.ID is still oldID, because registrations
            // are keyed by the trigger's ID.
            UnRegisterEvent(trigger);
            trigger.ID = targetID;
            mTriggerMap.Add(targetID,trigger);
            mTriggerMap.Remove(oldID);
            // mUserData can be null when no save has been loaded, as in the editor; then only the
            // definition and its references are renamed.
            if (mUserData != null && mUserData.TriggerSwitchMap.TryGetValue(oldID, out bool enable)) {
                mUserData.TriggerSwitchMap.Remove(oldID);
                mUserData.TriggerSwitchMap[targetID] = enable;
                if (enable) {
                    RegisterEvent(trigger);
                }
            }
            trigger.GetLanguageData().ID = targetID;
            SaveTrigger(trigger);
            // The old directory is deleted only after the trigger has been saved under its new
            // path.
            DataManager.Instance.DeleteDir(TriggerPath+oldID, DataType.Game, -1);
            //修改出入口触发调用该触发器的地方
            var mapDataDict = MapModel.Instance.GetAllMapDatas();
            // Collects each affected map once, so a map with several matching exits is saved only
            // once.
            List<string> needSaveList = ListPool<string>.Get();
            foreach (var mapInfo in mapDataDict.Values) {
                foreach (var regionData in mapInfo.RegionDataDict.Values) {
                    foreach (var exitInfo in regionData.ExitInfoList) {
                        if (exitInfo.TriggerID == oldID) {
                            exitInfo.TriggerID = targetID;
                            if (!needSaveList.Contains(mapInfo.ID))
                                needSaveList.Add(mapInfo.ID);
                        }
                    }
                }
            }
            foreach (var ID in needSaveList) {
                MapModel.Instance.SaveMapByEditor(ID);
            }
            ListPool<string>.Recycle(needSaveList);
            //修改特殊互动触发调用该触发器的地方
            bool needSaveSpecInter = false;
            foreach (var info in MapInteractionModel.Instance.GetAllSpecialInteractions().Values) {
                if (info.TriggerID == oldID) {
                    info.TriggerID = targetID;
                    needSaveSpecInter = true;
                }
            }
            if (needSaveSpecInter) {
                MapInteractionModel.Instance.SaveAllSpecialInteracion();
            }
            //修改门派事件触发器调用该触发器
            var schoolEventModified = false;
            foreach (var schoolEvent in SchoolModel.Instance.mGameData.SchoolEventList) {
                if (schoolEvent.TriggerID == oldID) {
                    schoolEvent.TriggerID = targetID;
                    schoolEventModified = true;
                }
            }
            if (schoolEventModified) {
                SchoolModel.Instance.SaveByEditor();
            }

            // Each matching attack effect triggers a save of its item.
            foreach (var item in ItemModel.Instance.GetAllItemInfoMap()) {
                ItemInfo item_info = item.Value;
                if (item_info.AttackEffectList!=null) {
                    for (int j = 0; j < item_info.AttackEffectList.Count; j++) {
                        AttackEffect attackEffect = item_info.AttackEffectList[j];
                        if (attackEffect.ConditionTrigger == oldID) {
                            attackEffect.ConditionTrigger = targetID;
                            ItemModel.Instance.SaveItemInfo(item_info.ID);
                        }
                    }
                }
            }
            return true;
        }
        Debug.Log("触发器["+targetID+"]已存在");
        return false;
    }
}
