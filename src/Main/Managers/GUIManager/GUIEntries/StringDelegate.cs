/// <summary>
/// A callback given a text.
/// </summary>
public delegate void StringDelegate(string text);
