/// <summary>
/// Two float fields holding a current and a maximum HP value.
/// </summary>
public class BillBoard
{
	public float HP;
	public float MaxHP;
}
