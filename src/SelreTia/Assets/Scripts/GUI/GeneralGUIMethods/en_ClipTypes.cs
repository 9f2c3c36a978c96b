using System;

/// <summary>
/// The axes along which an element is clipped by its scrolled area; both may be set.
/// </summary>
[Flags]
public enum en_ClipTypes
{
	None = 0,
	Horizontal = 1,
	Vertical = 2
}
