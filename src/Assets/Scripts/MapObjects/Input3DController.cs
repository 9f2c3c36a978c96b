/*
 * Turns one touch on the world map into a tap on a 3D object while no window is open. It tracks
 * touch 0, cancels the tap once the finger moves too far from where it went down, and on release
 * raycasts from the camera and calls OnClick on any Clickable3DObjectScript that is hit.
 */
using UnityEngine;

public class Input3DController : MonoBehaviour
{
	public WorldMapCameraScript currCamera;
	
	private InputEvent touch;
	private Vector2 touchStartDrag;
	private bool tap = true;
	
	private void Start()
	{
		touch = InputManager.alwaysInvalidEvent;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// All map input is ignored while any window is open.
		if(WindowManager.CurrentWindow != WindowType.NONE)
		{
			return;
		}
		
		// Update event
		if(!touch.isValid())
		{
			touch = InputManager.Instance.GetNewEventByNumber(0);
		}
		
		// If the touch is valid, try to update it
		if(touch.isValid() && touch.isSet())
		{
			
			// Get the current position
			Vector2 curr = touch.getPosition();
			
			// BEGAN?
			if(touch.onDown())
			{
				touchStartDrag = curr;
				tap = true;
			}
			
			
			// MOVING?
			if(tap)
			{
				// Movement is measured as a fraction of screen size: on a 1000-pixel-wide screen,
				// more than 50 pixels sideways cancels the tap until the next press.
				if(Mathf.Abs(curr.x-touchStartDrag.x)/Screen.width>0.05f || Mathf.Abs(curr.y-touchStartDrag.y)/Screen.height>0.05f)
				{
					tap = false;
				}
			}
			
			
			// ENDED?
			if(touch.onUp() && tap)
			{
				Ray touchRay = currCamera.cameraComponent.ScreenPointToRay(curr);
				
				RaycastHit hit;
				if (Physics.Raycast(touchRay, out hit))
				{
					Clickable3DObjectScript script = hit.transform.gameObject.GetComponent<Clickable3DObjectScript>();
					
					if(script != null)
					{
						script.OnClick();
					}
				}
			}
		}
	}
}
