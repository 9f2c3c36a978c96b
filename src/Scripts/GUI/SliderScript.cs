/*
 * Drives a dialog slider whose handle moves along a limiter object and whose integer value stays
 * within the bounds of a DialogSliderConfig. Prepare must run first: it stores the config,
 * measures the limiter and sets the initial value. ChildUpdate then reads GUI input each frame.
 * Dragging the handle sets Percent, which rounds to currentValue. Plus and minus buttons step
 * currentValue directly, and UpdateEasing animates the bar toward it over half a second.
 * OnIncrease and OnDecrease fire on every step or drag movement.
 */
using UnityEngine;

public class SliderScript : ProgressBarShaderScript {
	
	public GameObject sliderObject;
	public GameObject limiter;
	private InputEvent evt;
	private CameraElement targetCam;
	/// <summary>
	/// Half and full extent of the limiter's renderer bounds along the travel axis, measured in
	/// Prepare.
	/// </summary>
	private float halfSize;
	private float fullSize;

	public ButtonScript minusButton;
	public ButtonScript plusButton;

	public bool vert;
	
	/// <summary>
	/// Controller 'id' for your symbol.
	/// </summary>
	[HideInInspector]
	public int Id;
	
	/// <summary>
	/// Object that will be notified when the plus button is pressed.
	/// </summary>
	[HideInInspector]
	public SliderDelegate OnIncrease;
	
	/// <summary>
	/// Object that will be notified when the minus button is pressed.
	/// </summary>
	[HideInInspector]
	public SliderDelegate OnDecrease;

	private Renderer measureRend;

	public override float Percent {
		get {
			return base.Percent;
		}
		// Rounds the fraction onto the integer range, so min 0, max 10 and value 0.34 give
		// round(3.4) = 3.
		set {
			base.Percent=value;
			RepositionSliderObject();
			currentValue=Mathf.RoundToInt(value*(dialogSliderConfig.maxValue-dialogSliderConfig.minValue))+dialogSliderConfig.minValue;
		}
	}
	
	private void RepositionSliderObject(){
		if(vert){
			// The handle is centred on the limiter and offset by (Percent - 0.5) of its length:
			// Percent 0 puts it at centre - halfSize, and 0.5 puts it at the centre.
			float newPos=Mathf.Clamp(limiter.transform.position.x+(Percent-0.5f)*fullSize, limiter.transform.position.x-halfSize, limiter.transform.position.x+halfSize);
			sliderObject.transform.position=new Vector3(newPos, sliderObject.transform.position.y, sliderObject.transform.position.z);
		} else {
			float newPos=Mathf.Clamp(limiter.transform.position.y+(Percent-0.5f)*fullSize, limiter.transform.position.y-halfSize, limiter.transform.position.y+halfSize);
			sliderObject.transform.position=new Vector3(sliderObject.transform.position.x, newPos, sliderObject.transform.position.z);
		}
	}
	
	private int currentValue;
	private DialogSliderConfig dialogSliderConfig;

	public int CurrentValue {
		get {
			return currentValue;
		}
		set {
			currentValue=Mathf.Clamp(value, dialogSliderConfig.minValue, dialogSliderConfig.maxValue);
			// This writes base.Percent rather than Percent, so the clamped integer is not
			// recomputed through rounding.
			base.Percent=GetCurrentPercent();
			RepositionSliderObject();
		}
	}
	
	private float GetCurrentPercent(){
		int range=dialogSliderConfig.maxValue-dialogSliderConfig.minValue;
		if(range>0){
			return (float)(currentValue-dialogSliderConfig.minValue)/range;
		} else {
			// With a zero or negative range the bar shows full rather than dividing by zero;
			// otherwise min 2, max 6 and value 3 give 0.25.
			return 1f;
		}
	}
	
	//Prepares the slider to setup it in the dialog
	public void Prepare(DialogSliderConfig dialogSliderConfig) {
		this.dialogSliderConfig=dialogSliderConfig;
		// Starting invalid makes the first ChildUpdate fetch a real GUI event.
		evt=InputManager.alwaysInvalidEvent;
		targetCam=useGUICamera ? CameraElement.GUICamera : CameraElement.MainCamera;
		if(vert){
			fullSize=limiter.GetComponent<Renderer>().bounds.size.x;
			halfSize=fullSize/2;
		} else {
			fullSize=limiter.GetComponent<Renderer>().bounds.size.y;
			halfSize=fullSize/2;
			useLR=false;
		}
		measureRend=foreground.GetComponent<Renderer>();
		// This runs the CurrentValue setter, which clamps the initial value and places the handle.
		CurrentValue=dialogSliderConfig.initialValue;
	}
	
	bool touchStartedInside=false;
	float cooldownMinus=0f;
	float cooldownPlus=0f;
	
	protected override void ChildUpdate(){
		// Whenever a new event is taken, any drag from the old one is dropped.
		if(!evt.isValid()){
			evt=InputManager.Instance.GetNewGUIEventByNumber(0);
			touchStartedInside=false;
		}
		
		if(evt.isValid()){
			if(evt.onDown()){
				// The hit area is the foreground bounds grown by 1.25 world units in each
				// dimension, centred on its transform.
				Vector2 rS=(Vector2)measureRend.bounds.size+new Vector2(1.25f, 1.25f);
				Rect rect=new Rect(measureRend.transform.position.x-rS.x/2, measureRend.transform.position.y-rS.y/2, rS.x, rS.y);
				Vector2 point=targetCam.GetGameObject.GetComponent<Camera>().ScreenToWorldPoint(evt.getPosition());
				if(SpecialMath.RectangleCollision(rect, point)){
					touchStartedInside=true;
				}
			}
			
			//Minus and plus buttons
			if(minusButton!=null && plusButton!=null){
				int dir=0;
				if(minusButton.IsDownAndInside){
					touchStartedInside=false;
					// A held button steps once at once and then once per 0.5 seconds; releasing it
					// resets the cooldown, so the next press steps at once. If both are held, plus
					// wins because it is checked last.
					if(cooldownMinus<=0f){
						dir=-1;
						cooldownMinus=0.5f;
					} else {
						cooldownMinus-=Time.deltaTime;
					}
				} else {
					cooldownMinus=0f;
				}
				
				if(plusButton.IsDownAndInside){
					touchStartedInside=false;
					if(cooldownPlus<=0f){
						dir=1;
						cooldownPlus=0.5f;
					} else {
						cooldownPlus-=Time.deltaTime;
					}
				} else {
					cooldownPlus=0f;
				}
				
				if(dir!=0){
					currentValue=Mathf.Clamp(currentValue+dir, dialogSliderConfig.minValue, dialogSliderConfig.maxValue);
					if(dir>0){
						if(OnIncrease!=null){
							OnIncrease(this);
						}
					} else {
						if(OnDecrease!=null){
							OnDecrease(this);
						}
					}
					// Restarts easing from the shown Percent toward the new value's percent;
					// notifications fire even when clamping left the value unchanged.
					easeSlider=0f;
					easePercent=Percent;
				}
			}
			
			if(touchStartedInside){
				float dragFactor=0f;
				Vector2 point=targetCam.GetGameObject.GetComponent<Camera>().ScreenToWorldPoint(evt.getPosition());
				Vector2 newPos=new Vector2(point.x-sliderObject.transform.position.x, point.y-sliderObject.transform.position.y);
				
				if(vert){
					// Mathf.Lerp clamps its factor to 1, so the handle closes a fraction
					// unscaledDeltaTime*5 of its distance to the pointer each frame.
					dragFactor=Mathf.Lerp(0f, newPos.x, Time.unscaledDeltaTime*5f);
					float newX=Mathf.Clamp(sliderObject.transform.position.x+dragFactor, limiter.transform.position.x-halfSize, limiter.transform.position.x+halfSize);
					// Inverts RepositionSliderObject: with fullSize 4 and the limiter at x 0, newX
					// 1 gives 0.75.
					Percent=Mathf.Clamp01(((newX-limiter.transform.position.x)/fullSize)+0.5f);
				} else {
					dragFactor=Mathf.Lerp(0f, newPos.y, Time.unscaledDeltaTime*5f);
					float newY=Mathf.Clamp(sliderObject.transform.position.y+dragFactor, limiter.transform.position.y-halfSize, limiter.transform.position.y+halfSize);
					Percent=Mathf.Clamp01(((newY-limiter.transform.position.y)/fullSize)+0.5f);
				}

				if(dragFactor==0f){
					return;
				}
				if(dragFactor>0f){
					if(OnIncrease!=null){
						OnIncrease(this);
					}
				} else {
					if(OnDecrease!=null){
						OnDecrease(this);
					}
				}
				// After the drag ends, easing carries the bar from this Percent to the rounded
				// value's position.
				easeSlider=0f;
				easePercent=Percent;
			} else {
				UpdateEasing();
			}
		} else {
			UpdateEasing();
		}
	}
	
	private float easePercent;
	private float easeSlider=1f;
	
	private void UpdateEasing(){
		// easeSlider starts at 1, so nothing animates until a step or a drag resets it; it is
		// capped at the 0.5-second duration.
		if(easeSlider<0.5f){
			easeSlider+=Time.deltaTime;
			if(easeSlider>0.5f){
				easeSlider=0.5f;
			}
			base.Percent=SpecialMath.EasingQuadOut(easeSlider, easePercent, GetCurrentPercent()-easePercent, 0.5f);
			RepositionSliderObject();
		}
	}
}
