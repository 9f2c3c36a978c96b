/*
 * Holds the ButtonScript lock while the pointer is over this object or a press on it continues,
 * and can scale it to a fixed large square.
 */
using UnityEngine;

public class EventShieldScript : MonoBehaviour
{
    private bool isInside;
    private bool isDown;
    public bool autoResize = true;

    private void OnMouseEnter()
    {
        isInside = true;
        ButtonScript.SetLock(gameObject);
    }

    private void OnMouseExit()
    {
        isInside = false;
        if (!isDown)
        {
            ButtonScript.ReleaseLock(gameObject);
        }
        // If the pointer left through a screen edge, the lock is taken again and the state is set
        // as if still inside and pressed, so input stays blocked until the next mouse up.
        if (Input.mousePosition.x >= Screen.width || Input.mousePosition.y >= Screen.height || Input.mousePosition.x <= 0 || Input.mousePosition.y <= 0)
        {
            isDown = true;
            isInside = true;
            ButtonScript.SetLock(gameObject);
        }
    }
    private void OnMouseDown()
    {
        isDown = true;
    }
    private void OnMouseUp()
    {
        isDown = false;
        if (!isInside)
            ButtonScript.ReleaseLock(gameObject);

    }

    private void Start()
    {
        Resize();
    }

    private void Update()
    {
        if (CoreScript.IsResizeDetected)
            Resize();
    }
    public void Resize()
    {
        // When autoResize is false, the scale set in the scene is kept.
        if (!autoResize)
            return;

        Vector3 size = new Vector3(5000, 5000, 1);
        gameObject.transform.localScale = size;
    }
}
