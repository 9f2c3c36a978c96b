using UnityEngine;

/// <summary>
/// Shows a [Flags] enum field in the inspector as a mask, so that several values can be ticked.
/// </summary>
public class EnumFlagAttribute : PropertyAttribute
{
}
