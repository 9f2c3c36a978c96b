/*
 * Drives the end-of-battle panel that restores spent spells and fallen heroes. Start sets up both
 * click handlers: magic is paid in secondary currency and falls back to a premium purchase for any
 * shortfall, while heroes are paid in premium after a confirmation dialog whenever the cost is
 * nonzero. Each refill spends the cost, raises a restore event, disables its button, zeroes its
 * cost and calls Show(true). Show(true) rebuilds the labels through RefreshPanel. The magicFX and
 * heroFX fields hold looping effects that EnableButton attaches and DisableButton destroys.
 */
using System;
using CatlikeCoding.TextBox;
using UnityEngine;

public class SummaryBuyPanelScript : MonoBehaviour
{
	/// <summary>
	/// Cost of restoring spells, compared against and spent from the player's secondary currency.
	/// It is set to 0 once paid.
	/// </summary>
	[HideInInspector]
	public int magicCostVal;

	/// <summary>
	/// Cost of restoring heroes, compared against and spent from premium currency. It is set to 0
	/// once paid.
	/// </summary>
	[HideInInspector]
	public int heroCostVal;

	public TextBoxWidthScript magicCost;

	public TextBoxWidthScript heroCost;

	public TextBox magicInfo;

	public TextBox heroInfo;

	public ButtonScript magicButton;

	public ButtonScript heroButton;

	private GameObject magicFX;

	private GameObject heroFX;

	private void Start()
	{
		magicInfo.SetTextWithRender("<near>" + Translate.Simple("SummaryWindow.BuyMagic"));
		heroInfo.SetTextWithRender("<near>" + Translate.Simple("SummaryWindow.BuyHeroes"));
		// Marks the magic cost in the error style at once if the player cannot afford it.
		if (magicCostVal > GameData.Player.Secondary)
		{
			magicCost.SetTextStyle("error", false);
		}
		heroButton.OnClickMethod = delegate
		{
			// A free restore skips the confirmation dialog and refills straight away.
			if (heroCostVal > 0)
			{
				DialogWindow.AddMessage(Translate.Simple("SummaryWindow.BuyHeroes"), Translate.Var("SummaryWindow.BuyHeroesBody", SpecialMath.FormatNumber(heroCostVal) + "<symbols>$</>"), delegate
				{
					RefillHeroes();
				});
			}
			else
			{
				RefillHeroes();
			}
		};
		magicButton.OnClickMethod = delegate
		{
			// On a shortfall, only the missing part is converted to premium. For example, with a
			// cost of 100 and 30 secondary held, CurrencyExchange receives 70.
			if (magicCostVal > GameData.Player.Secondary)
			{
				int storedSec = GameData.Player.Secondary;
				int realcost = GameData.CurrencyExchange(magicCostVal - storedSec);
				DialogWindow.UsePremiumToBuyDialogWithoutShop(realcost, storedSec, false, delegate
				{
					// Analytics gets null for the secondary part when none was held, plus the
					// premium amount paid.
					AnalyticsManager.LogMagicResurrect((storedSec == 0) ? null : new int?(storedSec), new int?(realcost));
					// Passes 1 so the SpellsRestore event is told that premium was used.
					RefillMagic(1);
				});
			}
			else
			{
				AnalyticsManager.LogMagicResurrect(magicCostVal, null);
				RefillMagic();
			}
		};
	}

	private void RefillHeroes()
	{
		SummaryWindow windowInstance = ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY);
		windowInstance.HideHeroIconsAfterRestore();
		GameData.SpendPremium(heroCostVal);
		AnalyticsManager.LogUnitResurrect(true, heroCostVal);
		GS_Events.RequestEvent(GS_Events.HeroRestore);
		DisableButton(heroButton, heroFX);
		// The cost is zeroed before Show(true) so the refreshed label no longer shows the old
		// price.
		heroCostVal = 0;
		Show(true);
		SpawnOnClickEffect(heroButton);
		ArrowManager.HideArrow(true, heroButton.gameObject);
	}

	private void RefillMagic(int premium = 0)
	{
		// The guide arrow on the magic button is hidden only after TASK83 is done.
		if (TasksManager.ContainsTask(TasksManager.TaskID.TASK83) && TasksManager.GetTaskByID(TasksManager.TaskID.TASK83).status == TasksManager.TaskState.DONE)
		{
			ArrowManager.HideArrow(true, magicButton.gameObject);
		}
		SummaryWindow windowInstance = ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY);
		windowInstance.HideSpellsIconsAfterRestore();
		GameData.SpendSecondary(magicCostVal);
		GS_Events.RequestEvent(GS_Events.SpellsRestore, premium);
		DisableButton(magicButton, magicFX);
		magicCostVal = 0;
		Show(true);
		SpawnOnClickEffect(magicButton);
	}

	/// <summary>
	/// Takes fx by ref so that a newly created effect is stored in the caller's field. A new effect
	/// is created only when none exists.
	/// </summary>
	private void EnableButton(ButtonScript button, ref GameObject fx)
	{
		button.Enable();
		if (fx == null)
		{
			fx = UnityEngine.Object.Instantiate(ResourceManager.GetResource("FxPrefabs/SummaryButton"));
			fx.transform.parent = button.transform;
			// The negative z places the effect just in front of the button.
			fx.transform.localPosition = new Vector3(0f, 0f, -0.005f);
		}
	}

	private void SpawnOnClickEffect(ButtonScript parent)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(ResourceManager.GetResource("FxPrefabs/SummaryButtonBoom"));
		gameObject.transform.parent = parent.transform;
		gameObject.transform.localPosition = new Vector3(0f, 0f, -0.5f);
		// The burst effect removes itself after 3 seconds.
		UnityEngine.Object.Destroy(gameObject, 3f);
	}

	private void DisableButton(ButtonScript button, GameObject fxToDestroy)
	{
		button.Disable(Color.white);
		// Swaps in the shared desaturation material so the disabled button looks greyed out.
		button.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
		UnityEngine.Object.Destroy(fxToDestroy);
	}

	public void DisableAll()
	{
		DisableButton(magicButton, magicFX);
		DisableButton(heroButton, heroFX);
	}

	private void RefreshPanel()
	{
		SummaryWindow windowInstance = ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY);
		// The magic button stays usable only while spell icons remain to be restored.
		if (windowInstance.mySpellsIcons.Count > 0)
		{
			EnableButton(magicButton, ref magicFX);
		}
		else
		{
			DisableButton(magicButton, magicFX);
		}
		string text = string.Empty;
		// An unaffordable magic cost is only coloured, not disabled, because the click handler
		// covers the shortfall with premium.
		if (magicCostVal > GameData.Player.Secondary)
		{
			text = "<error>";
		}
		// Shows "Free" only when the cost is 0 and the button is still enabled. Otherwise it shows
		// the number.
		magicCost.SetText((magicCostVal == 0 && !magicButton.IsDisabled) ? Translate.Simple("Free") : (text + SpecialMath.FormatNumber(magicCostVal)));
		// An unaffordable hero cost is shown in the error style and disables the button, since
		// premium has no fallback.
		if (heroCostVal > GameData.Premium)
		{
			heroCost.SetText("<error>" + SpecialMath.FormatNumber(heroCostVal) + "</>");
			DisableButton(heroButton, heroFX);
		}
		else
		{
			if (windowInstance.myHeroIcons.Count == 0)
			{
				DisableButton(heroButton, heroFX);
			}
			else
			{
				EnableButton(heroButton, ref heroFX);
			}
			heroCost.SetText((heroCostVal == 0 && !heroButton.IsDisabled) ? Translate.Simple("Free") : SpecialMath.FormatNumber(heroCostVal));
		}
	}

	public void Show(bool onlyRefresh = false)
	{
		RefreshPanel();
		// A full Show in Defence mode or in a dungeon hides the magic button and moves the hero
		// button to x = 0. Show(true) skips this step.
		if (!onlyRefresh && (Main.gameplayType == GameplayType.Defence || DungeonHelper.IsDungeon))
		{
			magicButton.gameObject.SetActive(false);
			heroButton.transform.position = new Vector3(0f, heroButton.transform.position.y, heroButton.transform.position.z);
		}
	}
}
