using UnityEngine;

/// <summary>
/// Shows an enum field in the inspector as a row of buttons, one for each value.
/// </summary>
public class EnumFlatAttribute : PropertyAttribute
{
}
