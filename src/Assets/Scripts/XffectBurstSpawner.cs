/*
 * Spawns effectToSpawn as a child at the local origin every spawnDelay seconds, starting on the
 * first frame, and destroys each copy after autoDestroyAfter seconds when that is positive. Clear
 * destroys all children from an inspector button. Update prunes destroyed entries from the
 * tracking list.
 */
using UnityEngine;
using System.Collections.Generic;

public class XffectBurstSpawner : SuperMonoBehaviour {

	public GameObject 	effectToSpawn;
	public float 		autoDestroyAfter = 0;
	public float		spawnDelay = 2;

	private float		currDelay = 0;
	private List<GameObject> allObjects = new List<GameObject>();

	// Use this for initialization
	void Start () {
	
	}

	[SuperMethodButton]
	public void Clear(){
		foreach (Transform child in transform){
			GameObject.Destroy(child.gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () {
		currDelay -= Time.deltaTime;
		if (currDelay<0){
			currDelay = spawnDelay;
			if (effectToSpawn!=null){
				GameObject effect = (GameObject)GameObject.Instantiate(effectToSpawn);
				effect.transform.parent = transform;
				effect.transform.localPosition = StaticDefinition.Vector3Zero;
				allObjects.Add(effect);
				if (autoDestroyAfter>0){
					Destroy(effect,autoDestroyAfter);
				}
			}
		}
		//Remove destroyed items
		for (int i = allObjects.Count-1; i >= 0; i--){
			if (allObjects[i] == null){
				allObjects.RemoveAt(i);
			}
		}
	}

}
