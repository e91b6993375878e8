/// <summary>
/// Plain data holders: an integer direction pair, an interaction rule built from attribute and
/// state flags, martial chokepoint values, and a player tag constant.
/// </summary>
public struct Direction
{
	public int x;
	public int y;
}

public struct GeneralInteraction
{
	public GeneralInteractionType Type;
	public EntityAttributes RequiredAttributes;
	public EntityState AvailableState;
	public EntityAttributes ExclusiveAttributes;
}

public struct MartialChokepointInfo
{
	public int NameID;
	public int MaxLevel;
	public int Progress;
	public float SuccessRatio;
	public string BreakthroughMedicine;
}

public static class DrunkTags
{
	public const string Player = "Player";
}
