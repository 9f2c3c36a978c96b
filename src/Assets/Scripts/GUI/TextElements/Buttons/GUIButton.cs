/*
 * Handles mouse input on a 2D-collider GUI button and plays storyboard animations for clicks and
 * for enabling and disabling. A static list shared by every button records which buttons the
 * pointer is over. A click fires only when the mouse is released while still inside the button;
 * otherwise the miss hook runs. Subclasses react through the virtual hooks.
 */
using UnityEngine;
using System.Collections.Generic;
using StoryboardSystem;
using StoryboardSystem.Storyboards.Transform;

[RequireComponent(typeof(BoxCollider2D))]
public class GUIButton : MonoBehaviour
{
	private static LinkedList<GUIButton> ButtonsWithMouse = new LinkedList<GUIButton>();

	public bool IsMouseInside { get; private set; }
	public BoxCollider2D Collider { get; private set; }
	public bool IsMouseDown { get; private set; }
	public bool IsMouseDownAndInside { get { return IsMouseInside && IsMouseDown; } }
	public static bool IsMouseOverAnyButton { get { return ButtonsWithMouse.Count > 0; } }

	public GUIContentElement Content;

	public StoryboardDefinition Animation_Disabled;
	public StoryboardDefinition Animation_Enabled;
	public StoryboardDefinition Animation_Clicked = new StoryboardDefinition(typeof(Storyboard_Scale));	

	public bool ClickSoundEnabled = true;

	public event ClickEventHandler evClicked;

	private void Awake()
	{
		Collider = gameObject.GetComponent<BoxCollider2D>();

	}

	private void OnMouseEnter()
	{		
		// Enter and exit are ignored while the object is inactive in the hierarchy.
		if ( !gameObject.activeInHierarchy)
			return;
				
		IsMouseInside = true;
		ButtonsWithMouse.AddLast(this);
		OnEnter();
	}

	private void OnMouseExit()
	{
		if ( !gameObject.activeInHierarchy)
			return;
				
		IsMouseInside = false;
		ButtonsWithMouse.Remove(this);
		OnExit();

	}

	/// <summary>
	/// Removing the button here keeps IsMouseOverAnyButton from counting a disabled button.
	/// </summary>
	private void OnDisable()
	{
		IsMouseInside = false;
		ButtonsWithMouse.Remove(this);
	}

	private void OnMouseDown()
	{
		// The hook runs before the flag is set, so it still sees the previous value.
		OnDown();
		IsMouseDown = true;
	}

	private void OnMouseUp()
	{
		OnUp();
		IsMouseDown = false;
				
		if ( IsMouseInside )
		{
			Animation_Clicked.Play( this, en_OverridePlayMode.ResetProgress );
			if ( evClicked != null)
				evClicked( this );
		}
		else
			OnMissclick();
	}

	public virtual void Disable()
	{
		// No animation plays unless the component is active and a GUI camera with a game object
		// exists.
		if (!isActiveAndEnabled || CameraElement.GUICamera == null || CameraElement.GUICamera.GetGameObject == null )
			return;
		
		Animation_Disabled.Play( this, en_OverridePlayMode.Ignore );
	}
	
	public virtual void Enable()
	{
		if (!isActiveAndEnabled || CameraElement.GUICamera == null || CameraElement.GUICamera.GetGameObject == null )
			return;
		
		Animation_Enabled.Play( this, en_OverridePlayMode.Ignore );
	}
	
	/// <summary>
	/// Clears the pressed state without running OnUp.
	/// </summary>
	public void Unclick()
	{
		IsMouseDown = false;
	}
	
	protected virtual void OnEnter()
	{

	}
	
	protected virtual void OnExit()
	{
	
	}
	
	protected virtual void OnDown()
	{
	
	}
	
	protected virtual void OnUp()
	{
	
	}

	protected virtual void OnMissclick()
	{
		
	}

}
