/// <summary>
/// A node's data in the editors' tree control.
/// </summary>
public class TreeViewData
{
}
