/// <summary>
/// ElementManager keys of the conditional layers that GUIScript creates under "ConditionalLayer".
/// </summary>
public static class ConditionalLayer
{
    public const string Village = "ConditionalLayer.Village";
}
