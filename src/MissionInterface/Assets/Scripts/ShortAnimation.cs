/*
 * Plays one sprite-sheet clip. Init turns the name (direction, underscore, state) into a numeric
 * key and a parsed state. Each Update adds scaled frame time times fPS to an accumulator, moves
 * CurrentFrame forward by at most one step, and wraps to zero after the last sprite.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ShortAnimation {

	public int CurrentFrame { get; private set; }

	[HideInInspector] public AUnitsAnimation.State parsedState;
	public String name;
	public List<Sprite> sprites;
	public bool flip;

	double currentTime = 0;

	public float fPS = 25;

	public int ParsedName { get; private set; }

	double GetDeltaTime(float timeScale) {

		return Time.deltaTime * timeScale;
	}

	public void Update(float timeScale) {

		currentTime += GetDeltaTime(timeScale) * fPS;

		int frame = (int)(currentTime);

		// Any change moves the index by one step only, even when the accumulator jumps further.
		// For example, a 0.1 s frame at fPS 25 adds 2.5, so the accumulator reads frame 2 while
		// the index goes 0 to 1.
		if (CurrentFrame != frame) {
			CurrentFrame = (CurrentFrame + 1);
			if (CurrentFrame >= sprites.Count) {
				CurrentFrame = 0;
				currentTime = 0;
			}
		}		
	}

	public void Restart() {
		CurrentFrame = 0;
		currentTime = 0;
	}

	public void Rewind(ShortAnimation otherAnimation) {

		CurrentFrame = otherAnimation.CurrentFrame;
		currentTime = otherAnimation.currentTime;

		if (CurrentFrame >= sprites.Count) {
			CurrentFrame = 0;
			currentTime = 0;
		}
	}

	public void Init() {

		if (String.IsNullOrEmpty(name)) {

			ParsedName = -1;

		} else {

			int splitterPos = name.IndexOf('_');

			if (splitterPos == -1) {

				ParsedName = -1;

			} else {

				String directionString = name.Substring(0, splitterPos);
				String stateString = name.Substring(splitterPos + 1, name.Length - splitterPos - 1);

				parsedState = SpecialMath.ToEnum<AUnitsAnimation.State>((object)stateString);

				// The key is the sum of the two enum values, so two names that sum to the same key
				// collide in UnitsAnimation's dictionary.
				ParsedName = (int)SpecialMath.ToEnum<AUnitsAnimation.Direction>((object)directionString) + (int)parsedState;
			}
		}
	}
}
