/// <summary>
/// Where ScreenSnappingScript pins an object along the screen's height (DISABLED leaves it where it is).
/// </summary>
public enum SnappingY
{
	DISABLED = 0,
	TOP,
	CENTER,
	BOTTOM,
	PERCENT
}
