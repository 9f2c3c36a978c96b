/*
 * Base class for GUI scripts started through OnGUIScriptStart, with an optional load-completion
 * hook.
 */
using UnityEngine;

public abstract class AbstractConditionalScript : MonoBehaviour
{
    public abstract void OnGUIScriptStart ();

    public virtual void OnGameLoadCompleted () { }
}
