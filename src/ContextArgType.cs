/// <summary>
/// Keys for arguments held in a context, numbered implicitly from ManipulatedItem at 0; Count comes
/// last and equals the number of keys, so inserting a member mid-list renumbers every member after
/// it.
/// </summary>
public enum ContextArgType
{
    ManipulatedItem = 0,

    ManipulatedItemAmount,

    TriggerPlayer,

    CurTrigger,

    CurDynamicTrigger,

    ClickedDialogID,

    ClickedButtonIndex,

    TriggerQuest,

    TriggerQuestStage,

    GivedMoney,

    FilterCharacter,

    EnumCharacter,

    TriggerBuilding,

    TriggerMapEntity,
    
    TriggerMapEntityEvent,
    
    Interaction,

    CombatWinners,

    TriggerReply,

    TriggerCharacter,

    TriggerAsk,

    TriggerBattleEntity,

    CasterBattleEntity,

    TargetBattleEntity,

    Damage,

    OriginDamage,

    MovesDefaultTarget,

    CostMP,
    
    Modifier,

    TriggerRandomQuest,

    Count
}
