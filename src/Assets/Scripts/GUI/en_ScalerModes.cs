/// <summary>
/// How GUIScalerBehaviour brings an object to its base size: Stretch fills it on both axes, Fit keeps the aspect and stays inside.
/// </summary>
public enum en_ScalerModes
{
	Stretch,
	Fit
}
