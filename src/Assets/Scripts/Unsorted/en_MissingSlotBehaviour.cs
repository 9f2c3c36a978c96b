/// <summary>
/// What GUISlotedPanel does when it has more items than slots.
/// </summary>
public enum en_MissingSlotBehaviour
{
    ThrowException
}
