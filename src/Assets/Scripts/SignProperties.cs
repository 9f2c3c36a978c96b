/*
 * On start, sets the object's local Z to -0.21 and keeps X and Y.
 */
using UnityEngine;

public class SignProperties : MonoBehaviour {

	// Use this for initialization
	void Start () {
		gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x,gameObject.transform.localPosition.y,-0.21f);
	}
}
