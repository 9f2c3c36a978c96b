/*
 * Drives a 3D unit through an Animator instead of sprites. A direction change sets a yaw target
 * that Animate eases toward over ROTATION_TIME, and a state change sets the IsAttacking and
 * IsWalking bools. Events from the attack clip call the AnimationEvent methods to lock swapping,
 * raise the attack callbacks and apply any deferred state. SpeedMultiplier is recomputed as attack
 * speed times pause factor times TimeScale whenever one of them changes.
 */
using UnityEngine;

public class UnitsAnimation3D : AUnitsAnimation
{
	const float ROTATION_TIME = 0.5f;
	public Animator animator;
	public GameObject objectToRotate;

	private float previousRotation;
	private float currentRotation;
	private float targetRotation;
	private float rotationTimer;

	private float lastKnownAttackSpeed = 1.0f;
	private float pauseSpeed = 1.0f;

	public override Direction CurrentAnimationDirection {
		get {
			return currentAnimationDirection;
		}
		set {
			if (currentAnimationDirection != value) {
				currentAnimationDirection = value;
				// Yaw is in degrees: Front is 0, left-side facings are positive, right-side
				// facings are negative, and Top is 180.
				switch (currentAnimationDirection) {
					case Direction.FrontLeft: targetRotation = 45; break;
					case Direction.FrontRight: targetRotation = -45; break;
					case Direction.Front: targetRotation = 0; break;
					case Direction.Left: targetRotation = 90; break;
					case Direction.Right: targetRotation = -90; break;
					case Direction.TopLeft: targetRotation = 135; break;
					case Direction.TopRight: targetRotation = -135; break;
					case Direction.Top: targetRotation = 180; break;
				}
				// The turn starts from the current angle, which may be mid-turn, so a direction
				// change during a rotation stays smooth.
				previousRotation = currentRotation;
				rotationTimer = 0;
			}
		}
	}
	public override State CurrentAnimationState {
		get {
			return currentAnimationState;
		}
		set {
			if (currentAnimationState != value) {
				if (canSwapAnimation) {
					
					currentAnimationState = value;
					
					pendingAnimationState = null;
					
					animator.SetBool("IsAttacking", currentAnimationState == State.Attack);
					animator.SetBool("IsWalking", currentAnimationState == State.Move);
					
				} else {
					
					pendingAnimationState = value;
				}
			}
		}
	}

	public override bool IsGhost {

		get {
			return isGhost;
		}

		set {

			isGhost = value;
		}
	}

	public override float TimeScale {
		get {
			return base.TimeScale;
		}
		set {
			base.TimeScale = value;
			animator.SetFloat("SpeedMultiplier", lastKnownAttackSpeed * pauseSpeed * TimeScale);
		}
	}

	public override void SetAttackDelay(float attackDelay) {
		// For example, an attack delay of 0.5 s gives a speed factor of 2.
		lastKnownAttackSpeed = 1/attackDelay;
		animator.SetFloat("SpeedMultiplier", lastKnownAttackSpeed * pauseSpeed * TimeScale);
	}

	public override void PauseAnimation() {
		pauseSpeed = 0;
		animator.SetFloat("SpeedMultiplier", lastKnownAttackSpeed * pauseSpeed * TimeScale);
	}

	public override void UnpauseAnimation() {
		pauseSpeed = 1;
		animator.SetFloat("SpeedMultiplier", lastKnownAttackSpeed * pauseSpeed * TimeScale);
	}

	public override void LocalStart() {

	}

	public override Vector2 GetAttackSpawnPosition(Vector2 defaultValue) {
		return defaultValue;
	}

	public override void Animate()
	{
		if (rotationTimer < ROTATION_TIME) {
			rotationTimer += Time.deltaTime;
			if (rotationTimer > ROTATION_TIME)
				rotationTimer = ROTATION_TIME;
			// LerpAngle takes the shorter way round. For example, going from 135 to -135 turns
			// through 180, covering 90 degrees rather than 270.
			currentRotation = Mathf.LerpAngle(previousRotation, targetRotation, rotationTimer / ROTATION_TIME);
			objectToRotate.transform.localRotation = Quaternion.Euler(0, currentRotation, 0);
		}

		// Outside Attack, swapping is reopened every frame, so a lock does not persist after the
		// state leaves Attack even if the end event never fires.
		if (currentAnimationState != State.Attack) {
			canSwapAnimation = true;
		}
	}

	public void AnimationEvent_Begin(){
		canSwapAnimation = false;
		if (OnAttackBegin != null)
			OnAttackBegin();
	}
	public void AnimationEvent_Hit(){
		if (OnAttackComplete != null)
			OnAttackComplete();
	}
	public void AnimationEvent_End(){
		canSwapAnimation = true;
		if (pendingAnimationState.HasValue) {
			CurrentAnimationState = pendingAnimationState.Value;
		}
	}
}
