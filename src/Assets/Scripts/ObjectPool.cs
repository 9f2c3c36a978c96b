/*
 * Keeps spare GameObjects in per-key queues, split into a lasting set and a scene set that
 * OnSceneChange empties. Every static call goes through the one instance set in Awake, so Awake
 * must have run first, and OnSceneChange must have run before the scene set is used, because it
 * creates that set's holder object. AddToPool parks an object under an inactive parent.
 * GetFromPool hands back the oldest entry for a key, or null when the key is unknown or its queue
 * is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
	public const string BORDER = "BORDER";

	private static ObjectPool instance;

	private Dictionary<string, LinkedList<GameObject>> pool;
    private Dictionary<string, LinkedList<GameObject>> scenePool;

	private bool awaken;

    private GameObject scenePoolGO;

	private void Awake()
	{
		if (awaken)
		{
			return;
		}

		awaken = true;

		instance = this;
		instance.pool = new Dictionary<string, LinkedList<GameObject>>();
        instance.scenePool = new Dictionary<string, LinkedList<GameObject>>();
		// Deactivating the pool object makes every object parented under it inactive in the
		// hierarchy until it is taken out.
		gameObject.SetActive(false);
	}

    public static void OnSceneChange()
    {
        instance.scenePool.Clear();
        instance.scenePoolGO = new GameObject("ScenePool");
        instance.scenePoolGO.SetActive(false);
    }

	/// <summary>
	/// Gets the object from specified pool, null if not found
	/// </summary>
	/// <returns>The from pool.</returns>
	/// <param name="poolType">Pool type.</param>
	public static GameObject GetFromPool(string poolType, bool useScenePool = false)
	{
        Dictionary<string, LinkedList<GameObject>> _pool = useScenePool ? instance.scenePool : instance.pool;
		if (!_pool.ContainsKey(poolType))
		{
			return null;
		}

		var _pooledTypeList = _pool[poolType];

		// check for object
		if (_pooledTypeList.Count > 0)
		{
			GameObject _obj = _pooledTypeList.First.Value;
			// Taking from the front while AddToPool appends at the back makes each key first-in,
			// first-out.
			_pooledTypeList.RemoveFirst();
			_obj.transform.parent = null;
			return _obj;
		}

		// not found
		return null;
	}

	/// <summary>
	/// Adds the to pool.
	/// </summary>
	/// <param name="poolType">Pool type.</param>
	/// <param name="pooledObject">Pooled object.</param>
	public static void AddToPool(string poolType, GameObject pooledObject, bool useScenePool = false)
	{
        Dictionary<string, LinkedList<GameObject>> _pool = useScenePool ? instance.scenePool : instance.pool;
		if (!_pool.ContainsKey(poolType))
		{
			_pool.Add(poolType, new LinkedList<GameObject>());
		}

        pooledObject.transform.parent = useScenePool ? instance.scenePoolGO.transform : instance.transform;

        LinkedList<GameObject> _pooledTypeList = _pool[poolType];
		
		_pooledTypeList.AddLast(pooledObject);
	}
}
