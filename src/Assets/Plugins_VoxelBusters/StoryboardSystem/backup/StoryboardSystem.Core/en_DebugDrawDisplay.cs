namespace StoryboardSystem
{
    /// <summary>
    /// When a storyboard's debug graphics are drawn in the editor.
    /// </summary>
    public enum en_DebugDrawDisplay
    {
        OnSelect,
        Hide
    }
}
