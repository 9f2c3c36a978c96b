/*
 * Base for containers that lay out their children through the abstract Refresh. Refresh runs on
 * Start and whenever the transform's child list changes, but only while the component is active
 * and LockRefreshFromEvents is off.
 */
using UnityEngine;


[ExecuteInEditMode]
public abstract class GUIChildrenContatiner : GUIComponent
{
    public bool LockRefreshFromEvents;

    public abstract void Refresh();


    public virtual void Start()
    {
        if (!LockRefreshFromEvents && isActiveAndEnabled)
        {
            Refresh();
        }
    }

    public void OnTransformChildrenChanged()
    {
        if (!LockRefreshFromEvents && isActiveAndEnabled)
        {
            Refresh();
        }
    }
}
