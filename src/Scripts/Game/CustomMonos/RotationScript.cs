/*
 * Spins the object around Z by decreasing a single static angle that every instance shares,
 * wrapping it back by 360 when it drops below zero. Each active instance subtracts its own step
 * from that shared angle every frame.
 */
using UnityEngine;

public class RotationScript : MonoBehaviour {

	// ===========================================================
	// STATIC VARIABLES
	public float rotationSpeed = 50f;
	static float StableRotation = 0;

	// ===========================================================
	// MONOBEHAVIOUR METHODS
	void Update () {
		StableRotation -= rotationSpeed * Time.deltaTime;
		if(StableRotation < 0) {
			StableRotation += 360;
		}
		gameObject.transform.localEulerAngles = new Vector3(0, 0, StableRotation);
	}
}
