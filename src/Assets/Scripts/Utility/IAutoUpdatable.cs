/// <summary>
/// An object that AutoUpdater updates once a frame while it is registered.
/// </summary>
public interface IAutoUpdatable
{
	void AutoUpdate();
}
