namespace StoryboardSystem
{
    /// <summary>
    /// What a storyboard does while its master object is inactive: pause, or keep updating all its values.
    /// </summary>
    public enum en_DisableBehaviours
    {
        Pause,
        UpAll
    }
}
