/*
 * Drives a building upgrade button. Depending on directUpgrade, a click either opens the upgrade
 * window or tries to upgrade the selected building on the spot, checking the level cap, then
 * worker availability, then payment. Upgrade picks the balance matching the building's cost type
 * and offers premium currency to cover any shortfall. AutoUpdate keeps the cost label in step with
 * the selected building's total upgrade cost. The static returnToQuickUpgrade flag, shared by all
 * instances, decides whether a finished upgrade closes the window or goes back to the previous
 * one.
 */
using UnityEngine;

public class UpgradeButtonScript : BBSButton, IAutoUpdatable
{
	/// <summary>
	/// Read and cleared by CloseOrReturn, so once set it affects just the next completed upgrade.
	/// </summary>
	public static bool returnToQuickUpgrade = false;

	public TextBoxWidthScript costLabel;

	/// <summary>
	/// Filled by AutoUpdate from the selected building's TotalUpgradeCost, so Upgrade charges
	/// whatever the last update stored.
	/// </summary>
	private int cost;

	public bool directUpgrade;

	public bool showShort;

	/// <summary>
	/// Starting at -1 makes the first AutoUpdate differ from any non-negative cost, so the label is
	/// written at least once; after that, SetText is skipped while cost and cost type are
	/// unchanged.
	/// </summary>
	private int prevCost = -1;

	private Building.COST_TYPE prevCostType;

	private void Upgrade()
	{
		// Holds the player's balance in the building's cost currency; a cost type outside the
		// switch leaves it at 0.
		int resourceTMP = 0;
		Building.COST_TYPE costType = Map.GetSelectedBuildingInfo().CostType;
		switch (costType)
		{
		case Building.COST_TYPE.PRIMARY_RESOURCE:
			resourceTMP = GameData.VillageOwner.Primary;
			break;
		case Building.COST_TYPE.SECONDARY_RESOURCE:
			resourceTMP = GameData.VillageOwner.Secondary;
			break;
		case Building.COST_TYPE.PREMIUM:
			resourceTMP = GameData.Premium;
			break;
		}
		// Premium-priced upgrades ask for confirmation when affordable; otherwise the buy-premium
		// dialog is shown and the upgrade runs from its callback without CloseOrReturn.
		if (costType == Building.COST_TYPE.PREMIUM)
		{
			if (GameData.Premium >= cost)
			{
				string text = Translate.Simple("Dialog.SpendPremiumTitle");
				DialogWindow.AddMessage(text, Translate.VarMultiline("Dialog.SpendPremiumBody", cost + "<symbols>$</>"), delegate
				{
					Map.UpgradeSelectedBuilding(false);
					CloseOrReturn();
				});
			}
			else
			{
				DialogWindow.UsePremiumBuyDialog(cost, delegate
				{
					Map.UpgradeSelectedBuilding(false);
				});
			}
		}
		else
		{
			// Only the shortfall is converted: a cost of 500 with 300 held gives
			// CurrencyExchange(200), and the dialog gets 300 held and 200 missing. When the
			// balance covers the cost, realcost is only logged.
			int realcost = GameData.CurrencyExchange(cost - resourceTMP);
			if (cost > resourceTMP)
			{
				// The first callback pays the gap and upgrades with true; the second reopens the
				// upgrade window and runs Upgrade again, which re-reads the balance.
				DialogWindow.UsePremiumToBuyDialog(realcost, resourceTMP, cost - resourceTMP, Map.GetSelectedBuildingInfo().CostType == Building.COST_TYPE.PRIMARY_RESOURCE, delegate
				{
					LogBuildingBuyAnaliics(realcost, resourceTMP);
					Map.UpgradeSelectedBuilding(true);
					CloseOrReturn();
				}, delegate
				{
					WindowManager.OpenWindow(WindowType.BUILDING_UPGRADE);
					Upgrade();
				});
			}
			else
			{
				LogBuildingBuyAnaliics(realcost, resourceTMP);
				Map.UpgradeSelectedBuilding(false);
				CloseOrReturn();
			}
		}
	}

	private void CloseOrReturn()
	{
		if (returnToQuickUpgrade)
		{
			// The flag is cleared before reopening so that a later upgrade closes the window as
			// usual.
			returnToQuickUpgrade = false;
			WindowManager.OpenPreviousWindow();
		}
		else
		{
			WindowManager.CloseWindow();
		}
	}

	public override void Start()
	{
		if (directUpgrade)
		{
			OnClickMethod = delegate
			{
				int nextLevel = Map.GetSelectedBuildingInfo().CurrentUpgradeLevel + 1;
				int maxUpgradeLevel = Map.GetMaxUpgradeLevel(Map.GetSelectedBuildingInfo().Type);
				if (nextLevel > maxUpgradeLevel)
				{
					// Raises the main building level until the cap reaches nextLevel: with next
					// level 6 and cap 5 at main level 3, it tries 4, then 5, and the dialog names
					// the first level whose cap is 6 or more.
					int mainBuildingLevel = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.MAIN_BUILDING).UpgradeLevel;
					while (maxUpgradeLevel < nextLevel)
					{
						mainBuildingLevel++;
						maxUpgradeLevel = Map.GetMaxUpgradeLevel(Map.GetSelectedBuildingInfo().Type, mainBuildingLevel);
					}
					string text = Translate.Simple("Dialog.UpgradeMainTitle");
					string text2 = Translate.Var("Dialog.UpgradeMain", mainBuildingLevel.ToString());
					DialogWindow.AddMessage(text, text2);
				}
				else if (Map.GetSelectedBuildingInfo().CanUseWorker(nextLevel))
				{
					Upgrade();
				}
				else
				{
					// Captured now so sdel can reselect this building, reopen its upgrade window
					// and retry Upgrade after a worker is freed or bought.
					Building building = Map.GetBuilding((int)Map.GetSelectedBuildingInfo().Position.x, (int)Map.GetSelectedBuildingInfo().Position.y);
					SimpleDelegate sdel = delegate
					{
						Map.SelectBuildingViaCode(building);
						WindowManager.OpenWindow(WindowType.BUILDING_UPGRADE, false);
						Upgrade();
					};
					Building building2 = Map.FindFastestUpgradingBuilding();
					bool freeUpgrade = building2 != null && UsePremiumButtonScript.IsFreeUpgrade(building2.TimeToFinish);
					// At 10 or more workers, or when the quickest running build can finish free, a
					// running build has to be finished; below that, the helper bubble's click goes
					// through Click(sdel), which buys a worker and then runs sdel.
					if (GameData.WorkerLimit >= 10 || freeUpgrade)
					{
						if (building2 != null)
						{
							RequestPremiumWorker(sdel, building2);
						}
						else
						{
							string text3 = Translate.Simple("FARM.AllWorkersOnFarmsTitle");
							DialogWindow.AddMessage(text3, Translate.Simple("FARM.AllWorkersOnFarmsBody"));
						}
					}
					else
					{
						SpeechBubble.ShowHelper();
						SpeechBubble.AddBubble(Translate.Simple("UpgradeWindow.BuyWorkerBubble"), false, delegate
						{
							UsePremiumButtonScript.Click(sdel);
						});
						SpeechBubble.HideHelper();
					}
				}
			};
		}
		else
		{
			OnClickMethod = delegate
			{
				WindowManager.OpenWindow(WindowType.BUILDING_UPGRADE);
			};
		}
		// Without registration AutoUpdate never runs and the cost label stays empty.
		AutoUpdater.Register(this);
	}

	public static void RequestPremiumWorker(SimpleDelegate afterUsePremium = null, Building fastestToUpgrade = null)
	{
		string text = string.Empty;
		Building building = fastestToUpgrade ?? Map.FindFastestUpgradingBuilding();
		bool freeUpgrade = building != null && UsePremiumButtonScript.IsFreeUpgrade(building.TimeToFinish);
		// True when below 10 workers and nothing can finish free; it picks the message text and,
		// on confirm, whether to jump to the quickest building first.
		bool needWorkers = GameData.WorkerLimit < 10 && !freeUpgrade;
		if (freeUpgrade)
		{
			Map.SelectBuildingViaCode(building);
			// Free completion skips the dialog, and false stops Click from buying a worker before
			// completing.
			UsePremiumButtonScript.Click(afterUsePremium, false);
		}
		else
		{
			if (needWorkers)
			{
				text = Translate.Multiline("Dialog.OutOfWorkers1");
			}
			else if (!needWorkers)
			{
				text = Translate.Multiline("Dialog.OutOfWorkers2");
			}
			DialogWindow.AddMessage(Translate.Simple("Dialog.OutOfWorkersTitle"), text, delegate
			{
				if (!needWorkers)
				{
					// Moves the camera to the quickest build and selects it so that Click finishes
					// that building; the upgrade window is not opened for environment obstacles.
					DraggableCamera.ScrollCameraToTile((int)building.Position.x, (int)building.Position.y);
					Map.SelectBuildingViaCode(building);
					if (!building.IsEnvironmentObstacle)
					{
						WindowManager.OpenWindow(WindowType.BUILDING_UPGRADE, false);
					}
				}
				UsePremiumButtonScript.Click(afterUsePremium);
			});
		}
	}

	public void AutoUpdate()
	{
		// Does nothing while hidden, with no building selected, or while the selected building's
		// bar is visible.
		if (base.gameObject.activeSelf && Map.IsBuildingSelected() && !Map.GetSelectedBuildingInfo().IsBarVisible)
		{
			BuildingConfig buildingConfig = BuildingConfig.Load(Map.GetSelectedBuildingInfo().Type);
			cost = Map.GetSelectedBuildingInfo().TotalUpgradeCost;
			if (prevCost != cost || prevCostType != buildingConfig.costType)
			{
				switch (buildingConfig.costType)
				{
				case Building.COST_TYPE.PRIMARY_RESOURCE:
					// showShort replaces the icon formatter with shortened number notation plus a
					// symbol tag.
					costLabel.SetText((!showShort) ? SpecialIcons.GetPrimary(cost) : (SpecialMath.ShortenedNumberNotation(cost) + "<symbols>P</>"));
					break;
				case Building.COST_TYPE.SECONDARY_RESOURCE:
					costLabel.SetText((!showShort) ? SpecialIcons.GetSecondary(cost) : (SpecialMath.ShortenedNumberNotation(cost) + "<symbols>S</>"));
					break;
				case Building.COST_TYPE.PREMIUM:
					costLabel.SetText((!showShort) ? SpecialIcons.GetPremium(cost) : (SpecialMath.ShortenedNumberNotation(cost) + "<symbols>$</>"));
					break;
				}
				prevCost = cost;
				prevCostType = buildingConfig.costType;
			}
		}
	}

	private void LogBuildingBuyAnaliics(int realcost, int resourceTMP)
	{
		float levelSum = 0f;
		int upgradableBuildings = 0;
		foreach (Building getBuilding in Map.GetSelectedBuildingInfo().GetBuildings)
		{
			if (getBuilding.CanBeUpgraded)
			{
				// Adds the level each building would reach, so levels 2 and 3 sum to 7 and average
				// 3.5, which Mathf.RoundToInt turns into 4.
				levelSum += getBuilding.UpgradeLevel + 1;
				upgradableBuildings++;
			}
		}
		int level = Mathf.RoundToInt(levelSum / upgradableBuildings);
		if (Map.GetSelectedBuildingInfo().CostType == Building.COST_TYPE.PRIMARY_RESOURCE)
		{
			// The held balance goes into the primary or secondary slot by cost type, and is null
			// when nothing was held.
			AnalyticsManager.LogBuildingBuy(Map.GetSelectedBuildingInfo().Type, level, upgradableBuildings, realcost, (resourceTMP != 0) ? new int?(resourceTMP) : null, null);
		}
		else
		{
			AnalyticsManager.LogBuildingBuy(Map.GetSelectedBuildingInfo().Type, level, upgradableBuildings, realcost, null, (resourceTMP != 0) ? new int?(resourceTMP) : null);
		}
	}
}
