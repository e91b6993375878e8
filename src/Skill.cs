/// <summary>
/// Martial skill enums.
/// </summary>
public static class Skill
{
	/// <summary>
	/// Skill grade, from the lowest to the highest; a MartialSkillInfo's Grade.
	/// </summary>
	public enum SkillGradeEnum
	{
		Grade0,
		Grade1,
		Grade2,
		Grade3,
		Grade4,
	}
}
