/*
 * Assigns each player character's work automatically, once per game quarter. LoadGameData fills
 * mFuncHandlerMap by reflection, so every schedule type in ScheduleTypeList whose DispatchType
 * name matches a private method here gets that method as its handler. AddChr and LoadUserData keep
 * a ScheduleData per character, holding an Auto flag, an on/off switch per type and a preferred
 * Priority type. On "Time.OnQuarterChanged", CheckAllSchedule runs CheckSchedule for each player
 * character. CheckSchedule tries the priority type first and then the list in order, stopping at
 * the first handler that returns true, and frees the character's work if none does. Game data must
 * be loaded before AddChr or CheckSchedule run, because both read mGameData and the handler map.
 */
using System.Collections.Generic;

public class ScheduleModel : ModelBase<ScheduleModel>
{
    /// <summary>
    /// Saved per slot; ScheduleDataMap is keyed by character ID and holds one ScheduleData per
    /// character.
    /// </summary>
    public ScheduleUserData mUserData;
    /// <summary>
    /// The order of ScheduleTypeList is the order in which CheckSchedule tries work types.
    /// </summary>
    public ScheduleGameData mGameData;
    
    private ILogService mLogService;
    /// <summary>
    /// Keyed by schedule type as an int and filled only in LoadGameData; Dictionary.Add throws if
    /// the same key is added twice.
    /// </summary>
    private Dictionary<int, System.Func<Character, WorkData, bool>> mFuncHandlerMap = new Dictionary<int, System.Func<Character, WorkData, bool>>();
    
    public void Init(ILogService logService)
    {
        base.Init();
        this.mLogService = logService;
        // mName is both the key for saving and loading and the prefix of the load error message.
        mName = "Schedule";
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener<int>("Character.AddPlayerChr", AddChr);
        EventDispatcher.AddListener<int>("Character.OnCharacterQuit", OnChrQuitSchool);
        // The quarter tick drives all automatic scheduling; nothing else in this class re-runs
        // CheckSchedule for every character.
        EventDispatcher.AddListener("Time.OnQuarterChanged", CheckAllSchedule);
    }

    /// <summary>
    /// Every quarter each member's work is assigned anew.
    /// </summary>
    private void CheckAllSchedule()
    {
        // The ID list is fetched once, and each character is looked up by ID before its schedule
        // is checked.
        List<int> chrIDList = SingletonMonoBehaviour<CharacterModel>.Instance.GetPlayerChrIDList();
        for (int i = 0; i < chrIDList.Count; i++)
        {
            CheckSchedule(SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(chrIDList[i]));
        }
    }
    
    public void LoadGameData()
    {
        mGameData = Singleton<DataManager>.Instance.Load<ScheduleGameData>(mName, DataType.Game);
        if (mGameData == null)
        {
            // The error is only logged; nothing here stops execution.
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }

        for (int i = 0; i < mGameData.ScheduleTypeList.Count; i++)
        {
            int scheduleType = mGameData.ScheduleTypeList[i];
            // The int is cast to DispatchType, and its enum name is looked up as a non-public
            // instance method, e.g. Cultivate maps to the private Cultivate(Character, WorkData).
            DispatchType dispatchType = (DispatchType)scheduleType;
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            var mis = typeof(ScheduleModel).GetMethod(dispatchType.ToString(), flags);
            // A type with no method of that name gets no entry, so CheckSchedule's TryGetValue
            // lookups pass over it.
            if (mis != null)
            {
                // The delegate is bound to the ScheduleModel singleton instance, not to `this`, so
                // handlers read and change that instance's state.
                var func = (System.Func<Character, WorkData, bool>)System.Delegate.CreateDelegate(typeof(System.Func<Character, WorkData, bool>), SingletonMonoBehaviour<ScheduleModel>.Instance, mis);
                mFuncHandlerMap.Add(scheduleType, func);
            }
        }
    }
    
    public void LoadUserData(int index)
    {
        mUserData = Singleton<DataManager>.Instance.Load<ScheduleUserData>(mName, DataType.User, index);
        // With no save in the slot, a fresh empty map is made, so ScheduleDataMap is never null
        // after this method.
        if (mUserData == null)
        {
            mUserData = new ScheduleUserData();
            mUserData.ScheduleDataMap = new Dictionary<int, ScheduleData>();
        }
    }

    public void Save(int index)
    {
        // Writes the whole mUserData, including every character's ScheduleData, under mName into
        // the given slot.
        Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User, index);
    }

    public List<int> GetScheduleTypeList()
    {
        // Returns the stored list itself, not a copy, so a caller that changes it changes the
        // order CheckSchedule tries types in.
        return mGameData.ScheduleTypeList;
    }
    
    public ScheduleInfo GetScheduleInfo(int scheduleType)
    {
        ScheduleInfo info;
        // For an unknown type, TryGetValue leaves info at its default value, and that is returned.
        mGameData.ScheduleInfoMap.TryGetValue(scheduleType, out info);
        return info;
    }
    
    public ScheduleData GetScheduleData(int chrID)
    {
        ScheduleData scheduleData;
        // Returns the default (null) for a character that was never added or has quit.
        mUserData.ScheduleDataMap.TryGetValue(chrID, out scheduleData);
        return scheduleData;
    }

    public void AddChr(int chrID)
    {
        // Auto starts on; Priority -1 means no preferred type, since CheckSchedule only tries a
        // priority that is 0 or more.
        var scheduleData = new ScheduleData
        {
            ChrID = chrID,
            Auto = true,
            SwitchMap = new Dictionary<int, bool>(),
            Priority = -1,
        };

        Character chr = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(chrID);
        
        // SwitchMap gets an entry only for types the character CanWork. The value is the type's
        // DefaultSwitchValue, or true when the type has no ScheduleInfo. Example: types [A, B],
        // the character can work only A, and A's default is false, giving {A: false}.
        for (int i = 0; i < mGameData.ScheduleTypeList.Count; i++)
        {
            int scheduleType = mGameData.ScheduleTypeList[i];
            if (chr.CanWork(scheduleType))
            {
                ScheduleInfo scheduleInfo;
                if (mGameData.ScheduleInfoMap.TryGetValue(scheduleType, out scheduleInfo))
                {
                    if (!scheduleInfo.DefaultSwitchValue)
                    {
                        scheduleData.SwitchMap[scheduleType] = false;
                        continue;
                    }
                }
                
                scheduleData.SwitchMap[scheduleType] = true;
            }
        }

        // The indexer overwrites any earlier ScheduleData for the same character, resetting its
        // switches and priority.
        mUserData.ScheduleDataMap[chrID] = scheduleData;
    }
    
    public void OnChrQuitSchool(int chrID)
    {
        // Removing an ID that has no entry does nothing.
        mUserData.ScheduleDataMap.Remove(chrID);
    }
    
    public void CheckSchedule(Character chr)
    {
        WorkData workData = SingletonMonoBehaviour<SchoolModel>.Instance.GetWorkData(chr.ID);
        // A character travelling, escorting, breaking through, sleeping or dining is left exactly
        // as it is this quarter.
        if (workData.Dispatch == DispatchType.Travel ||
            workData.Dispatch == DispatchType.Escort ||
            workData.Dispatch == DispatchType.BreakThrough ||
            workData.Dispatch == DispatchType.Sleeping || 
            workData.Dispatch == DispatchType.Dining)
        {
            return;
        }

        //非主角的人在心情低的时候 进行发呆
        if (chr.ID != SingletonMonoBehaviour<CharacterModel>.Instance.mUserData.LeaderChrID)
        {
            // Example: mood 20 against a threshold of 30 counts as bad mood. The leader never
            // takes this path.
            int mood = chr.GetCurrentValue(CharacterPropertyType.Mood);
            int score = SingletonMonoBehaviour<CharacterModel>.Instance.GetConstantValue("MoodBadThreshold");
            if (mood < score)
            {
                // An idling character is put on Strike; one with other work is freed from it.
                // Either way, or if already on Strike, the method returns without trying any work.
                if (workData.Schedule != DispatchType.Strike)
                {
                    if (workData.Schedule == DispatchType.Idling)
                    {
                        SingletonMonoBehaviour<CharacterModel>.Instance.ScheduleChr(chr.ID, (int)DispatchType.Strike);
                    }
                    else
                    {
                        UnScheduleChr(chr, workData);
                    }
                }
                return;
            }
        }
        // A character with no ScheduleData, or with Auto off, is left untouched.
        if (mUserData.ScheduleDataMap.TryGetValue(chr.ID, out ScheduleData scheduleData))
        {
            if (scheduleData.Auto)
            {
                bool bSuc = false;
                // The priority type is tried first. Explore types go through CheckExplore; any
                // other type runs only if its switch is on and it has a handler.
                if (scheduleData.Priority >= 0)
                {
                    if (IsScheduleExplore(scheduleData.Priority))
                    {
                        bSuc = CheckExplore(scheduleData, chr, workData);
                    }
                    else
                    {
                        bool bOn;
                        System.Func<Character, WorkData, bool> handler;
                        if (scheduleData.SwitchMap.TryGetValue(scheduleData.Priority, out bOn) && bOn &&
                            mFuncHandlerMap.TryGetValue(scheduleData.Priority, out handler))
                        {
                            bSuc = handler(chr, workData);
                        }
                    }
                }

                // Walks ScheduleTypeList in order until one attempt succeeds. Example: list
                // [Cultivate, Cooking] with both on and no priority; Cultivate returns false when
                // no farm is available, and Cooking returns true, so the loop ends.
                int count = 0;
                while (count < mGameData.ScheduleTypeList.Count && !bSuc)
                {
                    int scheduleType = mGameData.ScheduleTypeList[count];
                    
                    // ExploreGroup and ExploreForest are never tried on their own here;
                    // CheckExplore reads their switches when the ExploreStop slot is reached.
                    if (scheduleType == (int)DispatchType.ExploreGroup || scheduleType == (int)DispatchType.ExploreForest)
                    {
                        count++;
                        continue;
                    }

                    // The ExploreStop slot stands for all three explore switches, unless the
                    // priority was an explore type, in which case explore was already tried above.
                    if (scheduleType == (int)DispatchType.ExploreStop && !IsScheduleExplore(scheduleData.Priority))
                    {
                        bSuc = CheckExplore(scheduleData, chr, workData);
                        count++;
                        continue;
                    }

                    // The priority type was already tried, and types switched off are passed over.
                    if (scheduleType == scheduleData.Priority || !scheduleData.IsOn(scheduleType))
                    {
                        count++;
                        continue;
                    }
                    
                    System.Func<Character, WorkData, bool> handlerFun;
                    if (mFuncHandlerMap.TryGetValue(scheduleType, out handlerFun))
                    {
                        bSuc = handlerFun(chr, workData);
                    }

                    count++;
                }

                // When no type took the character, any work it still holds is released.
                if (!bSuc)
                {
                    UnScheduleChr(chr, workData);
                }
            }
    
        }
    }
    
    private bool IsScheduleExplore(int scheduleType)
    {
        // Any type whose value lies between ExploreGroup and ExploreStop, inclusive, counts as an
        // explore type.
        return (scheduleType >= (int) DispatchType.ExploreGroup &&
                scheduleType <= (int) DispatchType.ExploreStop);
    }
        
    /// <summary>
    /// Turns the three explore switches into the work codes 0 (group), 1 (forest) and 2 (stop),
    /// borrows a pooled list for the using block, and returns false without calling Explore when
    /// all three are off.
    /// </summary>
    private bool CheckExplore(ScheduleData scheduleData, Character chr, WorkData workData)
    {
        using (ListPool<int>.Block(out List<int> scheduleList))
        {
            bool bSuc = false;
            if (scheduleData.IsOn((int)DispatchType.ExploreGroup))
            {
                scheduleList.Add(0);
            }
                
            if (scheduleData.IsOn((int)DispatchType.ExploreForest))
            {
                scheduleList.Add(1);
            }
            
            if (scheduleData.IsOn((int)DispatchType.ExploreStop))
            {
                scheduleList.Add(2);
            }

            if (scheduleList.Count > 0)
            {
                bSuc = Explore(chr, workData, scheduleList);
            }

            return bSuc;
        }
    }
        
    /// <summary>
    /// A doctor is needed when any clinic patient has an untreated injury while any medicine is in
    /// stock. Like the other handlers, it returns true when the character already does this work or
    /// is placed in it, and false otherwise.
    /// </summary>
    private bool MedicalCare(Character chr, WorkData workData)
    {
        // A negative ID means no clinic building is available.
        int id = SingletonMonoBehaviour<BuildingModel>.Instance.GetAvailableBuilding((int) CityBuildType.Clinic);
        if (id >= 0)
        {
            ClinicData data = SingletonMonoBehaviour<ClinicModel>.Instance.GetClinicData(id);
            bool bNeed = false;
            foreach (var pair in data.PatientDataMap)
            {
                int chrId = pair.Key;
                Character patient = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(chrId);
                foreach (KeyValuePair<string, InjuryData> pair2 in patient.InjuryMap)
                {
                    if (pair2.Value.Status != (int)InjuryStatus.Treated)
                    {
                        foreach (string medicineId in SingletonMonoBehaviour<ClinicModel>.Instance.mGameData.MedicineID)
                        {
                            if (SingletonMonoBehaviour<ItemModel>.Instance.GetInventoryItemAmount(medicineId) > 0)
                            {
                                bNeed = true;
                                // This break leaves only the medicine loop; the bNeed check
                                // further down is what stops the scan of patients.
                                break;
                            }
                        }
                    }
                }

                if (bNeed)
                {
                    break;
                }
            }

            if (bNeed)
            {
                // 已经是医生
                if (workData.Schedule == DispatchType.MedicalCare)
                {
                    return true;
                }
                    
                // A character becomes doctor only while the clinic has no doctors. A character
                // already lying as a patient is not turned into a doctor.
                if (data.DoctorDataMap.Count <= 0)
                {
                    // 已经是病患
                    if (workData.Schedule == DispatchType.Lying)
                    {
                        return false;
                    }
                        
                    // Idling characters hold no work, so only other work is released before the
                    // new assignment.
                    if (workData.Schedule != DispatchType.Idling)
                    {
                        UnScheduleChr(chr, workData);
                    }

                    SingletonMonoBehaviour<ClinicModel>.Instance.ScheduleDoctor(id, chr.ID);
                    return true;
                }
            }
        }

        return false;
    }
    
    private bool Lying(Character chr, WorkData workData)
    {
        // A character with a null or empty injury map is never made a patient.
        if (chr.InjuryMap == null || chr.InjuryMap.Count <= 0)
        {
            return false;
        }
        
        int id = SingletonMonoBehaviour<BuildingModel>.Instance.GetAvailableBuilding((int) CityBuildType.Clinic);
        if (id >= 0)
        {
            bool bNeed = false;
            // The character is needed as a patient when one of its own injuries is untreated and
            // any medicine is in stock.
            foreach (KeyValuePair<string, InjuryData> pair in chr.InjuryMap)
            {
                if (pair.Value.Status != (int)InjuryStatus.Treated)
                {
                    foreach (string medicineId in SingletonMonoBehaviour<ClinicModel>.Instance.mGameData.MedicineID)
                    {
                        if (SingletonMonoBehaviour<ItemModel>.Instance.GetInventoryItemAmount(medicineId) > 0)
                        {
                            bNeed = true;
                            break;
                        }
                    }
                }
            }
                
            if (bNeed)
            {
                // 已经是病患
                if (workData.Schedule == DispatchType.Lying)
                {
                    return true;
                }
                
                if (workData.Schedule != DispatchType.Idling)
                {
                    UnScheduleChr(chr, workData);
                }
                SingletonMonoBehaviour<ClinicModel>.Instance.SchedulePatient(id, chr.ID);
                return true;
            }
        }

        return false;
    }

    private bool Cultivate(Character chr, WorkData workData)
    {
        int id = SingletonMonoBehaviour<BuildingModel>.Instance.GetAvailableBuilding((int) CityBuildType.Farm);
        if (id >= 0)
        {
            if (workData.Schedule == DispatchType.Cultivate)
            {
                return true;
            }
            
            FarmData data = SingletonMonoBehaviour<FarmModel>.Instance.GetFarmData(id);
            // CanWork returns a free position, or a negative value when the farm is full.
            int position = SingletonMonoBehaviour<FarmModel>.Instance.CanWork(data);
            if (position >= 0)
            {
                if (workData.Schedule != DispatchType.Idling)
                {
                    UnScheduleChr(chr, workData);
                }
                
                SingletonMonoBehaviour<FarmModel>.Instance.ScheduleChr(id, chr.ID, position);
                return true;
            }
        }

        return false;
    }

    private bool Cooking(Character chr, WorkData workData)
    {
        // The Cooking, Alchemy, Tailor, Handwork and Process handlers all go through ProduceModel
        // and differ only in building type and work type.
        int id = SingletonMonoBehaviour<BuildingModel>.Instance.GetAvailableBuilding((int) CityBuildType.Kitchen);
        if (id >= 0)
        {
            if (workData.Schedule == DispatchType.Cooking)
            {
                return true;
            }

            if (SingletonMonoBehaviour<ProduceModel>.Instance.CanSchedule(id, chr.ID))
            {
                if (workData.Schedule != DispatchType.Idling)
                {
                    UnScheduleChr(chr, workData);
                }

                SingletonMonoBehaviour<ProduceModel>.Instance.ScheduleChr(id, chr.ID);
                return true;
            }
        }

        return false;
    }

    private bool Build(Character chr, WorkData workData)
    {
        using (ListPool<BuildingData>.Block(out List<BuildingData> buildList))
        {
            // Fills the pooled list with buildings whose status is Building; the character joins
            // the first one listed.
            SingletonMonoBehaviour<BuildingModel>.Instance.GetBuildingDataListByStatus(buildList, CityBuildStatus.Building);
            if (buildList.Count > 0)
            {
                if (workData.Schedule == DispatchType.Build)
                {
                    return true;
                }

                if (workData.Schedule != DispatchType.Idling)
                {
                    UnScheduleChr(chr, workData);
                }
            
                var buildData = buildList[0];
                SingletonMonoBehaviour<BuildingModel>.Instance.ScheduleConstruction(buildData.ID, chr.ID);
                // The broadcast lets views of that building refresh after the assignment.
                EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildData.ID);
                return true;
            }

            return false;
        }
    }

    private bool Technology(Character chr, WorkData workDat)
    {
        string curResearchId = SingletonMonoBehaviour<TechnologyModel>.Instance.GetCurResearch();
        // Research work is only given while a current research exists.
        if (!string.IsNullOrEmpty(curResearchId))
        {
            int id = SingletonMonoBehaviour<BuildingModel>.Instance.GetAvailableBuilding((int) CityBuildType.Laboratory);
            if (id >= 0)
            {
                if (workDat.Schedule == DispatchType.Technology)
                {
                    return true;
                }

                // At most three characters research at once; a character already researching
                // passes before this check.
                if (SingletonMonoBehaviour<TechnologyModel>.Instance.GetResearchChrList().Count < 3)
                {
                    if (workDat.Schedule != DispatchType.Idling)
                    {
                        UnScheduleChr(chr, workDat);
                    }

                    SingletonMonoBehaviour<TechnologyModel>.Instance.ScheduleChr(id, chr.ID);
                    return true;
                }
            }
        }

        return false;
    }

    private bool Writing(Character chr, WorkData workData)
    {
        int id = SingletonMonoBehaviour<BuildingModel>.Instance.GetAvailableBuilding((int) CityBuildType.ClassRoom );
        if (id >= 0)
        {
            if (workData.Schedule == DispatchType.Writing)
            {
                return true;
            }
            
            // CanWrite returns a martial ID, and an empty or null result means the character has
            // nothing to write. The ID is only tested here, not passed on.
            string martialId = SingletonMonoBehaviour<ClassRoomModel>.Instance.CanWrite(id, chr.ID);
            if (!string.IsNullOrEmpty(martialId))
            {
                if (workData.Schedule != DispatchType.Idling)
                {
                    UnScheduleChr(chr, workData);
                }

                SingletonMonoBehaviour<ClassRoomModel>.Instance.ScheduleChr(id, chr.ID);
                return true;
            }
        }

        return false;
    }

    private bool Alchemy(Character chr, WorkData workData)
    {
        int id = SingletonMonoBehaviour<BuildingModel>.Instance.GetAvailableBuilding((int) CityBuildType.Alchemy);
        if (id >= 0)
        {
            if (workData.Schedule == DispatchType.Alchemy)
            {
                return true;
            }
            
            if (SingletonMonoBehaviour<ProduceModel>.Instance.CanSchedule(id, chr.ID))
            {
                if (workData.Schedule != DispatchType.Idling)
                {
                    UnScheduleChr(chr, workData);
                }
                
                SingletonMonoBehaviour<ProduceModel>.Instance.ScheduleChr(id, chr.ID);
                return true;
            }
        }

        return false;
    }

    private bool Tailor(Character chr, WorkData workData)
    {
        int id = SingletonMonoBehaviour<BuildingModel>.Instance.GetAvailableBuilding((int) CityBuildType.Workshop);
        if (id >= 0)
        {
            if (workData.Schedule == DispatchType.Tailor)
            {
                return true;
            }
            
            if (SingletonMonoBehaviour<ProduceModel>.Instance.CanSchedule(id, chr.ID))
            {
                if (workData.Schedule != DispatchType.Idling)
                {
                    UnScheduleChr(chr, workData);
                }
                
                SingletonMonoBehaviour<ProduceModel>.Instance.ScheduleChr(id, chr.ID);
                return true;
            }
        }

        return false;
    }

    private bool Handwork(Character chr, WorkData workData)
    {
        int id = SingletonMonoBehaviour<BuildingModel>.Instance.GetAvailableBuilding((int) CityBuildType.Smithy );
        if (id >= 0)
        {
            if (workData.Schedule == DispatchType.Handwork)
            {
                return true;
            }
            
            if (SingletonMonoBehaviour<ProduceModel>.Instance.CanSchedule(id, chr.ID))
            {
                if (workData.Schedule != DispatchType.Idling)
                {
                    UnScheduleChr(chr, workData);
                }
                
                SingletonMonoBehaviour<ProduceModel>.Instance.ScheduleChr(id, chr.ID);
                return true;
            }
        }

        return false;
    }

    private bool Process(Character chr, WorkData workData)
    {
        int id = SingletonMonoBehaviour<BuildingModel>.Instance.GetAvailableBuilding((int) CityBuildType.Forge );
        if (id >= 0)
        {
            if (workData.Schedule == DispatchType.Process)
            {
                return true;
            }
            
            if (SingletonMonoBehaviour<ProduceModel>.Instance.CanSchedule(id, chr.ID))
            {
                if (workData.Schedule != DispatchType.Idling)
                {
                    UnScheduleChr(chr, workData);
                }

                SingletonMonoBehaviour<ProduceModel>.Instance.ScheduleChr(id, chr.ID);
                return true;
            }
        }

        return false;
    }

    private bool Mine(Character chr, WorkData workData)
    {
        // With the stope's AutoSchedule off, mining is never assigned automatically.
        if (!SingletonMonoBehaviour<StopeModel>.Instance.mUserData.AutoSchedule)
        {
            return false;
        }
        
        int id = SingletonMonoBehaviour<BuildingModel>.Instance.GetAvailableBuilding((int)CityBuildType.Stope);
        if (id >= 0)
        {
            StopeData buildingData = SingletonMonoBehaviour<StopeModel>.Instance.GetStopeData(id);
            // The worker cap comes from the technology value "stope_workercount". A character
            // already mining passes even when the stope is full.
            int count = (int)SingletonMonoBehaviour<TechnologyModel>.Instance.GetValue("stope_workercount");
            if (buildingData.WorkerMap.Count < count || workData.Schedule == DispatchType.Mine)
            {
                string operation = null;
                // Scans operations from the last index down. The first enabled index above 0 whose
                // job has stock is chosen; index 0 is taken only when the scan reaches it.
                // Example: operations [a, b, c], enabled {0, 2}, c with stock 0 gives a.
                for (int i = SingletonMonoBehaviour<StopeModel>.Instance.mGameData.OperationList.Length - 1; i >= 0; i--)
                {
                    if (SingletonMonoBehaviour<StopeModel>.Instance.mUserData.AutoOperationList.Contains(i))
                    {
                        string value = SingletonMonoBehaviour<StopeModel>.Instance.mGameData.OperationList[i];
                        if (i > 0)
                        {
                            if (buildingData.JobDataMap.TryGetValue(value, out StopeJobData jobData) && jobData.ProductData.Stock > 0)
                            {
                                operation = value;
                                break;
                            }
                        }
                        else
                        {
                            operation = value;
                        }
                    }
                }

                // When no enabled operation is found, mining fails and the next type is tried.
                if (string.IsNullOrEmpty(operation))
                {
                    return false;
                }
                
                if (workData.Schedule == DispatchType.Mine)
                {
                    // A character already mining is moved to the chosen operation if its current
                    // job differs.
                    if (buildingData.WorkerMap.TryGetValue(chr.ID, out string str) && str != operation)
                    {
                        buildingData.ChangeJob(chr.ID, operation);
                    }
                    
                    return true;
                }
                
                if (workData.Schedule != DispatchType.Idling)
                {
                    UnScheduleChr(chr, workData);
                }

                SingletonMonoBehaviour<StopeModel>.Instance.ScheduleChr(id, chr.ID);
                // The job is set after ScheduleChr, once the character has joined the stope.
                buildingData.ChangeJob(chr.ID, operation);
                
                return true;
            }
        }

        return false;
    }
    
    private bool Explore(Character chr, WorkData workData, List<int> workTypeList)
    {
        // With the forest's AutoSchedule off, exploring is never assigned automatically.
        if (!SingletonMonoBehaviour<ForestModel>.Instance.mUserData.AutoSchedule)
        {
            return false;
        }
        
        // A character already exploring gets its work list replaced with the new codes, and
        // follows the current AutoAreaID. This returns true without needing a fort.
        if (workData.Schedule == DispatchType.Explore)
        {
            ForestWorkData forestWorkData = SingletonMonoBehaviour<ForestModel>.Instance.GetWorkData(chr.ID);
            if (forestWorkData.ScheduledWorkList != null)
            {
                forestWorkData.ScheduledWorkList.Clear();
                forestWorkData.ScheduledWorkList.AddRange(workTypeList);
            }
            else
            {
                forestWorkData.ScheduledWorkList = new List<int>(workTypeList);
            }

            if (SingletonMonoBehaviour<ForestModel>.Instance.mUserData.AutoAreaID != forestWorkData.AreaID)
            {
                forestWorkData.AreaID = SingletonMonoBehaviour<ForestModel>.Instance.mUserData.AutoAreaID;
            }
            
            return true;
        }
        
        int id = SingletonMonoBehaviour<BuildingModel>.Instance.GetAvailableBuilding((int) CityBuildType.Fort);
        if (id >= 0)
        {
            if (workData.Schedule != DispatchType.Idling)
            {
                UnScheduleChr(chr, workData);
            }

            // Any earlier preparation is cancelled before new food is packed.
            SingletonMonoBehaviour<ForestModel>.Instance.CancelPrepare();
            
            // Packs up to AutoFoodAmount foods, one at a time, stopping early when SelectFood
            // returns null.
            for (int i = 0; i < SingletonMonoBehaviour<ForestModel>.Instance.mUserData.AutoFoodAmount; i++)
            {
                var itemData = SingletonMonoBehaviour<KitchenModel>.Instance.SelectFood(false);
                if (itemData == null)
                {
                    break;
                }
                SingletonMonoBehaviour<ForestModel>.Instance.FoodInventoryToPrepare(itemData, 1);
            }
            
            // The character leaves for AutoAreaID with the work codes built by CheckExplore.
            SingletonMonoBehaviour<ForestModel>.Instance.ScheduleChr(id, chr.ID, SingletonMonoBehaviour<ForestModel>.Instance.mUserData.AutoAreaID, workTypeList);
            return true;
        }

        return false;
    }
    
    private bool Train(Character chr, WorkData workData)
    {
        int id = SingletonMonoBehaviour<BuildingModel>.Instance.GetAvailableBuilding((int) CityBuildType.Dojo );
        if (id >= 0)
        {
            // An empty ID means the character needs no training, and the handler fails.
            string martialId = SingletonMonoBehaviour<TrainingRoomModel>.Instance.GetNeedTrainMartialID(chr.ID);
            if (!string.IsNullOrEmpty(martialId))
            {
                // 已经是教头了
                string curMartialId = chr.GetTrainingMartialID();
                // A character already training a different martial is switched to the new one and
                // kept as it is, without a check of its schedule.
                if (!string.IsNullOrEmpty(curMartialId) && martialId != curMartialId)
                {
                    chr.SetTrainingMartialID(martialId);
                    return true;
                }
                
                if (workData.Schedule == DispatchType.Train)
                {
                    return true;
                }

                if (workData.Schedule != DispatchType.Idling)
                {
                    UnScheduleChr(chr, workData);
                }

                SingletonMonoBehaviour<TrainingRoomModel>.Instance.ScheduleChr(id, chr.ID, martialId);
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// A ScheduleBuildingID of -1 means no building, and the character is released through
    /// CharacterModel. A building in Prepare status releases construction and closes the
    /// construction panel. Otherwise the building's own model releases the character, falling back
    /// to CharacterModel when GetModel returns null.
    /// </summary>
    private void UnScheduleChr(Character chr, WorkData workData)
    {
        if (workData.ScheduleBuildingID != -1)
        {
            var buildingData = SingletonMonoBehaviour<BuildingModel>.Instance.GetBuildingDataByID(workData.ScheduleBuildingID);
            if (buildingData.BuildStatus == (int)CityBuildStatus.Prepare)
            {
                SingletonMonoBehaviour<BuildingModel>.Instance.UnScheduleConstruction(workData.ScheduleBuildingID, chr.ID);
                SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.BuildingConstruction);
                return;
            }

            var modelBase = SingletonMonoBehaviour<BuildingModel>.Instance.GetModel(buildingData.InfoID);
            if (modelBase != null)
            {
                modelBase.UnScheduleChr(workData.ScheduleBuildingID, chr.ID);
                return;
            }
        }

        SingletonMonoBehaviour<CharacterModel>.Instance.UnScheduleChr(chr.ID);
    }

    /// <summary>
    /// Public entry by ID; it does nothing when the character or its work data is not found.
    /// </summary>
    public void UnScheduleChr(int chrID)
    {
        Character chr = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(chrID);
        WorkData workData = SingletonMonoBehaviour<SchoolModel>.Instance.GetWorkData(chrID);
        if (chr != null && workData != null)
        {
            UnScheduleChr(chr, workData);
        }
    }

    public bool IsChrAutoWork(int chrID)
    {
        // False for characters without ScheduleData as well as for those with Auto off.
        return mUserData.ScheduleDataMap.TryGetValue(chrID, out ScheduleData data) && data.Auto;
    }
}
