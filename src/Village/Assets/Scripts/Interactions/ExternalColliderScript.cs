/*
 * Forwards Unity's mouse callbacks from this object's collider to the delegates that ButtonScript
 * assigns in Awake, so a button can respond through a collider on another object; delegates that
 * are not set are ignored.
 */
using UnityEngine;

public class ExternalColliderScript : MonoBehaviour
{
    [HideInInspector]
    public SimpleDelegate DelOnMouseEnter;
    [HideInInspector]
    public SimpleDelegate DelOnMouseExit;
    [HideInInspector]
    public SimpleDelegate DelOnMouseDown;
    [HideInInspector]
    public SimpleDelegate DelOnMouseUp;

    void OnMouseEnter()
    {
        if (DelOnMouseEnter != null)
        {
            DelOnMouseEnter();
        }
    }

    void OnMouseExit()
    {
        if (DelOnMouseExit != null)
        {
            DelOnMouseExit();
        }
    }

    void OnMouseDown()
    {
        if (DelOnMouseDown != null)
        {
            DelOnMouseDown();
        }
    }
    
    void OnMouseUp()
    {
        if (DelOnMouseUp != null)
        {
            DelOnMouseUp();
        }
    }
}
