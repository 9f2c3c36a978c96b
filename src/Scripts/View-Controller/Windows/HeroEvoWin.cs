/*
 * Shows what a hero needs to evolve to a higher level cap and sends the evolve request. The static
 * OpenForHeroID must hold the hero's id before the window opens, because RefreshGUI looks it up
 * directly. The cost table is read once after the game loads and is keyed by the hero's current
 * cap. RefreshGUI marks each requirement as met or missing, enables the button and records whether
 * gold is short. A click then either starts the unlock or first offers to cover the gold shortfall
 * with premium currency.
 */
using CatlikeCoding.TextBox;
using UnityEngine;

public class HeroEvoWindow : GenericWindow
{
	/// <summary>
	/// Hero id the window is built for; callers set it just before opening the window, and -1 means
	/// none has been chosen yet.
	/// </summary>
	public static int OpenForHeroID = -1;

	public Sprite spriteGood;

	public Sprite spriteBad;

	public GameObject sourceFX;

	public TextBoxWidthScript heroName;

	public SpriteRenderer heroIcon;

	public SpriteRenderer heroShadow;

	public SpriteRenderer nameFrame;

	public GameObject rightEnabled;

	public TextBox unlockText;

	public TextBox buttonLabel;

	public TextBox levelLabel;

	public TextBox stoneLabel;

	public TextBox goldLabel;

	public TextBox knowledgeLabel;

	public ProgressBarShaderScript levelPB;

	public ProgressBarShaderScript stonePB;

	public ProgressBarShaderScript goldPB;

	public ProgressBarShaderScript knowledgePB;

	public ButtonScript unlockButton;

	public SpriteRenderer levelSymbol;

	public SpriteRenderer stoneSymbol;

	public SpriteRenderer goldSymbol;

	public SpriteRenderer knowledgeSymbol;

	public Color goodColor;

	public Color badColor;

	public GameObject rightDisabled;

	public TextBox b_TitleLabel;

	public TextBox b_MessageLabel;

	public TextBox b_LevelLabel;

	/// <summary>
	/// Evolution cost table, filled in OnGameLoadCompleted; RefreshGUI must not run before then.
	/// </summary>
	private System.Collections.Generic.IDictionary<string, object> evoCost;

	/// <summary>
	/// Effect clones from ExecuteUnlock; they are kept so closing the window can destroy them
	/// before their timed destroy runs.
	/// </summary>
	private GameObject clonedFX;

	private GameObject clonedFX2;

	/// <summary>
	/// True while an unlock effect is pending; closing clears it, so late callbacks from
	/// ExecuteUnlock then do nothing.
	/// </summary>
	private bool doingFX;

	/// <summary>
	/// Set by RefreshGUI and read by OnClickUnlock; a gold shortfall is stored here instead of
	/// blocking the button.
	/// </summary>
	private bool missingPrimary;

	/// <summary>
	/// Gold requirement of the current step, kept so OnClickUnlock can work out the shortfall.
	/// </summary>
	private int reqPrimary;

	public override void OnWindowManagerStart()
	{
		unlockButton.OnClickMethod = OnClickUnlock;
		buttonLabel.SetText(Translate.Simple("EvoWindow.UpgradeButton"));
		buttonLabel.RenderText();
	}

	public override void OnGameLoadCompleted()
	{
		evoCost = CacheManager.ReadMisc(MiscCache.EVO_COST);
	}

	public override void BeforeWindowIsShown()
	{
		Title = Translate.Simple("EvoWindow.Title");
		RefreshGUI();
	}

	public override void OnCloseButtonClick()
	{
		if (clonedFX != null)
		{
			Object.Destroy(clonedFX);
		}
		if (clonedFX2 != null)
		{
			Object.Destroy(clonedFX2);
		}
		doingFX = false;
	}

	private void RefreshGUI()
	{
		Hero hero = HeroManager.DictionaryOfHeroes[OpenForHeroID];
		CommonReferences.EAvatar heroType = hero.HeroType.ToEnum<CommonReferences.EAvatar>();
		heroIcon.sprite = (heroShadow.sprite = CommonReferences.FindAvatar(heroType));
		switch (hero.Rarity)
		{
		case Rarity.COMMON:
			nameFrame.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COMMON_BANNER);
			break;
		case Rarity.RARE:
			nameFrame.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.RARE_BANNER);
			break;
		case Rarity.EPIC:
			nameFrame.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.EPIC_BANNER);
			break;
		case Rarity.LEGEND:
			nameFrame.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.LEGEND_BANNER);
			break;
		}
		heroName.SetText(Translate.Simple("Hero." + hero.HeroType));
		int maxLevel = hero.MaxLevel;
		// Entries are keyed by the current cap, so a hero capped at 30 looks up "From30"; with no
		// entry the hero is shown as fully evolved.
		string key = "From" + maxLevel;
		if (evoCost.ContainsKey(key))
		{
			bool canEvolve = true;
			rightEnabled.SetActive(true);
			rightDisabled.SetActive(false);
			System.Collections.Generic.IDictionary<string, object> cost = (System.Collections.Generic.IDictionary<string, object>)evoCost[key];
			int newMax = cost["NewMax"].ToInt(0);
			int level = hero.Level;
			// When a requirement is met, the shown value is capped at the requirement, so a
			// level-35 hero with cap 30 reads "30 / 30".
			if (level >= maxLevel)
			{
				level = maxLevel;
				levelSymbol.sprite = spriteGood;
				levelSymbol.color = goodColor;
			}
			else
			{
				canEvolve = false;
				levelSymbol.sprite = spriteBad;
				levelSymbol.color = badColor;
			}
			int stones = BottleManager.GetBottleStack(Bottle.EVO_STONE);
			int reqStones = cost["Stone"].ToInt(0);
			if (stones >= reqStones)
			{
				stones = reqStones;
				stoneSymbol.sprite = spriteGood;
				stoneSymbol.color = goodColor;
			}
			else
			{
				canEvolve = false;
				stoneSymbol.sprite = spriteBad;
				stoneSymbol.color = badColor;
			}
			int primary = GameData.Player.Primary;
			reqPrimary = cost["Gold"].ToInt(0);
			// Gold alone does not clear canEvolve. With 800 of 1000 gold the button stays enabled
			// and OnClickUnlock offers to buy the missing 200.
			if (primary >= reqPrimary)
			{
				primary = reqPrimary;
				goldSymbol.sprite = spriteGood;
				goldSymbol.color = goodColor;
				missingPrimary = false;
			}
			else
			{
				missingPrimary = true;
				goldSymbol.sprite = spriteBad;
				goldSymbol.color = badColor;
			}
			int knowledge = GameData.ExperiencePool;
			int reqKnowledge = cost["Knowledge"].ToInt(0);
			if (knowledge >= reqKnowledge)
			{
				knowledge = reqKnowledge;
				knowledgeSymbol.sprite = spriteGood;
				knowledgeSymbol.color = goodColor;
			}
			else
			{
				canEvolve = false;
				knowledgeSymbol.sprite = spriteBad;
				knowledgeSymbol.color = badColor;
			}
			unlockText.SetText(Translate.Simple("EvoWindow.Info") + "\n" + maxLevel + "          " + newMax);
			unlockText.RenderText();
			levelLabel.SetText(level + " / " + maxLevel);
			levelLabel.RenderText();
			// Clamp01 keeps each bar within 0..1, since the owned amount can exceed the
			// requirement.
			levelPB.Percent = Mathf.Clamp01((float)hero.Level / (float)maxLevel);
			stoneLabel.SetText(stones.FormatNumber() + " / " + reqStones.FormatNumber());
			stoneLabel.RenderText();
			stonePB.Percent = Mathf.Clamp01((float)stones / (float)reqStones);
			goldLabel.SetText(primary.FormatNumber() + " / " + reqPrimary.ShortenedNumberNotation());
			goldLabel.RenderText();
			goldPB.Percent = Mathf.Clamp01((float)primary / (float)reqPrimary);
			knowledgeLabel.SetText(knowledge.FormatNumber() + " / " + reqKnowledge.FormatNumber());
			knowledgeLabel.RenderText();
			knowledgePB.Percent = Mathf.Clamp01((float)knowledge / (float)reqKnowledge);
			if (canEvolve)
			{
				unlockButton.Enable(Color.white);
				unlockButton.GetComponent<SpriteRenderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
			}
			else
			{
				unlockButton.Disable(Color.white);
				unlockButton.GetComponent<SpriteRenderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
			}
		}
		else
		{
			unlockButton.Disable(Color.white);
			unlockButton.GetComponent<SpriteRenderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
			rightEnabled.SetActive(false);
			rightDisabled.SetActive(true);
			b_TitleLabel.SetText(Translate.Simple("EvoWindow.MaxedTitle"));
			b_TitleLabel.RenderText();
			b_MessageLabel.SetText(Translate.Simple("EvoWindow.MaxedMessage"));
			b_MessageLabel.RenderText();
			b_LevelLabel.SetText(Translate.WithParams("EvoWindow.LevelInfo", hero.Level, hero.MaxLevel));
			b_LevelLabel.RenderText();
		}
	}

	/// <summary>
	/// When gold is short, the shortfall is converted to a premium amount and a purchase dialog
	/// opens, with ExecuteUnlock as its action. Otherwise the unlock starts at once.
	/// </summary>
	private void OnClickUnlock()
	{
		if (missingPrimary)
		{
			int primary = GameData.VillageOwner.Primary;
			int amountOfPremium = GameData.CurrencyExchange(reqPrimary - primary);
			// The second callback reopens this window, which rebuilds it through
			// BeforeWindowIsShown. It repeats the click only if the refreshed button is still
			// enabled.
			DialogWindow.UsePremiumToBuyDialog(amountOfPremium, primary, reqPrimary - primary, true, ExecuteUnlock, delegate
			{
				WindowManager.OpenWindow(WindowType.HERO_EVO);
				if (!unlockButton.IsDisabled)
				{
					OnClickUnlock();
				}
			});
		}
		else
		{
			ExecuteUnlock();
		}
	}

	/// <summary>
	/// Starts both effects and sends the evolve request. The window refreshes only after both the
	/// server response and the 2-second animation delay have finished. Whichever finishes last
	/// calls RefreshGUI: a response at 0.5s waits for the delay at 2s, and a response at 3s
	/// refreshes right away because animDone is already set.
	/// </summary>
	private void ExecuteUnlock()
	{
		// Disabled at once so a second click cannot send another request while the effect plays.
		unlockButton.Disable(Color.white);
		clonedFX2 = Object.Instantiate(sourceFX);
		clonedFX2.transform.parent = heroIcon.transform;
		clonedFX2.transform.localPosition = Vector3.zero;
		clonedFX2.transform.localScale = Vector3.one;
		// The effects destroy themselves after 3 and 6 seconds; OnCloseButtonClick removes them
		// sooner if the window closes.
		Object.Destroy(clonedFX2, 3f);
		clonedFX = Object.Instantiate(ResourceManager.Load("FxPrefabs/EvoUnlockFX"));
		clonedFX.transform.parent = unlockButton.transform;
		clonedFX.transform.localPosition = new Vector3(0f, 0f, -0.02f);
		Object.Destroy(clonedFX, 6f);
		doingFX = true;
		bool gotRSP = false;
		bool animDone = false;
		SimpleDelegate onResponse = delegate
		{
			if (doingFX)
			{
				gotRSP = true;
				if (animDone)
				{
					RefreshGUI();
				}
			}
		};
		GS_Events.RequestEvent(GS_Events.EvoHero, OpenForHeroID, onResponse);
		DelayDelegate.Add(2f, delegate
		{
			if (doingFX)
			{
				// The button stays desaturated until RefreshGUI rebuilds it from the new costs.
				unlockButton.GetComponent<SpriteRenderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
				animDone = true;
				if (gotRSP)
				{
					RefreshGUI();
				}
			}
		});
	}
}
