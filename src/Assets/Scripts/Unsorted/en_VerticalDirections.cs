/// <summary>
/// The way GUIWrapPanel advances from one line to the next.
/// </summary>
public enum en_VerticalDirections
{
    Up,
    Down
}
