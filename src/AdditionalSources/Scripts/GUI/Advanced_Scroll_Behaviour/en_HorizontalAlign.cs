/// <summary>
/// Where an element sits along the horizontal axis of its area.
/// </summary>
public enum en_HorizontalAlign
{
    LEFT,
    MIDDLE,
    RIGHT
}
