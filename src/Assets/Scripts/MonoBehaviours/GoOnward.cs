/*
 * Moves the object along its local x axis by speed units per second every frame, optionally
 * wrapping it around a band centred on the main camera.
 */
using UnityEngine;

public class GoOnward : MonoBehaviour
{
	public float speed = 20f;
	public bool loop = true;

	void Update ()
	{
		float positionChange = transform.localPosition.x + speed * Time.deltaTime;
		if (loop)
		{
			// The band spans orthographicSize either side of the camera's x; with size 5 and
			// camera x 10, passing 15 jumps to 5 and dropping below 5 jumps to 15.
			if (positionChange > CameraElement.MainCameraComponent.orthographicSize + CameraElement.MainCameraComponent.transform.position.x)
			{
				positionChange = -CameraElement.MainCameraComponent.orthographicSize + CameraElement.MainCameraComponent.transform.position.x;
			}
			else
			if (positionChange < -CameraElement.MainCameraComponent.orthographicSize + CameraElement.MainCameraComponent.transform.position.x)
			{
				positionChange = CameraElement.MainCameraComponent.orthographicSize + CameraElement.MainCameraComponent.transform.position.x;
			}
		}
		transform.localPosition = new Vector3(positionChange, transform.localPosition.y, transform.localPosition.z);
	}
}
