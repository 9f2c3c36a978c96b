/// <summary>
/// Variant of a gameplay (Main.gameplaySubType); the mode configs are keyed by its name.
/// </summary>
public enum GameplaySubType
{
	Normal = 0,
	Hardcore
}
