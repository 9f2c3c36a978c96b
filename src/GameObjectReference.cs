using UnityEngine;

// This is simply a class that has a reference field for a game object.
//
// It is needed as there is no other way to store a gameobject reference
// in a dictionary. The actual type GameObject is unavailable.

public class GameObjectReference : MonoBehaviour {
	
	/// <summary>
	/// Refernce to a game object.
	/// </summary>
	public GameObject reference;
}
