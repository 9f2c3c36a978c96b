/*
 * Stacks children in one row or column, positioning each child by its centre, then aligns the
 * whole run by Align. Refresh measures every child through ElementSize in one pass and records
 * provisional centres and the total extent. It then shifts all children by a single alignment
 * offset and publishes the extent through ElementsSize. UpdateScroll moves children only along the
 * orientation axis and keeps the offset in ChildrenPositionStart.
 */
using System.Collections.Generic;

using UnityEngine;


[ExecuteInEditMode]
[GUIElementSize_OneDimension("ElementSize")]
public class GUIStackPanel : GUIItemsPositioner
{
    [EnumFlat]
    public en_Orientation Orientation;

    [EnumFlat] public en_VerticalAlign Align = en_VerticalAlign.MIDDLE;

    public override void UpdateScroll(Vector2 t_Scroll)
    {
        Vector2 delta;
        // Only the orientation axis scrolls; the cross-axis delta is forced to zero.
        delta.x = Orientation == en_Orientation.HORIZONTAL ? (t_Scroll.x - ChildrenPositionStart.x) : 0;
        delta.y = Orientation == en_Orientation.VERTICAL ? (t_Scroll.y - ChildrenPositionStart.y) : 0;

        if (delta != Vector2.zero)
        {
            // The cross-axis part of the stored start is set to zero rather than kept.
            ChildrenPositionStart.x = Orientation == en_Orientation.HORIZONTAL ? t_Scroll.x : 0;
            ChildrenPositionStart.y = Orientation == en_Orientation.VERTICAL ? t_Scroll.y : 0;

            foreach (Transform _Child in this.ItemsSource)
            {
                var selectedElementPosition = _Child.transform.localPosition;
                _Child.transform.localPosition = selectedElementPosition + (Vector3)delta;
                
            }
        }
    }

    public override void Refresh()
    {
        var ElementPosition = Vector2.zero;
        // Clearing ChildrenPositionStart means a Refresh drops any scroll offset applied earlier
        // by UpdateScroll.
        var elementsSize = this.ChildrenPositionStart = Vector2.zero;

        var childIndex = 0;
        var elementsList = new KeyValuePair<Transform,Vector2>[this.ItemsSource.childCount];

        var selectedElement=Vector2.zero;

        var minChildSize=Vector2.zero;

        foreach (Transform _Child in this.ItemsSource)
        {
            selectedElement = this.ElementSize.GetElementSize(_Child.gameObject);

            if ((Orientation == en_Orientation.VERTICAL && selectedElement.y == 0) ||
                (Orientation == en_Orientation.HORIZONTAL && selectedElement.x == 0))
            {
                // если объекта в одном из направлений нет - он не помещается в контейнер - элемент считается нулевого размера и располагается в самом начале
                elementsList[childIndex] = new KeyValuePair<Transform, Vector2>(_Child, ElementPosition);
                // Counting this child means a later sized child is no longer treated as the first
                // one, so that child gets the half-size advance and minChildSize stays zero.
                childIndex++;
                continue;
            }


            // The first sized child sits at the origin. Each later child first advances by half
            // its own size. After a child is placed, the cursor advances by the spacing plus half
            // that child's size, so neighbouring edges are exactly one spacing apart. Vertical
            // stacks grow toward negative y.
            if (childIndex > 0)
            {
                if (Orientation == en_Orientation.HORIZONTAL)
                {
                    ElementPosition.x += selectedElement.x * .5f;
                }
                else
                {
                    ElementPosition.y -= selectedElement.y * .5f;
                }
            }
            else
            {
                minChildSize = selectedElement;
            }


            elementsList[childIndex] = new KeyValuePair<Transform, Vector2>(_Child, ElementPosition);
            childIndex++;

            elementsSize.x += selectedElement.x + this.SpaceBetweenElements.x;
            elementsSize.y += selectedElement.y + this.SpaceBetweenElements.y;

            if (Orientation == en_Orientation.HORIZONTAL)
            {
                ElementPosition.x += this.SpaceBetweenElements.x + selectedElement.x*.5f;
            }
            else
            {
                ElementPosition.y += -(this.SpaceBetweenElements.y + selectedElement.y * .5f);
            }
        }

        // убираем последний пробел
        elementsSize -= this.SpaceBetweenElements;

        Vector2 visualDelta=Vector2.zero;


        // Example: a vertical stack of two children 1 high with spacing 0.5 gives provisional
        // centres 0 and -1.5 and an extent of 3 - 0.5 = 2.5. MIDDLE gives an offset of 1.25 - 0.5
        // = 0.75, so the centres end at 0.75 and -0.75.
        if (Orientation == en_Orientation.VERTICAL)
        {
            if (this.Align == en_VerticalAlign.MIDDLE)
            {
                visualDelta.y = elementsSize.y * .5f;
            }
            else if (this.Align == en_VerticalAlign.BOTTOM)
            {
                visualDelta.y = elementsSize.y;
            }
            else if (this.Align == en_VerticalAlign.TOP)
            {
                visualDelta.y = 0;
            }

            // The first child is placed by its centre, so half its size is removed to turn an edge
            // offset into a centre offset.
            visualDelta.y-=minChildSize.y*.5f;
        }
        else
        {
            // Horizontal runs grow to the right. BOTTOM moves the whole run to the left of the
            // origin, and TOP starts it at the origin.
            if (this.Align == en_VerticalAlign.MIDDLE)
            {
                visualDelta.x = -elementsSize.x*.5f;
            }
            else if (this.Align == en_VerticalAlign.BOTTOM)
            {
                visualDelta.x = -elementsSize.x;
            }
            else if (this.Align == en_VerticalAlign.TOP)
            {
                visualDelta.x = 0;
            }

            visualDelta.x += minChildSize.x * .5f;
        }

        


        // расставляем элементы в соответвии с выбранными настройками.
        foreach (var v in elementsList)
        {
            this.SetChild(v.Key, v.Value + visualDelta);
        }

        // Assigned last, so PropertyChanged fires only once the positions are final.
        ElementsSize = elementsSize;
    }

    void SetChild(Transform t_Child, Vector2 t_Position)
    {
        t_Child.localPosition = new Vector3(t_Position.x, t_Position.y, t_Child.localPosition.z);
    }


    public override en_ScrollOrientation ScrollOrientations
    {
        get
        {
            return Orientation == en_Orientation.VERTICAL
                       ? en_ScrollOrientation.Vertical
                       : en_ScrollOrientation.Horizontal;
        }
    }
}
