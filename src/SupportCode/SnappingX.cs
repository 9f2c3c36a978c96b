/// <summary>
/// Where ScreenSnappingScript pins an object along the screen's width (DISABLED leaves it where it is).
/// </summary>
public enum SnappingX
{
	DISABLED = 0,
	LEFT,
	CENTER,
	RIGHT,
	PERCENT
}
