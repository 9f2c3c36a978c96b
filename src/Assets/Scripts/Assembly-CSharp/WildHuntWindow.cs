/*
 * Lets the player start a Wild Hunt in normal or hardcore mode. On game load it shows each mode's
 * price from counters in GameData.miscData, and keeps hardcore locked until its unlock flag is
 * set. A button click runs PreStartHunt, which warns about respawning heroes or unfilled offense
 * spell slots. It then calls StartHunt, which checks payment, asks for confirmation before
 * spending runes or losing a shield, and finally requests the WildHuntBegin event.
 */
using System;
using System.Collections.Generic;
using CatlikeCoding.TextBox;
using UnityEngine;

public class WildHuntWindow : GenericWindow
{
	public ButtonScript normalButton;

	public ButtonScript hardcoreButton;

	public TextBoxWidthScript normalName;

	public TextBoxWidthScript hardcoreName;

	public TextBox normalCounter;

	public TextBox hardcoreCounter;

	public TextBox normalDescription;

	public TextBox hardcoreDescription;

	public GameObject hardcoreChains;

	public GameObject hardcoreEnergyIcon;

	public GameObject hardcoreRunesIcon;

	public SpriteRenderer hardcoreIcon;

	public override void OnWindowManagerStart()
	{
		this.normalButton.OnClickMethod = delegate
		{
			this.PreStartHunt(GameplaySubType.Normal);
		};
		this.hardcoreButton.OnClickMethod = delegate
		{
			this.PreStartHunt(GameplaySubType.Hardcore);
		};
	}

	public override void OnGameLoadCompleted()
	{
		// The normal price grows with the hunt counter: a counter of 3 and an entry cost of 5
		// shows 15, the same product StartHunt checks.
		int huntCount = SpecialMath.ToInt(GameData.miscData["WH_CNT"], 0);
		this.normalCounter.SetTextWithRender((huntCount * LimitManager.entryCost["WILD_HUNT"]).ToString());
		int hardcoreCount = SpecialMath.ToInt(GameData.miscData["WH_HC_CNT"], 0);
		// A hardcore counter of 1 is paid in entries (energy icon). Any other value is paid in
		// runes at 100 per count above 1, so a counter of 3 shows 200.
		if (hardcoreCount == 1)
		{
			this.hardcoreEnergyIcon.SetActive(true);
			this.hardcoreRunesIcon.SetActive(false);
			this.hardcoreCounter.SetTextWithRender(LimitManager.entryCost["WILD_HUNT_HC"].ToString());
		}
		else
		{
			this.hardcoreEnergyIcon.SetActive(false);
			this.hardcoreRunesIcon.SetActive(true);
			this.hardcoreCounter.SetTextWithRender((100 * (hardcoreCount - 1)).ToString());
		}
		// If hardcore is unlocked, the chains are hidden and the button stays live. Otherwise the
		// icon is greyed and the button loses its script and collider, so the click handler set in
		// OnWindowManagerStart can no longer fire.
		if (SpecialMath.ToBool(GameData.miscData["WH_HC_UN"]))
		{
			this.hardcoreChains.SetActive(false);
			return;
		}
		this.hardcoreIcon.color = new Color(0.4f, 0.4f, 0.4f, 1f);
		this.hardcoreButton.DestroyScriptAndCollider();
	}

	public override void BeforeWindowIsShown()
	{
		this.Title = Translate.Simple("WildHuntWindow.Title");
		this.normalName.SetText(Translate.Simple("WildHuntWindow.Normal.Name"));
		this.hardcoreName.SetText(Translate.Simple("WildHuntWindow.Hardcore.Name"));
		this.normalDescription.SetTextWithRender(Translate.Multiline("WildHuntWindow.Normal.Description", "\n"));
		this.hardcoreDescription.SetTextWithRender(Translate.Multiline("WildHuntWindow.Hardcore.Description", "\n"));
		// Shown while the window is open and hidden again in OnWindowClose.
		EntryLimiter.Show("WILD_HUNT", true);
	}

	public override void OnWindowClose()
	{
		EntryLimiter.Hide();
	}

	private void PreStartHunt(GameplaySubType gameplaySubType)
	{
		string message = string.Empty;
		List<int> selectedHeroes = HeroManager.GetHeroesSelectedOnPlatforms;
		// Stops at the first respawning hero so the warning is added only once.
		foreach (int heroId in selectedHeroes)
		{
			if (HeroManager.DictionaryOfHeroes[heroId].IsRespawning)
			{
				message = message + Translate.Simple("WildHuntNotReadyInfo.NoHero") + "\n";
				break;
			}
		}
		if (GameData.Magic.PurchasedMagicCount(MagicManager.MAGIC_CATEGORY.OFFENSE) < GameData.Magic.availableSlots)
		{
			message = message + Translate.Simple("WildHuntNotReadyInfo.NoSpell") + "\n";
		}
		if (!message.Equals(string.Empty))
		{
			message += Translate.Simple("WildHuntNotReadyInfo.Question");
			// Confirming goes on to StartHunt with rune confirmation still enabled, so a second
			// dialog may follow.
			DialogWindow.AddMessage(Translate.Simple("WildHuntNotReadyInfo.Title"), message, delegate
			{
				this.StartHunt(gameplaySubType, true);
			}, true, null, null, default(Bottle?));
		}
		else
		{
			this.StartHunt(gameplaySubType, true);
		}
	}

	/// <summary>
	/// askForConfirmRunes is false only when called back from the rune confirmation dialog, so the
	/// player is not asked twice.
	/// </summary>
	private void StartHunt(GameplaySubType gameplaySubType, bool askForConfirmRunes = true)
	{
		bool canStart = false;
		if (gameplaySubType == GameplaySubType.Hardcore)
		{
			int hardcoreCount = SpecialMath.ToInt(GameData.miscData["WH_HC_CNT"], 0);
			if (hardcoreCount == 1)
			{
				if (LimitManager.GetEntries() >= LimitManager.entryCost["WILD_HUNT_HC"])
				{
					canStart = true;
				}
			}
			else
			{
				int runeCost = 100 * (hardcoreCount - 1);
				if (GameData.Premium >= runeCost)
				{
					if (askForConfirmRunes)
					{
						// Returns after showing the dialog. Its callback re-enters StartHunt with
						// false, which reaches canStart.
						DialogWindow.AddMessage(Translate.Simple("WildHuntWindow.Hardcore.PayTitle"), Translate.WithParams("WildHuntWindow.Hardcore.PayBody", new object[]
						{
							SpecialIcons.GetPremium(runeCost)
						}), delegate
						{
							this.StartHunt(gameplaySubType, false);
						}, true, null, null, default(Bottle?));
						return;
					}
					canStart = true;
				}
				else
				{
					// Without enough runes, the buy dialog's callback reopens this window and
					// retries from the start, including the rune confirmation.
					DialogWindow.UsePremiumBuyDialog(runeCost, delegate
					{
						WindowManager.OpenWindow(WindowType.WILD_HUNT, true);
						this.StartHunt(gameplaySubType, true);
					});
					return;
				}
			}
		}
		else
		{
			int huntCount = SpecialMath.ToInt(GameData.miscData["WH_CNT"], 0);
			if (LimitManager.GetEntries() >= LimitManager.entryCost["WILD_HUNT"] * huntCount)
			{
				canStart = true;
			}
		}
		if (canStart)
		{
			ShieldDisplayScript dispShield = ElementManager.GetIfContains<ShieldDisplayScript>("ShieldDisplay");
			// Starting while shielded ends the shield. The confirm callback zeroes the shield time
			// and then starts the hunt the same way as the unshielded path.
			if (dispShield != null && dispShield.IsShielded())
			{
				DialogWindow.AddMessage(Translate.Simple("ShieldLose"), Translate.Simple("ShieldLoseInfo"), delegate
				{
					AnalyticsManager.LogShieldDeactivate("StartBattle");
					dispShield.SetShieldTime(0L);
					AttackWindow.Attack();
					GS_Events.RequestEvent(new SimpleDelegate(GS_Events.WildHuntBegin), new object[]
					{
						gameplaySubType
					});
				}, true, null, null, default(Bottle?));
				return;
			}
			AttackWindow.Attack();
			GS_Events.RequestEvent(new SimpleDelegate(GS_Events.WildHuntBegin), new object[]
			{
				gameplaySubType
			});
			return;
		}
		else
		{
			// Reached only when entries fall short; a rune shortage has already returned through
			// the buy dialog.
			SpeechBubble.ShowHelper(null, false, 0.5f, null);
			SpeechBubble.AddBubble(Translate.Simple("Limit.WildHunt"), false, null);
			SpeechBubble.HideHelper(false);
		}
	}
}
