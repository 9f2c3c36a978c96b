/*
 * Pushes the shop's level and slot count into GameData.Magic. It shows a buy tooltip while offense
 * or defense magic still has a free slot, or a countdown while a magic upgrade runs. It also keeps
 * a marker and a defenders-spells panel above the building, and the panel is visible only when
 * neither the marker nor a tooltip is. The static CheckTooltip refreshes the shop registered in
 * GameData.Magic during village play. When health reaches zero, defenders' spells are switched off
 * and the attack screen's panel is desaturated.
 */
using UnityEngine;

public class MagicShop : Building
{
	private string tooltipTxt;
	private MagicShopMarkerScript marker;
	public MagicShopDefendersSpellsTooltip defendersMagic;

	public MagicShop () : base(3, 3, -1, -1) { }
	
	public MagicShop(int x, int y, int level) : base(x, y, 3, 3, -1, -1, level) { }

	protected override void HealthZero()
	{
		base.HealthZero();
		MagicManager.defendersSpellsActive = false;

		if (AttackConditionalScript.IsInstnaceSet)
			AttackConditionalScript.Instance.defendersMagic.Desaturate();
	}

	protected override void Initialize ()
	{
		buildingConfig = BuildingConfig.Load(Building.BUILDING_TYPE.MAGIC_SHOP);
		base.Initialize ();
		AutoUpdateByDelegate.Create(UpdateTooltip);
		// The tooltip text is translated once and reused on every poll.
		tooltipTxt = Translate.Simple("ToolTip.Buy");
	}

	protected override void SetPropertiesToLevel ()
	{
		base.SetPropertiesToLevel();
		if (GameData.Magic != null)
		{
			GameData.Magic.magicShopLevel = buildingLevel;
			// Slots come from the upgrade entry at level minus one and apply to each category
			// separately.
			GameData.Magic.availableSlots = ((MagicShopUpgradeConfig)buildingConfig.Upgrades[buildingLevel - 1]).slots;
			GameData.Magic.GUIchanged = false;
		}
	}

	public override void LoadBuilding ()
	{
		base.LoadBuilding();
	}

	protected override void OnBuild ()
	{
		base.OnBuild();
	}

	/// <summary>
	/// Returns false before magic data or the prefab exists, or after destruction, and true
	/// otherwise.
	/// </summary>
	private bool UpdateTooltip()
	{
		if (GameData.Magic == null)
			return false;

		if (isDestroyed)
			return false;

		if (buildingPrefab != null)
		{
			if(isUnderConstruction == false)
			{
				if(GameData.Magic.UpgradeTime == 0)
				{
					// Example: with 3 slots, 3 offense spells and 2 defense spells bought, the
					// defense count is below 3, so the buy tooltip shows.
					if(GameData.Magic.PurchasedMagicCount(MagicManager.MAGIC_CATEGORY.OFFENSE) < GameData.Magic.availableSlots ||
					   GameData.Magic.PurchasedMagicCount(MagicManager.MAGIC_CATEGORY.DEFENSE) < GameData.Magic.availableSlots)
					{
						buildingPrefab.ShowToolTip(tooltipTxt);
					}
					else
					{
						buildingPrefab.HideToolTip();
					}
				}
				else
				{
					// A nonzero UpgradeTime replaces the buy text with a timed tooltip.
					buildingPrefab.ShowToolTip(null,GameData.Magic.UpgradeTime);
				}

				if(defendersMagic != null)
				{
					// The panel is shown only when the marker is inactive and no tooltip is up.
					defendersMagic.gameObject.SetActive(!marker.Active && buildingPrefab.GetToolTip == null);
				}
			}

			return true;
		}


		return false;
	}

	protected override void OnUpgrade ()
	{
		base.OnUpgrade();
		CheckTooltip();
		// The panel is destroyed after an upgrade, and in village play the magic data is asked to
		// display the defenders' spells again.
		GameObject.Destroy(defendersMagic);
		defendersMagic = null;
		if (Main.gameplayType == GameplayType.Village)
			GameData.Magic.DisplayDefendersSpells();
	}

	protected override void OnDestroy ()
	{
		// Clears the registration so that CheckTooltip no longer reaches this shop.
		GameData.Magic.MagicShop = null;
		base.OnDestroy ();
	}

	/// <summary>
	/// Creates the marker on first use at the building's screen position, refreshes it, and then
	/// updates the panel's visibility.
	/// </summary>
	private void RefreshMarker()
	{
		if(marker == null)
		{
			marker = ((GameObject) GameObject.Instantiate(Resources.Load("GUI/Prefabs/MagicShopMarker"),
			                                              new Vector3(0,0,-1.1f),
			                                              Quaternion.Euler(Vector2.zero))).GetComponent<MagicShopMarkerScript>();
			marker.gameObject.transform.parent = ElementManager.Get("WorldGUI").GetTransform;
			MoveMarker(Isometric.MapToScreen(posX, posY));
		}
		marker.Refresh();
		if(defendersMagic != null)
		{
			defendersMagic.gameObject.SetActive(!marker.Active && buildingPrefab.GetToolTip == null);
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

	public static void CheckTooltip()
	{
		if (Main.gameplayType == GameplayType.Village && GameData.Magic.MagicShop != null)
			((MagicShop)GameData.Magic.MagicShop).RefreshMarker();
	}
}
