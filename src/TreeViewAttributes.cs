/// <summary>
/// Bit flags: Remove 1, AddChild 2, Copy 4, EditText 8, Drag 16.
/// </summary>
public enum TreeViewAttributes
{
    None      = 0,
    Remove    = 1,
    AddChild  = 2,
    Copy      = 2 << 1,
    EditText  = 2 << 2,
    Drag      = 2 << 3,
}
