using GameSparks.Core;

/// <summary>
/// A callback given the data of a server answer.
/// </summary>
public delegate void DataProcessDelegate(GSData data);
