/// <summary>
/// Runs coroutines for plain classes that have no component of their own.
/// </summary>
public class ScriptThread : SingletonMonoBehaviour<ScriptThread>
{
}
