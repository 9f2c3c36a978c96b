/*
 * Drives scrolling for the GUIItemsPositioner on the same object. Each frame, when the
 * ScrollingMananger reports a scroll change, Update masks each axis by the allowed orientations
 * and the lock setting, passes the result to the positioner, and optionally stores the raw scroll
 * in PlayerPrefs. Refresh recomputes the soft and hard scroll limits from the working area and the
 * content size. It then either locks scrolling when content fits on both axes, or enables
 * scrolling and applies a start alignment or a stored manual position. Registered click-lock
 * controls get their click permission updated whenever the manager's click ban changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

[RequireComponent(typeof(GUIItemsPositioner))]
public class GUIScrollBehaviour : GUIComponent
{
    #region Nested declarations

    /// <summary>
    /// Chooses which axes get zero scroll when content is smaller than the working area. Only All
    /// triggers the full lock in RefreshSoftLimit; X and Y only affect per-axis masking in Update.
    /// </summary>
    public enum en_LockScrollDimensions
    {
        All,
        X,
        Y,
        None
    }

    #endregion

    /// <summary>
    /// Filled lazily by Target, which also subscribes to the positioner's PropertyChanged on that
    /// first lookup.
    /// </summary>
    GUIItemsPositioner m_Target;
    public GUIScrollBehaviour.en_LockScrollDimensions LockWhenNotEnoughElements;

    [GUIScrollBehaviour_VerticalPosition]
    public en_VerticalAlign VerticalStart;
    [GUIScrollBehaviour_HorizontalPosition]
    public en_HorizontalAlign HorizontalStart;

    [GUIScrollBehaviour_VerticalPosition]
    public en_VerticalAlign VerticalLockStartPosition = en_VerticalAlign.MIDDLE;
    [GUIScrollBehaviour_HorizontalPosition]
    public en_HorizontalAlign HorizontalLockPosition = en_HorizontalAlign.MIDDLE;

    [GUIScrollBehaviour_LimitPaddingFor]
    public Vector2 SoftLimitPadding = new Vector2(0, 0);
    [GUIScrollBehaviour_LimitPaddingFor]
    public Vector2 HardLimitPadding = new Vector2(2, 2);

    [GUIScrollBehaviour_ScrollingManangerFor]
    public ScrollingMananger ScrollManager = new ScrollingMananger();

    [EnumFlag]
    public en_ScrollOrientation ScrollOrientation = en_ScrollOrientation.Vertical | en_ScrollOrientation.Horizontal;
    /// <summary>
    /// Controls whose IsClickPanelAllowed follows AllowClick; AddClickLockControl rejects
    /// duplicates.
    /// </summary>
    List<IClickLockControl> ClickLockControls = new List<IClickLockControl>();

    private const string COMMON_KEY = "GUIScrollBehaviour.";
    /// <summary>
    /// A null saveKeyX switches persistence off. SetSaveKey always sets or clears both keys
    /// together, so checking only X is enough.
    /// </summary>
    private string saveKeyX;
    private string saveKeyY;
    /// <summary>
    /// Reused buffer for the per-axis masked scroll that goes to the positioner.
    /// </summary>
    private Vector2 ScrollBuffer = new Vector2();

    public void Start()
    {
        // Replaces a serialized field that came through as null, so later calls have a manager to
        // use.
        ScrollManager = ScrollManager ?? new ScrollingMananger();
        ScrollManager.SetParent(gameObject);
    }

    public void Update()
    {
        
        // Example: Horizontal flag set, lock X, content width 300 and working area width 400.
        // IsEnoughElementsHorizontal is false, so x becomes 0 whatever offset the manager reports.
        if (ScrollManager.IsScrollChanged)
        {
            if (SpecialMath.ContainsFlag((int)ScrollOrientation, (int)en_ScrollOrientation.Horizontal))
            {
                if (LockWhenNotEnoughElements == en_LockScrollDimensions.All || LockWhenNotEnoughElements == en_LockScrollDimensions.X)
                {
                    ScrollBuffer.x = IsHorizontal && IsEnoughElementsHorizontal ? ScrollManager.Scroll.x : 0;
                }
                else
                {
                    ScrollBuffer.x = ScrollManager.Scroll.x;
                }
            }
            else
            {
                ScrollBuffer.x = 0;
            }

            if (SpecialMath.ContainsFlag((int)ScrollOrientation, (int)en_ScrollOrientation.Vertical))
            {
                if (LockWhenNotEnoughElements == en_LockScrollDimensions.All || LockWhenNotEnoughElements == en_LockScrollDimensions.Y)
                {
                    ScrollBuffer.y = IsVertical && IsEnoughElementsVertical ? ScrollManager.Scroll.y : 0;
                }
                else
                {
                    ScrollBuffer.y = ScrollManager.Scroll.y;
                }
            }
            else
            {
                ScrollBuffer.y = 0;
            }

            // The raw manager scroll is persisted, not the masked ScrollBuffer, so a saved offset
            // survives a temporary lock.
            Target.UpdateScroll(ScrollBuffer);
            if (saveKeyX != null)
            {
                PlayerPrefs.SetFloat(saveKeyX, ScrollManager.Scroll.x);
                PlayerPrefs.SetFloat(saveKeyY, ScrollManager.Scroll.y);
            }
        }
        if (ScrollManager.IsClickBanChanged)
        {
            RefreshBannedButtons(AllowClick);
        }
    }

    public void SetSaveKey(string saveKey)
    {
        if (string.IsNullOrEmpty(saveKey))
        {
            saveKeyX = saveKeyY = null;
        }
        else
        {
            // For example, "Inventory" gives keys "GUIScrollBehaviour.Inventory.X" and
            // "GUIScrollBehaviour.Inventory.Y".
            saveKeyX = COMMON_KEY + saveKey + ".X";
            saveKeyY = COMMON_KEY + saveKey + ".Y";
            LoadSaveKey();
        }
    }

    private void LoadSaveKey()
    {
        // Stored values apply only when at least one axis can actually scroll. Missing keys fall
        // back to the current scroll values.
        if (saveKeyX != null && (IsVertical && IsEnoughElementsVertical || IsHorizontal && IsEnoughElementsHorizontal))
        {
            Vector2 buff = ScrollManager.Scroll;
            buff.x = PlayerPrefs.GetFloat(saveKeyX, buff.x);
            buff.y = PlayerPrefs.GetFloat(saveKeyY, buff.y);
            ScrollManager.Scroll = buff;
        }
    }

    /// <summary>
    /// Measured back from the right soft limit, one step per element plus spacing. Example: count
    /// 2, element width 50 and spacing 10 give SoftScrollLimit.Right - 120.
    /// </summary>
    public void ScrollInXByElementsFromLeft(float count)
    {
        SetManualScroll(delegate() { ScrollManager.Scroll = new Vector2(ScrollManager.SoftScrollLimit.Right - count * (Target.ElementSize.ElementSize.x + Target.SpaceBetweenElements.x), ScrollManager.Scroll.y); });
    }

    public void SetScrollX(float value)
    {
        SetManualScroll(delegate() { ScrollManager.Scroll = new Vector2(value, ScrollManager.Scroll.y); });
    }

    public void SetScrollY(float value)
    {
        SetManualScroll(delegate() { ScrollManager.Scroll = new Vector2(ScrollManager.Scroll.x, value); });
    }

    public void ClearManualScroll()
    {
        manualScroll = null;
    }

    /// <summary>
    /// While set, RefreshSoftLimit runs this instead of the start alignments, so the manual
    /// position is reapplied on every Refresh. ClearManualScroll does not refresh by itself.
    /// </summary>
    SimpleDelegate manualScroll = null;

    private void SetManualScroll(SimpleDelegate del)
    {
        manualScroll = del;
        Refresh();
    }

    public void OnEnable()
    {
        Refresh();
    }

    /// <summary>
    /// Only a change in content size needs new limits, so other property changes are ignored.
    /// </summary>
    void Target_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "ElementsSize")
        {
            Refresh();
        }
    }

    public void OnClickableControlCreated(GUIClickableControl.EventArgs t_Args)
    {
        // Only the first handler that sees unhandled args registers the control. Every handler
        // still sets its click permission from its own AllowClick.
        if (!t_Args.Handled)
        {
            AddClickLockControl(t_Args.Sender);
        }
        t_Args.Handled = true;
        t_Args.Sender.IsClickPanelAllowed = AllowClick;
    }

    public void OnClickableControlDestroyed(GUIClickableControl.EventArgs t_Args)
    {
        if (!t_Args.Handled)
        {
            RemoveClickLockControl(t_Args.Sender);
        }
        t_Args.Handled = true;
    }

    public bool AddClickLockControl(IClickLockControl t_Control)
    {
        bool flg = !ClickLockControls.Contains(t_Control);
        if (flg)
        {
            ClickLockControls.Add(t_Control);
        }
        return flg;
    }

    public bool RemoveClickLockControl(IClickLockControl t_Control)
    {
        return ClickLockControls.Remove(t_Control);
    }

    public void Refresh()
    {
        // Limits depend on the camera-backed working area, so nothing is computed while inactive
        // or before a GUI camera exists.
        if (!isActiveAndEnabled || CameraElement.GUICamera == null || CameraElement.GUICamera.GetGameObject == null)
        {
            return;
        }

        // Limits and the start position come first. LoadSaveKey runs last so that a saved position
        // overrides the start alignment.
        RefreshSoftLimit();
        ScrollManager.Parent = gameObject;
        ScrollManager.Orientation = Target.ScrollOrientations;
        ScrollManager.RecalculateShaderRange();
        ScrollManager.UpdateShaderProperties();

        LoadSaveKey();
    }

    private void RefreshSoftLimit()
    {
        // Preferred width is 2 × area − content. Example: area 400 and content 1000 give −200, so
        // the soft delta width becomes padding.x + 200.
        float WorkingAreaPrefferedWidth = WorkingArea.width + (WorkingArea.width - Target.ElementsSize.x);
        float workingAreaPreferredHeight = WorkingArea.height + (WorkingArea.height - Target.ElementsSize.y);

        // The full lock applies only in play mode, with All selected, and when neither axis has
        // enough content.
        if (Application.isPlaying && LockWhenNotEnoughElements == en_LockScrollDimensions.All && !IsEnoughElementsVertical && !IsEnoughElementsHorizontal)
        {
            ScrollManager.SoftScrollDelta = new Rect(0, 0, SoftLimitPadding.x - WorkingAreaPrefferedWidth, -Target.ElementsSize.y - SoftLimitPadding.y);
            ScrollManager.HardScrollDelta = new Rect(0, 0, HardLimitPadding.x - WorkingAreaPrefferedWidth, Math.Max(0,HardLimitPadding.y - workingAreaPreferredHeight));
            switch (HorizontalLockPosition)
            {
                case en_HorizontalAlign.LEFT:
                    // The mapping is mirrored: aligning content LEFT uses the right soft limit, as
                    // in the HorizontalStart switch below.
                    ScrollManager.SetScrollToSoftLimitRight();
                    break;
                case en_HorizontalAlign.MIDDLE:
                    ScrollManager.Scroll = new Vector2(0, ScrollManager.Scroll.y);
                    break;
                case en_HorizontalAlign.RIGHT:
                    ScrollManager.SetScrollToSoftLimitLeft();
                    break;
            }
            switch (VerticalLockStartPosition)
            {
                case en_VerticalAlign.TOP:
                    ScrollManager.SetScrollToSoftLimitTop();
                    break;
                case en_VerticalAlign.MIDDLE:
                    ScrollManager.Scroll = new Vector2(ScrollManager.Scroll.x, 0);
                    break;
                case en_VerticalAlign.BOTTOM:
                    ScrollManager.SetScrollToSoftLimitBot();
                    break;
            }
            // Nothing can scroll here, so the manager is disabled and every registered control is
            // allowed to click.
            ScrollManager.Disable();
            RefreshBannedButtons(true);
        }
        else
        {
            ScrollManager.SoftScrollDelta = new Rect(0, 0, SoftLimitPadding.x - WorkingAreaPrefferedWidth, SoftLimitPadding.y - workingAreaPreferredHeight);
            ScrollManager.HardScrollDelta = new Rect(0, 0, HardLimitPadding.x - WorkingAreaPrefferedWidth, HardLimitPadding.y - workingAreaPreferredHeight);
            // Re-enables a manager that an earlier locked Refresh disabled.
            ScrollManager.Enable();
            if (manualScroll == null)
            {
                switch (HorizontalStart)
                {
                    case en_HorizontalAlign.LEFT:
                        ScrollManager.SetScrollToSoftLimitRight();
                        break;
                    case en_HorizontalAlign.MIDDLE:
                        ScrollManager.Scroll = new Vector2(0, ScrollManager.Scroll.y);
                        break;
                    case en_HorizontalAlign.RIGHT:
                        ScrollManager.SetScrollToSoftLimitLeft();
                        break;
                }
                switch (VerticalStart)
                {
                    case en_VerticalAlign.TOP:
                        ScrollManager.SetScrollToSoftLimitTop();
                        break;
                    case en_VerticalAlign.MIDDLE:
                        ScrollManager.Scroll = new Vector2(ScrollManager.Scroll.x, 0);
                        break;
                    case en_VerticalAlign.BOTTOM:
                        ScrollManager.SetScrollToSoftLimitBot();
                        break;
                }
            }
            else
            {
                manualScroll();
            }
        }
        // Unlike Update, the unmasked manager scroll is sent here.
        Target.UpdateScroll(ScrollManager.Scroll);
    }

    public void RefreshBannedButtons(bool t_bl_ClickAllowed)
    {
        foreach (IClickLockControl t_Control in ClickLockControls)
        {
            t_Control.IsClickPanelAllowed = t_bl_ClickAllowed;
        }
    }

    /// <summary>
    /// True only when both the positioner's orientations and this component's flags include
    /// Vertical.
    /// </summary>
    public bool IsVertical { get { return ((Target.ScrollOrientations & en_ScrollOrientation.Vertical & ScrollOrientation) == en_ScrollOrientation.Vertical); } }
    public bool IsHorizontal { get { return ((Target.ScrollOrientations & en_ScrollOrientation.Horizontal & ScrollOrientation) == en_ScrollOrientation.Horizontal); } }
    public bool IsEnoughElementsVertical
    {
        get
        {
            if (IsVertical == false) { return false; }
            // Equal sizes count as enough. Example: content height 400 in a 400-high area allows
            // vertical scrolling.
            return (Target.ElementsSize.y >= WorkingArea.height);
        }
    }
    public bool IsEnoughElementsHorizontal
    {
        get
        {
            if (IsHorizontal == false) { return false; }
            return (Target.ElementsSize.x >= WorkingArea.width);
        }
    }

    public GUIItemsPositioner Target
    {
        get
        {
            // Unity's overloaded bool test also catches a destroyed positioner, which is then
            // fetched again and subscribed again.
            if (m_Target)    { return m_Target; }
                m_Target = GetComponent<GUIItemsPositioner>();
                m_Target.PropertyChanged += new PropertyChangedEventHandler(Target_PropertyChanged);
                return m_Target;
        }
    }

    public Rect WorkingArea { get { return ScrollManager.ShaderArea; } }

    private bool AllowClick
    {
        get
        {
            // Clicks are allowed when the manager permits them or when the full-lock condition
            // holds. The full-lock check matches the locked branch of RefreshSoftLimit, where
            // scrolling is disabled.
            return ScrollManager.IsClickAllowed || (Application.isPlaying &&
                LockWhenNotEnoughElements == en_LockScrollDimensions.All &&
                !IsEnoughElementsVertical && !IsEnoughElementsHorizontal);
        }
    }
}
