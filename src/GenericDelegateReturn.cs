/// <summary>
/// A function that gives back one value.
/// </summary>
public delegate T GenericDelegateReturn<T>();
