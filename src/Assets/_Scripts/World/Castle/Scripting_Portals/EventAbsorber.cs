/*
 * Holds the ButtonScript lock on this object while the pointer is over it or a press that began on
 * it is still held.
 */
using UnityEngine;

public class EventAbsorber : MonoBehaviour {
    private bool isInside;
    private bool isDown;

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
    }
    private void OnMouseDown()
    {
        isDown = true;
    }
    private void OnMouseUp()
    {
        isDown = false;
        // The lock is freed only when both have ended.
        if (!isInside)
            ButtonScript.ReleaseLock(gameObject);

    }
}
