/*
 * Shows what the next level of the selected building brings. BeforeWindowIsShown loads the
 * building's config, fills the title and level labels, and builds two line-aligned text columns:
 * stat names, and current values with their gains. It also places a preview of the next level and,
 * for training camps, main buildings and magic shops, spawns unlock icons in a horizontal clipped
 * strip. Update moves those icons and passes clip bounds to their shaders when the scroll changes,
 * and OnWindowClose destroys the icons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BuildingUpgradeWindow : GenericWindow
{
	/// <summary>
	/// Gap between strip icons; at zero the icons sit exactly one iconWidth apart.
	/// </summary>
	private const float SPACE_BETWEEN=0.0f;

	public TextBoxWidthScript nameLabel,upgradeInfo;
	public CatlikeCoding.TextBox.TextBox levelLabel,currentLevelLabel,descriptionLabel,statNameLabel,statValueLabel;
	public ButtonScript upgradeButton;
	public GameObject buildingIcon;
	public CatlikeCoding.TextBox.TextBox upgradeLabel;
	public QuickUpgradeButtonScript quickUpgradeButton;

	private string statNameTxt,statValueTxt;
	[HideInInspector]
	public List<GameObject> itemIcons;
	/// <summary>
	/// Icons whose shaders need clip bounds passed in Update, in addition to the shared
	/// spriteMaterial.
	/// </summary>
	private List<ISetShaderProperties> shaderRequired;
	private ScrollingManagerX scrollManagerX;
	public GameObject shaderClippingArea;
	private float iconWidth=0;
	private Vector3 iconPosition;
	public Material spriteMaterial;
	private BuildingPrefab currentIcon;

	public GameObject statInfo;
	public TextBoxWidthScript statDmg,statHealth,statInfoLabel;

	public override void OnWindowManagerStart()
	{
		scrollManagerX=new ScrollingManagerX(shaderClippingArea,gameObject);

		// The placeholder only marks where the preview goes: its position, moved 0.3 nearer on z,
		// is kept and the object is destroyed.
		iconPosition=new Vector3(buildingIcon.transform.position.x,
									buildingIcon.transform.position.y,
									buildingIcon.transform.position.z-0.3f);
		Destroy(buildingIcon);
		buildingIcon=null;

		upgradeLabel.SetText("<flatBrown>"+Translate.Simple("BuildingUpgradeWindow.Upgrade")+":");
		upgradeLabel.RenderText();

		upgradeInfo.SetText("<flatBrown>"+Translate.Simple("BuildingUpgradeWindow.UpgradeToUnlock"));

		statInfoLabel.SetText(Translate.Simple("BarrackInfoWindow.StatInfo"));
	}

	private void AddBuildingIntValues(string titleKey,int currValue,int nextValue,string symbol="")
	{
		// Every call adds exactly one line to each column, which keeps names and values
		// row-aligned.
		statNameTxt+=Translate.Simple(titleKey)+":\n";
		statValueTxt+=SpecialMath.FormatNumber(currValue)+symbol;

		int difference=nextValue-currValue;

		// The gain is appended after the current value, and only a positive difference gets a "+".
		// For example, current 500 and next 650 append the formatted 500, then +150 inside
		// statGain.
		statValueTxt+=" <statGain>"+(difference>0 ? "+" : string.Empty)+SpecialMath.FormatNumber(difference)+symbol+"</>\n";
	}

	/// <summary>
	/// Farm variant: the current value and symbol go in the name column, and only the raw
	/// difference goes in the value column, with no sign added.
	/// </summary>
	private void AddBuildingIntValues(int currValue,int nextValue,string symbol="")
	{
		statNameTxt+=currValue.ToString()+symbol+"+</>\n";
		statValueTxt+=" <statGain>"+(nextValue-currValue).ToString()+symbol+"</>\n";
	}

	private void SetScrollValues()
	{
		if(itemIcons.Count>0)
		{
			// Every icon is 2.4 wide. With no icons the width is 0, so the strip falls back to the
			// area width.
			iconWidth=2.4f;
		}
		else
		{
			iconWidth=0;
		}
		float width=0;
		width=iconWidth*itemIcons.Count+SPACE_BETWEEN*(itemIcons.Count-1);
		if(width<scrollManagerX.GetShaderAreaWidth)
		{
			width=scrollManagerX.GetShaderAreaWidth;
		}
		// Example with 5 icons, area width 8 at x 0: width is 12, left limit is -12+4+1.2=-6.8 and
		// right limit is -4+1.2=-2.8. At the right limit icon 0 sits half an icon inside the left
		// edge. At the left limit icon 4 sits at -6.8+9.6=2.8, half an icon inside the right edge.
		scrollManagerX.SetSoftScrollLimitLeft=-width+scrollManagerX.GetShaderAreaWidth/2f+iconWidth/2f+scrollManagerX.GetShaderAreaX;
		scrollManagerX.SetSoftScrollLimitRight=-scrollManagerX.GetShaderAreaWidth/2f+iconWidth/2f+scrollManagerX.GetShaderAreaX;
		// Opens with the first icon at the left edge.
		scrollManagerX.SetScrollToSoftLimitRight();
	}

	public override void BeforeWindowIsShown()
	{
		// Stats are read from the selection's LowestLevel building.
		Building selected=Map.GetSelectedBuildingInfo().LowestLevel;
		Building.BUILDING_TYPE buildingType=selected.Type;
		BuildingConfig config=BuildingConfig.Load(buildingType);

		string buildingName=Translate.Simple(config.name);
		nameLabel.SetText(buildingName);
		if(buildingType==Building.BUILDING_TYPE.BARRACKS || buildingType==Building.BUILDING_TYPE.HERO_PLATFORM)
		{
			int index=BarracksManager.SelectedBuildingToID();
			// Index -1 means the building is labelled by the next slot: with 2 such buildings the
			// title gets "III".
			if(index==-1)
			{
				buildingName+=" "+SpecialMath.ToRoman(BarracksManager.GetBuildingCount(buildingType)+1);
			}
			else
			{
				buildingName+=" "+SpecialMath.ToRoman(index+1);
			}
		}
		// The title gets the numeral, while nameLabel keeps the plain name set above.
		Title=buildingName;
		currentLevelLabel.SetText(selected.UpgradeLevel.ToString());
		currentLevelLabel.RenderText();
		levelLabel.SetText("<statGain>"+(selected.UpgradeLevel+1));
		levelLabel.RenderText();
		// UpgradeLevel is 1-based: level 3 reads entries 2 and 3, so a next entry must exist.
		UpgradeConfig currentUpgrade=config.Upgrades[selected.UpgradeLevel-1];
		UpgradeConfig nextUpgrade=config.Upgrades[selected.UpgradeLevel];

		statNameTxt="<flatBrown>";
		statValueTxt=string.Empty;

		// Farms show production instead of health.
		if(selected.Type!=Building.BUILDING_TYPE.FARM)
		{
			AddBuildingIntValues("BuildingInfo.Health",currentUpgrade.health,nextUpgrade.health);
		}

		if(currentIcon!=null)
		{
			currentIcon.Destroy();
		}
		// The preview is the next level and replaces the one built on the previous show.
		currentIcon=new BuildingPrefab(config.buildingType,selected.UpgradeLevel+1,transform,true);
		currentIcon.GetTransform().position=iconPosition+(Vector3)currentIcon.GetTransform().GetComponent<BuildingPrefabProperties>().shopOffset;
		currentIcon.GetTransform().localScale=new Vector3(0.75f,0.75f,0.75f);
		// Reset before the switch, whose unlock cases fill it.
		shaderRequired=new List<ISetShaderProperties>();

		if(Map.GetSelectedBuildingInfo().Type==Building.BUILDING_TYPE.FARM)
		{
			// Farms get no quick-upgrade option.
			quickUpgradeButton.Hide();
		}
		else
		{
			quickUpgradeButton.Refresh();
		}

		statInfo.SetActive(false);

		switch(config.buildingType)
		{
		case Building.BUILDING_TYPE.TRAINING_CAMP:
		{
			GameObject prefabLoader=Resources.Load<GameObject>("GUI/Prefabs/AvatarMiniature");
			itemIcons=new List<GameObject>();
			int currentLevel=selected.UpgradeLevel;
			HashSet<Unit.UnitType> unlocked=new HashSet<Unit.UnitType>();
			// Picks units that are locked at the current level but unlocked at the next; UNKNOWN
			// and HERO are skipped.
			foreach(Unit.UnitType type in Enum.GetValues(typeof(Unit.UnitType)))
			{
				if(type==Unit.UnitType.UNKNOWN || type==Unit.UnitType.HERO)
				{
					continue;
				}

				if(!GameData.VillageOwner.IsUnitUnlocked(type,currentLevel))
				{
					if(GameData.VillageOwner.IsUnitUnlocked(type,currentLevel+1))
					{
						unlocked.Add(type);
					}
				}
			}

			foreach(Unit.UnitType type in unlocked)
			{
				GameObject instance=(GameObject)Instantiate(prefabLoader);
				instance.transform.parent=transform;
				instance.transform.localScale=StaticDefinition.Vector3One;
				instance.transform.localPosition=StaticDefinition.Vector3Zero;
				// Only y is set here; x comes from the scroll value in Update.
				instance.transform.position=new Vector3(instance.transform.position.x,
														scrollManagerX.GetShaderAreaY,
														instance.transform.position.z);

				AvatarMiniatureScript miniScript=instance.GetComponent<AvatarMiniatureScript>();
				miniScript.Disable();
				// This icon is clipped through SetShaderProperties, so the script joins
				// shaderRequired.
				miniScript.SetMaterials(spriteMaterial,"clipX", null, AutoClip.DISABLED);
				miniScript.SetAvatar(type);
				miniScript.SetScale(0.65f);
				shaderRequired.Add(miniScript);
				itemIcons.Add(instance);
			}
			SetScrollValues();
		}
		break;
		case Building.BUILDING_TYPE.MAIN_BUILDING:
		{
			if(TasksManager.LastSelectedTask == TasksManager.TaskID.TASK79)
			{
				// The tutorial arrow points at the upgrade button only while that task is
				// selected.
				ArrowManager.ShowArrow(upgradeButton.gameObject,ArrowManager.ParentType.WINDOW,0.8f,-0.14f,-135f,1.25f,-0.5f);
			}
			GameObject prefabLoader=Resources.Load<GameObject>("GUI/Prefabs/UnlockItemInfo");
			itemIcons=new List<GameObject>();
			// Lists the buildings unlocked by the next level, read from the next upgrade entry.
			MainBuildingUpgradeConfig mainBuildingUpgrade=(MainBuildingUpgradeConfig)config.Upgrades[selected.UpgradeLevel];
			foreach(NewBuildingNode node in mainBuildingUpgrade.newBuildings)
			{
				GameObject instance=(GameObject)Instantiate(prefabLoader);
				UnlockItemInfo item=instance.GetComponent<UnlockItemInfo>();
				item.transform.parent=transform;
				item.transform.localScale=StaticDefinition.Vector3One;
				item.transform.localPosition=StaticDefinition.Vector3Zero;
				item.transform.position=new Vector3(item.transform.position.x,
				                                    scrollManagerX.GetShaderAreaY,
				                                    item.transform.position.z-0.6f);

				// A node that adds 3 buildings shows "x3". Its counter text needs clipping, so it
				// joins shaderRequired; a single building hides the counter instead.
				if(node.addedCount>1)
				{
					item.Text="<clipX>x"+node.addedCount;
					shaderRequired.Add(item);
				}
				else
				{
					item.counter.gameObject.SetActive(false);
				}

				item.LoadBuilding(node.buildingType);
				itemIcons.Add(item.gameObject);
			}
			SetScrollValues();
		}
		break;
		case Building.BUILDING_TYPE.MAGIC_SHOP:
		{
			GameObject prefabLoader=Resources.Load<GameObject>("GUI/Prefabs/MagicIcon");
			itemIcons=new List<GameObject>();
			HashSet<MagicConfig> foundMagic=new HashSet<MagicConfig>();
			foreach(MagicManager.MAGIC_TYPE magic in Enum.GetValues(typeof(MagicManager.MAGIC_TYPE)))
			{
				if(magic==MagicManager.MAGIC_TYPE.UNKNOWN)
				{
					continue;
				}
				MagicConfig config2=MagicConfig.Load(magic);
				// Lists magic whose first level unlocks at exactly the next magic shop level.
				if(config2.levels[0].unlockLevel==GameData.Magic.magicShopLevel+1)
				{
					foundMagic.Add(config2);
				}
			}
			foreach(MagicConfig magicConfig2 in foundMagic)
			{
				GameObject instance=(GameObject)Instantiate(prefabLoader);
				MagicIconScript item=instance.GetComponent<MagicIconScript>();
				item.transform.parent=transform;
				item.transform.localScale=StaticDefinition.Vector3One;
				item.transform.localPosition=StaticDefinition.Vector3Zero;
				item.transform.position=new Vector3(item.transform.position.x,
				                                    scrollManagerX.GetShaderAreaY,
				                                    item.transform.position.z);
				
				item.MagicType=magicConfig2.magicType;
				item.SetScale(0.4f);
				// These icons are clipped only through the shared spriteMaterial, so none of them
				// join shaderRequired.
				SpecialMath.SetChildMaterials(item.transform,spriteMaterial);
				itemIcons.Add(item.gameObject);
			}

			SetScrollValues();
		}
		break;

		case Building.BUILDING_TYPE.BASIC_TOWER:

		case Building.BUILDING_TYPE.DUNGEON_TOWER:
		{
			TowerUpgradeConfig towerUpgrade=(TowerUpgradeConfig)currentUpgrade;
			TowerUpgradeConfig nextTowerUpgrade=(TowerUpgradeConfig)nextUpgrade;

			AddBuildingIntValues("BuildingInfo.Damage",towerUpgrade.damage,nextTowerUpgrade.damage);
			AddBuildingIntValues("BuildingInfo.Range",towerUpgrade.range,nextTowerUpgrade.range);
		}
		break;
		case Building.BUILDING_TYPE.BARRACKS:
		{
			BarracksUpgradeConfig barrackUpgrade=(BarracksUpgradeConfig)currentUpgrade;
			BarracksUpgradeConfig nextBarrackUpgrade=(BarracksUpgradeConfig)nextUpgrade;

			AddBuildingIntValues("BuildingInfo.Range",barrackUpgrade.range,nextBarrackUpgrade.range);

			statInfo.SetActive(true);
			float barrackMod=UnitConfig.GetBarrackMultiplier(Map.GetSelectedBuildingInfo().CurrentUpgradeLevel);
			float barrackMod2=UnitConfig.GetBarrackMultiplier(Map.GetSelectedBuildingInfo().CurrentUpgradeLevel+1);

			// Multipliers of 1.2 now and 1.3 next give "+20<statGain> +10%"; the same text goes to
			// both damage and health.
			string diffTxt="+"+((barrackMod-1)*100).ToString("0")+"<statGain> +"+((barrackMod2-barrackMod)*100).ToString("0")+"%";
			statDmg.SetText(diffTxt);
			statHealth.SetText(diffTxt);
		}
		break;
		case Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR:
		case Building.BUILDING_TYPE.SECONDARY_RESOURCE_GENERATOR:
		{
			GeneratorUpgradeConfig generatorUpgrade=(GeneratorUpgradeConfig)currentUpgrade;
			GeneratorUpgradeConfig nextGeneratorUpgrade=(GeneratorUpgradeConfig)nextUpgrade;
			AddBuildingIntValues("BuildingInfo.Capacity",generatorUpgrade.capacity,nextGeneratorUpgrade.capacity);

			float generatorResourceMod=GameData.Player.GetGuildMod(config.buildingType==Building.BUILDING_TYPE.PRIMARY_RESOURCE_GENERATOR ? GuildUpgradeConfig.GUILD_UPGRADE.GUILD_PRIMARY_GENERATOR : GuildUpgradeConfig.GUILD_UPGRADE.GUILD_SECONDARY_GENERATOR);
			// Production includes the guild bonus and is truncated by the int cast.
			AddBuildingIntValues("BuildingInfo.Production",(int)(generatorUpgrade.resourceGen*generatorResourceMod),(int)(nextGeneratorUpgrade.resourceGen*generatorResourceMod));
		}
		break;
		case Building.BUILDING_TYPE.PRIMARY_RESOURCE_STORAGE:
		case Building.BUILDING_TYPE.SECONDARY_RESOURCE_STORAGE:
		{
			StorageUpgradeConfig storageUpgrade=(StorageUpgradeConfig)currentUpgrade;
			StorageUpgradeConfig nextStorageUpgrade=(StorageUpgradeConfig)nextUpgrade;
			AddBuildingIntValues("BuildingInfo.Capacity",storageUpgrade.capacity,nextStorageUpgrade.capacity);
		}
		break;
		case Building.BUILDING_TYPE.HERO_PLATFORM:
		{
			HeroPlatformUpgradeConfig heroUpgrade=(HeroPlatformUpgradeConfig)currentUpgrade;
			HeroPlatformUpgradeConfig nextHeroUpgrade=(HeroPlatformUpgradeConfig)nextUpgrade;

			AddBuildingIntValues("BuildingInfo.Range",heroUpgrade.range,nextHeroUpgrade.range);
		}
		break;
		case Building.BUILDING_TYPE.HERO_SHOP:
		{
			// The respawn bonus is 3% per level: level 4 shows 12% with a +3% gain.
			int current=selected.UpgradeLevel*3;
			AddBuildingIntValues("BuildingInfo.Respawn",current,current+3,"%");
		}
		break;

		case Building.BUILDING_TYPE.MOAT:
		{
			MoatUpgradeConfig moatUpgrade=(MoatUpgradeConfig)currentUpgrade;
			MoatUpgradeConfig nextMoatUpgrade=(MoatUpgradeConfig)nextUpgrade;

			// Slow percent is ceil((1 - 1/movement) * 100), so a movement of 2 gives 50%.
			AddBuildingIntValues("BuildingInfo.Slow",Mathf.CeilToInt((1f-1f/moatUpgrade.movement)*100f),Mathf.CeilToInt((1f-1f/nextMoatUpgrade.movement)*100f),"%");
		}
		break;
		case Building.BUILDING_TYPE.GUILDHALL:
		{
			GuildHallUpgradeConfig guildHallUpgrade=(GuildHallUpgradeConfig)currentUpgrade;
			GuildHallUpgradeConfig nextGuildHallUpgrade=(GuildHallUpgradeConfig)nextUpgrade;

			// gpCost is scaled by 100000 before truncation: 0.5 gives 50000.
			AddBuildingIntValues("BuildingInfo.GPCost",(int)(guildHallUpgrade.gpCost*100000d),(int)(nextGuildHallUpgrade.gpCost*100000d));
		}
		break;
		case Building.BUILDING_TYPE.FARM:
		{

			FarmUpgradeConfig currentFarmUpgrade = (FarmUpgradeConfig)currentUpgrade;
			FarmUpgradeConfig nextFarmUpgrade = (FarmUpgradeConfig)nextUpgrade;

			float percentMod=GameData.Player.GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE.GUILD_PRIMARY_GENERATOR);
			// One name line opens the farm block, and the blank value line below keeps the two
			// columns aligned.
			statNameTxt += Translate.Simple("BuildingInfo.Production")+":</>\n";

			statValueTxt += "\n";
			foreach (Farm.resourceType resourceType in Enum.GetValues(typeof(Farm.resourceType)))
			{
				if(resourceType == Farm.resourceType.NOTHING)
				{
					continue;
				}

				int flowerProduction = GameData.PlantValues[resourceType.ToString()].production;
				// Per resource: round(level amount × plant production × guild mod / 100). For
				// example, 50 × 4 × 1.0 / 100 gives 2.
				AddBuildingIntValues(Mathf.RoundToInt(currentFarmUpgrade.getResourceByFarmLevel(resourceType) * flowerProduction * percentMod / 100f),Mathf.RoundToInt(nextFarmUpgrade.getResourceByFarmLevel(resourceType) * flowerProduction * percentMod / 100f),SpecialIcons.FarmSymbolHarvestIcon(resourceType));
			}
		}
		break;
		default:
			break;
		}

		// Time is the last row and has no trailing newline.
		if(nextUpgrade.time>0)
		{
			statNameTxt+=Translate.Simple("BuildingInfo.Time")+":";
			statValueTxt+=SpecialMath.FormatNoZeros(nextUpgrade.time);
		}

		statNameLabel.SetText(statNameTxt);
		statNameLabel.RenderText();
		statValueLabel.SetText(statValueTxt);
		statValueLabel.RenderText();

		descriptionLabel.SetText(Translate.Simple("Description")+":\n"+Translate.Simple(config.description));
		descriptionLabel.RenderText();

		// The unlock caption shows only when icons were spawned.
		upgradeInfo.gameObject.SetActive(itemIcons!=null && itemIcons.Count>0);

		Building currentBuilding=Map.GetSelectedBuildingInfo().GetBuilding;
		if(currentBuilding.Type==Building.BUILDING_TYPE.FARM)
		{
			Farm currentFarm=(Farm)currentBuilding;
			// The preview reuses the real farm's gathered resource, time left and ID for its
			// flowers.
			currentIcon.GetThePrefabItself.GetComponent<FlowerController>().StartFarming(currentFarm.GatheredResource,currentFarm.TimeLeft,currentFarm.GS_BuildingID);
		}
	}
	
	private void Update()
	{
		// Runs only when the scroll changes; each icon's x is the scroll value plus its index
		// times iconWidth.
		if(scrollManagerX.IsScrollChanged && itemIcons!=null)
		{
			for(int i=0;i<itemIcons.Count;++i)
			{
				itemIcons[i].transform.localPosition=new Vector3(scrollManagerX.Scroll+i*iconWidth,
					itemIcons[i].transform.localPosition.y,
					itemIcons[i].transform.localPosition.z);
			}
			// Clip bounds go to the shared material and then to each shaderRequired item.
			spriteMaterial.SetFloat("_CLIP_LEFT",scrollManagerX.GetLeftShaderValue);
			spriteMaterial.SetFloat("_CLIP_RIGHT",scrollManagerX.GetRightShaderValue);

			foreach(ISetShaderProperties ss in shaderRequired)
			{
				ss.SetShaderProperties(scrollManagerX.GetLeftShaderValue,scrollManagerX.GetRightShaderValue);
			}
		}
	}

	public override void OnWindowClose()
	{
		if(itemIcons!=null)
		{
			foreach(GameObject o in itemIcons)
			{
				Destroy(o);
			}

			// Nulling the list stops Update from touching destroyed objects; the preview building
			// stays until the next show replaces it.
			itemIcons=null;
		}

		UpgradeButtonScript.returnToQuickUpgrade=false;
	}
}
