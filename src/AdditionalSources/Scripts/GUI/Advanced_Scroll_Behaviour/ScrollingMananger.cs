/*
 * Turns pointer drags inside a rectangular area into a 2D scroll offset, with flick inertia, an
 * elastic soft limit and a hard clamp, and feeds matching clip values to materials. SetParent must
 * run first: it sets the owner, gives an empty ShaderArea the camera size, installs an invalid
 * event and registers with AutoUpdater, which then calls AutoUpdate each tick. AutoUpdate fetches
 * a GUI event, moves m_Scroll by the pointer's world-space motion, lets UpdateForce add decaying
 * momentum after release, eases back inside SoftScrollLimit and clamps to HardScrollLimit.
 * RecalculateShaderRange turns ShaderArea and the parent position into normalized clip edges and
 * the mouse hit rectangle, and UpdateShaderProperties writes those edges to materials.
 */
using System;
using UnityEngine;

using System.Collections.Generic;




/// <summary>
/// These attribute classes carry no data of their own; they only mark fields.
/// </summary>
public class GUIScrollBehaviour_ScrollingManangerForAttribute : PropertyAttribute
{
    
}

public class GUIScrollBehaviour_LimitPaddingForAttribute : PropertyAttribute { }
public class GUIScrollBehaviour_VerticalPositionAttribute : PropertyAttribute { }
public class GUIScrollBehaviour_HorizontalPositionAttribute : PropertyAttribute { }

[Serializable()]
public class ScrollingMananger : IAutoUpdatable
{
    /// <summary>
    /// Read every tick by AutoUpdate and RecalculateShaderRange, so it must be set through
    /// SetParent before the first tick.
    /// </summary>
    public GameObject Parent { get; set; }

    /// <summary>
    /// Flags: the Horizontal and Vertical bits choose which clip materials are gathered and which
    /// axes the gizmo boxes widen.
    /// </summary>
    [EnumFlag]
    public en_ScrollOrientation Orientation = en_ScrollOrientation.Horizontal;
    public Rect ShaderArea = new Rect(0, 0, 0, 0);
    public float SoftLimitAutoScrollSpeed = 2.5f;
    
    public bool Enabled = true;

    /// <summary>
    /// Extra size and offset that, added to ShaderArea, give the soft limits the scroll eases back
    /// to after release.
    /// </summary>
    public Rect SoftScrollDelta = new Rect(0, 0, 1, 1);
    /// <summary>
    /// Same role as SoftScrollDelta, but for the hard limits the scroll is clamped to on every
    /// tick.
    /// </summary>
    public Rect HardScrollDelta = new Rect(0, 0, 0, 0);

    Margin m_SoftScrollLimit = new Margin();
    Margin m_HardScrollLimit = new Margin();

    public Material[] ClipMaterials = new Material[0];

    public bool ExternalMaterials;

    Vector2 m_Scroll;
    /// <summary>
    /// Setting it marks the scroll as changed and cancels any inertia, so an assigned position is
    /// not carried on by a running flick.
    /// </summary>
    public Vector2 Scroll 
    {
        get { return m_Scroll; }
        set
        {
            m_Scroll = value;
            ForceScrollChange();
            ResetForce();
        }
    }
    private float GetAnimatedScale { get { return WindowManager.GetAnimatedScale; } }
    Vector2 m_PrevScroll;

    /// <summary>
    /// Builds a new Margin from the four scaled edges on each read.
    /// </summary>
    public Margin ShaderValue { get { return new Margin(LeftShaderValue, TopShaderValue, RightShaderValue, BotShaderValue); } }

    /// <summary>
    /// Each edge is the value from RecalculateShaderRange times WindowManager.GetAnimatedScale,
    /// unless DontScaleShaderValue is set.
    /// </summary>
    public float LeftShaderValue 
    { 
        get { return DontScaleShaderValue ? m_LeftShaderClip : m_LeftShaderClip * GetAnimatedScale; } 
    } 
    public float RightShaderValue 
    {
        get { return DontScaleShaderValue ? m_RightShaderClip : m_RightShaderClip * GetAnimatedScale; }
    }
    public float TopShaderValue
    {
        get { return DontScaleShaderValue ? m_TopShaderClip : m_TopShaderClip * GetAnimatedScale; }
    }
    public float BotShaderValue
    {
        get { return DontScaleShaderValue ? m_BotShaderClip : m_BotShaderClip * GetAnimatedScale; }
    }

    public bool DontScaleShaderValue = false;

    private float m_TopShaderClip;
    private float m_BotShaderClip;
    private float m_LeftShaderClip;
    private float m_RightShaderClip;


    /// <summary>
    /// Recomputed from ShaderArea and SoftScrollDelta on every read. Right and Bottom are at least
    /// 0 and Left and Top at most 0, so the range always contains 0. Example: width 10 and delta
    /// width 1 with x offsets 0 give Right 5.5 and Left -5.5. Top uses only SoftScrollDelta.y, not
    /// ShaderArea.y.
    /// </summary>
    public Margin SoftScrollLimit
    {
        get
        {
            m_SoftScrollLimit.Right = Math.Max(0, (ShaderArea.width + SoftScrollDelta.width) * 0.5f);
            m_SoftScrollLimit.Bottom = Math.Max(0, (ShaderArea.height + SoftScrollDelta.height) * 0.5f);
            m_SoftScrollLimit.Left = Math.Min(0, ShaderArea.x - SoftScrollDelta.x - m_SoftScrollLimit.Right);
            m_SoftScrollLimit.Top = Math.Min(0, SoftScrollDelta.y - m_SoftScrollLimit.Bottom);
            return m_SoftScrollLimit;
        }
    }

    /// <summary>
    /// Same formula as SoftScrollLimit with HardScrollDelta; because Left/Top are at most 0 and
    /// Right/Bottom at least 0, the Mathf.Clamp calls in AutoUpdate always get min &lt;= max.
    /// </summary>
    public Margin HardScrollLimit
    {
        get
        {
            m_HardScrollLimit.Right = Math.Max(0, (ShaderArea.width + HardScrollDelta.width) * 0.5f);
            m_HardScrollLimit.Bottom = Math.Max(0, (ShaderArea.height + HardScrollDelta.height) * 0.5f);
            m_HardScrollLimit.Left = Math.Min(0, ShaderArea.x - HardScrollDelta.x - m_HardScrollLimit.Right);
            m_HardScrollLimit.Top = Math.Min(0, HardScrollDelta.y - m_HardScrollLimit.Bottom);
            return m_HardScrollLimit;
        }
    }

    public bool IsEvtSet 
    { 
        get 
        { 
            return evt.isSet(); 
        } 
    }
    public bool IsDeltaXZero { get { return evt.getDeltaPosition().x == 0; } }
    public bool IsDeltaYZero { get { return evt.getDeltaPosition().y == 0; } }

    /// <summary>
    /// Pointer hit rectangle in world units; only RecalculateShaderRange sets it.
    /// </summary>
    protected Rect m_MouseArea;

    protected InputEvent evt;
    
    protected bool scrollStartedInArea = false;
    /// <summary>
    /// Budget of pointer movement still allowed before a press stops counting as a click; reset to
    /// 45 on each press in the area.
    /// </summary>
    protected int marginLeft = 0;

    protected Vector2 lastXY;

    protected bool eventChanged = false;

    /// <summary>
    /// True while a press that began in the area has moved less than the 45-unit budget, letting
    /// children treat it as a click rather than a drag.
    /// </summary>
    public bool IsClickAllowed { get { return scrollStartedInArea && marginLeft > 0; } }


    /// <summary>
    /// Holds the previous tick's IsClickAllowed so AutoUpdate can detect when it flips.
    /// </summary>
    protected bool prevClickBan;
    protected bool banChanged;
    public bool IsClickBanChanged { get { return banChanged; } }

    protected bool isDisabled = false;
    public bool IsScrollChanged { get; private set; }

    private float forceX = 0;
    private float forceY = 0;
    /// <summary>
    /// Number of coming AutoUpdate ticks that will still push clip values to the materials.
    /// </summary>
    protected int extraUpdateTicks = 0;

    public SimpleDelegate onShaderRecalculation;

    [HideInInspector]
    public List<Material> CustomMaterialsToUpdate = new List<Material>();

    /// <summary>
    /// Last 10 world-space pointer positions of the current press, used to estimate flick speed on
    /// release.
    /// </summary>
    private Queue<Vector2> positionHistory = new Queue<Vector2>();

    /// <summary>
    /// When all four ShaderArea values are 0 it is replaced by the full camera size. The
    /// always-invalid event makes the first AutoUpdate fetch a fresh GUI event.
    /// </summary>
    public void SetParent(GameObject t_Parent)
    {
        Parent = t_Parent;
        if (ShaderArea.x == 0 && ShaderArea.y == 0 && ShaderArea.width == 0 && ShaderArea.height == 0)
        {
            ShaderArea = new Rect(0, 0, Element.GUICamera.GetWidth, Element.GUICamera.GetHeight);
        }
        evt = InputManager.alwaysInvalidEvent;
        AutoUpdater.Register(this);
    }

    /// <summary>
    /// Clip edges are normalized by camera size. Example: height 4, camera height 10, parent plus
    /// area y of 1 gives top (4-2)/10 = 0.2 and bottom (4+2)/10 = 0.6. The mouse rectangle treats
    /// ShaderArea.x/y as its center relative to the parent.
    /// </summary>
    public void RecalculateShaderRange()
    {
        Vector2 shiftCorrection = Vector2.zero;
        float CAMERA_WIDTH = Element.GUICamera.GetWidth;
        float CAMERA_HEIGTH = Element.GUICamera.GetHeight;



        float moveDownBy = ShaderArea.y + Parent.transform.position.y;
        float moveRightBy = ShaderArea.x + Parent.transform.position.x;



        m_TopShaderClip = (ShaderArea.height - moveDownBy * 2) / CAMERA_HEIGTH - shiftCorrection.y;
        m_BotShaderClip = (ShaderArea.height + moveDownBy * 2) / CAMERA_HEIGTH + shiftCorrection.y;

        m_LeftShaderClip = (ShaderArea.width - moveRightBy * 2) / CAMERA_WIDTH + shiftCorrection.x;
        m_RightShaderClip = (ShaderArea.width + moveRightBy * 2) / CAMERA_WIDTH - shiftCorrection.x;

        m_MouseArea = new Rect();
        m_MouseArea.x = ShaderArea.x - ShaderArea.width / 2 + Parent.transform.position.x;
        m_MouseArea.y = ShaderArea.y - ShaderArea.height / 2 + Parent.transform.position.y;
        m_MouseArea.width = ShaderArea.width;
        m_MouseArea.height = ShaderArea.height;

        if (onShaderRecalculation != null)
        {
            onShaderRecalculation();
        }
    }

    /// <summary>
    /// Jumps an axis to a soft limit; like the Scroll setter it flags a change and drops inertia.
    /// </summary>
    public void SetScrollToSoftLimitLeft()
    {
        m_Scroll.x = SoftScrollLimit.Left;
        ForceScrollChange();
        ResetForce();
    }

    public void SetScrollToSoftLimitRight()
    {
        m_Scroll.x = SoftScrollLimit.Right;
        ForceScrollChange();
        ResetForce();
    }

    public void SetScrollToSoftLimitTop()
    {
        m_Scroll.y = SoftScrollLimit.Top;
        ForceScrollChange();
        ResetForce();
    }

    public void SetScrollToSoftLimitBot()
    {
        m_Scroll.y = SoftScrollLimit.Bottom;
        ForceScrollChange();
        ResetForce();
    }

    /// <summary>
    /// The sentinel previous value cannot equal a real scroll, so the next AutoUpdate also reports
    /// IsScrollChanged as true.
    /// </summary>
    public void ForceScrollChange()
    {
        m_PrevScroll = new Vector2(float.MinValue, float.MinValue);
        IsScrollChanged = true;
    }

    /// <summary>
    /// AutoUpdate returns before any input or material work while disabled, so IsScrollChanged
    /// stays false until Enable.
    /// </summary>
    public void Disable()
    {
        isDisabled = true;
        IsScrollChanged = false;
    }

    public void Enable()
    {
        isDisabled = false;
    }

    /// <summary>
    /// Draws the clip area, the soft (green) and hard (red) limit boxes offset by their deltas and
    /// widened only on enabled axes, and a sphere at the current scroll.
    /// </summary>
    public void OnDrawGizmosSelected(GameObject t_Parent)
    {
        Gizmos.color = new Color(0f, 0f, 0f, 0.5f);
        Vector3 center = (Vector3)ShaderArea.position + t_Parent.transform.position;
        Gizmos.DrawCube(center, ShaderArea.size);
        center -= (Vector3)ShaderArea.position;
        
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(
            new Vector2(center.x - SoftScrollDelta.x, center.y - SoftScrollDelta.y),
            new Vector2((Orientation & en_ScrollOrientation.Horizontal) == 0 ? ShaderArea.width : ShaderArea.width + SoftScrollDelta.width, (Orientation & en_ScrollOrientation.Vertical) == 0 ? ShaderArea.height : ShaderArea.height + SoftScrollDelta.height)
        );

        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(
            new Vector2(center.x - HardScrollDelta.x, center.y - HardScrollDelta.y),
            new Vector2((Orientation & en_ScrollOrientation.Horizontal) == 0 ? ShaderArea.width : ShaderArea.width + HardScrollDelta.width, (Orientation & en_ScrollOrientation.Vertical) == 0 ? ShaderArea.height : ShaderArea.height + HardScrollDelta.height)
        );

        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(t_Parent.transform.position + (Vector3)Scroll, 0.3f);
    }

    /// <summary>
    /// Two ticks rather than one are queued; AutoUpdate counts them down and pushes materials on
    /// each.
    /// </summary>
    public void RequestMaterialUpdate()
    {
        extraUpdateTicks = 2;
    }

    /// <summary>
    /// When ExternalMaterials is false and ClipMaterials is empty, the list is built once from
    /// ReferenceDictionary: 7 vertical, 6 horizontal and 1 shared material, 14 with both flags set.
    /// Later calls reuse it; an external array is used as given.
    /// </summary>
    public void UpdateShaderProperties()
    {
        if (!ExternalMaterials && ClipMaterials.Length <= 0)
        {
            List<Material> list = new List<Material>(10);
            if ((Orientation & en_ScrollOrientation.Vertical) != 0)
            {
                list.Add(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
                list.Add(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y));
                list.Add(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y));
                list.Add(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_Y));
                list.Add(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_Y));
                list.Add(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.PARTICLE_ADDITIVE_Y));
                list.Add(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.PREMIUM_Y));
            }
            if ((Orientation & en_ScrollOrientation.Horizontal) != 0)
            {
                list.Add(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
                list.Add(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X));
                list.Add(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_X));
                list.Add(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_X));
                list.Add(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_X));
                list.Add(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.PARTICLE_ADDITIVE_X));
            }
            if ((Orientation & en_ScrollOrientation.Vertical) != 0 && (Orientation & en_ScrollOrientation.Horizontal) != 0)
            {
                list.Add(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_XY));
            }

            ClipMaterials = list.ToArray();
        }
        
        foreach (Material t_Material in ClipMaterials)
        {
            UpdateShaderProperties(t_Material);
        }

        foreach (Material t_Material in CustomMaterialsToUpdate)
        {
            UpdateShaderProperties(t_Material);
        }
    }

    /// <summary>
    /// Writes the four scaled clip edges under the shader property names the clip materials read.
    /// </summary>
    public void UpdateShaderProperties(Material material)
    {
        material.SetFloat("_CLIP_LEFT", LeftShaderValue);
        material.SetFloat("_CLIP_RIGHT", RightShaderValue);
        material.SetFloat("_CLIP_TOP", TopShaderValue);
        material.SetFloat("_CLIP_DOWN", BotShaderValue);
    }

    /// <summary>
    /// Stores world-space positions; only the oldest is dropped once more than 10 are held, so the
    /// flick estimate covers the last 10 samples.
    /// </summary>
    private void RegisterHistory(InputEvent evt)
    {
        positionHistory.Enqueue(Element.GUICamera.GetGameObject.GetComponent<Camera>().ScreenToWorldPoint(evt.getPosition()));
        if (positionHistory.Count > 10)
        {
            positionHistory.Dequeue();
        }
    }

    /// <summary>
    /// On release, force equals total displacement times 60 divided by sample count. Example: (0,0)
    /// to (3,4) over 5 samples gives distance 5 and direction (36,48), times 5/5, so force (36,48)
    /// units per second.
    /// </summary>
    protected void UpdateForce(InputEvent evt, bool scrollStartedInArea)
    {
        if (scrollStartedInArea)
        {
            if (evt.onDown())
            {
                ResetForce();
                RegisterHistory(evt);
            }
            else if (evt.isValid())
            {
                RegisterHistory(evt);
            }
        }

        // History is only filled while a press started in the area, so a release elsewhere with
        // empty history adds no force.
        if (evt.onUp() && positionHistory.Count > 0)
        {
            Vector2[] history = positionHistory.ToArray();
            Vector2 start = history[0];
            Vector2 end = history[history.Length - 1];

            Vector2 dir = end - start;
            float distance = Mathf.Sqrt(dir.x * dir.x + dir.y * dir.y);
            if (distance != 0)
            {
                dir.x = (dir.x / distance) * 60f;
                dir.y = (dir.y / distance) * 60f;
            }

            if (distance != 0)
            {
                float timeMult = distance / history.Length;
                forceX = dir.x * timeMult;
                forceY = dir.y * timeMult;
            }

            positionHistory.Clear();
        }

        // Decays by 2.5 per second of frame time; at 0.02 s a frame that is a factor 0.95. Below
        // 0.05 it snaps to 0 and the axis does not move that frame.
        if (forceX != 0)
        {
            forceX *= 1 - 2.5f * Time.deltaTime;
            if (Mathf.Abs(forceX) < 0.05f)
            {
                forceX = 0;
            }
            else
            {
                m_Scroll.x += forceX * Time.deltaTime;
            }
        }

        if (forceY != 0)
        {
            forceY *= 1 - 2.5f * Time.deltaTime;
            if (Mathf.Abs(forceY) < 0.05f)
            {
                forceY = 0;
            }
            else
            {
                m_Scroll.y += forceY * Time.deltaTime;
            }
        }
    }

    public void ResetForce()
    {
        positionHistory.Clear();
        forceX = 0;
        forceY = 0;
    }

    /// <summary>
    /// Resize recalculation runs even when the parent is inactive or scrolling is disabled, so clip
    /// values stay right once it resumes.
    /// </summary>
    public void AutoUpdate()
    {
        if (CoreScript.IsResizeDetected)
        {
            RecalculateShaderRange();
        }

        if (!Parent.activeInHierarchy)
        {
            return;
        }

        if (isDisabled)
        {
            return;
        }

        if (WindowManager.IsAnimating || WindowManager.RequestsMaterialUpdate)
        {
            extraUpdateTicks = 2;
        }

        // Material pushes happen before the dialog check, so clipping still follows window
        // animation while a message is shown.
        if (extraUpdateTicks > 0)
        {
            extraUpdateTicks--;
            UpdateShaderProperties();
        }

        if (DialogWindow.ShowingMessage)
        {
            return;
        }

        // An invalid event is swapped for GUI event 0; eventChanged makes the first set frame
        // reset lastXY, so the scroll does not jump by the distance since the last press.
        if (!evt.isValid())
        {
            evt = InputManager.Instance.GetNewGUIEventByNumber(0);
            eventChanged = true;
        }

        if (DialogWindow.ShowingMessage)
        {
            return;
        }

        if (evt.isValid() && evt.isSet())
        {
            Vector3 mp = Element.GUICamera.GetGameObject.GetComponent<Camera>().ScreenToWorldPoint(evt.getPosition());

            if (eventChanged)
            {
                lastXY = mp;
                eventChanged = false;
            }

            // Only a press inside m_MouseArea starts a drag; presses elsewhere leave
            // scrollStartedInArea as it is until the event ends.
            if (evt.onDown() && SpecialMath.RectangleCollision(m_MouseArea, mp))
            {
                scrollStartedInArea = true;
                marginLeft = 45;
            }

            if (scrollStartedInArea)
            {
                // Scroll follows pointer motion in world space, so content moves one-to-one with
                // the pointer.
                m_Scroll.x += mp.x - lastXY.x;
                m_Scroll.y += mp.y - lastXY.y;
                Vector2 delta = evt.getDeltaPosition();
                // Each frame spends the larger absolute delta component, cut to an integer.
                // Example: frames of 10, 20 and 16 spend 46 of 45, so IsClickAllowed turns false.
                marginLeft -= (int)Mathf.Max(Mathf.Abs(delta.x), Mathf.Abs(delta.y));
            }

            lastXY = mp;
        }
        else
        {
            scrollStartedInArea = false;
        }

        UpdateForce(evt, scrollStartedInArea);

        // Easing back runs only when no drag is in progress. Leaving the hard range stops inertia
        // so a flick does not press against the clamp.
        if (!evt.isSet() || !scrollStartedInArea)
        {
            if (m_Scroll.x < HardScrollLimit.Left || m_Scroll.x > HardScrollLimit.Right || m_Scroll.y < HardScrollLimit.Top || m_Scroll.y > HardScrollLimit.Bottom)
            {
                ResetForce();
            }

            // Eases back at |hard minus soft delta| times SoftLimitAutoScrollSpeed per second,
            // never past the limit. Example: heights 4 and 1 with speed 2.5 move 7.5 units per
            // second.
            if (m_Scroll.y > SoftScrollLimit.Bottom)
            {
                m_Scroll.y -= Time.deltaTime * Math.Abs(HardScrollDelta.height - SoftScrollDelta.height) * SoftLimitAutoScrollSpeed;
                if (m_Scroll.y < SoftScrollLimit.Bottom)
                {
                    m_Scroll.y = SoftScrollLimit.Bottom;
                }
            }
            else if (m_Scroll.y < SoftScrollLimit.Top )
            {
                m_Scroll.y += Time.deltaTime * Math.Abs(HardScrollDelta.height - SoftScrollDelta.height) * SoftLimitAutoScrollSpeed;
                if (m_Scroll.y > SoftScrollLimit.Top)
                {
                    m_Scroll.y = SoftScrollLimit.Top;
                }
            }

            if (m_Scroll.x > SoftScrollLimit.Right)
            {
                m_Scroll.x -= Time.deltaTime * Math.Abs(HardScrollDelta.width - SoftScrollDelta.width) * SoftLimitAutoScrollSpeed;
                if (m_Scroll.x < SoftScrollLimit.Right)
                {
                    m_Scroll.x = SoftScrollLimit.Right;
                }
            }
            else if (m_Scroll.x < SoftScrollLimit.Left )
            {
                m_Scroll.x += Time.deltaTime * Math.Abs(HardScrollDelta.width - SoftScrollDelta.width) * SoftLimitAutoScrollSpeed;
                if (m_Scroll.x > SoftScrollLimit.Left)
                {
                    m_Scroll.x = SoftScrollLimit.Left;
                }
            }
        }

        // Runs on every tick, including during a drag, so the scroll never leaves the hard limits.
        m_Scroll.y = Mathf.Clamp(m_Scroll.y, HardScrollLimit.Top, HardScrollLimit.Bottom);
        m_Scroll.x = Mathf.Clamp(m_Scroll.x, HardScrollLimit.Left, HardScrollLimit.Right);



        // Active inertia keeps this true even when the position did not change this tick.
        IsScrollChanged = (m_Scroll != m_PrevScroll) || forceX != 0 || forceY != 0;
        if (IsScrollChanged)
            m_PrevScroll = m_Scroll;

        // IsClickBanChanged is true only on the tick where IsClickAllowed changes value.
        bool newClickBanVal = IsClickAllowed;
        banChanged = prevClickBan != newClickBanVal;
        prevClickBan = newClickBanVal;
    }

    
}
