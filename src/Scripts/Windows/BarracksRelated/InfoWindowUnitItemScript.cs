/*
 * Lets the player disband units of one type from the barracks info window. A tap collects the last
 * id in ids. Holding collects more ids from the end, one every 0.05 s after a 0.75 s delay. Either
 * path ends in GS_UnitDestroy, which sends one UnitDestroy request with the collected ids and then
 * clears them. The type is added to infoWindow.lockedButtons on press, and a missclick removes it
 * again unless a request was just sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InfoWindowUnitItemScript : AvatarMiniatureScript
{
    // Prolog variable.
    [HideInInspector]
    public List<int> ids;
    private List<int> idsToRemove;

    // Prolog private variables.
    private bool isHolding = false;
    private bool firstHoldTick = false;

    private float holdDelay = 0f;

    private int holdCounter = 0;

    public InfoWindow infoWindow;
    public Unit.UnitType type;
    bool send;

    void Start()
    {
        idsToRemove = new List<int>();

        OnClickMethod = delegate
        {
            if (!firstHoldTick)
            {
                infoWindow.lockedButtons.Add(type);

                Disable();

                // Assumes ids holds at least one id.
                idsToRemove.Add(ids[ids.Count - 1]);
                GS_UnitDestroy();
            }
        };
    }

    void Update()
    {
        if (!Map.IsBuildingSelected())
            return;

        if (Map.GetSelectedBuildingInfo().Type != Building.BUILDING_TYPE.BARRACKS)
            return;

        if (isHolding)
        {
            if (IsDisabled && !firstHoldTick)
                return;

            holdDelay -= Time.deltaTime;
            if (holdDelay < 0f)
            {
                holdDelay = 0.05f;
                if (!firstHoldTick)
                    SetSelected(true, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
                firstHoldTick = true;
                holdCounter++;
                // holdCounter keeps rising past the list, but ids are added only while one is
                // left. With ids [7, 8, 9], ticks add 9, 8 and 7 and the shown count drops to 2, 1
                // and 0; later ticks add nothing.
                if (ids.Count >= holdCounter)
                {
                    idsToRemove.Add(ids[ids.Count - holdCounter]);
                    SetLevel(ids.Count - idsToRemove.Count);
                }
            }
        }
    }

    protected override void OnDown()
    {
        infoWindow.lockedButtons.Add(type);

        isHolding = true;
        holdDelay = 0.75f;
        firstHoldTick = false;
    }

    protected override void OnUp()
    {
        if (firstHoldTick)
        {
            Disable();
            GS_UnitDestroy();
            // Reset only after a hold, so each new hold starts from the last id again.
            holdCounter = 0;
            SetSelected(false, null);
        }

        isHolding = false;
        firstHoldTick = false;
    }

    protected override void OnMissclick()
    {
        if (!send)
        {
            infoWindow.lockedButtons.Remove(type);
            infoWindow.RefreshUnitsInfo(ScrollingManagerAbstract.SCROLL_CHANGE.NONE);
        }

        // Cleared here, so it spares the lock only on the first missclick after a request.
        send = false;
    }

    void GS_UnitDestroy()
    {
        send = true;
        GS_Events.RequestEvent(GS_Events.UnitDestroy,
                                idsToRemove.ToArray(),
                                Map.GetSelectedBuildingInfo().GetBuilding, type);

        AnalyticsManager.LogUnitDisband(this.type, this.idsToRemove.Count);

        idsToRemove.Clear();
    }
}
