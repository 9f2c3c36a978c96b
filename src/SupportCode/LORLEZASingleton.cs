using UnityEngine;

/// <summary>
/// A component of which one lives for the whole game: Instance finds it, or creates it on an object of its own
/// kept across scenes, and has it Recreate its state.
/// </summary>
public abstract class LORLEZASingleton<T> : MonoBehaviour where T : LORLEZASingleton<T>
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
				if (instance == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					instance = go.AddComponent<T>();
				}
				instance.Recreate();
			}
			return instance;
		}
	}

	public abstract void Recreate();
}
