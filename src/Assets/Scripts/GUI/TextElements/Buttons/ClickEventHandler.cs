/// <summary>
/// Handles a click on a GUIButton.
/// </summary>
public delegate void ClickEventHandler(GUIButton sender);
