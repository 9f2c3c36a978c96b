/*
 * Static registry of Elements by string key behind one instance, which Create or CreateIfNeeded
 * must set before any other call. Keys that start with "windowtype.", in any case, first ask
 * WindowManager to load that window on demand, except in IsLoaded and Remove.
 */
using UnityEngine;
using System.Collections.Generic;
	
public class ElementManager
{
	private static ElementManager instance;

	private Dictionary<string, Element> elements;
	
	private ElementManager()
	{
		//Instantiate the set list
		elements = new Dictionary<string, Element>();
	}

	public static void Create()
	{
		instance = new ElementManager();
	}

	public static void CreateIfNeeded()
	{
		if(instance == null)
		{
			instance = new ElementManager();
		}
	}
	
	public static void Add(string key, GameObject value)
	{
		Element element;
		// Dictionary.Add throws on a duplicate key; managedKey lets Element.Destroy remove the
		// entry later.
		instance.elements.Add(key, element = new Element(value));
		element.managedKey = key;
	}

	public static void Add(string key, Element value)
	{
		instance.elements.Add(key, value);
		value.managedKey = key;
	}

	private static void EnsureWindow (string key)
	{
		// For example, "WindowType.Shop" becomes "windowtype.shop" and then "shop", which is
		// passed to ToEnum; other keys are left alone.
		var l_lp_key = key.ToLower();


		if(l_lp_key.StartsWith("windowtype."))
		{
			var l_lp_windowName =  l_lp_key.Replace("windowtype.",string.Empty);

			var l_WindowType = l_lp_windowName.ToEnum<WindowType>();

			WindowManager.ExecuteLoadOnDemand(l_WindowType);
		}
	}
	
	public static Element Get(string key)
	{
		EnsureWindow(key);	
		// The indexer throws KeyNotFoundException when the key is absent; GetIfContains returns
		// null instead.
		return instance.elements[key];
	}
	
	public static T Get<T>(string key) where T : Component
	{
		EnsureWindow(key);
		return instance.elements[key].GetComponent<T>();
	}
	
	public static void Remove(string key)
	{
		instance.elements.Remove(key);
	}
	
	public static bool Contains(string key)
	{
		EnsureWindow(key);
		return instance.elements.ContainsKey(key);
	}
	
	public static bool IsLoaded(string key)
	{
		// Checks the registry without the load-on-demand step.
		return instance.elements.ContainsKey(key);
	}
	
	public static Element GetIfContains(string key)
	{
		if(Contains(key))
		{
			return instance.elements[key];
		}
		{
			return null;
		}
	}
	
	public static T GetIfContains<T>(string key) where T : Component
	{
		if(Contains(key))
		{
			return instance.elements[key].GetComponent<T>();
		}
		else
		{
			return null;
		}
	}
	
	public static void ExecuteIfContains<T>(string key, GenericDelegate<T> del) where T : Component
	{
		T component = GetIfContains<T>(key);
		
		if(component != null)
		{
			del(component);
		}
	}
	
	public static void ExecuteIfContainsAndWindowsReady<T>(string key, GenericDelegate<T> del) where T : Component
	{
		// The check runs only when WindowManager reports all windows ready, so the key is looked
		// up at that later time.
		WindowManager.ExecuteWhenAllWindowsAreReady( () => { ExecuteIfContains<T>(key, del); } );
	}

	public static bool IsCreated
	{
		get { return !(instance == null); }
	}
}
