/// <summary>
/// Game-data settings loaded by ProduceModel, which exposes MaxCountPerQueue as a property.
/// </summary>
public class ProduceGameData
{
	public int MaxCountPerQueue;
}
