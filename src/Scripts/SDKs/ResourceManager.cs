/*
 * Caches prefabs loaded from Resources by path in two tiers: a per-instance cache that Clear and
 * CreateInstance empty, and a static cache that survives them and holds hero textures and pushed
 * preloads. GetResource checks the static tier first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResourceManager
{
	private static ResourceManager				instance;
	
	private Dictionary<string, GameObject>		resources = new Dictionary<string, GameObject>();
	private HashSet<string>						registeredheroesTextures = new HashSet<string>();
	
	static private Dictionary<string, GameObject>	staticResources	= new Dictionary<string, GameObject>();
	static private HashSet<string>					loadedHeroesTextures = new HashSet<string>();
	
	public static void CreateInstance()
	{
		if(instance != null)
		{
			Clear();
		}
		
		instance		= new ResourceManager();
	}
	
	public static GameObject GetResource(string path)
	{
		if(staticResources.ContainsKey(path))
		{
			return staticResources[path];
		}
		
		return Load(path);
	}
	
	public static GameObject Load(string path)
	{
		if(instance.resources.ContainsKey(path))
		{
			return instance.resources[path];
		}
		
		GameObject go = Resources.Load<GameObject>(path);
		// A null result from Resources.Load is cached too, so a missing path is not loaded again.
		instance.resources.Add(path, go);
		
		return go;
	}
	
	public static void Unload(string key)
	{
		if(instance.resources.Remove(key))
		{
			Resources.UnloadUnusedAssets();
		}
	}
	
	public static void UnloadStatic(string key)
	{
		if(staticResources.Remove(key))
		{
			Resources.UnloadUnusedAssets();
		}
	}
	
	public static void UnloadAny(string key)
	{
		// The || short-circuits, so when the static entry is removed, an instance entry with the
		// same key stays.
		if(staticResources.Remove(key) || instance.resources.Remove(key))
		{
			Resources.UnloadUnusedAssets();
		}
	}
	
	public static void RegisterHeroTexture(string path)
	{
		if(!instance.registeredheroesTextures.Contains(path))
		{
			instance.registeredheroesTextures.Add(path);
		}
	}
	
	public static void UnregisterHeroTexture(string path)
	{
		if(instance.registeredheroesTextures.Contains(path))
		{
			instance.registeredheroesTextures.Remove(path);
		}
	}
	
	public static void SyncHeroesTextures()
	{
		// Reconciles the static cache with the registered set. With {a, b} loaded and {b, c}
		// registered, a is removed and unused assets are unloaded, b is found in the cache, c is
		// loaded, and {b, c} becomes the loaded set.
		Queue<string> removeList = new Queue<string>();
		
		foreach(string key in loadedHeroesTextures)
		{
			if(!instance.registeredheroesTextures.Contains(key))
			{
				removeList.Enqueue(key);
			}
		}
		
		foreach(string key in removeList)
		{
			staticResources.Remove(key);
		}
		
		if(removeList.Count > 0)
		{
			Resources.UnloadUnusedAssets();
		}
		
		foreach(string key in instance.registeredheroesTextures)
		{
			LoadStatic(key);
		}
		
		loadedHeroesTextures = new HashSet<string>(instance.registeredheroesTextures);
	}
	
	public static GameObject LoadStatic(string path)
	{
		if(staticResources.ContainsKey(path))
		{
			return staticResources[path];
		}
		
		GameObject go = Resources.Load<GameObject>(path);
		staticResources.Add(path, go);
		
		return go;
	}
	
	public static void PreloadStaticPush(string path, GameObject asset)
	{
		// An existing entry is kept, not replaced.
		if(!staticResources.ContainsKey(path))
		{		
			staticResources.Add(path, asset);
		}
	}
	
	public static void Clear()
	{
		// Empties only the per-instance cache and does not call UnloadUnusedAssets.
		if(instance != null)
		{
			instance.resources.Clear();
		}
	}
	
	public static void ClearAll()
	{
		Clear();
		
		staticResources.Clear();
	}
}
