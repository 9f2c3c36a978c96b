/*
 * Places this object on screen relative to a camera. For each axis, a base point is chosen from an
 * edge, the centre, a percent of the camera size, or the current coordinate. That point can then
 * be shifted by a fraction of the renderer's size, and PointXTranslation and PointYTranslation are
 * added on top. LateUpdate recomputes only after a resize, after something else moves the
 * transform, or once after Start, and every write notifies the registered IOnScreenSnap listeners.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ScreenSnappingScript : MonoBehaviour
{
    public bool useGUICamera = false;
    private CameraElement targetCamera; 

	public SnappingX xAxis;
	public SnappingY yAxis;
	public SnappingX xTranslation = 0;
	public SnappingY yTranslation = 0;

	[Range(0, 1)]
	public float percentValueX = 0.5f;
	[Range(0, 1)]
	public float percentValueY = 0.5f;
	[Range(0, 1)]
	public float percentTranslationX = 0.5f;
	[Range(0, 1)]
	public float percentTranslationY = 0.5f;

	private float pointXTranslation = 0;

	/// <summary>
	/// Setting either translation reapplies it to the stored base point at once, without
	/// recomputing the snap, and then raises onTranslationChange.
	/// </summary>
	public float PointXTranslation
	{
		get
		{
			return pointXTranslation;
		}
		set
		{
			pointXTranslation = value;
			updatePosition();

			if(onTranslationChange != null)
				onTranslationChange();
		}
	}

	private float pointYTranslation = 0;

	public float PointYTranslation
	{
		get
		{
			return pointYTranslation;
		}
		set
		{
			pointYTranslation = value;
			updatePosition();

			if(onTranslationChange != null)
				onTranslationChange();
		}
	}

	public SimpleDelegate onTranslationChange;

	/// <summary>
	/// These hold the last snapped base point; updatePosition() adds the translations to it.
	/// </summary>
	private float backupX = 0;
	private float backupY = 0;

	private List<IOnScreenSnap> onSnapInterfaces = new List<IOnScreenSnap>();

    private bool executeOnStart;

    void Start()
    {       
        RefreshTargetCamera();
        executeOnStart = true;
    }
    
    /// <summary>
    /// Refreshes the target camera.
    /// Useful when camera switch is needed
    /// </summary>
    public void RefreshTargetCamera ()
    {
        // Only this method reads useGUICamera, so changing the flag later needs another call here.
        if (useGUICamera)
        {
            targetCamera = Element.GUICamera;
        }
        else
        {
            targetCamera = Element.MainCamera;
        }        
    }
    
    /// <summary>
    /// Holds the last position this script wrote; if the transform no longer matches it in
    /// LateUpdate, another script moved the object and a fresh snap runs.
    /// </summary>
    private Vector3 prevPosition = Vector3.zero;
	void LateUpdate()
	{
		if(targetCamera == null || targetCamera.IsNull)
		{
			return;
		}

		if(CoreScript.IsResizeDetected || prevPosition != gameObject.transform.position || executeOnStart)
        {
            executeOnStart = false;
            float xTemp;

			switch (xAxis) 
			{
				case SnappingX.DISABLED:
				default:
                    // Keeps the current coordinate, so this axis is not snapped.
                    xTemp = gameObject.transform.position.x;
					break;
				case SnappingX.LEFT:
					xTemp = -(targetCamera.GetWidth / 2f);
					break;
				case SnappingX.CENTER:
					xTemp = 0;
					break;
				case SnappingX.RIGHT:
					xTemp = (targetCamera.GetWidth / 2f);
					break;
				case SnappingX.PERCENT:
					// PERCENT maps 0..1 across the camera width around a centred origin; a width
					// of 10 and 0.25 give 10 × (0.25 − 0.5) = −2.5, while LEFT gives −5.
					xTemp = targetCamera.GetWidth * (percentValueX - .5f);
					break;
			}

            float yTemp;

			switch (yAxis) 
			{
				case SnappingY.DISABLED:
				default:
                    yTemp = gameObject.transform.position.y;
					break;
				case SnappingY.TOP:
					yTemp = (targetCamera.GetHeight / 2f);
					break;
				case SnappingY.CENTER:
					yTemp = 0;
					break;
				case SnappingY.BOTTOM:
					yTemp = -(targetCamera.GetHeight / 2f);
					break;
				case SnappingY.PERCENT:
					yTemp = targetCamera.GetHeight * (percentValueY - .5f);
					break;
			}

			// When both translation settings are 0, the renderer is never consulted.
			if ((xTranslation == 0) && (yTranslation == 0))
			{
				updatePosition(xTemp, yTemp);
				return;
			}

			// Size-based translation applies only to axes whose snapping setting is not 0, and a
			// CENTER translation adds nothing.
			if(xAxis != 0)
			{
				switch (xTranslation)
				{
					case SnappingX.DISABLED:
					default:
						break;
					case SnappingX.LEFT:
						// LEFT shifts by half the renderer width; for example, RIGHT on a camera
						// 10 wide gives 5, and a centred 2-wide sprite then sits at 4 with its
						// right edge on the screen edge.
						xTemp -= GetComponent<Renderer>().bounds.size.x / 2f;
						break;
					case SnappingX.RIGHT:
						xTemp += GetComponent<Renderer>().bounds.size.x / 2f;
						break;
					case SnappingX.PERCENT:
						xTemp += GetComponent<Renderer>().bounds.size.x * (percentTranslationX - .5f);
						break;
				}
			}

			if(yAxis != 0)
			{
				switch (yTranslation)
				{
					case SnappingY.DISABLED:
					default:
						break;
					case SnappingY.TOP:
						yTemp += GetComponent<Renderer>().bounds.size.y / 2f;
						break;
					case SnappingY.BOTTOM:
						yTemp -= GetComponent<Renderer>().bounds.size.y / 2f;
						break;
					case SnappingY.PERCENT:
						yTemp += GetComponent<Renderer>().bounds.size.y * (percentTranslationY - .5f);
						break;
				}
			}

			updatePosition(xTemp, yTemp);
		}
    }

	private void updatePosition(float newX, float newY)
	{
		backupX = newX;
		backupY = newY;

		updatePosition();
	}
	private void updatePosition()
	{
		float xTemp = backupX + pointXTranslation;
		float yTemp = backupY + pointYTranslation;

		// prevPosition is updated together with the transform, so this script's own moves do not
		// retrigger a snap; z is left unchanged.
		gameObject.transform.position = prevPosition = new Vector3(xTemp, yTemp, gameObject.transform.position.z);

		foreach(var i in onSnapInterfaces)
		{
			i.OnScreenSnap();
		}
	}

	/// <summary>
	/// Registered listeners are called after every position write, including translation changes.
	/// </summary>
	public void RegisterOnScreenSnap(IOnScreenSnap ohSnap)
	{
		onSnapInterfaces.Add(ohSnap);
	}
}
