/*
 * Shows arrows pointing from the camera toward spawn points that lie off screen. NotifyAboutPoint
 * adds an arrow record. Update, called each frame, steps every record through fade-in, idle,
 * fade-out and deletion. It places each shown arrow at a fixed distance from the camera, along the
 * direction to its point, and hides the arrow while the point lies inside the scaled camera view.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnNotificationManager
{
	/// <summary>
	/// Phase durations in seconds; an arrow lives about 4 seconds in total.
	/// </summary>
	const float TIME_FADE_IN = 0.5f;
	const float TIME_IDLE = 3f;
	const float TIME_FADE_OUT = 0.5f;
	
	/// <summary>
	/// Phase values stored in currentIndex; INDEX_DELETE marks a record for removal on the next
	/// Update.
	/// </summary>
	const int INDEX_FADE_IN = 0;
	const int INDEX_IDLE = 1;
	const int INDEX_FADE_OUT = 2;
	const int INDEX_DELETE = 3;
	
	const float Z_POSITION = -8f;
	
	class NotificationData
	{
		public Vector2 position;
		public float timeLeft;
		public GameObject gameObject;
		public SpriteRenderer spriteRenderer;
		public int currentIndex;
	}
	
	List<NotificationData> allDataObjects;
	/// <summary>
	/// Half the GUI camera's width and height, scaled in each Update by the zoom ratio to get the
	/// main camera's visible rect.
	/// </summary>
	Vector2 halfBounds;
	
	public SpawnNotificationManager()
	{
		allDataObjects = new List<NotificationData>();
		halfBounds = CameraElement.GUICamera.GetWidthHeight / 2f;
	}
	
	public void NotifyAboutPoint(Vector2 point)
	{
		GameObject go = (GameObject) GameObject.Instantiate(Resources.Load<GameObject>("GUI/Prefabs/NotificationArrow"));
		SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
		
		allDataObjects.Add(new NotificationData()
		{
			position = point,
			timeLeft = TIME_FADE_IN,
			gameObject = go,
			spriteRenderer = sr,
			currentIndex = INDEX_FADE_IN
		});
	}
	
	public void Update()
	{
		// Ratio of the main to the GUI orthographic size; for example, 10 / 5 gives 2, which
		// doubles the view rect, the arrow distance and the arrow scale.
		float scale = CameraElement.MainCamera.GetGameObject.GetComponent<Camera>().orthographicSize/CameraElement.GUICamera.GetGameObject.GetComponent<Camera>().orthographicSize;
		
		// The arrow's distance from the camera center is TIME_IDLE world units times scale.
		float arrowPadding = TIME_IDLE * scale;
		
		Vector2 cameraPosition = CameraElement.MainCamera.XY;
		Rect boundsQuad = new Rect(cameraPosition.x - halfBounds.x * scale, cameraPosition.y - halfBounds.y * scale, halfBounds.x * 2f * scale, halfBounds.y * 2f * scale);
		
		// Iterates backwards so that RemoveAt does not skip records.
		for(int i = allDataObjects.Count - 1; i >= 0 ; --i)
		{
			if(allDataObjects[i].currentIndex == INDEX_DELETE) //delete it
			{
				GameObject.Destroy(allDataObjects[i].gameObject);
				allDataObjects.RemoveAt(i);
				continue;
			}
			
			allDataObjects[i].timeLeft -= Time.deltaTime;
			switch(allDataObjects[i].currentIndex)
			{
			case INDEX_FADE_IN:
				if(allDataObjects[i].timeLeft <= 0)
				{
					allDataObjects[i].timeLeft = TIME_IDLE;
					allDataObjects[i].currentIndex = INDEX_IDLE;
					allDataObjects[i].spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
				} else 
					allDataObjects[i].spriteRenderer.color = new Color(1f, 1f, 1f, Mathf.Lerp(1f, 0f, allDataObjects[i].timeLeft/TIME_FADE_IN));
				break;
			case INDEX_IDLE:
				if(allDataObjects[i].timeLeft <= 0)
				{
					allDataObjects[i].timeLeft = TIME_FADE_OUT;
					allDataObjects[i].currentIndex = INDEX_FADE_OUT;
				}
				break;
			case INDEX_FADE_OUT:
				if(allDataObjects[i].timeLeft <= 0)
				{
					allDataObjects[i].timeLeft = 0;
					allDataObjects[i].currentIndex = INDEX_DELETE;
				}
				// Alpha falls from 1 to 0 as timeLeft runs down; the timeLeft clamped to 0 leaves
				// the arrow invisible on its last frame.
				allDataObjects[i].spriteRenderer.color = new Color(1f, 1f, 1f, Mathf.Lerp(0f, 1f, allDataObjects[i].timeLeft/TIME_FADE_OUT));
				break;
			}
			
			if(boundsQuad.Contains(allDataObjects[i].position))
				allDataObjects[i].gameObject.SetActive(false);
			else
			{
				allDataObjects[i].gameObject.SetActive(true);
				
				Vector2 arrowPosition = new Vector2(allDataObjects[i].position.x, allDataObjects[i].position.y);
				
				Vector2 direction = (arrowPosition - cameraPosition).normalized;
				arrowPosition = cameraPosition + direction * arrowPadding;
				
				// Converts the direction to degrees for the z rotation set below.
				float angle =  Mathf.Atan2(direction.y, direction.x) * (180f/Mathf.PI);
				
				allDataObjects[i].gameObject.transform.position = new Vector3(arrowPosition.x, arrowPosition.y, Z_POSITION);
				allDataObjects[i].gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, angle - 90f);
				allDataObjects[i].gameObject.transform.localScale = new Vector3(scale, scale, 1f);
			}
		}
	}
}
