/// <summary>
/// A clickable control that a scroll panel can lock while it is being dragged.
/// </summary>
public interface IClickLockControl
{
    /// <summary>
    /// If <code>false</code>, clicks on the control are not registered.
    /// </summary>
    bool IsClickPanelAllowed { get; set; }
}
