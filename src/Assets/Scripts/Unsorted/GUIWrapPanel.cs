/*
 * Arranges children in a grid that wraps after MaxElements items per line (OrderBy Line) or per
 * column (Column), growing in the chosen horizontal and vertical directions. Refresh first walks
 * the children, recording each provisional position and a bounding extent. It then computes one
 * alignment offset for all children and, when CenterLastElements is set, an extra shift for the
 * items of an incomplete final line or column. ChildrenPositionStart is added to every final
 * position, so a scroll set by UpdateScroll survives a Refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class GUIWrapPanel : GUIItemsPositioner
{

    [EnumFlat]
    public en_VerticalAlign VerticalAlign;
    [EnumFlat]
    public en_HorizontalAlign HorizontalAlign;
    
    [GUIWrapPanel_MaxElements]
    public Vector2 MaxElements = new Vector2(3,3);

    [EnumFlat]
    public en_GridElements OrderBy = en_GridElements.Line;
    [EnumFlat] public en_VerticalDirections VerticalDirection = en_VerticalDirections.Down;
    [EnumFlat]
    public en_HorizontalDirections HorizontalDirection = en_HorizontalDirections.Right;

    public bool CenterLastElements=true;


    


    private  Vector2 alignDelta=Vector2.zero;


    public override void Refresh()
    {
        Vector2 elementsSize=Vector2.zero;
        Vector2 ElementPosition = Vector2.zero;
        Vector2 nullPoint =Vector2.zero;
        float maxValue = 0;

        int childIndex = 0;
        var elementsList = new KeyValuePair<Transform, Vector2>[this.ItemsSource.childCount];

        Vector2 selectedElement=Vector2.zero;

        foreach (Transform _Child in this.ItemsSource)
        {
            // The position is stored before the cursor moves, so the first child sits at the
            // origin.
            elementsList[childIndex] = new KeyValuePair<Transform, Vector2>(_Child, ElementPosition);
            childIndex++;
            
            selectedElement = this.ElementSize.GetElementSize(_Child.gameObject);


            // The extent is the farthest reach on each axis: the child's distance from the origin
            // plus its size plus one spacing. The trailing spacing is subtracted after the loop.
            elementsSize.x = Math.Max(elementsSize.x, Math.Abs(ElementPosition.x) + selectedElement.x + this.SpaceBetweenElements.x);
            elementsSize.y = Math.Max(elementsSize.y, Math.Abs(ElementPosition.y)  + selectedElement.y + this.SpaceBetweenElements.y);


            if (OrderBy == en_GridElements.Line)
            {
                maxValue = Mathf.Max(selectedElement.y, maxValue);
                // nullPoint tracks the column and row index. With MaxElements.x = 3, the cursor
                // steps right after the first two items of a line and wraps after the third. The
                // row step uses maxValue, the tallest item seen so far, and maxValue is never
                // reset between rows.
                if (nullPoint.x >= MaxElements.x - 1)
                {
                    ElementPosition.y += (maxValue + SpaceBetweenElements.y) * (VerticalDirection == en_VerticalDirections.Up ? 1f : -1f);
                    ElementPosition.x = 0f;
                    

                    nullPoint.x = 0;
                    nullPoint.y++;
                }
                else
                {
                    nullPoint.x += 1;
                    ElementPosition.x += (SpaceBetweenElements.x + selectedElement.x) *
                                         (HorizontalDirection == en_HorizontalDirections.Right ? 1f : -1f);
                }
            }
            else
            {
                maxValue = Mathf.Max(selectedElement.x, maxValue);
                // Column order mirrors the Line case: it stacks vertically and then moves one
                // column over by the widest item seen so far.
                if (nullPoint.y >= MaxElements.y - 1)
                {
                    ElementPosition.x += (maxValue + SpaceBetweenElements.x) *
                                         (HorizontalDirection == en_HorizontalDirections.Right ? 1f : -1f);
                    ElementPosition.y = 0;


                    nullPoint.y = 0;
                    nullPoint.x++;
                }
                else
                {
                    nullPoint.y += 1;
                    ElementPosition.y += (SpaceBetweenElements.y + selectedElement.y) *
                                         (VerticalDirection == en_VerticalDirections.Up ? 1f : -1f);
                }
            }
        }



        // убираем последний пробел
        elementsSize -= SpaceBetweenElements;

        this.ElementsSize = elementsSize;


        alignDelta = Vector2.zero;


        // MIDDLE shifts by half the extent. BOTTOM with Down, or TOP with Up, shifts by the full
        // extent; any other combination starts at zero. The sign flip then points the offset
        // against the growth direction.
        if (VerticalAlign == en_VerticalAlign.MIDDLE)
        {
            alignDelta.y = ElementsSize.y*0.5f;
        }
        else if (VerticalDirection == en_VerticalDirections.Down && VerticalAlign == en_VerticalAlign.BOTTOM)
        {
            alignDelta.y = ElementsSize.y;
        }
        else if (VerticalDirection==en_VerticalDirections.Up && VerticalAlign == en_VerticalAlign.TOP)
        {
            alignDelta.y = ElementsSize.y;
        }
        // Only the size of the last child processed is used here, so every child is treated as
        // centred by that one size.
        alignDelta.y -= selectedElement.y*.5f;
        alignDelta.y *= VerticalDirection == en_VerticalDirections.Down ? 1f : -1f;

        
        if (HorizontalAlign == en_HorizontalAlign.MIDDLE)
        {
            alignDelta.x = -ElementsSize.x * .5f;
        }
        else if (HorizontalDirection == en_HorizontalDirections.Right && HorizontalAlign == en_HorizontalAlign.RIGHT)
        {
            alignDelta.x = -ElementsSize.x;
        }
        else if (HorizontalDirection == en_HorizontalDirections.Left && HorizontalAlign == en_HorizontalAlign.LEFT)
        {
            alignDelta.x = -ElementsSize.x;
        }
        alignDelta.x += selectedElement.x * .5f;
        alignDelta.x *= HorizontalDirection == en_HorizontalDirections.Right ? 1f : -1f;

        // Holds the number of items on the last line or column, and is zero when that line is
        // full. For example, MaxElements.x = 3 with 5 children gives 2.
        float maxElementCount = (OrderBy == en_GridElements.Line ? nullPoint.x : nullPoint.y);

        Vector2 LastElementAlignDelta=Vector2.zero;


        if (CenterLastElements && elementsList.Length>0)
        {

            // The shift is half the space left between the last item's far edge and the extent.
            // For Left or Down growth, MaxElementX or MaxElementY corrects for positions being
            // negative.
            LastElementAlignDelta = new Vector2(OrderBy == en_GridElements.Line
                         ? ((elementsSize.x - elementsList.Last().Value.x - selectedElement.x)*.5f)
                         : 0,
                     OrderBy == en_GridElements.Line
                         ? 0 : ((elementsSize.y - elementsList.Last().Value.y - selectedElement.y)*.5f));


            float MaxElementX = -ElementsSize.x + selectedElement.x;
            float MaxElementY = ElementsSize.y - selectedElement.y;

            LastElementAlignDelta.x = OrderBy == en_GridElements.Column
                ? 0
                : (HorizontalDirection == en_HorizontalDirections.Right
                       ? LastElementAlignDelta.x
                       : LastElementAlignDelta.x + MaxElementX);
            LastElementAlignDelta.y = OrderBy == en_GridElements.Line
                ? 0
                : (VerticalDirection == en_VerticalDirections.Up
                       ? LastElementAlignDelta.y
                       : LastElementAlignDelta.y - MaxElementY);
        }


        // расставляем элементы в соответвии с выбранными настройками.
        foreach (var v in elementsList)
        {
            // childIndex counts down from the child count to 1, so the test holds for the final
            // maxElementCount children only. With 5 children and 2 on the last line, children 4
            // and 5 get the extra shift.
            if (childIndex <= maxElementCount)
            {
                this.SetChild(v.Key, v.Value + alignDelta + LastElementAlignDelta + this.ChildrenPositionStart);
            }
            else
            {
                this.SetChild(v.Key, v.Value + alignDelta + this.ChildrenPositionStart);
            }
            childIndex--;
        }
    }


    void SetChild(Transform t_Child, Vector2 t_Position)
    {
        t_Child.localPosition = new Vector3(t_Position.x, t_Position.y, t_Child.localPosition.z);
    }


    public override en_ScrollOrientation ScrollOrientations
    {
        get
        {
            // Both flags are combined, so the grid scrolls on either axis.
            return en_ScrollOrientation.Vertical | en_ScrollOrientation.Horizontal;
        }
    }
}



/// <summary>
/// Member-less marker placed on MaxElements. As a PropertyAttribute, an editor property drawer can
/// match it.
/// </summary>
public class GUIWrapPanel_MaxElementsAttribute : PropertyAttribute
{
    
}
