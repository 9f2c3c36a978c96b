/// <summary>
/// A callback given a changing value.
/// </summary>
public delegate void FloatDelegate(float value);
