/// <summary>
/// A character's level and experience in one craft (SkillType); a forbidden craft is not worked.
/// </summary>
public class SkillData
{
    public int Type;
    public int Level;
    public float Exp;
    public bool Forbidden;
}
