/// <summary>
/// A callback given a slider whose value changed.
/// </summary>
public delegate void SliderDelegate(SliderScript slider);
