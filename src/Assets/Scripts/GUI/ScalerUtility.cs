using UnityEngine;

public static class ScalerUtility
{
	/// <summary>
	/// The size that an object of the given size gets when it is scaled to the base size in the given mode.
	/// </summary>
	public static Vector2 GetSize( Vector2 t_BaseSize, Vector2 t_CurrentSize, en_ScalerModes t_Mode )
	{
		if ( t_Mode == en_ScalerModes.Fit )
		{
			float t_f_Scale = Mathf.Min( t_BaseSize.x / t_CurrentSize.x, t_BaseSize.y / t_CurrentSize.y );
			return t_CurrentSize * t_f_Scale;
		}

		return t_BaseSize;
	}
}
