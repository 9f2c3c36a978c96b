/// <summary>
/// An element inside a scrolled area that clips itself to the area's left and right edges.
/// </summary>
public interface ISetShaderProperties
{
	void SetShaderProperties(float left, float right);
}
