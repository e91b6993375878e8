/// <summary>
/// An escort order, offered or under way: cargo, destination, carrier and how far it has come.
/// </summary>
public class OrderData
{
	public int Level;
	public int ChrID;
	public int Value;
	public int ManPower;
	public string LocationID;
	public int ObjectDistance;
	public float CurrentDistance;
	public float Speed;
	public float ElapsedTime;
	public bool EventTriggered;
	public int EventIndex;
	public int ChangedDistance;
	public int ChangedValue;
	public int ChangedManPower;
}
