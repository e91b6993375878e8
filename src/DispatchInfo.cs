/// <summary>
/// A kind of work: its name text and the skill it needs (below 0 for none).
/// </summary>
public class DispatchInfo
{
    public int NameID;
    public SkillType requiredSkill;
}
