/*
 * Animates a scroll opening: the left and right pieces ease to configured local X positions while
 * the background eases its X scale, all three over TOTAL_TIME. OpenTiny and OpenFull differ only
 * in which set of targets they use. Each call reads the current position or scale as its start
 * value and keeps Y and Z unchanged.
 */
using UnityEngine;

public class ScrollOpenScript : MonoBehaviour {

	// ===========================================================
	// STATIC VARIABLES

	public GameObject left, right, background;
	
	/// <summary>
	/// The full-open targets: local X positions for left and right, and the X scale for background.
	/// The Tiny fields below hold the same three targets for OpenTiny.
	/// </summary>
	public float targetLeft, targetRight, targetScale;
	public float targetLeftTiny, targetRightTiny, targetScaleTiny;
	
	public const float TOTAL_TIME = 0.5f;

	// ===========================================================
	// PUBLIC METHODS
	
	public void OpenTiny() {
		Vector3 lp = left.transform.localPosition;
		EasingManager.Add(SpecialMath.EasingLerp, left, EasingManager.EasingTargetVector3.LOCAL_POSITION, lp, new Vector3(targetLeftTiny, lp.y, lp.z), TOTAL_TIME);
		
		lp = right.transform.localPosition;
		EasingManager.Add(SpecialMath.EasingLerp, right, EasingManager.EasingTargetVector3.LOCAL_POSITION, lp, new Vector3(targetRightTiny, lp.y, lp.z), TOTAL_TIME);
		
		lp = background.transform.localScale;
		EasingManager.Add(SpecialMath.EasingLerp, background, EasingManager.EasingTargetVector3.SCALE, lp, new Vector3(targetScaleTiny, lp.y, lp.z), TOTAL_TIME);
	}

	public void OpenFull() {
		Vector3 lp = left.transform.localPosition;
		EasingManager.Add(SpecialMath.EasingLerp, left, EasingManager.EasingTargetVector3.LOCAL_POSITION, lp, new Vector3(targetLeft, lp.y, lp.z), TOTAL_TIME);
		
		lp = right.transform.localPosition;
		EasingManager.Add(SpecialMath.EasingLerp, right, EasingManager.EasingTargetVector3.LOCAL_POSITION, lp, new Vector3(targetRight, lp.y, lp.z), TOTAL_TIME);
		
		lp = background.transform.localScale;
		EasingManager.Add(SpecialMath.EasingLerp, background, EasingManager.EasingTargetVector3.SCALE, lp, new Vector3(targetScale, lp.y, lp.z), TOTAL_TIME);
	}
}
