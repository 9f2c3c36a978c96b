/*
 * Turns Unity mouse callbacks into a button; the callbacks arrive either directly or forwarded by
 * an ExternalColliderScript. It tracks whether the pointer is inside and pressed, shrinks the
 * object while it is held, and on release calls OnClickMethod only if the pointer is still inside
 * and clicks are allowed. Subclasses hook in through PostAwake, OnEnter, OnExit, OnDown, OnUp and
 * OnMissclick. A static lockObject, shared by all buttons, records which button the pointer is
 * over or holding, and IsMouseOverAnyButton reports it.
 */
using UnityEngine;

public class ButtonScript : GUIClickableControl
{
    #region Public data members
    [Tooltip("Optional")]
    /// <summary>
    /// Colider for situation where button is under spritemask.
    /// This script should be attached to the object with spritemask.
    /// </summary>
    public ExternalColliderScript externalColider;
    #endregion

    #region Private data members
    private SimpleDelegate onClickMethod;

    protected bool isInside;
    protected bool isDown;

    /// <summary>
    /// This is the scale factor applied while pressed; the release and collider factors below are
    /// derived from it, so it must not be 0.
    /// </summary>
    public float onPressResize = 0.9f;

    public SimpleDelegate CustomOnUp;
    public SimpleDelegate CustomOnDown;

    private bool isDownscaled = false;
    protected BoxCollider2D bc2d;

    /// <summary>
    /// isDisabled is the soft state set by Disable, Enable and SetClickAllowed, while
    /// isStrongDisabled is a separate flag; both must be false for a click to go through.
    /// </summary>
    protected bool isDisabled = false;
    protected bool isStrongDisabled = false;

    public bool ClickSoundEnabled = true;
    private bool isDownscaleAllowed = true;

    [HideInInspector]
    public bool IsOneShootDelegate;

    #endregion

    #region Init methods

    private bool awaken;
    private void Awake()
    {
        // The guard lets ManualAwake and the collider accessors run this before Unity does without
        // wiring the external collider twice.
        if (awaken)
        {
            return;
        }
        awaken = true;
        // When an external collider is set, its BoxCollider2D is the one that gets resized, and
        // its mouse events are routed to this script's handlers.
        if (externalColider != null)
        {
            bc2d = externalColider.GetComponent<BoxCollider2D>();

            externalColider.DelOnMouseDown = OnMouseDown;
            externalColider.DelOnMouseEnter = OnMouseEnter;
            externalColider.DelOnMouseExit = OnMouseExit;
            externalColider.DelOnMouseUp = OnMouseUp;
        }
        else
        {
            bc2d = gameObject.GetComponent<BoxCollider2D>();
        }
        PostAwake();
    }
    public virtual void PostAwake()
    {

    }
    public void ManualAwake()
    {
        Awake();
    }

    #endregion

    #region Unity Methods

    private void OnMouseEnter()
    {
        isInside = true;
        UpdateScale();

        lockObject = gameObject;

        OnEnter();
    }

    protected virtual void OnEnter()
    {

    }

    private void OnMouseExit()
    {
        isInside = false;

        UpdateScale();

        // A button that the pointer leaves while it is still held keeps the lock until OnMouseUp
        // releases it.
        if (lockObject == gameObject && !isDown)
        {
            lockObject = null;
        }

        OnExit();
    }

    protected virtual void OnExit()
    {

    }

    private void OnMouseDown()
    {
        if (CustomOnDown != null)
        {
            CustomOnDown();
        }
        // isDown is set only after OnDown runs, so overrides see the state from before the press;
        // likewise, OnUp below still sees isDown as true.
        OnDown();
        isDown = true;

        UpdateScale();
    }

    protected virtual void OnDown()
    {

    }

    private void OnMouseUp()
    {
        if (CustomOnUp != null)
        {
            CustomOnUp();
        }
        OnUp();
        isDown = false;

        UpdateScale();

        // Unity sends OnMouseUp to the object that received OnMouseDown even after the pointer has
        // left, so isInside decides whether this counts as a click or goes to OnMissclick.
        if (isInside && onClickMethod != null && !isDisabled && enabled && IsClickPanelAllowed && !isStrongDisabled)
        {
            onClickMethod();
            if (IsOneShootDelegate)
            {
                onClickMethod = null;
            }

            if (Tutorial.isTutorial)
            {
                // The tutorial is told the clicked object's name after the click delegate has run.
                Tutorial.Instance.OnClickDelegate(gameObject.name);
            }
        }
        else
        {
            OnMissclick();
        }

        if (lockObject == gameObject && !isInside)
        {
            lockObject = null;
        }
            
    }

    protected virtual void OnUp()
    {

    }

    protected virtual void OnMissclick()
    {

    }

    #endregion

    #region Private methods

    /// <summary>
    /// Updates the button scale. When button is down and still in button area then it's reduced otherwise scale gets back to normal.
    /// If force is true then scale is reduced/increased anyway no matter what
    /// </summary>
    internal void UpdateScale(bool force = false)
    {
        // Downscaling needs the pointer inside, the button pressed and IsDownscaleAllowed, and
        // isDownscaled limits it to once per press; any other state undoes an earlier downscale,
        // even while the button is disabled.
        if (isInside && isDown && IsDownscaleAllowed)
        {
            if (!isDownscaled)
            {
                // Because && binds tighter than ||, force alone bypasses all three enabled checks.
                if (!isDisabled && enabled && !isStrongDisabled || force)
                {
                    if (ClickSoundEnabled) SoundManager.PlaySound(SoundName.BUTTON_CLICK, false);
                    gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x * onPressResize,
                                                              gameObject.transform.localScale.y * onPressResize,
                                                              gameObject.transform.localScale.z);

                    // The collider is multiplied by 1/(0.9 × 0.8) ≈ 1.389 while the object shrinks
                    // to 0.9, so with the default its world size grows to about 1.25 times.
                    // Release multiplies by 1/0.9 and by 0.72, restoring both up to rounding.
                    bc2d.size = new Vector2(bc2d.size.x * OnReleaseColliderResize, bc2d.size.y * OnReleaseColliderResize);

                    isDownscaled = true;
                }
            }
        }
        else if (isDownscaled)
        {
            gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x * OnReleaseResize,
                                                          gameObject.transform.localScale.y * OnReleaseResize,
                                                          gameObject.transform.localScale.z);
            bc2d.size = new Vector2(bc2d.size.x * OnPressColliderResize, bc2d.size.y * OnPressColliderResize);

            isDownscaled = false;
        }
    }

    #endregion

    #region Public methods

    #region Delegates

    public SimpleDelegate OnClickMethod
    {
        get { return onClickMethod; }
        set { onClickMethod = value; }
    }

    #endregion

    #region Lock

    public bool IsInside
    {
        get { return isInside; }
    }

    /// <summary>
    /// SetLock claims the shared lock for any object, and ReleaseLock clears it only if that object
    /// still holds it.
    /// </summary>
    public static void SetLock(GameObject newLock)
    {
        lockObject = newLock;
    }

    public static void ReleaseLock(GameObject thatLock)
    {
        if (lockObject == thatLock)
        {
            lockObject = null;
        }
    }

    #endregion

    #region Private methods

    float OnPressColliderResize
    {
        get
        {
            return onPressResize * 0.8f;
        }
    }

    float OnReleaseResize
    {
        get
        {
            return 1 / onPressResize;
        }
    }

    float OnReleaseColliderResize
    {
        get
        {
            return 1 / OnPressColliderResize;
        }
    }

    #endregion

    #region STATIC SHARED FIELDS AND METHODS

    private static GameObject lockObject = null;

    public bool IsDownAndInside { get { return isInside && isDown; } }

    /// <summary>
    /// A lock held by an inactive object does not count.
    /// </summary>
    public static bool IsMouseOverAnyButton { get { return lockObject != null && lockObject.activeInHierarchy; } }

    #endregion

    #region Custom Control methods

    public bool IsDisabled { get { return isDisabled; } }
    public bool IsDown { get { return isDown; } }

    public virtual void Disable()
    {
        Disable (Color.gray);
    }

    /// <summary>
    /// Tints the SpriteRenderer if there is one; Disable() uses gray and Enable() uses white.
    /// </summary>
    public virtual void Disable(Color color)
    {
        SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();

        if (sr != null)
        {
            sr.color = color;
        }

        isDisabled = true;

        UpdateScale();
    }

    public virtual void Enable()
    {
        Enable (Color.white);
    }

    public virtual void Enable(Color color)
    {
        SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();

        if (sr != null)
        {
            sr.color = color;
        }

        isDisabled = false;

        UpdateScale();
    }

    public virtual void StrongDisable()
    {
        isStrongDisabled = true;
        UpdateScale();
    }

    public virtual void StrongEnable()
    {
        isStrongDisabled = false;
        UpdateScale();
    }

    public virtual void SetStrongDisable(bool value)
    {
        isStrongDisabled = value;
        UpdateScale();
    }

    public void ForceRefresh()
    {
        UpdateScale();
    }

    public void Unclick()
    {
        isDown = false;

        UpdateScale();
    }

    /// <summary>
    /// When clicks are disallowed, isDown is cleared and any downscale is undone before isDisabled
    /// is set.
    /// </summary>
    public virtual bool SetClickAllowed
    {
        set
        {
            if (value)
            {
                isDisabled = false;

                UpdateScale();
            }
            else
            {
                isDown = false;

                UpdateScale();

                isDisabled = true;
            }
        }
    }
    #endregion

    #region Debug methods

    /// <summary>
    /// force skips only the enabled checks, so IsDownscaleAllowed still has to be true for the
    /// scale-down.
    /// </summary>
    public void ForceScaledown()
    {
        isInside = true;
        isDown = true;
        UpdateScale(true);
    }

    public void ForceScaleUp()
    {
        isInside = false;
        isDown = false;
        UpdateScale(true);
    }

    #endregion

    /// <summary>
    /// Turning this off while the button is pressed restores the normal size at once.
    /// </summary>
    public bool IsDownscaleAllowed
    {
        get{ return isDownscaleAllowed; }
        set{ isDownscaleAllowed = value; UpdateScale();}
    }

    #region Destructive

    public void DestroyScriptAndCollider()
    {
        // Unity defers both destructions to the end of the frame.
        Destroy(bc2d);
        Destroy(this);
    }

    public void SetColliderEnable(bool enable)
    {
        // Awake is called first so that bc2d is set even if Unity has not run Awake yet, for
        // example on an inactive object.
        Awake();
        bc2d.enabled = enable;
    }

    public Vector2 GetColliderSize()
    {
        Awake();
        return bc2d.size;
    }

    public Vector3 GetColliderObjectLocalScale()
    {
        Awake();
        return bc2d.gameObject.transform.localScale;
    }

    public Vector3 GetColliderObjectLossyScale ()
    {
        Awake();
        return bc2d.gameObject.transform.lossyScale;
    }

    #endregion

    public override bool IsClickPanelAllowed
    {
        get{ return !isDisabled; }
        // The assignment expression yields value, so isDisabled ends up as !value, matching what
        // SetClickAllowed already stored.
        set{ isDisabled = !(SetClickAllowed = value); }
    }

    #endregion
}
