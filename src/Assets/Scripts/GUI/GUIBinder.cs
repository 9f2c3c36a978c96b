using UnityEngine;

/// <summary>
/// An element that shows one model object: SetBinding gives it the object and RefreshBindings shows it.
/// </summary>
public abstract class GUIBinder : MonoBehaviour
{
	public object BindingSource { get; private set; }

	public void SetBinding( object t_Source )
	{
		BindingSource = t_Source;
		RefreshBindings();
	}

	public abstract void RefreshBindings();
}

/// <summary>
/// A GUIBinder whose model is of a known type.
/// </summary>
public abstract class GUIBinder<T> : GUIBinder
{
	public T Source
	{
		get
		{
			return (T)BindingSource;
		}
	}
}
