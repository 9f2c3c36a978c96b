/// <summary>
/// One released version of the bundle: its number, its build type ("ALPHA", or empty for a release) and its place in the history.
/// </summary>
public class TrackedBundleVersionInfo
{
    public readonly string version;
    public readonly string buildType;
    public readonly int index;

    public TrackedBundleVersionInfo(string version, string buildType, int index)
    {
        this.version = version;
        this.buildType = buildType;
        this.index = index;
    }
}
