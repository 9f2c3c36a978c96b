/// <summary>
/// The direction in which GUIStackPanel lays out its children.
/// </summary>
public enum en_Orientation
{
    HORIZONTAL,
    VERTICAL
}
