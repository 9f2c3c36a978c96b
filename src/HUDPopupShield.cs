/*
 * Scales a click-catching object to the screen size and closes the HUD popup when clicked.
 */
using UnityEngine;

public class HUDPopupShield : MonoBehaviour
{
    public GameObject parent;

    void Start()
    {
        Resize();
        transform.position = new Vector3(0.0f, 0.0f, transform.position.z);
    }

    void Update()
    {
        if (CoreScript.IsResizeDetected)
        {
            Resize();
        }
    }

    public void Resize()
    {
        Vector3 scale = (Vector3)Element.GUICamera.GetWidthHeight;
        // Dividing by the parent's scale makes the final size follow the screen. For example, a
        // width of 10 and a parent x scale of 2 give 550.
        scale.x = (scale.x + 1f) * 100 / parent.transform.localScale.x;
        scale.y *= 100 / parent.transform.localScale.y;
        scale.z = 1f;
        gameObject.transform.localScale = scale;
    }

    void OnMouseEnter()
    {

    }

    void OnMouseExit()
    {

    }

    void OnMouseDown()
    {
        ElementManager.Get<HUDPopupScript>("HUDPopup").CloseDetailBox();
    }

    void OnMouseUp()
    {

    }
}
