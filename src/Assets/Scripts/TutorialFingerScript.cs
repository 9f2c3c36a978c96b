/*
 * Loops a finger sprite. At 0.5 s it shows down, and at 1.5 s it shows up and restarts the timer,
 * so each cycle is 0.5 s up and 1.0 s down.
 */
using UnityEngine;

public class TutorialFingerScript : MonoBehaviour {

	public Sprite up;
	public Sprite down;
	public SpriteRenderer finger;

	private float timer = 0f;
	private const float STATE_1 = 0.5f;
	private const float STATE_2 = STATE_1 * 3;
	private float stateTime;
	// Use this for initialization
	void Start () {
		stateTime = STATE_1;
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		if (timer >= stateTime) {
			if (stateTime == STATE_1) {
				stateTime = STATE_2;
				finger.sprite = down;
			}else {
				stateTime = STATE_1;
				finger.sprite = up;
				// The timer resets only here, so the down phase runs on the same clock from 0.5 to
				// 1.5.
				timer = 0f;
			}
		}
	}
}
