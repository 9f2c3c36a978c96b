/// <summary>
/// What GUIWrapPanel fills first: a line (row) or a column.
/// </summary>
public enum en_GridElements
{
    Line,
    Column
}
