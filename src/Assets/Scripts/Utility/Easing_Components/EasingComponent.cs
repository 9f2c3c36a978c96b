/*
 * Runs a list of timed tweens on one object. Each entry can drive the local transform, the
 * SpriteRenderer color, the TextBox tint, or any Renderer's "_Color" property block. Start
 * captures the transform and sprite color once. FullRestart writes those values back and rearms
 * every entry's timers and easing delegate. Each Update waits out an entry's delay, takes its
 * start value on its first live frame, then steps it until its duration is reached. When no entry
 * is still waiting or running, the list restarts if loop is set; otherwise the component disables
 * itself.
 */
using UnityEngine;
using System;
using CatlikeCoding.TextBox;


public class EasingComponent : SuperMonoBehaviour
{
	/// <summary>
	/// Flags that stop FullRestart from writing the matching captured value, or white, back to the
	/// object.
	/// </summary>
	[Serializable]public class ResetBool
	{
		public bool Position;
		public bool Rotation;
		public bool Scale;
		public bool Color;
		public bool TextBoxTint;
		public bool SkipAnyRendererColor;
	}
	
	public ActionData[] actionData;
	public float globalDelay = 0;
	public ResetBool skipReset;
	public bool useUnscaledDeltaTime;

	Transform myTransform;
	SpriteRenderer myRenderer;
	TextBox myTextBox;
	Renderer anyRenderer;
	
	Vector3 initialPosition;
	Vector3 initialRotation;
	Vector3 initialScale;
	Color? initialColor;
	/// <summary>
	/// Tint last written to the TextBox or property block, because those colors are not read back.
	/// TEXTBOX_TINT and ANY_RENDERER_COLOR entries both start from it and both overwrite it.
	/// </summary>
	Color lastKnownColor;
	bool alreadyStarted;

	public bool loop = true;
	/// <summary>
	/// Scales both the delay and duration timers, so 2 runs every entry twice as fast.
	/// </summary>
	[Range(0,5)]public float speed = 1;

	void Start()
	{
		if (alreadyStarted)
			return;
		alreadyStarted = true;

		myRenderer = GetComponent<SpriteRenderer>();
		myTextBox = GetComponent<TextBox>();
		anyRenderer = GetComponent<Renderer>();

		// Order matters: ReloadInitialValues sets myTransform and the captured values that
		// FullRestart then writes back.
		ReloadInitialValues();
		FullRestart();
	}

	/// <summary>
	/// Captures the current local transform and sprite color as the state later restarts return to.
	/// Called before Start, it runs Start, which re-enters here with alreadyStarted set.
	/// </summary>
	public void ReloadInitialValues()
	{
		if (!alreadyStarted)
			Start();
		else
		{
			myTransform = transform;
			
			initialPosition = myTransform.localPosition;
			initialRotation = myTransform.localRotation.eulerAngles;
			initialScale = myTransform.localScale;
			
			if (myRenderer != null)
				initialColor = myRenderer.color;

		}
	}

	/// <summary>
	/// Enabling is needed because a non-looping run turns the component off when it finishes.
	/// </summary>
	public void ResetAndPlay()
	{
		if (alreadyStarted)
			FullRestart();
		else
			Start();

		enabled = true;
	}

	/// <summary>
	/// Start values are not taken here but on each entry's first frame after its delay.
	/// </summary>
	void FullRestart()
	{
		if (!skipReset.Position)
			myTransform.localPosition = initialPosition;
		
		if (!skipReset.Rotation)
			myTransform.localRotation = Quaternion.Euler(initialRotation);
		
		if (!skipReset.Scale)
			myTransform.localScale = initialScale;
		
		if (myRenderer != null && !skipReset.Color)
			myRenderer.color = (Color)initialColor;

		if (myTextBox != null && !skipReset.TextBoxTint)
		{
			SpecialMath.SetTextBoxTintPropertyBlock(myTextBox, Color.white);
			lastKnownColor = Color.white;
		}

		if (anyRenderer != null && !skipReset.SkipAnyRendererColor)
		{
			// The existing block is read first so other properties on it are kept; only _Color is
			// replaced.
			MaterialPropertyBlock block = new MaterialPropertyBlock();
			anyRenderer.GetPropertyBlock(block);
			block.SetColor("_Color", Color.white);
			anyRenderer.SetPropertyBlock(block);
			lastKnownColor = Color.white;
		}

		for (int i = 0; i < actionData.Length; i++)
		{
			//init actiondata
			actionData[i].delayTimer = 0;
			actionData[i].durationTimer = 0;
			actionData[i].requestInit = true;

			switch (actionData[i].easing)
			{
			case Easing.LERP: 					actionData[i].easingDelegate = SpecialMath.EasingLerp; break;
			case Easing.BOUNCE_OUT: 			actionData[i].easingDelegate = SpecialMath.EasingBounceOut; break;
			case Easing.BOUNCE_IN: 				actionData[i].easingDelegate = SpecialMath.EasingBounceIn; break;
			case Easing.QUAD_OUT: 				actionData[i].easingDelegate = SpecialMath.EasingQuadOut; break;
			case Easing.QUAD_IN: 				actionData[i].easingDelegate = SpecialMath.EasingQuadIn; break;
			case Easing.SHAKE_SINGLE: 			actionData[i].easingDelegate = SpecialMath.EasingShakeSingle; break;
			case Easing.SHAKE_DESCENDING: 		actionData[i].easingDelegate = SpecialMath.EasingShakeDescending; break;
			}

		}
	}

	void Update()
	{
		float deltaTime = useUnscaledDeltaTime ? Time.unscaledDeltaTime :  Time.deltaTime;

		// Set whenever any entry is still in its delay or mid-duration. Disabled entries count as
		// finished.
		bool isDone = false;
		for (int i = 0; i < actionData.Length; i++)
		{
			if(actionData[i].disable)
				continue;

			// Example: delay 0.5, globalDelay 0.2 and speed 2 wait 0.35 s before this entry
			// starts.
			if (actionData[i].delayTimer < actionData[i].delay + globalDelay)
			{
				actionData[i].delayTimer += deltaTime * speed;
				isDone = true;
				continue;
			}

			//request for init
			if (actionData[i].requestInit)
			{
				actionData[i].requestInit = false;

				switch (actionData[i].action)
				{
				case Action.TRANSLATE: 	actionData[i].startValue = myTransform.localPosition; break;
				case Action.ROTATE: 	actionData[i].startValue = myTransform.localRotation.eulerAngles; break;
				case Action.SCALE: 		actionData[i].startValue = myTransform.localScale; break;
				case Action.COLOR: 
					if (myRenderer != null) actionData[i].startColor = myRenderer.color; break;
				case Action.TEXTBOX_TINT: 
					if (myTextBox != null) actionData[i].startColor = lastKnownColor; break;
				case Action.ANY_RENDERER_COLOR: 
					if (anyRenderer != null) actionData[i].startColor = lastKnownColor; break;
				}
			}

			
			//1. we're not done here and there's timer messin' with us
			if (actionData[i].durationTimer < actionData[i].duration )
			{
				actionData[i].durationTimer += deltaTime * speed;
				
				// Overshoot is clamped so the last step lands exactly on duration. Example:
				// duration 1, timer 0.98 and a 0.05 step give 1.03, clamped to 1. That final step
				// is still applied but no longer counts as running.
				if (actionData[i].durationTimer > actionData[i].duration)
					actionData[i].durationTimer = actionData[i].duration;
				else
					isDone = true;
				
				//flow the tide of change *O V E R*  years and our end always near :)
				switch (actionData[i].action)
				{
				case Action.TRANSLATE: 	myTransform.localPosition = Ease(myTransform.localPosition, actionData[i]); break;
				case Action.ROTATE:		myTransform.localRotation = Quaternion.Euler(Ease(myTransform.localRotation.eulerAngles, actionData[i])); break;
				case Action.SCALE: 		myTransform.localScale = Ease(myTransform.localScale, actionData[i]); break;
				case Action.COLOR: 		EaseColor(actionData[i]); break;
				case Action.TEXTBOX_TINT: if (myTextBox != null) SpecialMath.SetTextBoxTintPropertyBlock(myTextBox, EaseLastColor(actionData[i])); break;
				case Action.ANY_RENDERER_COLOR: if (anyRenderer != null)
					{
						Color newColor = EaseLastColor(actionData[i]);
						MaterialPropertyBlock block = new MaterialPropertyBlock();
						anyRenderer.GetPropertyBlock(block);
						block.SetColor("_Color", newColor);
						anyRenderer.SetPropertyBlock(block);
					} break;
				}				
			}
			
		}
		
		if(!isDone)
		{
			if(loop) FullRestart();
			else enabled = false;
		}
	}

	#region Different kinds of action
	/// <summary>
	/// Only axes with a non-zero change are eased; the others keep currValue. This lets separate
	/// entries drive separate axes of one property.
	/// </summary>
	Vector3 Ease(Vector3 currValue, ActionData aDat)
	{
		Vector3 toReturn = currValue;
		
		//X AXIS
		if (aDat.change.x != 0)
			toReturn.x = (float)aDat.easingDelegate(aDat.durationTimer,  aDat.startValue.x, aDat.change.x, aDat.duration);				
		
		//Y AXIS
		if (aDat.change.y != 0)
			toReturn.y = (float)aDat.easingDelegate(aDat.durationTimer,  aDat.startValue.y, aDat.change.y, aDat.duration);				
		
		//Z AXIS
		if (aDat.change.z != 0)
			toReturn.z = (float)aDat.easingDelegate(aDat.durationTimer,  aDat.startValue.z, aDat.change.z, aDat.duration);				
		
		return toReturn;
	}

	/// <summary>
	/// Change per channel is targetColor minus startColor; the result goes straight to the
	/// SpriteRenderer.
	/// </summary>
	void EaseColor(ActionData aDat)
	{
		if (myRenderer == null)
			return;
		
		Color toReturn = new Color();
		
		//Red Channel
		toReturn.r = (float)aDat.easingDelegate(aDat.durationTimer,  aDat.startColor.r, aDat.targetColor.r - aDat.startColor.r, aDat.duration);				
		
		//Green Channel
		toReturn.g = (float)aDat.easingDelegate(aDat.durationTimer,  aDat.startColor.g, aDat.targetColor.g - aDat.startColor.g, aDat.duration);				
		
		//Blue Channel
		toReturn.b = (float)aDat.easingDelegate(aDat.durationTimer,  aDat.startColor.b, aDat.targetColor.b - aDat.startColor.b, aDat.duration);				
		
		//Alpha Channel
		toReturn.a = (float)aDat.easingDelegate(aDat.durationTimer,  aDat.startColor.a, aDat.targetColor.a - aDat.startColor.a, aDat.duration);				
		
		myRenderer.color = toReturn;
	}

	/// <summary>
	/// Same per-channel ease as EaseColor, but the result is stored in lastKnownColor so the next
	/// tint entry starts from it.
	/// </summary>
	Color EaseLastColor(ActionData aDat)
	{
		Color toReturn = new Color();
		
		//Red Channel
		toReturn.r = (float)aDat.easingDelegate(aDat.durationTimer,  aDat.startColor.r, aDat.targetColor.r - aDat.startColor.r, aDat.duration);				
		
		//Green Channel
		toReturn.g = (float)aDat.easingDelegate(aDat.durationTimer,  aDat.startColor.g, aDat.targetColor.g - aDat.startColor.g, aDat.duration);				
		
		//Blue Channel
		toReturn.b = (float)aDat.easingDelegate(aDat.durationTimer,  aDat.startColor.b, aDat.targetColor.b - aDat.startColor.b, aDat.duration);				
		
		//Alpha Channel
		toReturn.a = (float)aDat.easingDelegate(aDat.durationTimer,  aDat.startColor.a, aDat.targetColor.a - aDat.startColor.a, aDat.duration);				

		lastKnownColor = toReturn;
		return toReturn;
	}
	#endregion

	public enum Action
	{
		TRANSLATE,
		ROTATE,
		SCALE,
		COLOR,
		TEXTBOX_TINT,
		ANY_RENDERER_COLOR
	};

	public enum Easing
	{
		LERP,
		BOUNCE_OUT,
		BOUNCE_IN,
		QUAD_OUT,
		QUAD_IN,
		SHAKE_SINGLE,
		SHAKE_DESCENDING
	};

	public delegate float EasingDelegate(float currTime, float startValue, float change, float duration);
}
