/*
 * Puts the container's items onto the fixed Slots array, taking items in the order ItemsSource
 * yields them. Refresh copies each used slot's world position, optionally keeping the item's own
 * z, and optionally its local scale, then activates that slot. Slots left unused afterwards can be
 * disabled. ApplySlots rebuilds Slots from a source transform's direct children and, by default,
 * refreshes at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Контейнер, позиционирующий детей по заранее заданым слотам. В панель можно добавлять элементы, но порядок игнорируется, позиция определяется в соответствии со слотами.
/// </summary>
[ExecuteInEditMode]
public class GUISlotedPanel : GUIItemsContainer
{
    public Transform[] Slots;

    [EnumFlat]
    public en_EmptySlotBehaviour EmptySlotBehaviour;

    public bool ApplySlotZPosition;
    public en_MissingSlotBehaviour MissingSlotBehaviour = en_MissingSlotBehaviour.ThrowException;
    public bool ApplySlotScale=true;
    

    public override void Refresh()
    {
        int freeSlotIndex = 0;


        var items = ItemsSource.ToArray();

        foreach (var item in items)
        {
            // Items past the last slot keep their current placement. Returning here also skips the
            // empty-slot pass, which would have no slots left to handle.
            if (Slots == null || freeSlotIndex >= Slots.Length)
            {
                return;
            }

            // Slot transforms can appear among the items, so they are skipped without taking up a
            // slot.
            if (this.Slots.Contains(item))
            {
                continue;
            }


            var slot = Slots[freeSlotIndex];
                        
            slot.gameObject.SetActive(true);

            if (ApplySlotZPosition)
            {
                item.position = slot.transform.position;
            }
            else
            {
                item.position = new Vector3(slot.transform.position.x, slot.transform.position.y, item.position.z);
            }
            

            if (ApplySlotScale)
            {
                item.localScale = slot.transform.localScale;
            }

            freeSlotIndex++;
        }


        // Continues from the first unused slot. For example, with 5 slots and 3 placed items,
        // Disable deactivates slots 3 and 4, and any other value leaves them as they are.
        for (; Slots != null && freeSlotIndex < Slots.Length; freeSlotIndex++)
        {
            switch (EmptySlotBehaviour)
            {
                case en_EmptySlotBehaviour.Disable:
                    Slots[freeSlotIndex].gameObject.SetActive(false);
                    break;
                
                default:
                    break;
            }
        }
    }


    public void ApplySlots(Transform t_SlotsSource, bool t_bl_Refresh=true)
    {
        t_SlotsSource.gameObject.SetActive(true);

        List<Transform> t_Slots=new List<Transform>();
        foreach (Transform slot in t_SlotsSource)
        {
            t_Slots.Add(slot);
        }

        this.Slots = t_Slots.ToArray();

        if (t_bl_Refresh)
        {
            this.Refresh();
        }
    }
}
