/// <summary>
/// Where an element sits along the vertical axis of its area.
/// </summary>
public enum en_VerticalAlign
{
    TOP,
    MIDDLE,
    BOTTOM
}
