/*
 * Slides its object between its starting local position and conditionMetLocalPosition as the
 * number of active bottom-bar buttons crosses BBSCountGTCondition. isConditionMet makes it animate
 * only when that threshold is crossed.
 */
using UnityEngine;

public class BBSAwarePositionScript : MonoBehaviour {

	private Vector3 normalLocalPosition;
	public Vector3 conditionMetLocalPosition;
	
	public int BBSCountGTCondition = 0;

	private bool isConditionMet = false;

	private ulong EasingID;

	private void Start(){
		normalLocalPosition = gameObject.transform.localPosition;
	}
	
	private void Update(){
		if(BBSButton.ActiveBBSCount > BBSCountGTCondition){
			if(!isConditionMet){
				isConditionMet = true;
				AnimateToPosition(conditionMetLocalPosition);
			}
		} else {
			if(isConditionMet){
				isConditionMet = false;
				AnimateToPosition(normalLocalPosition);
			}
		}
	}

	private void AnimateToPosition(Vector3 targetPosition){
		// Finishing the previous easing first stops two animations from fighting over
		// localPosition.
		EasingManager.FinishAndRemove(EasingID);
		EasingID = EasingManager.Add(SpecialMath.EasingQuadOut, gameObject, EasingManager.EasingTargetVector3.LOCAL_POSITION,
		                             gameObject.transform.localPosition, targetPosition, 0.25f);
	}
}
