using UnityEngine;

/// <summary>
/// Moves its camera smoothly after a target in the plane; the camera keeps its own depth.
/// </summary>
public class SmoothCameraScript : MonoBehaviour
{
	public Transform target;

	/// <summary>
	/// Roughly the time, in seconds, in which the camera catches up with its target.
	/// </summary>
	public float smoothTime = 0.5f;

	private void LateUpdate()
	{
		if(target == null)
			return;

		Vector3 goal = new Vector3(target.position.x, target.position.y, transform.position.z);
		transform.position = Vector3.Lerp(transform.position, goal, Mathf.Clamp01(Time.deltaTime / smoothTime));
	}
}
