/*
 * Watches the first touch and, on a tap whose world point falls inside a collisionSize rectangle
 * centred on this object, logs "CLICK".
 */
using UnityEngine;

public class WorldButtonScript : MonoBehaviour {
    public Vector2 collisionSize;
    private InputEvent touchOne = InputManager.alwaysInvalidEvent;

	void Update () 
    {
        if(!touchOne.isValid())
        {
            touchOne = InputManager.Instance.GetNewEventByNumber(0);
        }

        if(touchOne.isValid() && touchOne.isSet() && touchOne.onTap())
        {
            // For example, a position of (2, 3) with a size of (4, 2) gives a rectangle spanning
            // (0, 2) to (4, 4).
            Rect collisionRect = new Rect((Vector2)transform.position - collisionSize / 2, collisionSize);
            if(SpecialMath.RectangleCollision(collisionRect, CameraElement.MainCameraComponent.ScreenPointToRay(touchOne.getPosition()).origin))
            {
                Debug.LogWarning("CLICK");
            }
        }
	}
}
