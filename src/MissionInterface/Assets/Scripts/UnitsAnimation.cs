/*
 * Shows 2D unit animations by picking a ShortAnimation from animationsDictionary, keyed by
 * direction value plus state value, and copying its current sprite to the SpriteRenderer on each
 * Animate. LocalStart must run first, because it caches the renderer and builds the dictionary
 * that the setters index. A state change requested during an attack waits in pendingAnimationState
 * until the attack clip reaches its last frame. The attack clip also raises OnAttackBegin on frame
 * 1 and OnAttackComplete on AttackKeyFrame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UnitsAnimation : AUnitsAnimation {

	/// <summary>
	/// Pairs a facing with the transform used as the projectile origin for that facing. Each
	/// direction may appear only once, because the dictionary adds entries with Add.
	/// </summary>
	[Serializable]
	public class AttackSpawnMarker {
		public AUnitsAnimation.Direction direction;
		public Transform marker;
	}

	protected ShortAnimation currentShortAnimation;

	[HideInInspector] public int barSimulationMode = 0;
	
	Material unitSkin;

	public List<ShortAnimation> animations;
	public Dictionary<int, ShortAnimation> animationsDictionary;

	public AttackSpawnMarker[] AttackSpawnMarkers;

	protected int currentAnimation;

	/// <summary>
	/// At -1 no frame matches, so OnAttackComplete never fires.
	/// </summary>
	public int AttackKeyFrame = -1;
	/// <summary>
	/// Starts at -1 so the first Animate always assigns a sprite.
	/// </summary>
	protected int previousFrame = -1;

	protected Quaternion rotateNormal;
	protected Quaternion rotateFlip;

	[HideInInspector] public SpriteRenderer spriteRenderer;
						
	protected bool startedOnce = false;

	protected Dictionary<AUnitsAnimation.Direction, Transform> attackSpawnDict;

	protected bool isFliped = false;

	public override bool IsGhost {

		get {
			return isGhost;
		}

		set {

			isGhost = value;

			// Ghost takes precedence over the skin. On leaving ghost mode, a null skin falls back
			// to the default material.
			if (isGhost)
				spriteRenderer.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.GHOST);
			else
				spriteRenderer.sharedMaterial = unitSkin == null ? ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT) : unitSkin;

		}
	}

	public override Material UnitSkin {
		get {
			return unitSkin;
		}
		set {

			unitSkin = value;

			// While the unit is ghosted, the skin is only stored; the IsGhost setter applies it
			// later.
			if (!isGhost) {
				spriteRenderer.sharedMaterial = unitSkin;
			}
		}
	}

	public override AUnitsAnimation.Direction CurrentAnimationDirection {

		get {
			return currentAnimationDirection;
		}

		set { 
			if (currentAnimationDirection != value) {

				currentAnimationDirection = value;
				currentAnimation = (int)currentAnimationDirection + (int)currentAnimationState;

				// Copying frame and time from the previous clip keeps the playback position, so
				// turning mid-walk does not restart the cycle.
				ShortAnimation lastAnimation = currentShortAnimation;
				currentShortAnimation = animationsDictionary[currentAnimation];
				currentShortAnimation.Rewind(lastAnimation);
			}
		}
	}

	public override AUnitsAnimation.State CurrentAnimationState {
		
		get {
			return currentAnimationState;
		}
		
		set { 
			if (currentAnimationState != value) {


				// While swapping is locked, the request is deferred, and only the latest deferred
				// value is kept.
				if (canSwapAnimation) {
					
					currentAnimationState = value;
					currentAnimation = (int)currentAnimationDirection + (int)currentAnimationState;

					currentShortAnimation = animationsDictionary[currentAnimation];
					currentShortAnimation.Restart();
					
					pendingAnimationState = null;

				} else {
					
					pendingAnimationState = value;
				}
			}
		}
	}

	public override void SetAttackDelay(float attackDelay) {

		foreach(ShortAnimation animation in animations) {
			if (animation.parsedState == AUnitsAnimation.State.Attack) {

				// Fits all attack frames into attackDelay. For example, 10 sprites and 0.5 s give
				// fPS 20.
				float numberOfFrames = animation.sprites.Count;
				animation.fPS = numberOfFrames / attackDelay;
			}
		}
	}

	public override void LocalStart() {

		if (startedOnce)
			return;
		startedOnce = true;

		rotateFlip = Quaternion.Euler(0, -180, 0);
		rotateNormal = Quaternion.Euler(0, 0, 0);

		spriteRenderer = gameObject.GetComponent<SpriteRenderer>();

		foreach (ShortAnimation animation in animations) {
			animation.Init();
		}

		RefreshAttackDictionary();

		animationsDictionary = new Dictionary<int, ShortAnimation>();

		foreach(ShortAnimation animation in animations) {
			animationsDictionary.Add(animation.ParsedName, animation);
		}			

		gameObject.transform.localRotation = rotateNormal;
		isFliped = false;

		// Setting the field skips the direction setter, which rewinds from the previous clip. The
		// state setter then selects and restarts the clip.
		currentAnimationDirection = AUnitsAnimation.Direction.Front;
		CurrentAnimationState = AUnitsAnimation.State.Idle;

		TimeScale = 1;
	}

	protected void RefreshAttackDictionary() {
		attackSpawnDict = new Dictionary<AUnitsAnimation.Direction, Transform>();
		foreach (var marker in AttackSpawnMarkers) {
			attackSpawnDict.Add(marker.direction, marker.marker);
		}
	}

	/// <summary>
	/// Returns defaultValue when the current direction has no marker or its transform is null.
	/// </summary>
	public override Vector2 GetAttackSpawnPosition(Vector2 defaultValue) {
		if (attackSpawnDict.ContainsKey(currentAnimationDirection) && attackSpawnDict[currentAnimationDirection] != null)
			return attackSpawnDict[currentAnimationDirection].position;
		return defaultValue;
	}

	public override void Animate() {

		currentShortAnimation.Update(TimeScale);

		// Sprite, flip and attack events run only when the index changes, so each displayed frame
		// triggers them once.
		if (previousFrame != currentShortAnimation.CurrentFrame) {
												
			// flip animation
			if (currentShortAnimation.flip && !isFliped) {
				gameObject.transform.localRotation = rotateFlip;
				isFliped = true;

			} else if (!currentShortAnimation.flip && isFliped) {
				gameObject.transform.localRotation = rotateNormal;
				isFliped = false;
			}

			previousFrame = currentShortAnimation.CurrentFrame;
			spriteRenderer.sprite = currentShortAnimation.sprites[currentShortAnimation.CurrentFrame];

			if (currentAnimationState == AUnitsAnimation.State.Attack) {
				if (currentShortAnimation.CurrentFrame == 1 && OnAttackBegin != null) {
					OnAttackBegin();
					// Swapping is locked only if the handler left the state at Attack; a handler
					// that switched state is not blocked.
					if (CurrentAnimationState == AUnitsAnimation.State.Attack) {
                        canSwapAnimation = false;
					}
				}
                if (currentShortAnimation.CurrentFrame == AttackKeyFrame) {
                    if (OnAttackComplete != null)
                        OnAttackComplete();
                }
                if (currentShortAnimation.CurrentFrame == currentShortAnimation.sprites.Count - 1)
                {
                    // The last frame unlocks swapping and applies any deferred state, which
                    // restarts the new clip.
                    canSwapAnimation = true;
                    if (pendingAnimationState.HasValue)
                    {
                        CurrentAnimationState = pendingAnimationState.Value;
                    }
                }
			}
		}
	}
}
