/*
 * Pulses the local x/y scale between its starting value and targetScale in unscaled time.
 * Direction reverses and the base swaps each duration, so the scale ping-pongs.
 */
using UnityEngine;

public class TutorialArrowAnimation : MonoBehaviour
{
	public float duration = .5f;
	float timer;
	float direction = 1;
	Vector3 initialScale;
	public Vector2 targetScale = new Vector2(1.1f, .8f);
	Vector2 baseScale;

	void Start()
	{
		initialScale = transform.localScale;
		baseScale = initialScale;
	}

	void Update()
	{
		timer += Time.unscaledDeltaTime;

		if (timer > duration)
		{
			timer = 0;
			direction *= -1;

			// Each half-cycle starts from the end the previous one reached.
			if (baseScale.x == initialScale.x && baseScale.y == initialScale.y)
				baseScale = targetScale;
			else
				baseScale = initialScale;
		}

		float nextX = SpecialMath.EasingLerp(timer, baseScale.x, (targetScale.x - initialScale.x) * direction, duration);
		float nextY = SpecialMath.EasingLerp(timer, baseScale.y, (targetScale.y - initialScale.y) * direction, duration);
		transform.localScale = new Vector3(nextX, nextY, initialScale.z);
	}
}
