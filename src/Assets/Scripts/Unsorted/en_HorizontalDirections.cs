/// <summary>
/// The way GUIWrapPanel advances along a line.
/// </summary>
public enum en_HorizontalDirections
{
    Left,
    Right
}
