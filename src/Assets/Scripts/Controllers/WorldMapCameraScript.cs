/*
 * Controls a perspective map camera that pans with one finger, pinch-zooms by field of view with
 * two, and can jump to a point or scroll there with easing. Each field-of-view change also tilts
 * the camera and sets its height through MakeZoomAngle. Moves then call ScreenAlign, which pushes
 * the camera back so the visible corner points stay inside boundaries. Below the impulse field of
 * view the camera eases back up to it every frame. The disabled flag is static and shared by every
 * instance; while it is set, touches are still tracked but ignored.
 */
using UnityEngine;

public class WorldMapCameraScript : MonoBehaviour {
	/// <summary>
	/// Pinch zoom is clamped to 30–60 degrees of field of view, but tilt and height lerp only over
	/// 30–40.
	/// </summary>
	private const float MIN_ZOOM = 30f;
	private const float impulseZoom = 32.5f;
	private const float MAX_ZOOM = 60f;
	private const float SCROLL_SPEED = 2f;
	
	public float CameraYOnZoom = 5f;
	public float CameraZOnAutoZoom = 7f;
	public float CameraAngleOnZoom = 25f;
	
	public float CameraYOnZoomOut = 10f;
	public float CameraZOnAutoZoomOut = 10f;
	public float CameraAngleOnZoomOut = 45f;
	
	public Rect boundaries;
	public Camera cameraComponent;
	
	private Vector3 cameraZero;
	
	private Transform _transform;
	private static bool isDisabled;
	
	public void Disable() {
		WorldMapCameraScript.isDisabled = true;
	}
	
	public void Enable() {
		WorldMapCameraScript.isDisabled = false;
	}
	
	public bool IsDisabled {
		get {
			return WorldMapCameraScript.isDisabled;
		}
	}
	
	public void Start() {
		cameraZero = new Vector3(0f, 0f, 10f);
		isDisabled = false;	
		_transform = transform;
		cameraComponent = GetComponent<Camera>();
		cfScript = GetComponent<CameraForceScript>();
		evt1 = InputManager.alwaysInvalidEvent;
		evt2 = InputManager.alwaysInvalidEvent;
		initialDistanceSq = 0.0f;
		recentlyDisabled = false;
		MakeZoomAngle(cameraComponent.fieldOfView);
	}
	
	public void FocusCameraOnPosition(Vector3 position, bool zoomIn = false) {
		// Offsets back along Z from the target by a value lerped between the zoom-in and zoom-out
		// settings by the current zoom; the camera's height is kept.
		float cameraCameraZOnAutoZoom = zoomIn ? CameraZOnAutoZoom : Mathf.Lerp(CameraZOnAutoZoom, CameraZOnAutoZoomOut, GetLerpZoomVal(cameraComponent.fieldOfView));
		_transform.localPosition = new Vector3 (position.x, _transform.position.y, position.z - cameraCameraZOnAutoZoom);
		ScreenAlign();
	}
	
	public void ScrollCameraToPosition(Vector3 position, bool zoomIn = false) {
		float cameraCameraZOnAutoZoom = zoomIn ? CameraZOnAutoZoom : Mathf.Lerp(CameraZOnAutoZoom, CameraZOnAutoZoomOut, GetLerpZoomVal(cameraComponent.fieldOfView));
		scrollTo = new Vector3 (position.x, _transform.position.y, position.z - cameraCameraZOnAutoZoom);
		zoomCameraIn = zoomIn;
		// Update eases toward scrollTo for up to 7 s of unscaled time, or until a single-finger
		// press cancels it.
		scrollTimeLeft = 7f;
	}
	
	private void ScreenAlign() {
		ScreenAlignX();
		ScreenAlignY();
	}
	
	public bool ScreenAlignX() {
		bool valueChanged = false;
		
		// Boundaries acts as x-min, z-min, x-max, z-max in world space, checked against the points
		// at depth 10 behind the bottom-left and top-right screen corners.
		Vector3 screenP1 = cameraComponent.ScreenToWorldPoint(cameraZero);
		Vector2 screenP2 = cameraComponent.ScreenToWorldPoint(new Vector3(Screen.width,Screen.height,cameraZero.z));
		
		if(screenP1.x < boundaries.x) {
			float xVal = _transform.position.x;
			// Shifts right by however far the corner crossed the minimum: camera x 5, corner x -2
			// and minimum 0 give x 7.
			xVal = boundaries.x + (xVal - screenP1.x);
			_transform.position = new Vector3(xVal, _transform.position.y, _transform.position.z);
			valueChanged = true;
		}
		
		if(screenP2.x > boundaries.width) {
			float xVal = _transform.position.x;
			xVal = boundaries.width - (screenP2.x - xVal);
			_transform.position = new Vector3(xVal, _transform.position.y, _transform.position.z);
			valueChanged = true;
		}
		return valueChanged;
	}
	
	public bool ScreenAlignY() {
		bool valueChanged = false;
		
		Vector3 screenP1 = cameraComponent.ScreenToWorldPoint(cameraZero);
		Vector3 screenP2 = cameraComponent.ScreenToWorldPoint(new Vector3(Screen.width,Screen.height,cameraZero.z));
		
		if(screenP1.z < boundaries.y) {
			float yVal = _transform.position.z;
			yVal = boundaries.y + (yVal - screenP1.z);
			_transform.position = new Vector3(_transform.position.x, _transform.position.y, yVal);
			valueChanged = true;
		}
		
		if(screenP2.z > boundaries.height) {
			float yVal = _transform.position.z;
			yVal = boundaries.height - (screenP2.z - yVal);
			_transform.position = new Vector3(_transform.position.x, _transform.position.y, yVal);
			valueChanged = true;
		}
		
		return valueChanged;
	}

	
	private InputEvent evt1, evt2;
	
	private float initialDistanceSq;
	
	private bool recentlyDisabled;
	private float initialZoom;
	
	private Vector3 scrollTo;
	private bool zoomCameraIn;
	private float scrollTimeLeft;
	
	#region Impulse Camera
	private CameraForceScript cfScript;
	#endregion
	
	public void Update() {
		if(cameraComponent.fieldOfView < impulseZoom) {
			this.ImpulseCammera();
		}
		
		if(scrollTimeLeft > 0) {
			scrollTimeLeft -= Time.unscaledDeltaTime;
			// Each frame covers SCROLL_SPEED times dt of the remaining distance, so the approach
			// slows as it nears the target.
			_transform.position += (scrollTo-_transform.position) * Time.unscaledDeltaTime * SCROLL_SPEED;
			if(zoomCameraIn) {
				float zoom = cameraComponent.fieldOfView;
				zoom = Mathf.Lerp(zoom, impulseZoom, 0.05f);
				cameraComponent.fieldOfView = zoom;
				MakeZoomAngle(zoom);
			}
			ScreenAlign();
		}
		// Refills empty finger slots: the second slot takes event number 1 when both were empty,
		// otherwise number 0.
		if(!evt1.isValid()) {
			evt1 = InputManager.Instance.GetNewEventByNumber(0);
			if(!evt2.isValid()) {
				this.evt2 = InputManager.Instance.GetNewEventByNumber(1);
			}
		} else if (!evt2.isValid()) {
			evt2 = InputManager.Instance.GetNewEventByNumber(0);
		}
		
		// Returns after input polling and marks recentlyDisabled, so the next two-finger frame
		// takes a new pinch baseline instead of jumping.
		if(WorldMapCameraScript.isDisabled) {
			recentlyDisabled = true;
			return;
		}
		
		if(evt1.isValid()) {							//first finger
			if(evt2.isValid()) {						//second finger
				if(evt1.onDown() || evt2.onDown() || recentlyDisabled) {	//one of them just began
					recentlyDisabled = false;
					initialDistanceSq = DraggableCamera.distSquare(evt1.getPosition(), evt2.getPosition());
					initialZoom = cameraComponent.fieldOfView;
				} else if(evt1.onHold() && evt2.onHold()) {	//both are active AND both alive >1 frames
					float currentDistanceSq = DraggableCamera.distSquare(evt1.getPosition(), evt2.getPosition());
					// Zoom scales with the squared-distance ratio: fingers moving twice as far
					// apart give 0.25, so 60 becomes 15, then is clamped to 30.
					float change = initialDistanceSq / currentDistanceSq;
						
					float result = initialZoom * change;
						
					if(result > WorldMapCameraScript.MAX_ZOOM) {
						result = WorldMapCameraScript.MAX_ZOOM;
					}
					if(result < WorldMapCameraScript.MIN_ZOOM) {
						result = WorldMapCameraScript.MIN_ZOOM;
					}
					cameraComponent.fieldOfView = result;
					this.MakeZoomAngle(result);
					
					cfScript.ClearDrag();
					ScreenAlign();
				}
			} else if(evt1.onHold()) {					//only first one and it's alive, meaning that second butten went up already
				// Pans by the world shift between the rays through this frame's and the last
				// frame's touch; the rays' y change moves the camera's z.
				Vector2 delta = (Vector2)(CameraElement.MainCameraComponent.ScreenPointToRay(evt1.getPosition()).origin
									                  - CameraElement.MainCameraComponent.ScreenPointToRay(evt1.getPreviousPosition()).origin);
				Vector3 pos = this._transform.position;
				
				pos.x -= delta.x;
				pos.z -= delta.y;
				this._transform.position = pos;
				
				ScreenAlign();
			} else if(evt1.onDown()) {					//only first one and it's down
				scrollTimeLeft = 0;
				cfScript.DragStarted();
			} else if(evt1.onUp()) {						//only first one and it's up
				cfScript.DragEnded();
			}
		}
	}
	
	private float GetLerpZoomVal(float zoom) {
		// Maps field of view 30–40 to 0–1, e.g. 35 gives 0.5; anything past 40 stays 1.
		return Mathf.Clamp(zoom - MIN_ZOOM, 0f, 10f) / 10f;
	}
	
	private void MakeZoomAngle(float zoom) {
		float pwrZoomValue = GetLerpZoomVal(zoom);
		
		float newAngle = Mathf.Lerp(CameraAngleOnZoom, CameraAngleOnZoomOut, pwrZoomValue);
		_transform.localEulerAngles = new Vector3 (newAngle, 0f, 0f);
		Vector3 pos = _transform.localPosition;
		pos.y = Mathf.Lerp(CameraYOnZoom, CameraYOnZoomOut, pwrZoomValue);
		_transform.localPosition = pos;
	}

	private void ImpulseCammera(){
		float zoom = cameraComponent.fieldOfView;
		zoom = Mathf.Lerp(zoom, impulseZoom, Time.unscaledDeltaTime *4);
		// Snaps to 32.5 once nearly there, since lerping alone would never quite reach it.
		if(zoom >= 32.48375f) zoom = impulseZoom;
		cameraComponent.fieldOfView = zoom;
		MakeZoomAngle(zoom);
		ScreenAlign();
	}
}
