/*
 * Shows the details of the currently selected map building in a window: its name, level,
 * description, a building icon and a two-column stat list whose rows depend on the building type.
 * OnWindowManagerStart runs once at startup. It wires the upgrade button, arranges the stat
 * columns for right-to-left mode, and records the icon position before removing the placeholder.
 * BeforeWindowIsShown and Update both call RefreshInfo, and Update calls it again each time the
 * half-second cooldown runs out, so stored amounts and farm timers stay current while the window
 * is open. AfterWindowIsShown requests generator resource data through an event.
 */
using UnityEngine;
using System;

public class InfoWindow : GenericWindow 
{
	public TextBoxWidthScript nameLabel;
	public CatlikeCoding.TextBox.TextBox levelLabel;
	public CatlikeCoding.TextBox.TextBox descriptionLabel;
	public CatlikeCoding.TextBox.TextBox statNameLabel;
	public CatlikeCoding.TextBox.TextBox statValueLabel;
	public TextBoxWidthScript upgradeLabel;

	/// <summary>
	/// Counts down in Update. RefreshInfo sets it to 0.5 seconds, so the window redraws about twice
	/// a second; starting at 0 makes the first Update refresh at once.
	/// </summary>
	float refreshCooldown = 0f;

	public GameObject buildingPlaceholder;
	public ButtonScript upgradeButton;

	// StatInfo
	public GameObject statInfo;
	public TextBoxWidthScript statDmg;
	public TextBoxWidthScript statHealth;
	public TextBoxWidthScript statInfoLabel;

    override public void OnWindowManagerStart()
    {
        // In right-to-left mode the stat name and value columns are passed to SpecialMath.Swap
        // with the shown offset, so names and values trade sides.
        if (GlobalController.ModeRightToLeft)
        {
            SpecialMath.Swap(statNameLabel, statValueLabel, new Vector3(-0.5f, 0, 0), false);
        }

        upgradeButton.OnClickMethod = new SimpleDelegate(delegate()
        {
            WindowManager.OpenWindow(WindowType.BUILDING_UPGRADE, true);
        });
		
		upgradeLabel.SetText(Translate.Simple("BuildingUpgradeWindow.Upgrade"));

        // The placeholder only marks where the icon goes. Its position must be read before the
        // Destroy call, because RefreshIcon places every rebuilt icon at iconPosition.
        iconPosition = buildingPlaceholder.transform.position;
		Destroy(buildingPlaceholder);
		statInfoLabel.SetText(Translate.Simple("BarrackInfoWindow.StatInfo"));
    }


	void Update()
	{
		refreshCooldown -= Time.deltaTime;

		// The test is strictly below zero, so a cooldown of exactly 0 waits one more frame.
		if (refreshCooldown < 0)
		{
			RefreshInfo();
		}
	}


	public override void BeforeWindowIsShown()
	{
		// RefreshInfo already calls RefreshIcon(true), which skips the rebuild when the level is
		// unchanged. The call with false always rebuilds, so the farm code below works on a
		// freshly created icon.
		RefreshInfo();
		RefreshIcon(false);

        Building building = Map.GetSelectedBuildingInfo().GetBuilding;

        // For farms, the new icon's FlowerController is started with the farm's crop, remaining
        // time and building ID.
        if (building.Type == Building.BUILDING_TYPE.FARM)
        {
            Farm selectedBuilding = (Farm)building;
			currentIcon.GetThePrefabItself.GetComponent<FlowerController>().StartFarming(selectedBuilding.GatheredResource, selectedBuilding.TimeLeft, selectedBuilding.GS_BuildingID);	
        }
	}

	#region Icon handle

	/// <summary>
	/// The icon instance on show, parented to this window's transform; RefreshIcon destroys it
	/// before making a new one, so only one exists at a time.
	/// </summary>
	private BuildingPrefab currentIcon;
	private Vector3 iconPosition;
	/// <summary>
	/// The upgrade level the current icon was built for, compared in RefreshIcon to avoid needless
	/// rebuilds.
	/// </summary>
	private int iconLevel;

	void RefreshIcon(bool checkForLevel)
	{
		// With checkForLevel true, the icon is kept when the level matches. For example, iconLevel
		// 3 and building level 3 returns here, while an upgrade to level 4 falls through and
		// rebuilds it.
		if (checkForLevel && Map.GetSelectedBuildingInfo().CurrentUpgradeLevel == iconLevel) 
		{
			return;
		}

		if (currentIcon != null)  
			currentIcon.Destroy();

		currentIcon = new BuildingPrefab(Map.GetSelectedBuildingInfo().Type, Map.GetSelectedBuildingInfo().CurrentUpgradeLevel, base.transform);

        // The icon sits at the stored placeholder position plus the prefab's own shopOffset from
        // BuildingPrefabProperties.
        currentIcon.GetTransform().position = iconPosition + (Vector3)currentIcon.GetTransform().GetComponent<BuildingPrefabProperties>().shopOffset;

        currentIcon.GetTransform().localScale = new Vector3(0.75f, 0.75f, 0.75f);

		iconLevel = Map.GetSelectedBuildingInfo().CurrentUpgradeLevel;
	}

	#endregion
	public override void AfterWindowIsShown()
	{
		base.AfterWindowIsShown();

		// Only primary and secondary resource generators request GeneratorExistResources, passing
		// the selected building's ID.
		if (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR ||
			Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR)
		{
			GS_Events.RequestEvent(GS_Events.GeneratorExistResources, Map.GetSelectedBuildingInfo().GS_BuildingID);
		}
	}



	void CheckUpgradeVisibility()
	{
		// The button first shows only when the level is below MaxUpgradeLevel and IsBarVisible is
		// false. RefreshInfo calls this every refresh, so visibility follows changes while the
		// window is open.
		upgradeButton.gameObject.SetActive(Map.GetSelectedBuildingInfo().CurrentUpgradeLevel < Map.GetSelectedBuildingInfo().MaxUpgradeLevel && !Map.GetSelectedBuildingInfo().IsBarVisible);

		if (upgradeButton.gameObject.activeSelf)
		{
			// Extra rule for the main building: while the building from GetOtherBuildingByID(0) is
			// below upgrade level 2, the button stays visible only if the last selected task is
			// TASK79 and no window is current.
			if (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.MAIN_BUILDING && BarracksManager.GetOtherBuildingByID(0).UpgradeLevel < 2)
			{
				upgradeButton.gameObject.SetActive(TasksManager.LastSelectedTask == TasksManager.TaskID.TASK79 && WindowManager.CurrentWindow == WindowType.NONE);
			}
			else
			{
				upgradeButton.gameObject.SetActive(true);
			}
		}
	}

	void RefreshInfo()
	{
		CheckUpgradeVisibility();
		RefreshIcon(true);

		Building.BUILDING_TYPE TYPE = Map.GetSelectedBuildingInfo().Type;

		BuildingConfig buildingConfig = BuildingConfig.Load(TYPE);

		string title = Translate.Simple(buildingConfig.name);

        nameLabel.SetText(title);

		// Barracks and hero platforms get a Roman numeral suffix in the window title, while
		// nameLabel keeps the plain name. The suffix is the selected ID plus one, for example ID 1
		// gives II; when SelectedBuildingToID returns -1 it is the count of that type plus one, so
		// 2 barracks give III.
		if (TYPE == Building.BUILDING_TYPE.BARRACKS || TYPE == Building.BUILDING_TYPE.HERO_PLATFORM)
		{
			int selBuildID = BarracksManager.SelectedBuildingToID();
			if (selBuildID == -1)
			{
                title += " " + SpecialMath.ToRoman(BarracksManager.GetBuildingCount(TYPE) + 1);
			}
			else
			{
				title += " " + SpecialMath.ToRoman(selBuildID+1);
			}
		}
		Title = title;


        levelLabel.SetText(Map.GetSelectedBuildingInfo().CurrentUpgradeLevel.ToString());
		levelLabel.RenderText();

		// Upgrades is zero-based while levels start at 1, so level 1 reads Upgrades[0]; the level
		// must be at least 1.
		UpgradeConfig upgrade = buildingConfig.Upgrades[Map.GetSelectedBuildingInfo().CurrentUpgradeLevel - 1];

		// Each name row pairs with the value row at the same line position, so every added stat
		// appends one "\n"-prefixed line to both strings.
		string statNames = "<flatBrown>";
		string statValues = string.Empty;

        //Health
        if (TYPE != Building.BUILDING_TYPE.FARM)
        {
            statNames = statNames + Translate.Simple("BuildingInfo.Health") + ":";
            statValues = statValues + SpecialMath.FormatNumber(upgrade.health);
        }

		// Hidden by default; only the BARRACKS case turns the extra damage and health panel back
		// on.
		statInfo.SetActive(false);

        //Tower Stats
        switch (buildingConfig.buildingType)
        {
            case Building.BUILDING_TYPE.BASIC_TOWER:
            case Building.BUILDING_TYPE.DUNGEON_TOWER:

				statNames = statNames + "\n" + Translate.Simple("BuildingInfo.Damage") + ":";
				statNames = statNames + "\n" + Translate.Simple("BuildingInfo.Range") + ":";

                // Damage comes from the live building, truncated to int, while range comes from
                // the level's tower config.
                statValues = statValues + "\n" + SpecialMath.FormatNumber((int)(Map.GetSelectedBuildingInfo().AsTowerGetDamage));
				statValues = statValues + "\n" + SpecialMath.FormatNumber(((TowerUpgradeConfig)upgrade).range);
                
                break;
            case Building.BUILDING_TYPE.BARRACKS:

				statInfo.SetActive(true);
                BarracksUpgradeConfig barracks = (BarracksUpgradeConfig)upgrade;

				statNames = statNames + "\n" + Translate.Simple("BuildingInfo.Range") + ":";

				statValues = statValues + "\n" + barracks.range;


				// For example, a multiplier of 1.25 gives 0.25 formatted as "25%", shown as "+25%"
				// for both damage and health.
				float mulBuff = UnitConfig.GetBarrackMultiplier(Map.GetSelectedBuildingInfo().CurrentUpgradeLevel);
				string mulBuffS = "+" + (mulBuff-1).ToString("0%");
				statDmg.SetText(mulBuffS);
				statHealth.SetText(mulBuffS);

                break;
            case Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR:
            case Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR:
                
                string resourceType = buildingConfig.buildingType == Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR ? "<symbols>P</>" : "<symbols>S</>";

                GeneratorUpgradeConfig generator = (GeneratorUpgradeConfig)upgrade;

				statNames = statNames + "\n" + Translate.Simple("BuildingInfo.Contents") + ":";
				statNames = statNames + "\n" + Translate.Simple("BuildingInfo.Capacity") + ":";

				statValues = statValues  + "\n" + SpecialMath.FormatNumber(Map.GetSelectedBuildingInfo().AsResourceGeneratorGetCurrentBuffer) + resourceType;
				statValues = statValues + "\n" + SpecialMath.FormatNumber(generator.capacity) + resourceType;

                // Production is resourceGen times the matching guild modifier, truncated to int.
                // For example, 1000 × 1.1 shows 1100 per hour.
                float guildBonueses = GameData.Player.GetGuildMod((buildingConfig.buildingType == Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR) ? GuildUpgradeConfig.GUILD_UPGRADE.GUILD_PRIMARY_GENERATOR : GuildUpgradeConfig.GUILD_UPGRADE.GUILD_SECONDARY_GENERATOR);
                
				statNames = statNames + "\n" + Translate.Simple("BuildingInfo.Production") + ":";
                statValues = statValues + "\n" + SpecialMath.FormatNumber((int)(generator.resourceGen * guildBonueses)) + resourceType + "/" + Translate.Simple("Info.Hour");

                break;
            case Building.BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE:
            case Building.BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE:
                
                string resourceTypeStorage = buildingConfig.buildingType == Building.BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE ? "<symbols>P</>" : "<symbols>S</>";

                StorageUpgradeConfig storage = (StorageUpgradeConfig)upgrade;

				statNames = statNames + "\n" + Translate.Simple("BuildingInfo.Contents") + ":";
				statNames = statNames + "\n" + Translate.Simple("BuildingInfo.Capacity") + ":";

				statValues = statValues + "\n" + SpecialMath.FormatNumber(Map.GetSelectedBuildingInfo().AsResourceStorageGetStoredResource) + resourceTypeStorage;
				statValues = statValues + "\n" + SpecialMath.FormatNumber(storage.capacity) + resourceTypeStorage;

                break;
            case Building.BUILDING_TYPE.HERO_PLATFORM:

                HeroPlatformUpgradeConfig platform = (HeroPlatformUpgradeConfig)upgrade;

				statNames = statNames + "\n" + Translate.Simple("BuildingInfo.Range") + ":";
                statValues = statValues + "\n" + SpecialMath.FormatNumber(platform.range);

				statNames = statNames + "\n" + Translate.Simple("BuildingInfo.GuildDef") + ":";
				int level = GameData.Player.GetGuildUpgradesLevels(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_DEFENSE); 
				// A negative guild level is clamped to 0, so upgrades[0] is read; for example, -1
				// becomes 0.
				if (level < 0) level = 0;
				statValues = statValues + "\n+" +SpecialMath.FormatNumber((int)GuildUpgradeConfig.Load(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_DEFENSE).upgrades[level].value)+"%";
                break;
            case Building.BUILDING_TYPE.GUILDHALL:
				statNames = statNames + "\n" + Translate.Simple("BuildingInfo.GPCost") + ":";
                GuildHallUpgradeConfig guildHallUpgrade = (GuildHallUpgradeConfig) upgrade;
				// gpCost is scaled by 100000 and truncated, so 0.05 shows 5000.
				statValues = statValues + "\n" + (int)(guildHallUpgrade.gpCost * 100000) + "<symbols>P</>/<symbols>S</>";
                break;
			case Building.BUILDING_TYPE.HERO_SHOP:
				statNames = statNames + "\n" + Translate.Simple("BuildingInfo.Respawn") + ":";
				// Three percent per level: level 4 shows 12%.
				statValues = statValues + "\n" +(3 * Map.GetSelectedBuildingInfo().CurrentUpgradeLevel) +"%"; 
				break;
			case Building.BUILDING_TYPE.MOAT:
				statNames = statNames + "\n" + Translate.Simple("BuildingInfo.Slow") + ":";
                MoatUpgradeConfig moatupgrade = (MoatUpgradeConfig)upgrade;
				// Slow is the ceiling of (1 − 1/movement) × 100. For example, movement 2 gives
				// 50%, and movement 1 gives 0%.
				statValues = statValues + "\n" + Mathf.CeilToInt((1-(1/moatupgrade.movement))*100)+"%";
				break;
			case Building.BUILDING_TYPE.FARM:
				Farm farm = (Farm) Map.GetSelectedBuildingInfo().GetBuilding;
				// The planted value is the crop icon, or the NOTHING text when no crop is set.
				statNames = statNames + Translate.Simple("BuildingInfo.planted") + ":";
				statNames = statNames + "\n" + Translate.Simple("BuildingInfo.harvestInTime");
				if (farm.GatheredResource == Farm.resourceType.NOTHING)
				{
					statValues += Translate.Simple("FARM.NOTHING");
				}
				else statValues += SpecialIcons.FarmSymbolHarvestIcon(farm.GatheredResource);
				// A negative TimeLeft is shown as 0.
				statValues = statValues + "\n" + SpecialMath.Format((farm.TimeLeft >= 0 ? (int)farm.TimeLeft : 0)); 

				// Each crop except NOTHING adds an expected-yield row: base production × the farm
				// level's percent / 100 × the primary generator guild modifier, rounded. For
				// example, 200 × 50/100 × 1.0 gives 100.
				foreach (Farm.resourceType name in Enum.GetValues(typeof(Farm.resourceType)))
				{
					if (name == Farm.resourceType.NOTHING) continue;
					int baseValue = GameData.PlantValues[name.ToString()].production;
					float percent =  ((FarmUpgradeConfig)BuildingConfig.Load(Building.BUILDING_TYPE.FARM).Upgrades[farm.UpgradeLevel-1]).getResourceByFarmLevel(name)/ 100f;
					float guildBonus = GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_PRIMARY_GENERATOR);
					statNames += "\n" + Translate.Simple("FARM."+name.ToString()) +":";
					statValues += "\n" + SpecialMath.FormatNumber(Mathf.RoundToInt(baseValue * percent * guildBonus)) + SpecialIcons.FarmSymbolHarvestIcon(name);
				} 
				break;
        }

		statNameLabel.SetText(statNames);
		statNameLabel.RenderText();

		statValueLabel.SetText(statValues);
		statValueLabel.RenderText();

		// Resetting here makes the next refresh come 0.5 seconds after this one, whether the call
		// came from Update or from BeforeWindowIsShown.
		refreshCooldown = 0.5f;

		//Description
		descriptionLabel.SetText(Translate.Simple("Description") + ":\n" + Translate.Simple(buildingConfig.description));
		descriptionLabel.RenderText();
	}

}
