namespace StoryboardSystem
{
    /// <summary>
    /// Where StoryboardDefinition.Stop leaves the animated values: at the end or at the start.
    /// </summary>
    public enum en_StopTypes
    {
        ToEnd,
        ToStart
    }
}
