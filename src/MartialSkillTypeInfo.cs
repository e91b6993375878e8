/// <summary>
/// A plain data record for a martial skill type: name id, factors, related property and damage,
/// base skill, and property arrays.
/// </summary>
public class MartialSkillTypeInfo
{
    public int NameID;
    public float AttackFactor;
    public float AtkSpeedFactor;
    public float ForceAtkFactor;
    public float ChaseFactor;
    public CharacterPropertyType RelatedEfficiency;
    public int RelatedDamage;
    public MartialSkillData BasicSkill;
    public MartialProperty[] IncludedProperties;
    public CharacterPropertyType[] effectProperties;
}
