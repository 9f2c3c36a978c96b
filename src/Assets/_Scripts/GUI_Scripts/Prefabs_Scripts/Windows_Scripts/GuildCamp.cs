/*
 * A guild hall building that loads the guildhall config and, in village play, sets
 * GuildWindow.DonationToGP from its current level. It keeps a guild marker in the world GUI only
 * while a guild name is set and the building is not under construction, and moves the marker with
 * the building. Selecting it in the village collects trophies through that marker.
 */
using System;
using UnityEngine;

public class GuildCamp : Building
{
	public enum ToolTipInfoType { SIMPLE, UBER }

	/// <summary>
	/// This stays null until RefreshToolTip creates it, and is reset to null when the guild name
	/// becomes empty.
	/// </summary>
	private GuildMarkerScript guildMarker;

	public GuildCamp():base(3, 3, -1, -1)
	{
	}

	public GuildCamp(int x, int y, int level):
		base(x,y,3,3,-1,-1, level)
	{
	}

	protected override void Initialize()
	{   
        buildingConfig = BuildingConfig.Load(BUILDING_TYPE.GUILDHALL);
		
		base.Initialize();
	}
	
	protected override void OnUpgrade()
	{
		base.OnUpgrade();		

		// Only a null name skips this; an empty name still reaches RefreshToolTip, which then
		// removes the marker.
		if (GameData.GuildName != null)
		{
            RefreshToolTip();
		}
	}
	
	protected override void SetPropertiesToLevel()
	{
		base.SetPropertiesToLevel();

		if (Main.gameplayType == GameplayType.Village)
		{
			// Levels start at 1, so level 1 reads Upgrades[0]; a gpCost of 0.002 gives 200.
			GuildWindow.DonationToGP = (int)(100000d*((GuildHallUpgradeConfig)buildingConfig.Upgrades[buildingLevel - 1]).gpCost);
		}
	}

	protected override void OnBuildingMove(Vector2 currentUnityPosition)
	{
		base.OnBuildingMove(currentUnityPosition);
		MoveMarker (currentUnityPosition);
	}

	void MoveMarker(Vector2 currentUnityPosition) {
		if (guildMarker != null) 
		{
			guildMarker.gameObject.transform.position = new Vector3(currentUnityPosition.x, currentUnityPosition.y + barOffsetY, -1.01f);
		}
	}

	public void RefreshToolTip() 
	{
		if (!isUnderConstruction)
		{
			if(String.IsNullOrEmpty(GameData.GuildName))
			{
				if (guildMarker != null) 
				{
					UnityEngine.Object.Destroy(guildMarker.gameObject);
					// Clearing the field lets a later refresh create a new marker.
					guildMarker = null;
				}
			}else{
				if(guildMarker == null) 
				{
					guildMarker = ((GameObject) UnityEngine.Object.Instantiate(Resources.Load("GUI/Prefabs/GuildMarker"), new Vector3(0, 0, -1.1f), Quaternion.Euler(Vector2.zero))).GetComponent<GuildMarkerScript>(); 
					guildMarker.gameObject.transform.parent = ElementManager.Get("WorldGUI").GetTransform;
                    // The marker is created at the origin, so it is placed here at the building's
                    // screen position.
                    MoveMarker(Isometric.MapToScreen(posX, posY));
				}
				
				guildMarker.Refresh();
			}
		}
	}

	public override void Select ()
	{
		// Trophies are collected before base.Select runs, and only when the building is not
		// already selected, so reselecting does nothing.
		if (Main.gameplayType == GameplayType.Village && !IsSelected && IsBuilt && !IsUnderConstruction && guildMarker != null && WindowManager.CurrentWindow != WindowType.LOADING)
		{
			guildMarker.CollectTrophies();
		}

		base.Select ();
	}

}
