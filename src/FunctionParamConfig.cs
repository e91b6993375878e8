/// <summary>
/// One parameter of a configured function: the name of its argument kind.
/// </summary>
public class FunctionParamConfig
{
    public string ArgType;
}
