/// <summary>
/// A callback given a yes/no answer.
/// </summary>
public delegate void BoolDelegate(bool value);
