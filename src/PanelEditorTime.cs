/// <summary>
/// Time editor: the time as its packed number YYMDDHHQ (see TimeModel.CalcTotalQuarters(int)) in
/// the integer editor's input field.
/// </summary>
public class PanelEditorTime : PanelEditorInteger
{
}
