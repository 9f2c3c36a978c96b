namespace StoryboardSystem
{
    /// <summary>
    /// What StoryboardDefinition.Play does when its storyboard is already running.
    /// </summary>
    public enum en_OverridePlayMode
    {
        Ignore,
        ResetProgress,
        ResetStoryboard
    }
}
