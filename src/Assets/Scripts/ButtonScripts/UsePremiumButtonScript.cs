/*
 * Finishes the selected building's running build or upgrade at once. Click may first buy a worker;
 * otherwise OnClick completes at no cost when the time left is at or below 1200, or asks the
 * player to spend premium, sending them to the shop when they are short. UpgradeButtonScript also
 * calls these static methods, passing a callback that runs after completion. AutoUpdate shows
 * either the free label or the current premium price.
 */
using SmartLocalization;
using System;

public class UsePremiumButtonScript : BBSButton, IAutoUpdatable
{
	public TextBoxWidthScript costLabel;

	private int prevValue = -1;

	public override void Start()
	{
		OnClickMethod = Click;
		AutoUpdater.Register(this);
	}

	public static void Click()
	{
		Click(null);
	}

	public static void Click(SimpleDelegate afterUsePremium, bool askForNewWorker = true)
	{
		// A callback with fewer than 10 workers and askForNewWorker set buys a worker and then
		// runs the callback, completing nothing here; every other case, including Click() with
		// null, goes to OnClick.
		if (afterUsePremium != null && GameData.WorkerLimit < 10 && askForNewWorker)
		{
			ElementManager.Get<AddWorkerButton>("AddWorkerButton").BuyWorker(delegate
			{
				afterUsePremium();
			});
		}
		else
		{
			OnClick(afterUsePremium);
		}
	}

	public static bool IsFreeUpgrade(float timeToFinish)
	{
		// The same threshold decides free completion here and in UpgradeButtonScript.
		return timeToFinish <= 1200f;
	}

	private static void OnClick(SimpleDelegate afterUsePremium)
	{
		float timeToFinish = Map.GetSelectedBuildingInfo().TimeToFinish;
		if (IsFreeUpgrade(timeToFinish))
		{
			// Logs the level being reached (current plus one) for a normal upgrade, and the
			// current level for obstacles and buildings under construction.
			if (!Map.GetSelectedBuildingInfo().IsEnvironmentObstacle && !Map.GetSelectedBuildingInfo().IsUnderConstruction)
			{
				AnalyticsManager.LogBuildingFinishFree(Map.GetSelectedBuildingInfo().Type, Map.GetSelectedBuildingInfo().CurrentUpgradeLevel + 1);
			}
			else
			{
				AnalyticsManager.LogBuildingFinishFree(Map.GetSelectedBuildingInfo().Type, Map.GetSelectedBuildingInfo().CurrentUpgradeLevel);
			}
			Map.GetSelectedBuildingInfo().ForceCompleteWithPremium();
			if (afterUsePremium != null)
			{
				afterUsePremium();
			}
		}
		else
		{
			int needUpgrade = GameData.TimeExchange(timeToFinish);
			if (GameData.Premium < needUpgrade)
			{
				int missingPremium = needUpgrade - GameData.Premium;
				DialogWindow.AddMessage(Translate.Simple("Dialog.NoPremiumTitle"), Translate.VarMultiline("Dialog.NoPremiumBody", missingPremium.ToString()), delegate
				{
					// Stored as DialogWindow.LastAction so that running it repeats the whole check
					// with the same callback.
					DialogWindow.LastAction = delegate
					{
						OnClick(afterUsePremium);
					};
					WindowManager.OpenShopAtPremium();
				});
			}
			else
			{
				DialogWindow.AddMessage(Translate.Simple("Dialog.SpendPremiumTitle"), Translate.VarMultiline("Dialog.InstantBuild", SpecialIcons.GetPremium(needUpgrade)), delegate
				{
					// Runs only when the dialog is confirmed, so the selection and bar are checked
					// again and the price is recomputed from the time left then, which can differ
					// from the price shown.
					if (Map.IsBuildingSelected() && Map.GetSelectedBuildingInfo().IsBarVisible)
					{
						int premiumCost = GameData.TimeExchange(Map.GetSelectedBuildingInfo().TimeToFinish);
						// If SpendPremium fails, the build stays unfinished and a message is
						// shown.
						if (GameData.SpendPremium(premiumCost))
						{
							if (!Map.GetSelectedBuildingInfo().IsEnvironmentObstacle && !Map.GetSelectedBuildingInfo().IsUnderConstruction)
							{
								AnalyticsManager.LogBuildingFinish(Map.GetSelectedBuildingInfo().Type, Map.GetSelectedBuildingInfo().CurrentUpgradeLevel + 1, premiumCost);
							}
							else
							{
								AnalyticsManager.LogBuildingFinish(Map.GetSelectedBuildingInfo().Type, Map.GetSelectedBuildingInfo().CurrentUpgradeLevel, premiumCost);
							}
							Map.GetSelectedBuildingInfo().ForceCompleteWithPremium();
							if (afterUsePremium != null)
							{
								afterUsePremium();
							}
						}
						else
						{
							DialogWindow.AddMessage(Translate.Simple("Dialog.HackedPremiumTitle"), Translate.Multiline("Dialog.HackedPremiumBody"));
						}
					}
					else
					{
						DialogWindow.AddMessage(Translate.Simple("Dialog.TooLateTitle"), Translate.Multiline("Dialog.TooLateBody"));
					}
				});
			}
		}
	}

	public void AutoUpdate()
	{
		if (base.gameObject.activeSelf && Map.IsBuildingSelected())
		{
			float timeToFinish = Map.GetSelectedBuildingInfo().TimeToFinish;
			if (IsFreeUpgrade(timeToFinish))
			{
				// A prevValue of 0 marks the free label as shown, so it is written once until a
				// price appears.
				if (prevValue != 0)
				{
					costLabel.SetText(Translate.Simple("FreeBuildingUpgrade"));
					prevValue = 0;
				}
			}
			else
			{
				int premiumCost = GameData.TimeExchange(timeToFinish);
				if (premiumCost != prevValue)
				{
					costLabel.SetText(SpecialIcons.GetPremium(GameData.TimeExchange(timeToFinish)));
					prevValue = premiumCost;
				}
			}
		}
	}
}
