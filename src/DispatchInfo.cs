/// <summary>
/// A kind of work: its name text, the text shown while doing it and the skill it needs (below 0
/// for none).
/// </summary>
public class DispatchInfo
{
    public int NameID;
    public int DispatchingNameID;
    public SkillType requiredSkill;
}
