namespace StoryboardSystem
{
  /// <summary>
  /// In which of the frame's updates StoryboardsCore processes a storyboard; None keeps it out of both.
  /// </summary>
  public enum en_StoryboardUpdateType
  {
    None,
    Update,
    LateUpdate
  }
}
