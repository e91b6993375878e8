/// <summary>
/// The program's wiring: builds the services, initializes every model and manager, loads the game
/// data and opens the title screen.
/// </summary>
public class GlobalManager : SingletonMonoBehaviour<GlobalManager>
{
    /// <summary>
    /// Starts as LoadData and becomes DataLoaded in Awake, after the game data is loaded and the
    /// trigger functions are added.
    /// </summary>
    public GlobalState mGlobalState = GlobalState.LoadData;
    public Services mServices;
    private static bool sFunctionArgInited;

    protected override void Awake()
    {
        base.Awake();
        // This single log service is handed to the localization manager and to most models, so
        // they all log through the same instance.
        var logService = new UnityLogService();
        // The services bundle pairs that log service with a JSON serializer.
        mServices = new Services(logService, new JsonSerializeService());
        // Every model and manager is initialized before the "LoadGameData" broadcast, so any
        // listener registered during these Init calls receives that event.
        Singleton<LocalizationManager>.Instance.Init(logService);
        RecordModel.Instance.Init(logService);
        PrologueModel.Instance.Init(logService);
        UIManager.Instance.Init();
        BuildingModel.Instance.Init(logService);
        SchoolModel.Instance.Init(logService);
        TechnologyModel.Instance.Init();
        ScheduleModel.Instance.Init(logService);
        ProduceModel.Instance.Init(logService);
        RecipeModel.Instance.Init(logService);
        StopeModel.Instance.Init(logService);
        QuietroomModel.Instance.Init(logService);
        ClinicModel.Instance.Init(logService);
        HouseModel.Instance.Init(logService);
        TipsModel.Instance.Init(logService);
        ProjectileModel.Instance.Init(logService);
        ItemModel.Instance.Init(logService);
        CharacterModel.Instance.Init(logService);
        SkillModel.Instance.Init(logService);
        InjuryModel.Instance.Init(logService);

        FunctionModel.Instance.Init(logService);
        FormularModel.Instance.Init(logService);
        TriggerModel.Instance.Init(logService);
        ModifierModel.Instance.Init(logService);
        TimeModel.Instance.Init(logService);
        TimerManager.Instance.Init(16);
        BattleModel.Instance.Init(logService);
        MartialSkillModel.Instance.Init(logService);
        ShopModel.Instance.Init(logService);
        FarmModel.Instance.Init(logService);
        ForestModel.Instance.Init(logService);
        SmithyModel.Instance.Init(logService);
        EscortAgencyModel.Instance.Init(logService);
        AllianceModel.Instance.Init(logService);
        ChallengeModel.Instance.Init(logService);
        BountyModel.Instance.Init(logService);
        EnvironmentObjModel.Instance.Init(logService);
        CorpseModel.Instance.Init(logService);
        CriminalModel.Instance.Init(logService);
        GambleModel.Instance.Init(logService);
        WeiqiModel.Instance.Init(logService);
        MapModel.Instance.Init(logService);
        MapEntityModel.Instance.Init(logService);
        MapInteractionModel.Instance.Init(logService);
        QuestModel.Instance.Init(logService);
        RandomQuestModel.Instance.Init(logService);
        StealthGameModel.Instance.Init(logService);
        ArchieveModel.Instance.Init();

        // This is sent only after all the Init calls above have run.
        EventDispatcher.Broadcast("LoadGameData");
        // The argument handlers are static: bound once per run.
        if (!sFunctionArgInited)
        {
            sFunctionArgInited = true;
            // Because the flag is static, a second GlobalManager created in the same run skips
            // this call but still runs the rest of Awake.
            FunctionArg.Init();
        }
        // This runs after the argument handlers are bound, whether they were bound now or earlier
        // in the run.
        TriggerModel.Instance.AddTriggerFunction();
        // The state is set before "GameDataLoaded" is broadcast, so listeners of that event
        // already see DataLoaded.
        mGlobalState = GlobalState.DataLoaded;
        EventDispatcher.Broadcast("GameDataLoaded");
        // The prompt panel stays open so that its "Prompt.ShowPrompt" listener is live.
        UIManager.Instance.OpenUnique(PanelEnum.Prompt);
        logService.LogInfo("Open " + PanelEnum.Login);
        // The title screen opens last, after the prompt panel.
        UIManager.Instance.OpenUnique(PanelEnum.Login);
    }

    /// <summary>
    /// Called once a save has been loaded (after "LoadUserData").
    /// </summary>
    public void StartGame()
    {
        // The prompt panel is opened again here with OpenUnique, alongside the main and record
        // panels, for the loaded game.
        UIManager.Instance.OpenUnique(PanelEnum.Prompt);
        UIManager.Instance.OpenUnique(PanelEnum.Main);
        UIManager.Instance.OpenUnique(PanelEnum.Record);
    }
}
