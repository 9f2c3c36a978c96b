/*
 * Keeps static wrappers for the scene's main camera and, if one is registered in ElementManager
 * under "GUI", for a GUI camera. Create rebuilds both, and the size getters turn the camera's
 * orthographic size and aspect into world-space view extents.
 */
using UnityEngine;
public class CameraElement : Element
{
	private static	CameraElement	main = null;
	/// <summary>
	/// Passes false so the base builds no GameObject, and the existing camera object is wrapped
	/// instead.
	/// </summary>
	private 		CameraElement(GameObject camera):base(false)
	{
		GameObject = camera;
	}

	public static 	Camera	MainCameraComponent
	{
		get {return mainCamera;}
	}

	public static 	Camera	GUICameraComponent
	{
		get {return guiCamera;}
	}
	
	public static void Create(bool skipGUI = false)
	{
		if(main != null)
		{
			main.Destroy();
		}

		main = new CameraElement(Camera.main.gameObject);
		mainCamera = main.GetComponent<Camera>();

		if(!skipGUI)
		{
			if(gui != null)
			{
				gui.Destroy();
			}
			
			if(ElementManager.Contains("GUI"))
			{
				gui = new CameraElement(ElementManager.Get("GUI").GetGameObject);
				guiCamera = gui.GetComponent<Camera>();
				guiCamera.backgroundColor = Color.black;
			}
		}
	}

	public static CameraElement MainCamera
	{
		get{return main;}
	}
	
	public static CameraElement GUICamera
	{
		get{return gui;}
	}
	
	public override float GetHeight
	{
		get
		{
			// Orthographic size is half the view height, so a size of 5 gives a height of 10 and,
			// at aspect 16/9, a width of about 17.78.
			return GetSize * 2;
		}
	}

	public override float GetWidth
	{
		get
		{
			return GetHeight * GetAspect;
		}
	}
	
	public override Vector2 GetWidthHeight
	{
		get
		{
			return new Vector2(GetWidth, GetHeight);
		}
	}
	
	public float GetAspect
	{
		get
		{
			return GameObject.GetComponent<Camera>().aspect;
		}
	}
	
	public float GetSize
	{
		get
		{
			return GameObject.GetComponent<Camera>().orthographicSize;
		}
	}
	
	private static CameraElement gui;
	
	private static Camera mainCamera;	
	
	private static Camera guiCamera;
}
