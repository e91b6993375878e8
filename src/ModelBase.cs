/// <summary>
/// Base of the game's models: a singleton component named by mName, the key of its data files.
/// </summary>
public class ModelBase<T> : SingletonMonoBehaviour<T> where T : ModelBase<T>
{
    protected string mName;
}
