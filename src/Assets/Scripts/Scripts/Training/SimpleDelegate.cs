/// <summary>
/// An action without arguments: the callbacks of buttons, dialogs and requests.
/// </summary>
public delegate void SimpleDelegate();
