/// <summary>
/// Seven relation levels ordered from MostHostile at -3 to Closest at 3, centred on Neutral at 0,
/// each with display text; AllianceRelation pairs a level with a raw integer score.
/// </summary>
public enum AllianceRelationLevel
{
    [System.ComponentModel.Description("不共戴天")]MostHostile = -3, //最敌对: -100
    [System.ComponentModel.Description("水火不容")]Hostile = -2, //敌对     :-75
    [System.ComponentModel.Description("剑拔弩张")]Unfriendly= -1, //冷淡     :-50
    [System.ComponentModel.Description("泛泛之交")]Neutral = 0, //客气     :0
    [System.ComponentModel.Description("偶有来往")]Friendly = 1, //商业伙伴 :50
    [System.ComponentModel.Description("过从甚密")]Close = 2, //亲密：75
    [System.ComponentModel.Description("同气连枝")]Closest = 3, //最亲密：100
}
public struct AllianceRelation
{
    public AllianceRelationLevel Level;
    public int RelationValue;
}
