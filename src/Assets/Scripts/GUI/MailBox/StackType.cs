/// <summary>
/// Names for the window at the top of WindowManager's stack of closed windows (WindowManager.TopStackType).
/// </summary>
public static class StackType
{
    // No window below: the window was opened from the scene itself.
    public const WindowType BASE = WindowType.NONE;
}
