/*
 * Gives a dragged camera momentum after release. While a drag is active, Update samples the camera
 * position into a short history, DragEnded turns that history's first-to-last movement into a
 * velocity, and later Update calls move the camera by it and let it decay. DragStarted and
 * DragEnded must bracket each drag, and ClearDrag stops any glide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraForceScript : MonoBehaviour {
	const int storageCapacity = 10;
	public bool is3dCamera;
	public float power;
	Queue<Vector2> positionHistory = new Queue<Vector2>();
	Vector2 velocity = Vector2.zero;
	bool registerHistory;
	WorldMapCameraScript worldMapCameraScript;
	
	void Awake() {
		if (is3dCamera) {
			worldMapCameraScript = GetComponent<WorldMapCameraScript>();
		}
	}
	
	void Update() {

		if (registerHistory) {
			Vector3 pos = transform.position;
			if (is3dCamera) {
				// A 3D camera moves over x and z, so z is stored in the y slot and the history
				// stays two-dimensional.
				pos.y = pos.z;
			}
			positionHistory.Enqueue(pos);
			if (positionHistory.Count > storageCapacity)
				positionHistory.Dequeue();
		}
		
		if (velocity.x != 0) {
			// When the aligner returns true for an axis, that axis stops and the other axis is
			// halved.
			if (is3dCamera ? worldMapCameraScript.ScreenAlignX() : DraggableCamera.ScreenAlignX()) {
				velocity.x = 0;
				velocity.y *= 0.5f;
			}
		}
		
		if (velocity.y != 0) {
			if (is3dCamera ? worldMapCameraScript.ScreenAlignY() : DraggableCamera.ScreenAlignY()) {
				velocity.x *= 0.5f;
				velocity.y = 0;
			}
		}
		
		if (velocity != Vector2.zero) {
			if (is3dCamera) {
				transform.position = new Vector3(transform.position.x + velocity.x * Time.unscaledDeltaTime, 
				                                 transform.position.y, 
				                                 transform.position.z + velocity.y * Time.unscaledDeltaTime);
			}
			else {
				transform.position = new Vector3(transform.position.x + velocity.x * Time.unscaledDeltaTime, 
				                                 transform.position.y + velocity.y * Time.unscaledDeltaTime, 
				                                 transform.position.z);
			}
			// The velocity decays at about 4 per second: at 60 fps each frame keeps roughly 93% (1
			// - 4/60). Components under 0.2 snap to zero so the glide ends.
			velocity -= velocity * 4f * Time.unscaledDeltaTime;
			if (Mathf.Abs(velocity.x) < 0.2f)
				velocity.x = 0;
			if (Mathf.Abs(velocity.y) < 0.2f)
				velocity.y = 0;
		}
		
	}
	
	public void ClearDrag() {
		velocity = StaticDefinition.Vector3Zero;
		positionHistory.Clear();
		registerHistory = false;
	}
	
	public void DragStarted() {
		ClearDrag();
		registerHistory = true;
	}
	
	public void DragEnded() {
		registerHistory = false;
		
		if (positionHistory.Count == 0) {
			return;
		}
		
		Vector2[] positions = positionHistory.ToArray();
		
		Vector2 first = positions[0];
		Vector2 last = positions[positions.Length - 1];
		Vector2 direction = last - first;
		float distance = Mathf.Sqrt(direction.x * direction.x + direction.y * direction.y);
		direction.x /= distance;
		direction.y /= distance;
		
		if (distance != 0) {
			// Average distance per stored sample, scaled so that at 60 fps the factor is 1. For
			// example, 10 samples spanning 5 units give a speed of 0.5, which is then multiplied
			// by power.
			float speed = distance / positions.Length;
			speed *= 1 / Time.unscaledDeltaTime / 60f;
			velocity = new Vector2(direction.x * power * speed, direction.y * power * speed);
		}
	}
}
