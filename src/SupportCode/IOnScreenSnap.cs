/// <summary>
/// A component told by ScreenSnappingScript when its object has been snapped to the screen again.
/// </summary>
public interface IOnScreenSnap
{
	void OnScreenSnap();
}
