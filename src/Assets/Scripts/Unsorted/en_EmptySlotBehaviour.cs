/// <summary>
/// What GUISlotedPanel does with the slots that no item fills: leave them as they are, or disable them.
/// </summary>
public enum en_EmptySlotBehaviour
{
    None,
    Disable
}
