/*
 * Slides the object along world X every frame at unitsPerSecond, scaled by frame time; negative
 * values move it left.
 */
using UnityEngine;

public class MoveOverXAxis : MonoBehaviour
{
	public float unitsPerSecond;

	void Update ()
	{
		gameObject.transform.position = new Vector3 (gameObject.transform.position.x + unitsPerSecond * Time.deltaTime, gameObject.transform.position.y, gameObject.transform.position.z);
	}
}
