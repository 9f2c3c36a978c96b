/*
 * Holds a hero slot in a 4x4 building and removes its range oval after setup. It tells the map how
 * many of each building type may exist by summing the new-building entries of every upgrade up to
 * its level. Its range comes from the hero platform's highest upgrade rather than its own config.
 * It reports its level to an achievement on load, build and upgrade, floats an icon when new items
 * arrive, and shows a marker on demand through the static ShowMarker.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainBuilding : BuildingWithHero
{
	private MainBuildingMarkerScript marker;

	public MainBuilding () : base(4,4, -1, -2) { }

	public MainBuilding (int x, int y, int level, int heroId = -1) : base(x, y, 4, 4, -1, -2, level, heroId) { }

	/// <summary>
	/// Example: at level 2, if upgrade 0 adds 2 of type A and upgrade 1 adds 1 of type A and 10 of
	/// type B, the counter becomes A=3 and B=10.
	/// </summary>
	private void CalcAvailableBuildings()
	{
		var availableBuildings = new Dictionary<Building.BUILDING_TYPE, int>();
		for (int i = 0; i < buildingLevel; i++)
		{
			foreach (NewBuildingNode node in ((MainBuildingUpgradeConfig)buildingConfig.Upgrades[i]).newBuildings)
			{
				if (availableBuildings.ContainsKey(node.buildingType))
				{
					availableBuildings[node.buildingType] += node.addedCount;
				}
				else
				{
					availableBuildings.Add(node.buildingType, node.addedCount);
				}
			}
		}
		Map.SetAvailableBuildingCounter(availableBuildings);
	}

	protected override void Initialize()
	{
		buildingConfig = BuildingConfig.Load(Building.BUILDING_TYPE.MAIN_BUILDING);
		base.Initialize();
		Object.Destroy(rangeOval.gameObject);
		rangeOval = null;

		if (Main.gameplayType == GameplayType.Village)
		{
			AutoUpdateByDelegate.Create(UpdateItemCheck);
		}
	}

	protected override void SetPropertiesToLevel()
	{
		BuildingConfig barrackConfig = BuildingConfig.Load(Building.BUILDING_TYPE.HERO_PLATFORM);
	    // The range uses the last upgrade entry of the hero platform config, so it does not depend
	    // on this building's level.
	    range = SpecialMath.PixelsSizeToUnity(((HeroPlatformUpgradeConfig)barrackConfig.Upgrades[barrackConfig.Upgrades.Length - 1]).range);

		base.SetPropertiesToLevel();
		CalcAvailableBuildings();
	}

	public override void LoadBuilding()
	{
		base.LoadBuilding();
		AchievementCheck();
	}

	protected override void OnBuild()
	{
		base.OnBuild();
		AchievementCheck();
	}

	protected override void OnUpgrade()
	{
		base.OnUpgrade();
		AchievementCheck();

		// After an upgrade every other building is asked to reconsider its sign.
		foreach(Building b in Map.ListAllBuildings())
		{
			if(b != this)
			{
				b.ConsiderShowingSign(true);
			}
		}
	}

	private void AchievementCheck()
	{
		// SetProgress is passed the current level on each load, build and upgrade.
		AchievementManager.Find(AchievementStructures.AchievementCondition.MAIN_BUILDING_LEVEL).SetProgress(buildingLevel);
	}

	protected override void HealthZero()
	{
		base.HealthZero();
	}

	public override void Destroy()
	{
		BarracksManager.RemoveOtherBuilding(this);
		base.Destroy();
	}

	public void AssignHero(bool hide, string playerNick)
	{
		// Passes -1 when hiding and -10000 otherwise; in the second case the first unit is then
		// labelled with the player's nick.
		base.AssignHero(hide ? -1 : -10000);
		if(hide == false)
		{
			((HeroUnit)myUnits[0]).SetInvader(playerNick);
		}
	}

	private bool UpdateItemCheck()
	{
		if (buildingPrefab == null)
			return true;
		
		if(BottleManager.NewItemFlag)
		{
			if(BottleManager.NewItemsCount() > 0 && Main.IsWorldVisible)
			{
				BottleManager.NewItemFlag = false;
				ShowIcon("GUI/Prefabs/ItemGain");
			}
		}
		return true;
	}

	private void ShowIcon( string prefabPath)
	{
		FloatingIconScript item = GameObject.Instantiate(Resources.Load(prefabPath) as GameObject).GetComponent<FloatingIconScript>();
		item.gameObject.transform.parent = buildingPrefab.GetTransform();
		item.Run(3f, 0, 2.5f, 0, 2, -1);
	}

	public void ShowTooltip(bool show)
	{
		// A marker is created only when showing; hiding with no marker returns without creating
		// one.
		if(marker == null && show)
		{
			marker = ((GameObject) GameObject.Instantiate(Resources.Load("GUI/Prefabs/MainBuildingMarker"),
			                                              new Vector3(0,0,-1.1f),
			                                              Quaternion.Euler(Vector2.zero))).GetComponent<MainBuildingMarkerScript>();
			marker.gameObject.transform.parent = ElementManager.Get("WorldGUI").GetTransform;
			MoveMarker(Isometric.MapToScreen(posX, posY));
		}

		if(show)
		{
			marker.ShowIcon();
		}
		else
		{
			if(marker == null)
				return;
			marker.Hide();
		}
	}

	private void MoveMarker(Vector2 currentUnityPosition)
	{
		if(marker != null)
		{
			marker.gameObject.transform.position = 
				new Vector3(currentUnityPosition.x,
			            	currentUnityPosition.y + barOffsetY,
			            	-1.01f);
		}
	}

	protected override void OnBuildingMove(Vector2 currentUnityPosition)
	{
		base.OnBuildingMove(currentUnityPosition);
		MoveMarker(currentUnityPosition);
	}

	public static void ShowMarker(bool show)
	{
		MainBuilding mb = Map.FindFirstBuildingByType(
							Building.BUILDING_TYPE.MAIN_BUILDING) as MainBuilding;

		if(mb != null)
		{
			mb.ShowTooltip(show);
		}
	}
}
