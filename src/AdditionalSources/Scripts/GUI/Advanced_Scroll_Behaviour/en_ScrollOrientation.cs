using System;

/// <summary>
/// The axes along which a panel scrolls; both may be set.
/// </summary>
[Flags]
public enum en_ScrollOrientation
{
    Horizontal = 1,
    Vertical = 2
}
