/// <summary>
/// A callback given one value.
/// </summary>
public delegate void GenericDelegate<T>(T value);
