/*
 * Turns pointer drags inside a clipping rectangle into a single-axis scroll value. It adds flick
 * momentum, an elastic zone between soft and hard limits, and pushes the rectangle's edges to
 * clipping materials. The abstract base holds the shared state: the clip rectangle and its mouse
 * hit area, the tracked input event, the momentum sampler, and the flags consumers poll
 * (IsScrollChanged, IsClickAllowed, IsClickBanChanged). Each instance registers itself with
 * AutoUpdater when constructed. The X and Y subclasses implement AutoUpdate per axis in the same
 * order: refresh clip values, push materials, read input, apply momentum, pull back toward soft
 * limits, clamp and publish change flags.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ScrollingManagerAbstract : IAutoUpdatable
{
	public enum SCROLL_CHANGE { NONE, LEFT, RIGHT }

	/// <summary>
	/// Centre position and size of the clipping region in GUI camera world units, read from
	/// renderer bounds or, in the Rect constructor, taken as given.
	/// </summary>
	protected Rect shaderArea;
	/// <summary>
	/// Hit rectangle for starting a drag: shaderArea shifted so its x,y becomes the minimum corner;
	/// rebuilt in RecalculateShaderRange.
	/// </summary>
	protected Rect mouseArea;
	/// <summary>
	/// Starts as an always-invalid event, so the first active AutoUpdate fetches a real one.
	/// </summary>
	protected InputEvent evt;
	/// <summary>
	/// Set when a press landed inside mouseArea; only then do drags move the scroll and feed the
	/// momentum history.
	/// </summary>
	protected bool scrollStartedInArea;
	/// <summary>
	/// Movement budget before a press stops counting as a click: set to 45 on press and reduced by
	/// each frame's absolute axis delta, truncated to int.
	/// </summary>
	protected int marginLeft;
	protected float scroll;
	/// <summary>
	/// Last published scroll. ForceScrollChange sets it to float.MinValue so the next comparison in
	/// AutoUpdate always differs.
	/// </summary>
	protected float prevScroll;
	protected GameObject updateWhenImEnabled;

	/// <summary>
	/// Up to 10 most recent drag positions in world space, used to derive the flick on release.
	/// </summary>
	private Queue<Vector2> positionHistory = new Queue<Vector2>();
	protected Vector2 lastXY;
	/// <summary>
	/// Set when a new event is fetched, so lastXY restarts at that event's position instead of a
	/// stale point.
	/// </summary>
	protected bool eventChanged;
	protected float softLimitAutoScrollSpeed;
	protected bool scrollChanged;
	/// <summary>
	/// Click permission from the last AutoUpdate; null makes the next AutoUpdate report banChanged.
	/// </summary>
	protected bool? prevClickBan;
	protected bool banChanged;
	protected bool isDisabled;
	/// <summary>
	/// Momentum in scroll units per second, decayed each frame in UpdateForce.
	/// </summary>
	private float force;

	public SimpleDelegate onShaderRecalculation;

	/// <summary>
	/// Frames left in which clip materials are re-pushed and IsScrollChanged reads true.
	/// </summary>
	protected int extraUpdateTicks;

	/// <summary>
	/// Measures the clip region from the object's renderer bounds, or uses the full GUI camera size
	/// when it is null. The object is activated only to read its bounds and is left inactive
	/// afterwards. RecalculateShaderRange is virtual, so a subclass override runs here before the
	/// subclass constructor body.
	/// </summary>
	public ScrollingManagerAbstract(GameObject shaderClippingArea, GameObject updateWhenImEnabled)
	{
		evt = InputManager.alwaysInvalidEvent;
		this.updateWhenImEnabled = updateWhenImEnabled;
		SetSoftLimitAutoScrollSpeed = 2.5f;
		isDisabled = false;
		
		shaderArea = new Rect();
		if (shaderClippingArea == null)
		{
			shaderArea.x = 0;
			shaderArea.y = 0;
			shaderArea.width = Element.GUICamera.GetWidth;
			shaderArea.height = Element.GUICamera.GetHeight;
		}
		else
		{
			shaderClippingArea.SetActive(true);
			shaderArea.x = shaderClippingArea.transform.position.x;
			shaderArea.y = shaderClippingArea.transform.position.y;
			shaderArea.width = shaderClippingArea.GetComponent<Renderer>().bounds.size.x;
			shaderArea.height = shaderClippingArea.GetComponent<Renderer>().bounds.size.y;
			shaderClippingArea.SetActive(false);
		}


		AutoUpdater.Register(this);
		RecalculateShaderRange();
	}

	public ScrollingManagerAbstract(Rect shaderClippingArea, GameObject updateWhenImEnabled)
	{
		evt = InputManager.alwaysInvalidEvent;
		this.updateWhenImEnabled = updateWhenImEnabled;
		SetSoftLimitAutoScrollSpeed = 2.5f;
		isDisabled = false;

		shaderArea = shaderClippingArea;

		AutoUpdater.Register(this);
		RecalculateShaderRange();
	}

	public bool IsScrollChanged
	{
		get { return scrollChanged || extraUpdateTicks > 0; }
	}

	public float Scroll
	{
		get
		{
			return scroll;
		}
		set
		{
			scroll = value;
			ForceScrollChange();
		}
	}

	public bool IsEvtSet
	{
		get { return evt.isSet(); }
	}

	public bool IsDeltaXZero
	{
		get
		{
			return evt.getDeltaPosition().x == 0;
		}
	}

	public bool IsDeltaYZero
	{
		get
		{
			return evt.getDeltaPosition().y == 0;
		}
	}

	public bool IsClickAllowed
	{
		get
		{
			// Example: a press inside the area followed by x deltas of 20 and 30 leaves marginLeft
			// at -5, so the click is refused.
			return scrollStartedInArea && marginLeft > 0;
		}
	}

	public bool IsClickBanChanged
	{
		get
		{
			return banChanged;
		}
	}

	public float GetShaderAreaWidth
	{
		get
		{
			return shaderArea.width;
		}
	}

	public float GetShaderAreaHeight
	{
		get
		{
			return shaderArea.height;
		}
	}

	public float GetShaderAreaX
	{
		get
		{
			return shaderArea.x;
		}
	}

	public float GetShaderAreaY
	{
		get
		{
			return shaderArea.y;
		}
	}

	public float SetSoftLimitAutoScrollSpeed
	{
		set
		{
			softLimitAutoScrollSpeed = value;
		}
	}

	/// <summary>
	/// Makes the next AutoUpdate treat the scroll as changed, so it is clamped and published even
	/// if the value equals the last one.
	/// </summary>
	public void ForceScrollChange()
	{
		prevScroll = float.MinValue;
		scrollChanged = true;
	}

	public bool IsDisabled
	{
		get
		{
			return isDisabled;
		}
	}

	public void Disable()
	{
		isDisabled = true;
	}

	public void Enable()
	{
		isDisabled = false;
	}

	/// <summary>
	/// Subclass overrides compute their clip values first and call this last, so
	/// onShaderRecalculation sees updated values.
	/// </summary>
	public virtual void RecalculateShaderRange()
	{
		mouseArea = new Rect();
		mouseArea.x = shaderArea.x - shaderArea.width / 2;
		mouseArea.y = shaderArea.y - shaderArea.height / 2;
		mouseArea.width = shaderArea.width;
		mouseArea.height = shaderArea.height;

		if (onShaderRecalculation != null)
		{
			onShaderRecalculation();
		}

	}

	/// <summary>
	/// Converts the screen position to GUI camera world space and drops the oldest sample beyond
	/// 10.
	/// </summary>
	private void RegisterHistory(InputEvent evt)
	{
		positionHistory.Enqueue((Vector2) Element.GUICamera.GetGameObject.GetComponent<Camera>().ScreenToWorldPoint(evt.getPosition()));
		if (positionHistory.Count > 10)
		{
			positionHistory.Dequeue();
		}
	}

	/// <summary>
	/// Samples positions while a press that began in the area is active, turns them into a flick on
	/// release, then decays the flick into scroll each frame; useX picks which axis drives the
	/// scroll.
	/// </summary>
	protected void UpdateForce(InputEvent evt, bool useX, bool scrollStartedInArea)
	{
		if (scrollStartedInArea)
		{
			if (evt.onDown())
			{
				// A new press cancels any running flick and restarts the history.
				ResetForce();
				RegisterHistory(evt);
			}
			else if (evt.isValid())
			{
				RegisterHistory(evt);
			}
		}

		// The flick points from the oldest to the newest sample, normalised to length 60 and
		// scaled by average distance per sample; e.g. 10 samples spanning 4.5 units along x give
		// 60 × 0.45 = force 27.
		if (evt.onUp() && positionHistory.Count > 0)
		{
			Vector2[] history = positionHistory.ToArray();
			Vector2 from = history[0];
			Vector2 to = history[history.Length - 1];
			Vector2 delta = to - from;
			float len = Mathf.Sqrt(delta.x * delta.x + delta.y * delta.y);

			delta.x = (delta.x / len) * 60f;
			delta.y = (delta.y / len) * 60f;
			// When the first and last samples coincide, force is left as it was.
			if (len != 0)
			{
				float avgLen = len / history.Length;

				if (useX)
				{
					force = delta.x * avgLen;
				}
				else
				{
					force = delta.y * avgLen;
				}
			}
			positionHistory.Clear();
		}

		if (force != 0)
		{
			// At 60 fps the factor is about 0.958 per frame; once the magnitude drops below 0.05
			// the flick stops.
			force *= 1f - 2.5f * Time.deltaTime;
			if (Mathf.Abs(force) < .05f)
			{
				force = 0;
			}
			else
			{
				scroll += force * Time.deltaTime;
			}
		}
	}

	public void ResetForce()
	{
		positionHistory.Clear();
		force = 0f;
	}

	public void ResetScrollChange()
	{
		scrollChanged = false;
	}

	public void SetForce(float force)
	{
		this.force = force;
	}

	/// <summary>
	/// The next AutoUpdate then reports IsClickBanChanged whatever the permission is.
	/// </summary>
	public void SetClickBanToDefault()
	{
		prevClickBan = null;
	}

	public abstract void AutoUpdate();

}


/// <summary>
/// Horizontal scroller: scroll follows drag x movement and is clamped between hard limits, with
/// soft limits softLimitWidth inside them that it springs back to when not dragged.
/// </summary>
public class ScrollingManagerX : ScrollingManagerAbstract
{
	private float leftShaderClip;
	private float rightShaderClip;

	private float softLimitWidth;

	/// <summary>
	/// Scroll is clamped to these whenever it changes.
	/// </summary>
	private float hardScrollLimitLeft;
	private float hardScrollLimitRight;

	/// <summary>
	/// Soft limits equal hardLeft + width and hardRight - width; e.g. hard -10..0 with width 3
	/// gives soft -7..-3.
	/// </summary>
	private float softLimitLeft;
	private float softLimitRight;

	public ScrollingManagerX(GameObject shaderClippingArea, GameObject updateWhenImEnabled)
		: base(shaderClippingArea, updateWhenImEnabled)
	{
		// Hard limits are still 0 here, so soft limits start at 3 and -3 until limits are set.
		SetSoftLimitWidth = 3;
	}

	public bool DontScaleShaderValue { get; set; }

	public float GetLeftShaderValue
	{
		get
		{
			// Scaled by WindowManager.GetAnimatedScale unless DontScaleShaderValue is set.
			return DontScaleShaderValue ? leftShaderClip : leftShaderClip * WindowManager.GetAnimatedScale;
		}
	}

	public float GetRightShaderValue
	{
		get
		{
			return DontScaleShaderValue ? rightShaderClip : rightShaderClip * WindowManager.GetAnimatedScale;
		}
	}

	/// <summary>
	/// Setting a hard limit moves the matching soft limit with it, keeping the zone width.
	/// </summary>
	public float SetHardScrollLimitLeft
	{
		set
		{
			hardScrollLimitLeft = value;
			softLimitLeft = value + softLimitWidth;
		}
	}

	public float SetHardScrollLimitRight
	{
		set
		{
			hardScrollLimitRight = value;
			softLimitRight = value - softLimitWidth;
		}
	}

	/// <summary>
	/// Keeps the hard limits and recomputes both soft limits, so set the width before soft limits
	/// if the soft values must stay as given.
	/// </summary>
	public float SetSoftLimitWidth
	{
		set
		{
			softLimitWidth = value;
			softLimitLeft = hardScrollLimitLeft + softLimitWidth;
			softLimitRight = hardScrollLimitRight - softLimitWidth;
		}
	}

	/// <summary>
	/// Sets the soft limit directly and places the hard limit softLimitWidth beyond it.
	/// </summary>
	public float SetSoftScrollLimitLeft
	{
		set
		{
			hardScrollLimitLeft = value - softLimitWidth;
			softLimitLeft = value;
		}
	}

	public float SetSoftScrollLimitRight
	{
		set
		{
			hardScrollLimitRight = value + softLimitWidth;
			softLimitRight = value;
		}
	}

	public float GetSoftScrollLimitLeft
	{
		get
		{
			return softLimitLeft;
		}
	}

	public float GetSoftScrollLimitRight
	{
		get
		{
			return softLimitRight;
		}
	}

	public override void RecalculateShaderRange()
	{
		// Example: camera width 20 and area width 10 centred at x 2 give left 0.3 and right 0.7.
		leftShaderClip = (shaderArea.width - shaderArea.x * 2) / Element.GUICamera.GetWidth;
		rightShaderClip = (shaderArea.width + shaderArea.x * 2) / Element.GUICamera.GetWidth;
		base.RecalculateShaderRange();
	}

	private void UpdateMaterial(ReferenceDictionary.MATERIAL_KEY key)
	{
		Material mat = ReferenceDictionary.GetMaterial(key);
		mat.SetFloat("_CLIP_LEFT", GetLeftShaderValue);
		mat.SetFloat("_CLIP_RIGHT", GetRightShaderValue);
	}

	/// <summary>
	/// Resize recalculation runs even while inactive or disabled. When a dialog is showing,
	/// materials are still pushed but input and limits are skipped.
	/// </summary>
	public override void AutoUpdate()
	{
		if (CoreScript.IsResizeDetected)
		{
			RecalculateShaderRange();
		}
		if (!updateWhenImEnabled.activeInHierarchy)
		{
			return;
		}
		if (isDisabled)
		{
			return;
		}
		if (WindowManager.IsAnimating || WindowManager.RequestsMaterialUpdate)
		{
			// Two ticks mean the frame after an animation ends also pushes the settled scale.
			extraUpdateTicks = 2;
		}
		if (extraUpdateTicks > 0)
		{
			extraUpdateTicks--;
			UpdateMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
			UpdateMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_XY);
			UpdateMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X);
			UpdateMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_X);
			UpdateMaterial(ReferenceDictionary.MATERIAL_KEY.PARTICLE_ADDITIVE_X);
		}
		

		if (DialogWindow.ShowingMessage)
		{
			return;
		}

		// An invalid event is replaced by GUI event 0, and eventChanged resets lastXY so that
		// frame adds no delta.
		if (!evt.isValid())
		{
			evt = InputManager.Instance.GetNewGUIEventByNumber(0);
			eventChanged = true;
		}

		if (evt.isValid() && evt.isSet())
		{
			Vector2 newposition = (Vector2)Element.GUICamera.GetGameObject.GetComponent<Camera>().ScreenToWorldPoint(evt.getPosition());

			if (eventChanged)
			{
				lastXY = newposition;
				eventChanged = false;
			}

			if (evt.onDown())
			{
				if (SpecialMath.RectangleCollision(mouseArea, newposition))
				{
					scrollStartedInArea = true;
					marginLeft = 45;
				}
			}

			if (scrollStartedInArea)
			{
				// Scroll moves by the world-space x delta since the previous frame.
				scroll += (newposition.x - lastXY.x);
				marginLeft -= (int)Mathf.Abs(evt.getDeltaPosition().x);
			}
			lastXY = newposition;
		}
		else
		{
			// A release or missing event ends the drag.
			scrollStartedInArea = false;
		}

		UpdateForce(evt, true, scrollStartedInArea);

		// Elastic return only applies when not dragging inside the area. Past a hard limit the
		// flick is stopped, and beyond a soft limit scroll moves back at softLimitWidth ×
		// softLimitAutoScrollSpeed per second (7.5 with defaults) without overshooting.
		if (!evt.isSet() || !scrollStartedInArea)
		{
			if (scroll < hardScrollLimitLeft || scroll > hardScrollLimitRight)
			{
				ResetForce();
			}
			if (scroll > softLimitRight)
			{
				scroll -= Time.deltaTime * softLimitWidth * softLimitAutoScrollSpeed;
				if (scroll < softLimitRight)
				{
					scroll = softLimitRight;
				}
			}
			else if (scroll < softLimitLeft)
			{
				scroll += Time.deltaTime * softLimitWidth * softLimitAutoScrollSpeed;
				if (scroll > softLimitLeft)
				{
					scroll = softLimitLeft;
				}
			}
		}

		if (scroll != prevScroll)
		{
			// Clamping happens only on frames where scroll differs from the last published value.
			scroll = Mathf.Clamp(scroll, hardScrollLimitLeft, hardScrollLimitRight);
			prevScroll = scroll;
			scrollChanged = true;
		}
		else
		{
			scrollChanged = false;
		}

		bool b = IsClickAllowed;
		// Reports a change when permission flips, or after SetClickBanToDefault cleared it.
		banChanged = prevClickBan != b || prevClickBan == null;
		prevClickBan = b;
	}



	/// <summary>
	/// Jumps to the soft limit, stops momentum, and makes the next AutoUpdate report both scroll
	/// and click-ban changes.
	/// </summary>
	public void SetScrollToSoftLimitLeft()
	{
		scroll = softLimitLeft;
		ForceScrollChange();
		ResetForce();
		SetClickBanToDefault();
	}

	public void SetScrollToSoftLimitRight()
	{
		scroll = softLimitRight;
		ForceScrollChange();
		ResetForce();
		SetClickBanToDefault();
	}


	public void UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY materialKey)
	{
		UpdateShaderProperties(ReferenceDictionary.GetMaterial(materialKey));
	}

	public void UpdateShaderProperties(Material material)
	{
		material.SetFloat("_CLIP_LEFT", GetLeftShaderValue);
		material.SetFloat("_CLIP_RIGHT", GetRightShaderValue);
	}

	/// <summary>
	/// Sets both clip values on the given style of each text box.
	/// </summary>
	public void UpdateShaderProperties(IEnumerable<CatlikeCoding.TextBox.TextBox> textboxes, string style)
	{
		foreach (CatlikeCoding.TextBox.TextBox t in textboxes)
		{
			SpecialMath.SetPropertyToTextBox(t, style, "_CLIP_LEFT", GetLeftShaderValue);
			SpecialMath.SetPropertyToTextBox(t, style, "_CLIP_RIGHT", GetRightShaderValue);
		}
	}


}

/// <summary>
/// Vertical counterpart of ScrollingManagerX driven by y movement; Mathf.Clamp treats
/// hardScrollLimitTop as the minimum and hardScrollLimitBot as the maximum.
/// </summary>
public class ScrollingManagerY : ScrollingManagerAbstract
{
	private float topShaderClip;
	private float botShaderClip;

	private float softLimitHeight;

	private float hardScrollLimitTop;
	private float hardScrollLimitBot;

	private float softLimitTop;
	private float softLimitBot;

	/// <summary>
	/// Extra materials that receive top and bottom clip values whenever the built-in ones are
	/// pushed.
	/// </summary>
	[HideInInspector]
	public List<Material> CustomMaterialsToUpdate = new List<Material>();

	public ScrollingManagerY(GameObject shaderClippingArea, GameObject updateWhenImEnabled)
		: base(shaderClippingArea, updateWhenImEnabled)
	{
		SetSoftLimitHeight = 3;
	}

	public ScrollingManagerY(Rect shaderClippingArea, GameObject updateWhenImEnabled)
		: base(shaderClippingArea, updateWhenImEnabled)
	{
		SetSoftLimitHeight = 3;
	}

	public bool DontScaleShaderValue { get; set; }

	public float GetTopShaderValue
	{
		get
		{
			return DontScaleShaderValue ? topShaderClip : topShaderClip * WindowManager.GetAnimatedScale;
		}
	}

	public float GetBotShaderValue
	{
		get
		{
			return DontScaleShaderValue ? botShaderClip : botShaderClip * WindowManager.GetAnimatedScale;
		}
	}

	public float SetHardScrollLimitTop
	{
		set
		{
			hardScrollLimitTop = value;
			softLimitTop = value + softLimitHeight;
		}
	}

	public float SetHardScrollLimitBot
	{
		set
		{
			hardScrollLimitBot = value;
			softLimitBot = value - softLimitHeight;
		}
	}

	public float SetSoftLimitHeight
	{
		set
		{
			softLimitHeight = value;
			softLimitTop = hardScrollLimitTop + softLimitHeight;
			softLimitBot = hardScrollLimitBot - softLimitHeight;
		}
	}

	public float SetSoftScrollLimitTop
	{
		set
		{
			hardScrollLimitTop = value - softLimitHeight;
			softLimitTop = value;
		}
	}

	public float SetSoftScrollLimitBot
	{
		set
		{
			hardScrollLimitBot = value + softLimitHeight;
			softLimitBot = value;
		}
	}

	public float GetSoftScrollLimitTop
	{
		get
		{
			return softLimitTop;
		}
	}

	public float GetSoftScrollLimitBot
	{
		get
		{
			return softLimitBot;
		}
	}

	public override void RecalculateShaderRange()
	{
		// Same formula as the X version, using centre y and height relative to the camera height.
		topShaderClip = (shaderArea.height - shaderArea.y * 2) / Element.GUICamera.GetHeight;
		botShaderClip = (shaderArea.height + shaderArea.y * 2) / Element.GUICamera.GetHeight;
		base.RecalculateShaderRange();
	}

	private void UpdateMaterial(ReferenceDictionary.MATERIAL_KEY key)
	{
		Material mat = ReferenceDictionary.GetMaterial(key);
		UpdateMaterial(mat);
	}

	private void UpdateMaterial(Material mat)
	{
		mat.SetFloat("_CLIP_TOP", GetTopShaderValue);
		mat.SetFloat("_CLIP_DOWN", GetBotShaderValue);
	}

	/// <summary>
	/// The next two active AutoUpdate calls push clip values, and IsScrollChanged reads true
	/// meanwhile.
	/// </summary>
	public void RequestMaterialUpdate()
	{
		extraUpdateTicks = 2;
	}

	public override void AutoUpdate()
	{
		if (CoreScript.IsResizeDetected)
		{
			RecalculateShaderRange();
		}
		if (!updateWhenImEnabled.activeInHierarchy)
		{
			return;
		}
		if (isDisabled)
		{
			return;
		}
		if (WindowManager.IsAnimating || WindowManager.RequestsMaterialUpdate)
		{
			extraUpdateTicks = 2;
		}
		if (extraUpdateTicks > 0)
		{
			extraUpdateTicks--;
			UpdateMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
			UpdateMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_XY);
			UpdateMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
			UpdateMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y);
			UpdateMaterial(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_Y);
			UpdateMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_Y);
			UpdateMaterial(ReferenceDictionary.MATERIAL_KEY.PREMIUM_Y);
			foreach (Material m in CustomMaterialsToUpdate)
			{
				UpdateMaterial(m);
			}
		}

		if (DialogWindow.ShowingMessage)
		{
			return;
		}

		if (!evt.isValid())
		{
			evt = InputManager.Instance.GetNewGUIEventByNumber(0);
			eventChanged = true;
		}

		if (evt.isValid() && evt.isSet())
		{
			Vector2 newposition = (Vector2) Element.GUICamera.GetGameObject.GetComponent<Camera>().ScreenToWorldPoint(evt.getPosition());

			if (eventChanged)
			{
				lastXY = newposition;
				eventChanged = false;
			}

			if (evt.onDown())
			{
				if (SpecialMath.RectangleCollision(mouseArea, newposition))
				{
					scrollStartedInArea = true;
					marginLeft = 45;
				}
			}

			if (scrollStartedInArea)
			{
				// Scroll moves by the world-space y delta since the previous frame.
				scroll += (newposition.y - lastXY.y);
				marginLeft -= (int)Mathf.Abs(evt.getDeltaPosition().y);
			}
			lastXY = newposition;
		}
		else
		{
			scrollStartedInArea = false;
		}

		UpdateForce(evt, false, scrollStartedInArea);

		if (!evt.isSet() || !scrollStartedInArea)
		{
			if (scroll < hardScrollLimitTop || scroll > hardScrollLimitBot)
			{
				ResetForce();
			}
			// Beyond the bottom soft limit scroll returns downward; below the top soft limit it
			// returns upward, never past the limit.
			if (scroll > softLimitBot)
			{
				scroll -= Time.deltaTime * softLimitHeight * softLimitAutoScrollSpeed;
				if (scroll < softLimitBot)
				{
					scroll = softLimitBot;
				}
			}
			else if (scroll < softLimitTop)
			{
				scroll += Time.deltaTime * softLimitHeight * softLimitAutoScrollSpeed;
				if (scroll > softLimitTop)
				{
					scroll = softLimitTop;
				}
			}
		}

		if (scroll != prevScroll)
		{
			scroll = Mathf.Clamp(scroll, hardScrollLimitTop, hardScrollLimitBot);
			prevScroll = scroll;
			scrollChanged = true;
		}
		else
		{
			scrollChanged = false;
		}

		bool b = IsClickAllowed;
		banChanged = prevClickBan != b || prevClickBan == null;
		prevClickBan = b;
	}


	public void SetScrollToSoftLimitTop()
	{
		scroll = softLimitTop;
		ForceScrollChange();
		ResetForce();
		SetClickBanToDefault();
	}

	public void SetScrollToSoftLimitBot()
	{
		scroll = softLimitBot;
		ForceScrollChange();
		ResetForce();
		SetClickBanToDefault();
	}

	public void UpdateShaderProperties(Material material)
	{
		material.SetFloat("_CLIP_TOP", GetTopShaderValue);
		material.SetFloat("_CLIP_DOWN", GetBotShaderValue);
	}

	public void UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY materialKey)
	{
		UpdateShaderProperties(ReferenceDictionary.GetMaterial(materialKey));
	}



}
