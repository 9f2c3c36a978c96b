/*
 * Makes the object jitter around its starting local position. Each leg eases from where the object
 * currently is to a random point on a circle of shakeRadius around that start, over a random time
 * within timeRange. When a leg runs out, a new one is chosen.
 */
using UnityEngine;

public class ShakeScript : MonoBehaviour {
	public Vector2 timeRange = new Vector2(.1f, .2f);
	public float shakeRadius = .2f;

	private Vector2 initialPosition;

	private Vector2 interpolateStart;
	private Vector2 interpolateChange;

	private float currTime;
	private float maxTime;

	void Start () {
		initialPosition = transform.localPosition;
		CreateNewInterpolation();
	}

	void Update () {
		currTime += Time.deltaTime;
		if(currTime > maxTime) {
			CreateNewInterpolation();
		} else {
			Vector3 newPos = transform.localPosition;
			newPos.x = SpecialMath.EasingLerp(currTime, interpolateStart.x, interpolateChange.x, maxTime);
			newPos.y = SpecialMath.EasingLerp(currTime, interpolateStart.y, interpolateChange.y, maxTime);
			transform.localPosition = newPos;	
		}
	}

	/// <summary>
	/// interpolateChange first holds the absolute target and then becomes the offset from the
	/// current position. For example, with a radius of 0.2 and an angle of 0, the target is the
	/// start position plus (0.2, 0).
	/// </summary>
	void CreateNewInterpolation() {
		interpolateStart = transform.localPosition;
		float angle = Random.value * Mathf.PI * 2;
		interpolateChange.x = Mathf.Cos(angle) * shakeRadius + initialPosition.x;
		interpolateChange.y = Mathf.Sin(angle) * shakeRadius + initialPosition.y;
		interpolateChange -= interpolateStart;
		maxTime = Random.Range(timeRange.x, timeRange.y);
		currTime = 0;
	}
}
