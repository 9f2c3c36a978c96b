using System.Collections.Generic;

/// <summary>
/// A callback given the list that a server answer holds.
/// </summary>
public delegate void ArrayProcessDelegate(IEnumerable<object> array);
