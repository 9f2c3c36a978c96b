/// <summary>
/// Along which axis a skin material is clipped by a scrolled area; NO is the same as DISABLED.
/// </summary>
public enum AutoClip
{
    DISABLED,
    NO = DISABLED,
    X,
    Y
}
