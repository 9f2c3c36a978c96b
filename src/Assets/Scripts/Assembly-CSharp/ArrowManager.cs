/*
 * Manages one shared arrow, with an optional tooltip, pointing at a game object, all held in
 * static fields. ShowArrow creates the arrow from a prefab when needed, parents and positions it
 * relative to the element, and records that element. HideArrow either destroys the arrow or
 * detaches and deactivates it for reuse, and always removes the tooltip. ShowTooltip positions
 * relative to the arrow, so it needs ShowArrow to have created one first. CheckArrowViewVisibility
 * shows the arrow only while the current view matches the view given to ShowArrow.
 */
using UnityEngine;

public class ArrowManager
{
    #region fields
    public enum ParentType
    {
        NONE = 0,
        ELEMENT = 1,
        WINDOW = 2
    }

    private static GameObject arrow;
    private static GameObject tooltip;
    private static SpriteRenderer arrowSprite;

    private static GameObject pointedElement;

    public static Vector3 requestedArrowPosition;
    public static ViewType assignedViewType;
    #endregion fields

    #region props
    public static bool IsActive { get; private set; }
    #endregion props

    #region methods

    #region public

    public static void ShowArrow(GameObject element, ParentType parentType = ParentType.NONE, float posOffsetX = 0, float posOffsetY = 0, float rotation = 0,
        float scale = 1.25f, float zMod = -0.5f, ReferenceDictionary.MATERIAL_KEY material = ReferenceDictionary.MATERIAL_KEY.DEFAULT, ViewType assignedViewType = ViewType.Normal)
    {
        // A repeat call for the same element is ignored, so new options take effect only after
        // HideArrow clears pointedElement.
        if (pointedElement == element)
        {
            return;
        }

        ArrowManager.assignedViewType = assignedViewType;

        IsActive = true;
        InitArrow();

        arrow.SetActive(true);

        SpecialMath.SetChildAndParentMaterials(arrow, ReferenceDictionary.GetMaterial(material));

        Transform arrowTr = arrow.transform;
        Transform arrowSpriteTr = arrowSprite.transform;

        // The arrow is parented to the element first, so the offset and rotation are taken
        // relative to it. Reparenting below through Transform.parent keeps the resulting world
        // placement.
        arrowTr.parent = element.transform;
        arrowSpriteTr.localPosition = Vector3.zero;
        arrowTr.localRotation = Quaternion.Euler(0, 0, rotation);

        float scaleX = scale;
        float scaleY = scale;

        arrowTr.localPosition = new Vector3(posOffsetX, posOffsetY, zMod);
        switch (parentType)
        {
            case ParentType.ELEMENT:
                // Dividing by the element's world scale cancels it. For example, scale 1.25 under
                // a lossy scale of 2.5 gives 0.5 locally.
                scaleX /= element.transform.lossyScale.x;
                scaleY /= element.transform.lossyScale.y;
                break;
            case ParentType.WINDOW:
                arrowTr.parent = WindowManager.CurrentWindow == WindowType.NONE ?
                    null : ElementManager.Get("WindowType." + WindowManager.CurrentWindow).GetTransform;
                break;
            case ParentType.NONE:
                arrowTr.parent = null;
                break;
        }

        // The root is reset to unit scale after reparenting, and the size is carried by the sprite
        // child alone.
        arrowTr.localScale = StaticDefinition.Vector3One;
        arrowSprite.transform.localScale = new Vector3(scaleX, scaleY, 1f);

        // The sprite is shifted scaleY units along the arrow's rotated local y axis, so the gap
        // grows with the scale.
        arrowSpriteTr.localPosition = new Vector3(0f, scaleY, 0);

        pointedElement = element;

        CheckArrowViewVisibility();
    }

    public static void HideArrow(bool destroy = true, GameObject objectToCompare = null)
    {
        // Passing objectToCompare hides the arrow only if it still points at that object. Calls
        // for a stale target do nothing.
        if (!IsActive || (objectToCompare != null && objectToCompare != pointedElement))
        {
            return;
        }
        IsActive = false;
        if (destroy)
        {
            // After destroying, the next ShowArrow creates a fresh instance through InitArrow.
            GameObject.Destroy(arrow);
            arrow = null;
            arrowSprite = null;
        }
        else
        {
            arrow.transform.parent = null;
            arrow.SetActive(false);
        }

        HideTooltip();

        pointedElement = null;
    }

    public static void CheckArrowViewVisibility()
    {
        if (IsActive)
        {
            arrow.SetActive(Main.CurrView == assignedViewType);
        }
    }

    public static void ShowTooltip(string txt, float offsetX = 0, float offsetY = 0, float scale = 1)
    {

        if (tooltip == null)
        {
            // The tooltip is created once and reused until HideTooltip destroys it.
            tooltip = GameObject.Instantiate(Resources.Load<GameObject>("GUI/Prefabs/Tooltip")) as GameObject;
        }

        var tr = tooltip.transform;

        // The tooltip is placed under the arrow so the offset and scale are relative to it, then
        // detached while keeping that world placement.
        tr.parent = arrow.transform;
        tr.localPosition = new Vector3(offsetX, offsetY, 0);
        tr.localScale = new Vector3(scale, scale, 1);

        tr.parent = null;
        var tbws = tooltip.GetComponentInChildren<TextBoxWidthScript>();
        tbws.SetText(txt);
    }

    public static void HideTooltip()
    {
        if (tooltip != null)
        {
            GameObject.Destroy(tooltip);
            tooltip = null;
        }
    }

    public static void OnDestroy()
    {
        // Only the flag is cleared here. The arrow and tooltip references are kept.
        IsActive = false;
    }

    #endregion public

    #region private

    private static void InitArrow()
    {
        if (arrow == null)
        {
            arrow = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/TutorialArrow")) as GameObject;
            arrowSprite = arrow.GetComponentInChildren<SpriteRenderer>();
        }
    }

    #endregion private

    #endregion methods
}
