/*
 * One entry in the edit panel's stash for a single building type, showing its name, its count and
 * a preview of the first stashed building. A click takes the first stashed building and selects it
 * on the map with its server ID. Walls and moats are put back at the end of the list, and the item
 * becomes selectedItem, so its count is reduced by Map.ConnectorCount. FillConnectableIDs later
 * gives stash IDs and levels to those placed buildings.
 */
using System.Collections.Generic;
using UnityEngine;

public class StashItemScript : ButtonScript
{
    public static StashItemScript selectedItem = null;

    public TextBoxWidthScript nameLabel;
    public CatlikeCoding.TextBox.TextBox countLabel;

    private EditBottomPanelScript.StashStructure stashStructure;
    private Building.BUILDING_TYPE bType;
    private BuildingPrefab prefab;
    private EditBottomPanelScript ebpScript;

    public void Init(EditBottomPanelScript.StashStructure stashStructure, Building.BUILDING_TYPE bType, EditBottomPanelScript ebpScript)
    {
        this.stashStructure = stashStructure;
        this.bType = bType;
        this.ebpScript = ebpScript;

        nameLabel.SetText(Translate.Simple(BuildingConfig.Load(bType).name));
        countLabel.SetText("0");
        countLabel.RenderText();

        RecreatePrefab();

        OnClickMethod = OnClick;
    }

    private void RecreatePrefab()
    {
        // With an empty stash, the old preview, if any, stays in place.
        if (stashStructure.buildings.Count == 0)
            return;

        if (prefab != null)
            prefab.Destroy();

        // The preview uses the first stashed building's level, so it is rebuilt after each click
        // changes the list.
        prefab = new BuildingPrefab(bType, stashStructure.buildings[0].level, transform, true);
        Vector2 offset = prefab.GetTransform().GetComponent<BuildingPrefabProperties>().shopOffset;
        // The prefab's own shopOffset is applied, then the preview is shifted down 0.32, pulled
        // slightly forward and drawn at half size.
        prefab.GetTransform().localPosition = new Vector3(offset.x, -0.32f + offset.y, -0.05f);
        prefab.GetTransform().localScale = new Vector3(0.5f, 0.5f, 1f);
    }

    private void Update()
    {
        if (selectedItem == this)
            countLabel.SetText((stashStructure.buildings.Count - Map.ConnectorCount()).ToString());
        else
            countLabel.SetText(stashStructure.buildings.Count.ToString());

        countLabel.RenderText();
    }

    private void OnClick()
    {
        ebpScript.UnselectBackToStash();

        if (stashStructure.buildings.Count > 0)
        {
            EditBottomPanelScript.StashBuilding sb = stashStructure.buildings[0];
            stashStructure.buildings.RemoveAt(0);

            Map.SelectBuildingIfPossible(bType, sb.level);

            Building bInfo = Map.GetSelectedBuildingInfo().GetBuilding;
            // The map's newly selected building takes the stash entry's server ID.
            bInfo.GS_BuildingID = sb.GS_ID;

            if (bType == Building.BUILDING_TYPE.WALL || bType == Building.BUILDING_TYPE.MOAT)
            {
                selectedItem = this;
                // A wall or moat entry is re-added at the end instead of being consumed, so
                // several pieces can be placed from one click.
                stashStructure.buildings.Add(sb);
            }
            else if (sb.scaffolds)
                bInfo.ShowScaffold();

            RecreatePrefab();
        }
    }

    public void FillConnectableIDs(List<Building> selected)
    {
        for (int i = 0; i < selected.Count; i++)
        {
            // Each pass reads entry 0 again, and the list must not be empty. The IDs differ only
            // if RemoveFromStash takes that entry out of stashStructure.buildings.
            EditBottomPanelScript.StashBuilding sb = stashStructure.buildings[0];
            selected[i].GS_BuildingID = sb.GS_ID;
            selected[i].ResetLevel(sb.level);

            ebpScript.RemoveFromStash(bType, sb.GS_ID);
        }
    }
}
