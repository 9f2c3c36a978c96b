/*
 * Sends a collect-all-resources event on click, at most once every five seconds, and reverses a
 * resources panel's order while a secondary resource generator is selected.
 */
using System;
using UnityEngine;

public class GetAllResourcesButtonScript : BBSButton
{
    public GUISlotedPanel panelResources;

    private float lastCollect = 0f;

    public override void Start()
    {
        this.OnClickMethod = delegate()
        {
            // Uses real time, so time scaling does not change the gap.
            if (lastCollect + 5.0f < Time.realtimeSinceStartup)
            {
                lastCollect = Time.realtimeSinceStartup;
                GS_Events.RequestEvent(GS_Events.CollectAllResources);
            }
        };
    }

    public void RefreshResourcesOrder()
    {        
        bool reverse = Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR;
        // The panel is refreshed only when the order actually changes.
        if (panelResources.ItemsSource.Reverse != reverse)
        {
            panelResources.ItemsSource.Reverse = Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR;
            panelResources.Refresh();
        }
    }
}
