/*
 * Plays Frames in a loop at FramesPerSecond, wrapping the fractional counter so leftover time
 * carries into the next cycle.
 */
using UnityEngine;

public class LoopingAnimation : AbstractAnimation
{
	protected override void OnStart ()
	{
		// A random offset and a rate change of up to 5% keep copies out of step.
		floatingFrame += Random.Range(0, 5f);
		FramesPerSecond *= Random.Range(.95f, 1.05f);
	}

	protected override void AnimationUpdate ()
	{
		floatingFrame += Time.deltaTime * FramesPerSecond;
		int frameNum = Mathf.FloorToInt(floatingFrame);
		if (frameNum >= Frames.Length)
		{
			floatingFrame -= Frames.Length;
			frameNum = 0;
		}
		
		if (currentFrame != frameNum)
		{
			currentFrame = frameNum;
			spriteRenderer.sprite = Frames[currentFrame];
		}
	}
}
