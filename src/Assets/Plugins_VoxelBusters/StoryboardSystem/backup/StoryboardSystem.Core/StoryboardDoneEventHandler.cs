namespace StoryboardSystem
{
    /// <summary>
    /// Handles the end of a storyboard (or of one of its repeats).
    /// </summary>
    public delegate void StoryboardDoneEventHandler(Storyboard storyboard);
}
