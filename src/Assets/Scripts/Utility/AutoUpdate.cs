/*
 * Runs every registered object once per AutoUpdater.Update call. A delegate wrapper keeps calling
 * its callback on each update until the callback returns false. AutoUpdater.Create must run before
 * any Register, Unregister or Update, since all of them use the static instance.
 */
using System.Collections.Generic;

public class AutoUpdateByDelegate : IAutoUpdatable
{
	public delegate bool AutoUpdateDelegate();
	
	AutoUpdateDelegate auDelegate;
	int delay;

	/// <summary>
	/// Registers itself on construction, so Create needs no kept reference.
	/// </summary>
	AutoUpdateByDelegate(AutoUpdateDelegate auDelegate, int delay)
	{
		this.auDelegate = auDelegate;
		this.delay = delay;
		
		AutoUpdater.Register(this);
	}

	public static void Create(AutoUpdateDelegate auDelegate, int delay = 1)
	{
		new AutoUpdateByDelegate(auDelegate, delay);
	}

	/// <summary>
	/// Skips the first delay calls; with delay 1, for example, the delegate first runs on the
	/// second update.
	/// </summary>
	public void AutoUpdate()
	{
		if(delay > 0)
		{
			delay--;
			return;
		}

		if(!auDelegate())
		{
			AutoUpdater.Unregister(this);
		}
	}
}

public class AutoUpdater {
	private AutoUpdater()
	{
		updatables = new List<IAutoUpdatable>();
	}

	private static AutoUpdater instance;
	public static void Create()
	{
		instance = new AutoUpdater();
	}

	List<IAutoUpdatable> updatables;

	public static void Update()
	{
		// Backwards iteration lets an item unregister itself during AutoUpdate without other items
		// being skipped.
		for(int i = instance.updatables.Count - 1; i >= 0; --i)
		{
			if(instance.updatables[i] == null)
			{
				instance.updatables.RemoveAt(i);
				continue;
			}
			
			instance.updatables[i].AutoUpdate();
		}
	}
	
	public static void Register(IAutoUpdatable updatableObject)
	{
		instance.updatables.Add(updatableObject);
	}
	
	public static void Unregister(IAutoUpdatable updatableObject)
	{
		instance.updatables.Remove(updatableObject);
	}
}
