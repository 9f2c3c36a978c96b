/*
 * A vertical list for Unity that stacks its direct children from the top with a fixed element size
 * and spacing, and scrolls them through a ScrollingManagerY clipped to a rectangle around the
 * object. Child changes are compared against a set of known children, and each child's
 * ButtonScripts are cached so clicks can be blocked while the list is being dragged. Scroll limits
 * are recomputed whenever the children change, and Update repositions the children only when the
 * scroll value has moved. The class also runs in edit mode and draws gizmos for the clip area, the
 * margins and each element.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SimpleScrollY : MonoBehaviour
{
    public enum ScrollStart
    {
        Top,
        Middle,
        Bottom
    }

    /// <summary>
    /// This rectangle is given relative to the object's position and is measured in world units.
    /// </summary>
    public Rect shaderClippingArea = new Rect(0f, 0f, 12f, 8f);

    [Tooltip("Empty space before first from top element. (Top green gizmo box)")]
    public float marginTop;

    [Tooltip("Empty space before first from bottom element. (Bottom green gizmo box)")]
    public float marginBottom;

    [Tooltip("Space between elements.")]
    public float spacing = 0.2f;

    [Tooltip("Size of single element. (Blue gizmo box)")]
    public float elementSize = 2f;

    [Tooltip("Offset to center single element.")]
    public float elementOffset;

    /// <summary>
    /// The enum value divided by 2 gives the start fraction: Top is 0, Middle 0.5 and Bottom 1.
    /// </summary>
    public ScrollStart scrollStartAt;

    [Tooltip("Disable scrollManager if there are not enough elements to scroll.")]
    public bool autoDisable = true;

    private ScrollingManagerY scrollManager;

    private float totalScrollAreaSize;

    private bool isDisabled;

    /// <summary>
    /// Start can also be called from RefreshScrollManager and ResetPosition, so this flag makes
    /// sure the scroll manager is created only once.
    /// </summary>
    private bool startedOnce;

    /// <summary>
    /// These are the children seen at the last check, used to work out which children were added or
    /// removed.
    /// </summary>
    private HashSet<Transform> verifiedChildren = new HashSet<Transform>();

    private Dictionary<Transform, LinkedList<ButtonScript>> buttonsInChildren = new Dictionary<Transform, LinkedList<ButtonScript>>();

    private void Start()
    {
        if (!startedOnce)
        {
            startedOnce = true;
            // The clip rectangle is moved by the object's position only once, here, so moving the
            // object later does not move the clip area.
            Rect _shaderClippingArea = shaderClippingArea;
            Vector3 position = base.transform.position;
            _shaderClippingArea.x += position.x;
            _shaderClippingArea.y += position.y;
            scrollManager = new ScrollingManagerY(_shaderClippingArea, base.gameObject);
            // This runs once by hand, because the Unity callback fires only when the children
            // change, not for the children that exist at start.
            OnTransformChildrenChanged();
        }
    }

    public void RefreshScrollManager()
    {
        Start();
        scrollManager.RequestMaterialUpdate();
    }

    private void OnDrawGizmos()
    {
        if (shaderClippingArea.width > 0f && shaderClippingArea.height > 0f)
        {
            Gizmos.color = Color.yellow;
            DrawGizmoBox(base.gameObject.transform.position, shaderClippingArea.x, shaderClippingArea.y, shaderClippingArea.width, shaderClippingArea.height);
        }
        if (marginTop != 0f)
        {
            Gizmos.color = Color.green;
            // The top margin box is centred at height/2 - marginTop/2, so its top edge meets the
            // clip top. For example, with a height of 8 and marginTop 1 the box spans 3 to 4.
            // Sizes are reduced by 0.02 so the box is drawn inside the clip outline.
            DrawGizmoBox(base.gameObject.transform.position, 0f, shaderClippingArea.height / 2f - marginTop / 2f, shaderClippingArea.width - 0.02f, marginTop - 0.02f);
        }
        if (marginBottom != 0f)
        {
            Gizmos.color = Color.green;
            DrawGizmoBox(base.gameObject.transform.position, 0f, (0f - shaderClippingArea.height) / 2f + marginBottom / 2f, shaderClippingArea.width - 0.02f, marginBottom - 0.02f);
        }
        if (base.transform.childCount > 0)
        {
            Gizmos.color = Color.cyan;
            foreach (Transform item in base.transform)
            {
                DrawGizmoBox(item.position, 0f, elementOffset, shaderClippingArea.width - 0.02f, elementSize);
            }
        }
    }

    /// <summary>
    /// Draws an outline of the given width and height, centred on the position moved by the two
    /// offsets.
    /// </summary>
    private void DrawGizmoBox(Vector3 position, float offsetX, float offsetY, float width, float height)
    {
        Vector3 vector = new Vector3(position.x - width / 2f + offsetX, position.y + height / 2f + offsetY, position.z);
        Vector3 vector2 = new Vector3(position.x + width / 2f + offsetX, position.y + height / 2f + offsetY, position.z);
        Vector3 vector3 = new Vector3(position.x - width / 2f + offsetX, position.y - height / 2f + offsetY, position.z);
        Vector3 vector4 = new Vector3(position.x + width / 2f + offsetX, position.y - height / 2f + offsetY, position.z);
        Gizmos.DrawLine(vector, vector2);
        Gizmos.DrawLine(vector2, vector4);
        Gizmos.DrawLine(vector4, vector3);
        Gizmos.DrawLine(vector3, vector);
    }

    public void ClearCustomMaterials()
    {
        scrollManager.CustomMaterialsToUpdate.Clear();
    }

    public void AddCustomMaterial(Material mat)
    {
        scrollManager.CustomMaterialsToUpdate.Add(mat);
        scrollManager.RequestMaterialUpdate();
    }

    private void OnTransformChildrenChanged()
    {
        // Children still present are removed from this copy, so what remains afterwards are the
        // children that were removed.
        HashSet<Transform> hashSet = new HashSet<Transform>(verifiedChildren);
        foreach (Transform item in base.transform)
        {
            if (!verifiedChildren.Contains(item))
            {
                verifiedChildren.Add(item);
                OnChildAdd(item);
            }
            else
            {
                hashSet.Remove(item);
            }
        }
        foreach (Transform item2 in hashSet)
        {
            verifiedChildren.Remove(item2);
            OnChildRemove(item2);
        }
        RecalculateLimits();
        RepositionChildren();
        if (scrollManager != null)
        {
            UpdateClickAllowed(scrollManager.IsClickAllowed);
        }
    }

    private void OnChildAdd(Transform child)
    {
        LinkedList<ButtonScript> linkedList = new LinkedList<ButtonScript>();
        SpecialMath.ListComponents(ref linkedList, child, deepSearch: true);
        if (buttonsInChildren.ContainsKey(child))
        {
            buttonsInChildren[child] = linkedList;
        }
        else
        {
            buttonsInChildren.Add(child, linkedList);
        }
        // Before Start there is no manager to read from. The Start scan ends in
        // UpdateClickAllowed, which then covers these buttons.
        if (scrollManager == null)
        {
            return;
        }
        foreach (ButtonScript item in linkedList)
        {
            item.SetClickAllowed = scrollManager.IsClickAllowed;
        }
    }

    private void OnChildRemove(Transform child)
    {
        buttonsInChildren.Remove(child);
    }

    private void Update()
    {
        if (scrollManager != null)
        {
            if (scrollManager.IsScrollChanged)
            {
                RepositionChildren();
            }
            if (scrollManager.IsClickBanChanged)
            {
                UpdateClickAllowed(scrollManager.IsClickAllowed);
            }
        }
    }

    private void UpdateClickAllowed(bool value)
    {
        foreach (KeyValuePair<Transform, LinkedList<ButtonScript>> entry in buttonsInChildren)
        {
            foreach (ButtonScript item in entry.Value)
            {
                item.SetClickAllowed = value;
            }
        }
    }

    /// <summary>
    /// For example, 5 children of size 2 with spacing 0.2, a height of 8 and no margins give 10 +
    /// 0.8 - 8 = 2.8. A list that is shorter than the clip area gives 0.
    /// </summary>
    private void RecalculateLimits()
    {
        int childCount = base.transform.childCount;
        totalScrollAreaSize = (float)childCount * elementSize + (float)(childCount - 1) * spacing - shaderClippingArea.height;
        if (childCount > 0)
        {
            totalScrollAreaSize += marginTop + marginBottom;
        }
        if (totalScrollAreaSize < 0f)
        {
            totalScrollAreaSize = 0f;
        }
        if (scrollManager != null)
        {
            // With a total of 2.8, the scroll limits are 0..2.8 for Top, -1.4..1.4 for Middle and
            // -2.8..0 for Bottom. The current scroll is clamped into the new range.
            float startOffset = (float)scrollStartAt / 2f;
            scrollManager.SetSoftScrollLimitTop = -startOffset * totalScrollAreaSize;
            scrollManager.SetSoftScrollLimitBot = (1f - startOffset) * totalScrollAreaSize;
            if (autoDisable)
            {
                isDisabled = totalScrollAreaSize == 0f;
            }
            scrollManager.Scroll = Mathf.Clamp(scrollManager.Scroll, -startOffset * totalScrollAreaSize, (1f - startOffset) * totalScrollAreaSize);
        }
    }

    public void ResetPosition()
    {
        Start();
        // A scroll value of 0 is the Top position only when the list starts at the top. For Middle
        // or Bottom, 0 is a point inside the range.
        scrollManager.Scroll = 0f;
        scrollManager.ResetForce();
    }

    private void RepositionChildren()
    {
        // A list disabled by autoDisable ignores the manager and uses a scroll of 0, and its total
        // is 0.
        float scroll = 0f;
        if (scrollManager != null && !isDisabled)
        {
            scroll = scrollManager.Scroll;
        }
        // Adding total times the start fraction moves every start mode into 0..total. For example,
        // Bottom's -2.8..0 becomes 0..2.8.
        scroll += totalScrollAreaSize * ((float)scrollStartAt / 2f);
        int index = 0;
        foreach (Transform item in base.transform)
        {
            // Child i sits at height/2 - marginTop - i*(size+spacing) - size/2 - elementOffset +
            // scroll. For example, with a height of 8, size 2, spacing 0.2 and no scroll, child 0
            // is at 3 and child 1 at 0.8.
            item.localPosition = new Vector3(0f, -(index * (elementSize + spacing) + elementSize / 2f + elementOffset) + shaderClippingArea.height / 2f - marginTop + scroll, 0f);
            index++;
        }
    }
}
