using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary> 
/// Class <c>SummaryWindow</c> is resonsible fot screen summary.
/// </summary>
public class SummaryWindow: GenericWindow {

	private const float SPACE_BETWEEN_ICONS = 0.01f;
	private const float AVATAR_SCALE = 0.65f;
	private const float BOTTLE_SCALE = 1.05f;
	private const float SPELL_SCALE = 0.32f;

	/// <summary>
	/// The name of clicked dungeon.
	/// </summary>
	public string dungeonName;

	/// <summary>
	/// The knowledge points to be displayed.
	/// </summary>
	[HideInInspector]
	public int knowledgePoints;

	/// <summary>
	/// The new number of influences after combat.
	/// </summary>
	[HideInInspector]
	public int currInfluences;
	
	/// <summary>
	/// The rewards panel.
	/// </summary>
	public GUIStackPanel rewardsPanel;

	/// <summary>
	/// The items panel.
	/// </summary>
	public GUIWrapPanel itemsPanel;

	/// <summary>
	/// The Wild Hunt rewards IDs.
	/// </summary>
	public SummaryRewardPanel.RewardType[] wildHuntRewards;

	/// <summary>
	/// The attack player reward type IDs.
	/// </summary>
	public SummaryRewardPanel.RewardType[] attackPlayerRewards;

	/// <summary>
	/// The ranking attack player reward type IDs.
	/// </summary>
	public SummaryRewardPanel.RewardType[] rankingAttackPlayerRewards;

	/// <summary>
	/// The dungeon reward type IDs.
	/// </summary>
	public SummaryRewardPanel.RewardType[] dungeonRewards;

	/// <summary>
	/// The defense reward type IDs.
	/// </summary>
	public SummaryRewardPanel.RewardType[] defenseRewards;

	/// <summary>
	/// The boss reward type IDs.
	/// </summary>
	public SummaryRewardPanel.RewardType[] bossRewards;

	/// <summary>
	/// The replay reward type IDs.
	/// </summary>
	public SummaryRewardPanel.RewardType[] replayRewards;

	/// <summary>
	/// The Arena reward type IDs.
	/// </summary>
	public SummaryRewardPanel.RewardType[] arenaRewards;

	/// <summary>
	/// The tutorial reward type IDs.
	/// </summary>
	public SummaryRewardPanel.RewardType[] tutorialRewards;

	/// <summary>
	/// A flag set if summary screen is already initialized.
	/// </summary>
	private bool alreadyCreated;

	/// <summary>
	/// The back button.
	/// </summary>
	public ButtonScript backButton;

	/// <summary>
	/// The Wild Hunt surrender button.
	/// </summary>
	public ButtonScript wildHuntButtonSurrender;
	
	/// <summary>
	/// The Wild Hunt next button.
	/// </summary>
	public ButtonScript wildHuntButtonNext;
	
	/// <summary>
	/// The Wild Hunt end button.
	/// </summary>
	public ButtonScript wildHuntButtonEnd;

	/// <summary>
	/// The Arena next button.
	/// </summary>
	public ButtonScript arenaButtonNext;
	
	/// <summary>
	/// The Arena end button.
	/// </summary>
	public ButtonScript arenaButtonEnd;
	
	/// <summary>
	/// The dungeon next button.
	/// </summary>
	public ButtonScript playNextButton;

	/// <summary>
	/// The play again button.
	/// </summary>
	public ButtonScript playAgainButton;

	/// <summary>
	/// The Wild Hunt try again button.
	/// </summary>
	public WildHuntTryAgainButtonScript wildHuntButtonTryAgain;

	/// <summary>
	/// The buy panel.
	/// </summary>
	public SummaryBuyPanelScript buyPanel;
	
	/// <summary>
	/// The exit text.
	/// </summary>
	public TextBoxWidthScript exitTxt;

	/// <summary>
	/// The Wild Hunt exit text.
	/// </summary>
	public TextBoxWidthScript wildHuntExitTxt;
	
	/// <summary>
	/// The losses text.
	/// </summary>
	public TextBoxWidthScript lossesTxt;
	
	/// <summary>
	/// The xp (Wild Hunt) text.
	/// </summary>
	public TextBoxWidthScript wildHuntXPTxt;
	
	/// <summary>
	/// The bonus xp (Wild Hunt) text.
	/// </summary>
	public TextBoxWidthScript wildHuntBonusXPTxt;
	
	/// <summary>
	/// The global xp (Wild Hunt) text.
	/// </summary>
	public TextBoxWidthScript whildHuntGlobalXP;

	/// <summary>
	/// The Wild Hunt level text.
	/// </summary>
	public TextBoxWidthScript levelTxt;


	/// <summary>
	/// The play next label.
	/// </summary>
	public TextBoxWidthScript playNextLabel;

	/// <summary>
	/// The play again label.
	/// </summary>
	public TextBoxWidthScript playAgainLabel;

	/// <summary>
	/// The counters container.
	/// </summary>
	public GameObject counterContainer;
	
	/// <summary>
	/// The xp Wild Hunt.
	/// </summary>
	public GameObject wildHuntXP;
	
	/// <summary>
	/// The bonus bar.
	/// </summary>
	public GameObject bonusBar;

	/// <summary>
	/// The HC Wild Hunt trophies panel.
	/// </summary>
	public SummaryRewardPanel hcWildHuntTrophies;

	/// <summary>
	/// The HC Wild Hunt dusts panel.
	/// </summary>
	public SummaryRewardPanel hcWildHuntDusts;
	
	/// <summary>
	/// The progress bar WH.
	/// </summary>
	public ProgressBarShaderScript xpWHProgressBar;

	/// <summary>
	/// The wild hunt primary resource stolen display.
	/// </summary>
	public ProgressBarWithGainShaderScript whPrimary;

	/// <summary>
	/// The wild hunt secondary resource stolen display.
	/// </summary>
	public ProgressBarWithGainShaderScript whSecondary;

	/// <summary>
	/// The wild hunt primary resource guild storage filled text.
	/// </summary>
	public CatlikeCoding.TextBox.TextBox whGuildPrimary;

	/// <summary>
	/// The wild hunt secondary resource guild storage filled text.
	/// </summary>
	public CatlikeCoding.TextBox.TextBox whGuildSecondary;

	/// <summary>
	/// The wild hunt primary guild storage info button.
	/// </summary>
	public ButtonScript whGuildInfoP;

	/// <summary>
	/// The wild hunt secondary guild storage info button.
	/// </summary>
	public ButtonScript whGuildInfoS;

	/// <summary>
	/// The victory sprite.
	/// </summary>
	public Sprite victorySprite;

	/// <summary>
	/// The defeat sprite.
	/// </summary>
	public Sprite defeatSprite;

	/// <summary>
	/// The victory banner sprite.
	/// </summary>
	public Sprite victoryBannerSprite;

	/// <summary>
	/// The defeat banner sprite.
	/// </summary>
	public Sprite defeatBannerSprite;

	/// <summary>
	/// The title renderer.
	/// </summary>
	public SpriteRenderer title;

	/// <summary>
	/// The banner renderer.
	/// </summary>
	public SpriteRenderer banner;

	/// <summary>
	/// The horn.
	/// </summary>
	public GameObject horn;

	/// <summary>
	/// The stars.
	/// </summary>
	public GameObject[] stars;

	/// <summary>
	/// The dictionary containing all rewards UI.
	/// </summary>
	private Dictionary<SummaryRewardPanel.RewardType, SummaryRewardPanel> rewards;

	/// <summary>
	/// The clipping area for the bottom stairs.
	/// </summary>
	public GameObject shaderClippingAreaBottom;
	
	/// <summary>
	/// The bottom scrolling manager.
	/// </summary>
	[HideInInspector]
	public ScrollingManagerX scrollManagerXBottom;

	/// <summary>
	/// The width of icon in counting.
	/// </summary>
	private float iconWidth;

	/// <summary>
	/// The friendly dead Units. This will be modified in <c>FriendlyTeamController</c>
	/// </summary>
	public List<Unit> playerDeadUnits;

	/// <summary>
	/// The enemy dead Units. This will be modified in <c>EnemyTeamController</c>
	/// </summary>
	public List<Unit> enemyDeadUnits;
	
	/// <summary>
	/// The friendly dead heroes. This will be modified in <c>UnitManager</c>
	/// </summary>
	public List<Hero> playerDeadHeroes;
	
	/// <summary>
	/// The enemy dead heroes. <c>UnitManager</c>
	/// </summary>
	public List<Hero> enemyDeadHeroes;

	/// <summary>
	/// The list of bottle buttons scripts.
	/// </summary>
	private List<BottleButtonScript> bottlesObjects;

	/// <summary>
	/// The list of spells icons.
	/// </summary>
	public List<GameObject> mySpellsIcons;

	/// <summary>
	/// The list of heroes icons.
	/// </summary>
	public List<UnitCounter> myHeroIcons;

	/// <summary>
	/// The list of units icons.
	/// </summary>
	public List<UnitCounter> myUnitIcons;

	/// <summary>
	/// The xp.
	/// </summary>
	[HideInInspector]
	public int xp;
	
	/// <summary>
	/// The wild hunt bonus xp.
	/// </summary>
	[HideInInspector]
	public int wildHuntBonusXP;
	
	/// <summary>
	/// The wild hunt total xp.
	/// </summary>
	[HideInInspector]
	public int wildHuntTotalXP;

	/// <summary>
	/// The primary.
	/// </summary>
	[HideInInspector]
	public int primary;
	
	/// <summary>
	/// The wild hunt bonus primary.
	/// </summary>
	[HideInInspector]
	public int wildHuntBonusPrimary;
	
	/// <summary>
	/// The wild hunt total primary.
	/// </summary>
	[HideInInspector]
	public int wildHuntTotalPrimary;

	/// <summary>
	/// The secondary.
	/// </summary>
	[HideInInspector]
	public int secondary;

	/// <summary>
	/// The wild hunt bonus secondary.
	/// </summary>
	[HideInInspector]
	public int wildHuntBonusSecondary;

	/// <summary>
	/// The wild hunt total secondary.
	/// </summary>
	[HideInInspector]
	public int wildHuntTotalSecondary;

	/// <summary>
	/// The trophies.
	/// </summary>
	[HideInInspector]
	public int trophies;
	
	/// <summary>
	/// The wild hunt bonus trophies.
	/// </summary>
	[HideInInspector]
	public int wildHuntBonusTrophies;
	
	/// <summary>
	/// The wild hunt total trophies.
	/// </summary>
	[HideInInspector]
	public int wildHuntTotalTrophies;

	/// <summary>
	/// The cost of Wild Hunt try again. -1 means it cannot be bought.
	/// </summary>
	[HideInInspector]
	public int tryCost;

	/// <summary>
	/// The dustss.
	/// </summary>
	[HideInInspector]
	public int dusts;

	/// <summary>
	/// The wild hunt total dusts.
	/// </summary>
	[HideInInspector]
	public int wildHuntTotalDusts;

	/// <summary>
	/// The premium.
	/// </summary>
	[HideInInspector]
	public int premium;
	
	/// <summary>
	/// The ranking.
	/// </summary>
	[HideInInspector]
	public int ranking;
	
	/// <summary>
	/// The elo.
	/// </summary>
	[HideInInspector]
	public int elo;

	/// <summary>
	/// The ranking in arena change.
	/// </summary>
	[HideInInspector]
	public int rankingChange;
	
	/// <summary>
	/// The elo in arena change.
	/// </summary>
	[HideInInspector]
	public int eloChange;

	/// <summary>
	/// The wisdom points.
	/// </summary>
	[HideInInspector]
	public int wisdomPoints;

	/// <summary>
	/// Determines whether Wild Hunt retry can be bought.
	/// </summary>
	[HideInInspector]
	public bool canBuyRetry;

	/// <summary>
	/// The stars to set in dungeon.
	/// </summary>
	[HideInInspector]
	public int starsToSet;

	/// <summary>
	/// The arrow if existis.
	/// </summary>
	[HideInInspector]
	public GameObject arrow;

	/// <summary>
	/// The shown resurrection heroes tutorial.
	/// </summary>
	public static bool shownResHeroesTutorial = false;

	/// <summary>
	/// The shown resurrection tutorial.
	/// </summary>
	public static bool shownRestoreTutorial = false;

	/// <summary>
	/// These flags make each play button act only once, so repeated clicks do not send a second
	/// enter request or use entries twice.
	/// </summary>
	bool playNextClicked, playAgainClicked;

	/// <summary>
	/// Determines whether the dungeon can be repeated successfully.
	/// </summary>
	[HideInInspector]
	public bool dungeonCompleted;

	// Wild Hunt's rewards position shift.
	private float wildHuntRewardsPos = -0.32f;

	// Flag that informs if bottom elements are positioned.
	private bool refreshedBottom = true;

	/// <summary>
	/// Gets a value indicating whether summary screen is already initialized.
	/// </summary>
	public bool IsAlreadyCreated {
		get {
			return alreadyCreated;
		}
	}
	
	#region WindowManager-inherited actions

	/// <summary>
	/// Called when window starts.
	/// </summary>
	public override void OnWindowManagerStart(){
		bottlesObjects = new List<BottleButtonScript> ();
		myHeroIcons = new List<UnitCounter> ();
		myUnitIcons = new List<UnitCounter> ();
		mySpellsIcons = new List<GameObject> ();
		
		// A dungeon run keeps its dead lists in DungeonHelper so losses shown here follow the
		// whole run. Other combats start with empty lists.
		if (Main.gameplayType == GameplayType.Attack && Main.selectedType == Main.COMBAT_TYPE.DUNGEON) {
			playerDeadUnits = DungeonHelper.PlayerDeadUnits;
			enemyDeadUnits = DungeonHelper.EnemyDeadUnits;
			playerDeadHeroes = DungeonHelper.PlayerDeadHeroes;
			enemyDeadHeroes = DungeonHelper.EnemyDeadHeroes;
		} else {
			playerDeadUnits = new List<Unit> ();
			enemyDeadUnits = new List<Unit> ();
			playerDeadHeroes = new List<Hero> ();
			enemyDeadHeroes = new List<Hero> ();
		}

		alreadyCreated = false;
		
		scrollManagerXBottom = new ScrollingManagerX (shaderClippingAreaBottom, gameObject);

		exitTxt.SetText( Translate.Simple("SummaryWindow.Exit") );
		// Once finishing starts, both play buttons are disabled so no other combat can be started
		// during the return to the village.
		backButton.OnClickMethod = () => {
			if(arrow != null){
				Destroy(arrow);
			}
			
			FinishButtonMethod ();

			if (playNextButton.gameObject.activeInHierarchy){
				playNextButton.Disable(Color.white);
				SpecialMath.SetChildAndParentMaterials(playNextButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
			}

			if (playAgainButton.gameObject.activeInHierarchy){
				playAgainButton.Disable(Color.white);
				SpecialMath.SetChildAndParentMaterials(playAgainButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
			}
		};
		
		wildHuntExitTxt.SetText( Translate.Simple("SummaryWindow.Exit") );
		wildHuntButtonEnd.OnClickMethod = () => {
			// The Wild Hunt end asks for confirmation first. Try Again is disabled only after the
			// player confirms.
			DialogWindow.AddMessage(
				Translate.Simple("SummaryWindow.WildHuntExitConfirm.Title"),
				Translate.Simple("SummaryWindow.WildHuntExitConfirm.Body"), () => {
				wildHuntButtonTryAgain.Disable(Color.white);
				SpecialMath.SetChildAndParentMaterials(wildHuntButtonTryAgain.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
				FinishButtonMethod();
			});
		};
		
		arenaButtonEnd.OnClickMethod = FinishButtonMethod;
		arenaButtonNext.OnClickMethod = OnClickArenaNext;
		
		lossesTxt.SetText (Translate.Simple("SummaryWindow.Losses"));
		
		rewards = new Dictionary<SummaryRewardPanel.RewardType, SummaryRewardPanel>();

		// Wild Hunt infos.

		whGuildInfoP.OnClickMethod = () => {
			DialogWindow.AddMessage( Translate.Simple("SummaryWindow.GuildStorageInfoTitle"), Translate.Simple("SummaryWindow.GuildStorageInfoBody") );
		};
		whGuildInfoS.OnClickMethod = () => {
			DialogWindow.AddMessage( Translate.Simple("SummaryWindow.GuildStorageInfoTitle"), Translate.Simple("SummaryWindow.GuildStorageInfoBody") );
		};

		playNextButton.OnClickMethod = () => {
			if (playNextClicked) {
				return;
			}
			playNextClicked = true;
			if(arrow != null){
				Destroy(arrow);
			}
			
			buyPanel.DisableAll();
			backButton.Disable(Color.white);
			SpecialMath.SetChildAndParentMaterials(backButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));

			switch (Main.gameplayType) {
			case GameplayType.Attack:
					if (DungeonHelper.IsDungeon) {
						// The next map is derived from the last map name with its first seven
						// characters dropped and the rest split on 'R'. If the part after 'R' is
						// 8, the next map is the following group's first one, e.g. "3R8" gives (3
						// + 1) * 100 + 1 = 401; otherwise it is the next MapName value.
						// CheckPlayButton and BeforeWindowIsShown repeat this rule, so all three
						// must change together.
						int n = (SpecialMath.ToInt(DungeonHelper.LastKnownMapName.Substring (7).Split ('R')[1]) == 8
						         ? (SpecialMath.ToInt (DungeonHelper.LastKnownMapName.Substring (7).Split ('R') [0]) + 1) * 100 + 1
						         : ((int)SpecialMath.ToEnum<DungeonHelper.MapName> (DungeonHelper.LastKnownMapName)) + 1);


						DungeonHelper.MapName dMap = (DungeonHelper.MapName)n;
						DungeonHelper.RequestEnterDungeonEvent (dMap.ToString (), "HERO_DUNGEON", true,false);
						// Entries are charged using the cost key taken from the next map's name.
						LimitManager.UseEntries(LimitManager.entryCost["HERO_DUNGEON_" + dMap.ToString().Substring(7).Split('R')[0]]);
					}
					else if (Main.selectedType == Main.COMBAT_TYPE.RANDOM) {
						// IDs are reset before requesting a new random opponent.
						CombatLogic.ResetAllID();
						ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
						GS_Events.RequestEvent(GS_Events.GetRandomUID);
					}
				break;

			case GameplayType.Defence:
				if (DefenseManager.IsClassicDefenseMode) {
					DefenseManager.RunDefenseMode (SpecialMath.ToEnum<DefenseManager.DEFENSE_LEVEL>((int)DefenseManager.CurrentLevel + 1));
					// Levels are grouped in blocks of eight for the entry-cost key, so the key is
					// "DEFENSE_W" + ceil(level / 8). Moving from level 8 to 9 gives ceil(9 / 8) =
					// 2, i.e. "DEFENSE_W2". This must match the key used by CheckPlayButton and
					// the labels.
					LimitManager.UseEntries(LimitManager.entryCost["DEFENSE_W" + (Mathf.Ceil(((int)DefenseManager.CurrentLevel + 1) / 8f)).ToString()]);
				}
				break;
			}
		};
		playAgainButton.OnClickMethod = () => {
			if (playAgainClicked) {
				return;
			}
			playAgainClicked = true;
			if(arrow != null){
				Destroy(arrow);
			}
			
			buyPanel.DisableAll();
			backButton.Disable(Color.white);
			SpecialMath.SetChildAndParentMaterials(backButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));

			switch (Main.gameplayType) {
			case GameplayType.Defence:
				if (DefenseManager.IsClassicDefenseMode) {
					// Play again reruns the current level, so its cost key uses the current level,
					// not the next.
					DefenseManager.RunDefenseMode (DefenseManager.CurrentLevel);
					LimitManager.UseEntries(LimitManager.entryCost["DEFENSE_W" + (Mathf.Ceil((int)DefenseManager.CurrentLevel / 8f)).ToString()]);
				}
				break;
			case GameplayType.Attack:
					if (DungeonHelper.IsDungeon) {
						DungeonHelper.RequestEnterDungeonEvent (DungeonHelper.LastKnownMapName, "HERO_DUNGEON", true,false);
						LimitManager.UseEntries(LimitManager.entryCost["HERO_DUNGEON_" + DungeonHelper.LastKnownMapName.Substring(7).Split('R')[0]]);
					}
				break;
			}
		};

		// The items panel is detached until DisplayRewards puts it under the rewards panel.
		// Without bottles it is not part of the rewards layout.
		itemsPanel.transform.parent = null;

		// The value -1 marks knowledge points as not received. Analytics then skips the
		// recovered-tributes log and reports 0 for victory.
		knowledgePoints = -1;

		starsToSet = 0;
	}
	#endregion
	
	
	#region auxiliary methods for summary screen
	
	/// <summary>
	/// Determine if a play button should be enabled.
	/// Summary screen becomes separate mini-game after clicking finish. Hence there is checked if local
	/// player has any troops left to fight with.
	/// </summary>
	/// <returns><c>true</c> if the specified button can be enabled; otherwise, <c>false</c>.</returns>
	/// <param name="button">Button.</param>
	private bool CheckPlayButton(ButtonScript button){
		// The next level is refused when it lies past the unlocked levels, unless the last battle
		// was won.
		if (Main.gameplayType == GameplayType.Defence && DefenseManager.IsClassicDefenseMode) {
			if(button == playNextButton && (int)DefenseManager.CurrentLevel + 1 > GameData.UnlockedDefenseLevels && !UnitManager.wasLastBattleWin) 
			return false;
			int entries = button == playAgainButton ? LimitManager.entryCost ["DEFENSE_W" + (Mathf.Ceil ((int)DefenseManager.CurrentLevel / 8f)).ToString ()] : LimitManager.entryCost ["DEFENSE_W" + (Mathf.Ceil (((int)DefenseManager.CurrentLevel + 1) / 8f)).ToString ()];

			// The button stays enabled only while the entries left after paying still cover one
			// more payment, i.e. at least twice the cost. With a cost of 5, 10 entries pass and 9
			// do not.
			return LimitManager.GetEntries () - entries >= entries;
		}

		if (DungeonHelper.IsDungeon) {
			string str = string.Empty;
			if(button == playAgainButton){
				str = DungeonHelper.LastKnownMapName;
			} else {
				int amount = (SpecialMath.ToInt(DungeonHelper.LastKnownMapName.Substring (7).Split ('R')[1]) == 8
				              ? (SpecialMath.ToInt (DungeonHelper.LastKnownMapName.Substring (7).Split ('R') [0]) + 1) * 100 + 1
				              : ((int)SpecialMath.ToEnum<DungeonHelper.MapName> (DungeonHelper.LastKnownMapName)) + 1);

				str = ((DungeonHelper.MapName) amount).ToString ();
				// Play next in a dungeon also requires the current dungeon to count as completed.
				if(!dungeonCompleted){
					return false;
				}
			}
			
			int entryCost = SpecialMath.ToInt(LimitManager.entryCost["HERO_DUNGEON_" + str.Substring(7).Split('R')[0]]);
			if(LimitManager.GetEntries() - entryCost < entryCost) { 
				return false;
			}
		}

		// Any surviving non-hero friendly unit is enough to allow another fight. The checks that
		// follow look for anything still available to spawn.
		foreach (Unit unit in UnitManager.Instance.GetTeamFriendly) {
			if (unit.Type != Unit.UnitType.HERO) {
				return true;
			}
		}

		Unit.UnitType[] values = (Unit.UnitType[])Enum.GetValues(typeof(Unit.UnitType));

		// The first and last UnitType values are skipped. Any reordering of the enum changes which
		// types count as spawnable.
		for (int i = 1; i < values.Length - 1; i++) {
			if (UnitManager.Instance.NumberOfAvailableUnitsToSpawn(values[i]) > 0) {
				return true;
			}
		}

		if (UnitManager.availableHeroesToSpawn.Count > 0) {
			return true;
		}

		if (!MercenaryManager.MercenaryExpired) {
			return true;
		}

		// Heroes still on platforms count only if they are not among the dead heroes and are not
		// Invaders.
		if(HeroManager.GetHeroesSelectedOnPlatforms.Count((int h) => {
			return !playerDeadHeroes.Contains(HeroManager.DictionaryOfHeroes[h]) && !HeroManager.DictionaryOfHeroes[h].Invader;}) > 0) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Refreshes button status.
	/// </summary>
	/// <param name="button">Button.</param>
	private void RefreshPlayButton(ButtonScript button){
		// Working outside viewport.
		if (!button.gameObject.activeSelf) {
			// Inactive buttons are left untouched, so buttons not shown for this mode keep their
			// state.
			return;
		}
		bool b = CheckPlayButton (button);
		if (b) {
			button.Enable ();
			SpecialMath.SetChildAndParentMaterials (button.gameObject, ReferenceDictionary.GetMaterial (ReferenceDictionary.MATERIAL_KEY.DEFAULT));
		} else {
			button.Disable (Color.white);
			SpecialMath.SetChildAndParentMaterials (button.gameObject, ReferenceDictionary.GetMaterial (ReferenceDictionary.MATERIAL_KEY.DESATURATION));
		}
	}

	/// <summary>
	/// Hides the spells icons.
	/// </summary>
	/// <param name="list">List.</param>
	private void HideIcons(List<GameObject> list){
		// Removing icons also recomputes scroll limits and forces repositioning on the next
		// Update.
		foreach (GameObject o in list) {
			Destroy (o);
		}
		
		list.Clear ();
		SetScroll (scrollManagerXBottom, counterContainer);
		refreshedBottom = false;
	}
	
	/// <summary>
	/// Hides the icons.
	/// </summary>
	/// <param name="list">List.</param>
	private void HideIcons(List<UnitCounter> list){
		foreach (UnitCounter uc in list) {
			Destroy (uc.gameObject);
		}
		
		list.Clear ();
		SetScroll (scrollManagerXBottom, counterContainer);
		refreshedBottom = false;
	}

	/// <summary> Method responsible for clearing the dead heroes list of summary screen,
	/// called after performing Resurrection heroes spell. All buttons are refreshed.
	/// </summary>
	public void HideHeroIconsAfterRestore(){
		RemoveAllHeroesFromDeadList ();
		RefreshPlayButton (playNextButton);
		RefreshPlayButton (playAgainButton);
	}

	/// <summary> Method responsible for clearing the spells icons of restored spells on summary screen. 
	/// </summary>
	public void HideSpellsIconsAfterRestore(){ 
		HideIcons (mySpellsIcons);
	}
	
	// Finish button method.
	private void FinishButtonMethod() {	
		// The Wild Hunt achievement takes the current progress only if it is higher, before the
		// run is marked abandoned.
		if ((int)Main.selectedType == (int)Main.COMBAT_TYPE.WILD_HUNT) {
			AchievementManager.Find(AchievementStructures.AchievementCondition.GON_LEVEL).SetProgressIfBigger(GameData.WildHuntProgress);
			Main.AbandonWildHunt = true;
		}

		buyPanel.DisableAll();
		ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
		GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village.ToString());
	}

	private void OnClickArenaNext() {
		if (Main.gameplayType == GameplayType.Arena) {
			// Arena Next closes the summary and reopens the Arena window.
			WindowManager.CloseWindow(false, true);
			WindowManager.OpenWindow (WindowType.ARENA, false);
		}
	}

	public override void OnWindowClose () {
		// The close button hidden in BeforeWindowIsShown is restored on close.
		CloseButton.SetActive (true);
	}
	
	#endregion

	#region Statics methods
	///<summary>
	///Open this instance.
	///</summary>
	public void Open(){
		List<int> deadHeroIds = new List<int>();

		// Dead hero ids are sent with every finish request except attack-mode Wild Hunt.
		if (Main.gameplayType != GameplayType.Attack || Main.selectedType != Main.COMBAT_TYPE.WILD_HUNT) {
			foreach (Hero hero in playerDeadHeroes) {
				deadHeroIds.Add (hero.Id);
			}
		}

		switch (Main.gameplayType) {
		case GameplayType.Attack:
			if(Main.selectedType == Main.COMBAT_TYPE.RANDOM){
				// TASK109 progresses when some destruction happened while no enemy hero died.
				if(enemyDeadHeroes.Count == 0 && AttackConditionalScript.Instance.GetDestructionCount() > 0){
					TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK109, 1, 0);
				}

				// TASK105 progresses only at a destruction count of 3, and only if no spawned hero
				// has the class named by the task's first parameter.
				if(AttackConditionalScript.Instance.GetDestructionCount() == 3 && TasksManager.ContainsTask(TasksManager.TaskID.TASK105)){
					Class supportClass = SpecialIcons.ClassBySymbol(TasksManager.GetTaskByID(TasksManager.TaskID.TASK105).parameters[0]);
					bool allHeroesFromSupportClass = true;
					foreach(var spawnedHero in UnitManager.Instance.spawnedHeroes){
						if(supportClass == spawnedHero.Value.Hero.Class){
							allHeroesFromSupportClass = false;
							break;
						}
					}
					if(allHeroesFromSupportClass){
						TasksManager.IncreaseProgress(TasksManager.TaskID.TASK105, 1, 0);
					}
				}
			}

			if(Main.selectedType != Main.COMBAT_TYPE.DUNGEON){
				// Battle time is converted to milliseconds, e.g. 12.5 becomes 12500.
				AnalyticsManager.LogCombatDuration((AttackConditionalScript.Instance.GetDestructionCount() > 0), (long)(AttackConditionalScript.Instance.BattleTime * 1000));

				LockItem lockItem = CreateLockItem();

				if(Tutorial.isTutorial){
					GS_Events.FinishCombatTutorial(lockItem);
					AnalyticsManager.LogTutorialStep(AnalyticsManager.Action.FirstFight, "Finish");
				}
				else{
					TasksManager.Synchronize();
					GS_Events.RequestEvent(GS_Events.FinishCombat, 
						Main.PlayerID, 
						AttackConditionalScript.Instance.GetStolenPrimaryPercent(), 
						AttackConditionalScript.Instance.GetStolenSecondaryPercent(), 
						Main.selectedType.ToString(), 
						AttackConditionalScript.Instance.GetDestructionCount() > 0, 
						AttackConditionalScript.Instance.Percent,
						HeroManager.HeroesViableForExp.ToArray(),
						lockItem,
						deadHeroIds);
				}
			}
		break;
		case GameplayType.Defence:
			// A won Valhalla battle always sets three stars.
			if (DefenseManager.IsValhallaMode && UnitManager.wasLastBattleWin){
				starsToSet = 3;
			}
				LockItem lockItem2 = CreateLockItem();
				TasksManager.Synchronize();
				GS_Events.RequestEvent(GS_Events.DefenseFinish, lockItem2, deadHeroIds);
			break;
		case GameplayType.Arena:
				TasksManager.Synchronize();
				LockItem lockItem3 = CreateLockItem();
				GS_Events.RequestEvent(GS_Events.ArenaFinish, Main.PlayerID, UnitManager.wasLastBattleWin, lockItem3);
			break;
		default:
				// Only this branch opens the summary directly. The other branches only send finish
				// requests here.
				WindowManager.OpenWindow (WindowType.SUMMARY);
			break;
		}
	}

	private LockItem CreateLockItem(){
		LockItem lockItem = GlobalLock.Create();
		// The lock shows a transparent shield without the snake and with no minimum time.
		lockItem.shieldColor = new Color(0, 0, 0, 0);
		lockItem.minimalTime = 0;
		lockItem.showSnake = false;
		return lockItem;
	}
	
	/// <summary>
	/// Sets all rewards to display.
	/// </summary>
	/// <param name="list">List.</param>
	private void PrepareRewardsValues (SummaryRewardPanel.RewardType[] list){
		// Event refreshes stay locked while panels are added. The final layout comes from the
		// explicit Refresh at the end of BeforeWindowIsShown.
		rewardsPanel.LockRefreshFromEvents = true;

		GameObject tempRewardsPref = Resources.Load<GameObject> ("GUI/Prefabs/SummaryRewardPanel");
		for (int i = 0; i < list.Length; i++) {
			GameObject summaryRewardPanel = Instantiate (tempRewardsPref) as GameObject;
			summaryRewardPanel.transform.parent = rewardsPanel.transform;
			SummaryRewardPanel temp = summaryRewardPanel.GetComponent<SummaryRewardPanel> ();
			// The small negative z keeps each reward panel in front of its parent.
			summaryRewardPanel.transform.localPosition = new Vector3 (0f, 0f, -0.01f);
			temp.rewardType = list [i];

			// Dictionary.Add throws on a repeated type, so each reward array must hold distinct
			// types. It is called once per window because it runs only on first show.
			rewards.Add(list[i], temp);
		}
	}
	
	private void ClearCombatFX() {
		UnitManager.Instance.ClearUnitConditions ();

		ProjectileManager.ClearProjectiles ();
	}
	
	/// <summary>
	/// Actions before window is shown.
	/// </summary>
	public override void BeforeWindowIsShown() {
		// The game speed is restored to normal, since the summary's animations and effects run on
		// scaled time.
		Time.timeScale = 1f;
		ClearCombatFX();

		scrollManagerXBottom.UpdateShaderProperties (ReferenceDictionary.MATERIAL_KEY.CLIP_X);
		scrollManagerXBottom.UpdateShaderProperties (ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_X);
		scrollManagerXBottom.UpdateShaderProperties (ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_X);

		GenericWindowPrefabProperties.Instance.SetToSummaryWindow();
		CloseButton.SetActive (false);

		Title = Translate.Simple("SummaryWindow.Title");

		// Flag informing whether confirmation box should be shown.
		bool confirmation = false;

		// Everything in this block runs only on the first show. Later shows only refresh
		// scrolling, music, tutorials and panels. Because confirmation is set only in here, the
		// buy panel and the tutorials below can appear only on the first show.
		if (!alreadyCreated) {
			alreadyCreated = true;
			buyPanel.gameObject.SetActive (false);

			// Disable triggers, used only in first attack combat.
			AttackConditionalScript.DisableScrollManager ();

			// Disable Arena buttons.
			arenaButtonNext.gameObject.SetActive(false);
			arenaButtonEnd.gameObject.SetActive(false);
			
			// Disable Wild Hunt buttons.
			wildHuntButtonNext.gameObject.SetActive(false);
			wildHuntButtonSurrender.gameObject.SetActive(false);
			wildHuntButtonTryAgain.gameObject.SetActive(false);
			wildHuntButtonEnd.gameObject.SetActive(false);
			wildHuntXP.gameObject.SetActive(false);
			hcWildHuntTrophies.gameObject.SetActive(false);
			hcWildHuntDusts.gameObject.SetActive(false);
			whPrimary.gameObject.SetActive(false);
			whSecondary.gameObject.SetActive(false);
			whGuildInfoP.gameObject.SetActive(false);
			whGuildInfoS.gameObject.SetActive(false);

			// On first show the text title is cleared, because the victory or defeat sprite serves
			// as the title.
			Title = "";
			title.sprite = UnitManager.wasLastBattleWin ? victorySprite : defeatSprite;
			banner.sprite = UnitManager.wasLastBattleWin ? victoryBannerSprite : defeatBannerSprite;

			List<MagicManager.MAGIC_TYPE> usedSpellsList = null;
			// The back button's position gives the y and z reused by the play buttons laid out
			// below.
			Vector3 temp = backButton.transform.localPosition; // For scaling purposes.

			switch (Main.gameplayType) {
			case GameplayType.Attack:
				UnitManager.Instance.unitSelected = Unit.UnitType.UNKNOWN;
				UnitManager.Instance.heroSelected = null;
				AttackConditionalScript.Instance.UnselectSpell ();
				switch (Main.selectedType) {
				case Main.COMBAT_TYPE.DUNGEON:

					xp = DungeonHelper.StoredXP;
					primary = DungeonHelper.StoredPrimary;
					secondary = DungeonHelper.StoredSecondary;

					confirmation = true;

					if (DungeonHelper.IsBossMode) {
						PrepareRewardsValues(bossRewards);
						if(DungeonHelper.dungeonRewards != null){
							DisplayRewards(DungeonHelper.dungeonRewards);
						}

						
						ShowHorn();

					} else {
						PrepareRewardsValues(dungeonRewards);

						if (DungeonHelper.IsDungeon) {
							DisplayRewards (DungeonHelper.dungeonRewards);

							
							ShowHorn();
							string[] nameToCompare = DungeonHelper.LastKnownMapName.Substring (7).Split ('R');
							int nextDungeon = SpecialMath.ToInt (nameToCompare [1]) == 8
								? (SpecialMath.ToInt (nameToCompare [0]) + 1) * 100 + 1
								: ((int)SpecialMath.ToEnum<DungeonHelper.MapName> (DungeonHelper.LastKnownMapName)) + 1;
							playAgainLabel.SetText (Translate.Var ("SummaryWindow.Retry", LimitManager.entryCost ["HERO_DUNGEON_" + nameToCompare [0]].ToString ()));
							playAgainButton.gameObject.SetActive (true);
							// If there is next dungeon then switch on play next button.
							if (Enum.IsDefined (typeof(DungeonHelper.MapName), nextDungeon)) {
								DungeonHelper.MapName dMap = (DungeonHelper.MapName)nextDungeon;
								playNextLabel.SetText (Translate.Var ("SummaryWindow.Next", LimitManager.entryCost ["HERO_DUNGEON_" + dMap.ToString ().Substring (7).Split ('R')[0]].ToString ()));
								playNextButton.gameObject.SetActive (true);
							}
						}
					}
					break;
				
				case Main.COMBAT_TYPE.RANKING:
					if(Tutorial.isTutorial){
						// The tutorial reward shows the first collectable bottle with its current
						// stack.
						Dictionary<Bottle, int> dict = new Dictionary<Bottle, int>();
						
						Bottle b = BottleManager.FindFirstBottleOfType(BottleType.COLLECTABLE, 1);
						
						dict.Add(b, BottleManager.GetBottleStack(b));
						
						PrepareRewardsValues(tutorialRewards);
						
						DisplayRewards(dict);
					} else {
						PrepareRewardsValues (rankingAttackPlayerRewards);
					}
					break;

				case Main.COMBAT_TYPE.WILD_HUNT:
					if (Main.gameplaySubType != GameplaySubType.Hardcore) {
						PrepareRewardsValues(wildHuntRewards);

						// Shift rewards.
						Vector3 temp3 = rewardsPanel.transform.position;
						rewardsPanel.transform.position = new Vector3(temp3.x, temp3.y + wildHuntRewardsPos, temp3.z);
					}
					break;
				case Main.COMBAT_TYPE.RANDOM:
					PrepareRewardsValues(attackPlayerRewards);
					playNextButton.gameObject.SetActive(true);
					playNextLabel.SetText( Translate.Simple("SummaryWindow.Another") );
					break;
				default:
					PrepareRewardsValues (attackPlayerRewards);
					break;
				}

				// Only the XP bonus can be set, and only by a Wild Hunt win. The other bonuses
				// reach SetValue as null.
				int? xpBonus = null, primaryBonus = null, secondaryBonus = null, trophyBonus = null;

				if(Main.selectedType == Main.COMBAT_TYPE.RANKING || Main.selectedType == Main.COMBAT_TYPE.RANDOM){
					confirmation = true;
				} else if((int)Main.selectedType == (int)Main.COMBAT_TYPE.WILD_HUNT){
					// In Wild Hunt the back button is hidden; leaving goes through the Wild Hunt
					// buttons.
					backButton.gameObject.SetActive(false);
					wildHuntXP.gameObject.SetActive(true);
					bonusBar.gameObject.SetActive(true);
					whPrimary.gameObject.SetActive(true);
					whSecondary.gameObject.SetActive(true);

					// On defeat, Wild Hunt texts are prefixed with the error style.
					string percentDropStyle = UnitManager.wasLastBattleWin ? string.Empty : "<error>";

					SetWildHuntBar(whPrimary, whGuildPrimary, percentDropStyle, AttackConditionalScript.Instance.primaryBar.GetComponent<ProgressBarShaderScript>(), 
					               AttackConditionalScript.Instance.PrimaryAttacker, AttackConditionalScript.Instance.PrimaryAttackerMax, wildHuntTotalPrimary, whGuildInfoP);
					
					SetWildHuntBar(whSecondary, whGuildSecondary, percentDropStyle, AttackConditionalScript.Instance.secondaryBar.GetComponent<ProgressBarShaderScript>(), 
					               AttackConditionalScript.Instance.SecondaryAttacker, AttackConditionalScript.Instance.SecondaryAttackerMax, wildHuntTotalSecondary, whGuildInfoS);
					
					// The fire effect appears only on a win at progress exactly 19.
					if(GameData.WildHuntProgress == 19 && UnitManager.wasLastBattleWin){
						GameObject fxFire = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("FX/summary_fire")) as GameObject ;
						fxFire.transform.parent = transform;
						fxFire.transform.localPosition = new Vector3(0, 0, -0.25f);
					}

					if (Main.gameplaySubType == GameplaySubType.Hardcore) {
						hcWildHuntTrophies.gameObject.SetActive (true);
						hcWildHuntDusts.gameObject.SetActive (true);
						hcWildHuntTrophies.SetValue (trophies, null, string.Empty);
						hcWildHuntDusts.SetValue (dusts, null, string.Empty);
						hcWildHuntTrophies.SetTotalValue(wildHuntTotalTrophies, percentDropStyle);
						hcWildHuntDusts.SetTotalValue(wildHuntTotalDusts, percentDropStyle);
					} else {
						// wildHuntRewards must contain TROPHIES in non-hardcore mode; otherwise
						// the dictionary lookup throws.
						rewards[SummaryRewardPanel.RewardType.TROPHIES].SetTotalValue(wildHuntTotalTrophies, percentDropStyle);
					}

					// Next is offered only after a win below progress 19.
					wildHuntButtonNext.gameObject.SetActive(UnitManager.wasLastBattleWin && GameData.WildHuntProgress < 19);

					if(GameData.WildHuntProgress >= 19){
						// At progress 19 or more Next is hidden, so Surrender is centred on x.
						wildHuntButtonSurrender.transform.position = new Vector3(0f, wildHuntButtonSurrender.transform.position.y, wildHuntButtonSurrender.transform.position.z);
					}
					wildHuntButtonSurrender.gameObject.SetActive(UnitManager.wasLastBattleWin);
					
					wildHuntButtonEnd.gameObject.SetActive(!UnitManager.wasLastBattleWin);
					wildHuntButtonTryAgain.gameObject.SetActive(!UnitManager.wasLastBattleWin);

					levelTxt.gameObject.SetActive(true);
					levelTxt.SetText( Translate.Simple("WildHunt.Level") + ": " + (GameData.WildHuntProgress + 1) );

					if (UnitManager.wasLastBattleWin) {
						xpBonus = wildHuntBonusXP;
					} else if(canBuyRetry) {
						wildHuntButtonTryAgain.label.SetText(Translate.Simple("WildHunt.TryAgain") + " (" + tryCost + "<symbols>$</>)");
						wildHuntButtonTryAgain.Enable();
					} else {
						wildHuntButtonTryAgain.label.SetText(Translate.Simple("WildHunt.TryAgain") + " (<error>" + tryCost + "</><symbols>$</>)");
						wildHuntButtonTryAgain.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
						wildHuntButtonTryAgain.Disable(Color.white);
					}

					// With a bonus the XP bar never shows less than 8 percent.
					float minimumPercent = 0.08f;
					if(!xpBonus.HasValue) 
					{ 
						xpBonus = 0;
						bonusBar.gameObject.SetActive(false);
						minimumPercent = 0f;
					}

					wildHuntXPTxt.SetText("<statGain>" + SpecialMath.FormatNumber(xp));
					wildHuntBonusXPTxt.SetText("<blue>" + Translate.Simple("WildHunt.Bonus") + ": " + SpecialMath.FormatNumber(xpBonus.Value));
					whildHuntGlobalXP.SetText( percentDropStyle + Translate.Simple("WildHunt.Total") + ": " + SpecialMath.FormatNumber(wildHuntTotalXP) + " " + Translate.Simple("XP"));
				
					// The bar shows the share of plain XP in XP plus bonus, raised by the minimum.
					// With xp 300 and bonus 100 it is 0.08 + 0.75 = 0.83. With no bonus the
					// minimum is 0, so any positive XP fills the bar.
					xpWHProgressBar.Percent = Mathf.Clamp(minimumPercent + xp / (float)(xp + xpBonus.Value), minimumPercent, 1f);
				}

				if (rewards.ContainsKey (SummaryRewardPanel.RewardType.PREMIUM)) {
					rewards [SummaryRewardPanel.RewardType.PREMIUM].SetValue (premium, null, string.Empty);
				}

				if (rewards.ContainsKey (SummaryRewardPanel.RewardType.PRIMARY)) {
					rewards [SummaryRewardPanel.RewardType.PRIMARY].SetValue (primary, primaryBonus, string.Empty);
				}

				if (rewards.ContainsKey (SummaryRewardPanel.RewardType.SECONDARY)) {
					rewards [SummaryRewardPanel.RewardType.SECONDARY].SetValue (secondary, secondaryBonus, string.Empty);
				}

				if (rewards.ContainsKey (SummaryRewardPanel.RewardType.XP)) {
					rewards [SummaryRewardPanel.RewardType.XP].SetValue (xp, xpBonus, string.Empty);

					// In ultra boss mode the XP value is shown as event points without its icon.
					if(DungeonHelper.IsUltraBossMode){
						rewards [SummaryRewardPanel.RewardType.XP].icon.gameObject.SetActive(false);
						rewards [SummaryRewardPanel.RewardType.XP].currValue.SetText("<statGainY>+" + SpecialMath.FormatNumber(xp) + " " + Translate.Simple("EventPoints"));
					}
				}

				if (rewards.ContainsKey (SummaryRewardPanel.RewardType.TROPHIES)) {
					rewards [SummaryRewardPanel.RewardType.TROPHIES].SetValue (trophies, trophyBonus, string.Empty);
				}
				

				usedSpellsList = GameData.Magic.GetUsedSpells();
				break;
			case GameplayType.Defence:

				PrepareRewardsValues (defenseRewards);
				confirmation = true;

				DefenseConditionalScript.Instance.UnselectSpell ();

				DisplayRewards (DefenseManager.BottlesReward);
				// defenseRewards must contain XP for this lookup not to throw.
				rewards[SummaryRewardPanel.RewardType.XP].SetValue(DefenseManager.XPReward);

				usedSpellsList = GameData.Magic.GetUsedSpells();

				if(DefenseManager.IsValhallaMode){
					levelTxt.gameObject.SetActive(true);
					levelTxt.SetText( Translate.Simple("Level") + ": " + (DefenseManager.RealWave + 1));
				} else {
					ShowHorn();
					playAgainLabel.SetText (Translate.Var ("SummaryWindow.Retry", LimitManager.entryCost ["DEFENSE_W" + (Mathf.Ceil ((int)DefenseManager.CurrentLevel / 8f)).ToString ()].ToString ()));
					playAgainButton.gameObject.SetActive (true);
					if (Enum.IsDefined (typeof(DefenseManager.DEFENSE_LEVEL), (int)DefenseManager.CurrentLevel + 1)) {
						playNextLabel.SetText (Translate.Var ("SummaryWindow.Next", LimitManager.entryCost ["DEFENSE_W" + (Mathf.Ceil (((int)DefenseManager.CurrentLevel + 1) / 8f)).ToString ()].ToString ()));
						playNextButton.gameObject.SetActive (true);
					}
				}
				break;
			case GameplayType.Arena:
				PrepareRewardsValues (arenaRewards);
				// arenaRewards must contain RANKING, ELO and TROPHIES for these lookups not to
				// throw.
				rewards[SummaryRewardPanel.RewardType.RANKING].SetValue(ranking, rankingChange, "#");
				rewards[SummaryRewardPanel.RewardType.ELO].SetValue(elo, eloChange);
				rewards[SummaryRewardPanel.RewardType.TROPHIES].SetValue(trophies);

				backButton.gameObject.SetActive(false);
				
				arenaButtonNext.gameObject.SetActive(true);
				arenaButtonEnd.gameObject.SetActive(true);
				
				arenaButtonNext.GetComponentInChildren<TextBoxWidthScript>().SetText( Translate.Simple("SummaryWindow.Another") );
				arenaButtonEnd.GetComponentInChildren<TextBoxWidthScript>().SetText( Translate.Simple("SummaryWindow.Exit") );
				
				TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK95, 1, 0);
				TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK96, 1, 0);
				TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK97, 1, 0);
				
				if(UnitManager.wasLastBattleWin){
					TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK100, 1, 0);
				}
				break;
			}

			GameObject winningObject = null;
			GameObject winningShadowObject = null;
			GameObject resultBackground = null;

			
			if (UnitManager.wasLastBattleWin){
				// Recovered tributes are logged only when knowledge points were set.
				if(knowledgePoints >= 0){
					AnalyticsManager.LogRecoveredTributes(knowledgePoints);
				}
				
				AnalyticsManager.LogBattleVictory(primary, secondary, trophies, Mathf.Max(knowledgePoints, 0));

				winningObject = Instantiate (Resources.Load<GameObject>("GUI/Prefabs/victory_flags")) as GameObject;
				winningShadowObject = Instantiate (Resources.Load<GameObject>("GUI/Prefabs/victory_shadow_flags")) as GameObject;
				resultBackground = Instantiate(ResourceManager.GetResource("FxPrefabs/SummaryVictoryBgr")) as GameObject;
				GameObject resultTitle = Instantiate(ResourceManager.GetResource("FxPrefabs/SummaryVictoryTitle")) as GameObject;

				resultTitle.transform.parent = transform;
				resultTitle.transform.localPosition = new Vector3(0f, 0f, -0.25f);

				title.gameObject.SetActive(false);

				
			} else {
				AnalyticsManager.LogBattleDefeat(primary, secondary, trophies);

				winningObject = Instantiate (Resources.Load<GameObject>("GUI/Prefabs/defeat_flags")) as GameObject;
				winningShadowObject = Instantiate (Resources.Load<GameObject>("GUI/Prefabs/defeat_shadow_flags")) as GameObject;
				resultBackground = Instantiate(ResourceManager.GetResource("FxPrefabs/SummaryDefeatBgr")) as GameObject;
			}
			
			winningObject.transform.parent = transform;
			// The flags are in front (z -0.7), their shadows behind them (z -0.4), and the
			// background behind everything (z 0.7).
			winningObject.transform.localPosition = new Vector3 (0f, 0.18f, -0.7f);

			winningShadowObject.transform.parent = transform;
			winningShadowObject.transform.localPosition = new Vector3 (0f, 0.03f, -0.4f);
			
			resultBackground.transform.parent = transform;
			resultBackground.transform.localPosition = new Vector3 (0f, 0f, 0.7f);


			// User's skills.
			if (usedSpellsList != null) {
				GameObject spellsGridPrefab = Resources.Load<GameObject> ("GUI/Prefabs/MagicIcon");

				foreach(MagicManager.MAGIC_TYPE spell in usedSpellsList) {
					CrateMagicList(spell, spellsGridPrefab);
				}
			}

			// Dead units.
			GameObject counterPrefab = Resources.Load<GameObject> ("GUI/Prefabs/UnitCounterSummary");

			// Icon spacing comes from the counter prefab's box collider width scaled like the
			// avatars. Spell icons use their own scale but the same spacing. The cast requires the
			// collider to be a BoxCollider2D.
			iconWidth = ((BoxCollider2D)counterPrefab.GetComponent<Collider2D>()).size.x * AVATAR_SCALE;

			// Clone dead heroes from dungeon.
			int numOfUnits = 0;
			Vector3 scale = new Vector3(AVATAR_SCALE, AVATAR_SCALE, 1);
			
			foreach (Hero hero in playerDeadHeroes){
				// Each dead hero gets its own counter with a count of 1.
				UnitCounter clone = CloneCounter(counterPrefab, counterContainer.transform);
				clone.InitializeForSummaryHero(hero, 1, true);
				myHeroIcons.Add(clone);
				clone.gameObject.transform.localScale = scale;
			}
			
			foreach (Unit.UnitType type in Enum.GetValues(typeof(Unit.UnitType))){
				int deadCount = CountDeadUnits(true, type);
				numOfUnits += deadCount;

				if (deadCount > 0) {
					UnitCounter clone = CloneCounter (counterPrefab, counterContainer.transform);
					clone.InitializeForSummary (type, deadCount, true);
					myUnitIcons.Add (clone);
					clone.HideName ();
					clone.gameObject.transform.localScale = scale;
				}
			}

			// The buy panel and the tutorials are never shown during the tutorial.
			confirmation = confirmation && !Tutorial.isTutorial;

			if (confirmation){
				DisplayBuyPanel();
			}

			// Repositon to center if both buttons are visible.
			if (playAgainButton.gameObject.activeSelf && playNextButton.gameObject.activeSelf){
				playAgainButton.transform.localPosition = new Vector3(-2.7f, temp.y, temp.z);
				playNextButton.transform.localPosition = new Vector3(2.7f, temp.y, temp.z);
			}else if (playNextButton.gameObject.activeSelf){
				// With only Play next, a random attack puts Play next on the left and back on the
				// right; other modes reverse this.
				bool specialCaseForRanking = Main.gameplayType == GameplayType.Attack && Main.selectedType == Main.COMBAT_TYPE.RANDOM;
				backButton.transform.localPosition = new Vector3(specialCaseForRanking? 1.5f : -1.5f, temp.y, temp.z);
				playNextButton.transform.localPosition = new Vector3(specialCaseForRanking? -1.5f : 1.5f, temp.y, temp.z);
			}else if(playAgainButton.gameObject.activeSelf){
				backButton.transform.localPosition = new Vector3(1.5f, temp.y, temp.z);
				playAgainButton.transform.localPosition = new Vector3(-1.5f, temp.y, temp.z);
			}

			// Buttons that stayed inactive are skipped by RefreshPlayButton.
			RefreshPlayButton(playNextButton);
			RefreshPlayButton(playAgainButton);
		}
		
		// Set scrolling on bottom stairs.
		SetScroll (scrollManagerXBottom, counterContainer);
		refreshedBottom = false;

		// Music.
		if (SoundManager.Instance.SoundOn) {
			SoundManager.Instance.StopMusic();
			if(UnitManager.wasLastBattleWin){
				SoundManager.Instance.GetComponent<AudioSource>().PlayOneShot(SoundManager.Instance.winBattleMusic);
			}
			else {
				SoundManager.Instance.GetComponent<AudioSource>().PlayOneShot(SoundManager.Instance.lostBattleMusic);
			}
		}

		// Show resurrectiom magic tutorial.
		if (confirmation && !shownRestoreTutorial && TasksManager.ContainsTask(TasksManager.TaskID.TASK83) && TasksManager.GetTaskByID(TasksManager.TaskID.TASK83).status == TasksManager.TaskState.DONE && !buyPanel.magicButton.IsDisabled) {
			SpeechBubble.ShowHelper(null, true, 0.5f);
			SpeechBubble.AddBubble(Translate.Simple ("RestoreMagic.Tutorial"), true, () => {
				ArrowManager.ShowArrow (buyPanel.magicButton.gameObject, ArrowManager.ParentType.ELEMENT, 0f, 0.45f, 0f, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT, ViewType.Normal);
			});
			SpeechBubble.HideHelper(true);
			shownRestoreTutorial = true;

			TutorialManager.SetProgress(TutorialType.RESTORE, 1, true);
		}
		// Heroes' resurrection tutorial.
		else if (confirmation && !shownResHeroesTutorial && !buyPanel.heroButton.IsDisabled) {
			SpeechBubble.ShowHelper (null, false, 0.5f);
			SpeechBubble.AddBubble (Translate.Simple ("ResurrectHeroes.Tutorial"), false, () => {
				ArrowManager.ShowArrow (buyPanel.heroButton.gameObject, ArrowManager.ParentType.ELEMENT, 0f, 0.45f, 0f, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT, ViewType.Normal);
			});
			SpeechBubble.HideHelper (false);
			shownResHeroesTutorial = true;

			TutorialManager.SetProgress(TutorialType.RES_HERO, 1, true);
		}

		itemsPanel.Refresh ();
		rewardsPanel.Refresh ();
	}
	
	#region resurrection hero methods

	/// <summary> Method responsible for clearing the dead heroes list. 
	/// </summary>
	private void RemoveAllHeroesFromDeadList(){
		for(int i = 0; i < myHeroIcons.Count; i++){
			Destroy(myHeroIcons[i].gameObject);
		}
		
		myHeroIcons.Clear();
		playerDeadHeroes.Clear();
		
		SetScroll(scrollManagerXBottom, counterContainer);
		refreshedBottom = false;
	}

	/// <summary> Method responsible for clearing the dead heroes list of summary screen 
	/// after performing Resurrection heroe spell over one of them.
	/// </summary>
	/// <param name="id">the hero id </param>
	public void RemoveHeroFromDeadList(int id){
		for(int i = 0; i < myHeroIcons.Count; i++){
			if(myHeroIcons[i].HeroID == id){				
				Destroy(myHeroIcons[i].gameObject);
				myHeroIcons.RemoveAt(i);
				break;
			}
		}
		
		SetScroll(scrollManagerXBottom, counterContainer);
		refreshedBottom = false;

		// Every hero with this id leaves the dead list, while only the first matching icon is
		// destroyed. The play buttons are then re-evaluated since a revived hero can enable them.
		playerDeadHeroes.RemoveAll((Hero h) => h.Id == id);
		RefreshPlayButton (playNextButton);
		RefreshPlayButton (playAgainButton);
	}
	#endregion
	
	#region auxiliary methods for showing information
	/// <summary>
	/// Sets the wild hunt primary/secondary resource.
	/// </summary>
	/// <param name="bar">Target progress bar.</param>
	/// <param name="guildResTxt">Guild resource text.</param>
	/// <param name="style">Style.</param>
	/// <param name="orgBar">Origin bar.</param>
	/// <param name="resourceAttacker">Resource attacker.</param>
	/// <param name="resourceAttackerMax">Resource attacker max.</param>
	/// <param name="whTotal">Wild Hunt total.</param>
	/// <param name="icon">Guild storage info button.</param>
	private void SetWildHuntBar(ProgressBarWithGainShaderScript bar, CatlikeCoding.TextBox.TextBox guildResTxt, string style, ProgressBarShaderScript orgBar, int resourceAttacker, int resourceAttackerMax, int whTotal, ButtonScript icon){
		// On a win both layers show the combat bar's value. On a loss the main layer drops to the
		// attacker's share, e.g. 300 of 1000 gives 0.3, leaving the gain layer visible above it.
		bar.GainPercent = orgBar.Percent;
		bar.Percent = UnitManager.wasLastBattleWin ? orgBar.Percent : (float)resourceAttacker / (float)resourceAttackerMax;
		
		bar.textBox.GetComponent<TextBoxWidthScript>().SetText(style + orgBar.textBox.GetComponent<TextBoxWidthScript>().Text);

		// Only the part of the Wild Hunt total that exceeds the attacker's free capacity goes to
		// guild storage, and half of it is shown. With total 500, attacker 800 and max 1000 the
		// split is 300 and the text shows 150.
		int guildSplit = whTotal + resourceAttacker - resourceAttackerMax;
		// The text is hidden when nothing overflows. The info button starts inactive on first show
		// and is turned on only when something does.
		if(guildSplit <= 0){
			guildResTxt.gameObject.SetActive(false);
		} else {
			icon.gameObject.SetActive(true);
		}

		guildResTxt.SetText( style + SpecialMath.FormatNumber((int)(guildSplit * 0.5f)));
		guildResTxt.RenderText();
	}
	
	
	/// <summary>
	/// Method responsible for displaying bottles.
	/// </summary>
	/// <param name="rewardsToShow">Bottles to show; nothing is shown when null.</param>
	private void DisplayRewards(Dictionary<Bottle, int> rewardsToShow){
		// Earlier bottles are destroyed before the null check, so a null argument leaves the panel
		// empty.
		itemsPanel.LockRefreshFromEvents = true;
		itemsPanel.transform.parent = rewardsPanel.transform;

		foreach(BottleButtonScript bottleButton in bottlesObjects){
			Destroy(bottleButton.gameObject);
		}

		bottlesObjects.Clear();

		if (rewardsToShow == null) {
			return;
		}
		
		Dictionary<Bottle, int> bottlesDictionary = rewardsToShow;

		GameObject tempPrefab = Resources.Load<GameObject>("GUI/Prefabs/BottleSlot");

		foreach(KeyValuePair<Bottle, int> dictBottle in bottlesDictionary){
			GameObject temp = Instantiate(tempPrefab) as GameObject;
			BottleButtonScript bute = temp.GetComponent<BottleButtonReferenceScript>().childScript;
			bute.parentSlot = temp;

			// Positioning and styling.
			temp.transform.parent = itemsPanel.transform;
			temp.transform.localScale = new Vector3(BOTTLE_SCALE, BOTTLE_SCALE, 1f);
			temp.transform.localPosition = new Vector3(0f, 0f, -0.01f);
			
			// The clip styles and CLIP_Y material cut the bottles at the items panel's edges.
			bute.style = "<clipY>";
			bute.bottleName.style = "clipy";
			bute.SetBottle(dictBottle.Key, dictBottle.Value);
			// Bottles are display-only: disabled and without colliders.
			bute.Disable(Color.white);
			bute.SetColliderEnable(false);
						
			bottlesObjects.Add(bute);

			SpecialMath.SetChildAndParentMaterials(temp, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
		}
	}
	
	
	/// <summary>
	/// Method responsible for showing bought actions panel on screen summary.
	/// </summary>
	private void DisplayBuyPanel(){
		buyPanel.gameObject.SetActive(true);

		buyPanel.Show (false);
	}
	
	
	/// <summary>
	/// Method responsible for setting the cost of spells and heroes.
	/// </summary>
	/// <param name="magicCost">Magic cost.</param>
	/// <param name="heroesCost">Heroes cost.</param>
	public void SetBuyValues(int magicCost, int heroesCost){
		buyPanel.magicCostVal = magicCost;
		buyPanel.heroCostVal = heroesCost;
	}

	/// <summary>
	/// Method responsible for creating magic spells list by first use of prefabs MagicIcon.
	/// </summary>
	/// <param name="mType">Magic spell type.</param>
	/// <param name="srcPref">the source prefab</param>
	private void CrateMagicList(MagicManager.MAGIC_TYPE mType, GameObject srcPref){
		GameObject clone = Instantiate(srcPref) as GameObject;
		
		MagicIconScript mIcon = clone.GetComponent<MagicIconScript>();
		mIcon.MagicType = mType;
		mIcon.transform.parent = counterContainer.transform;
		mIcon.SetScale(SPELL_SCALE);

		mySpellsIcons.Add(clone);
		
		// Position is reset here; Update places the icon along the stairs.
		clone.transform.localPosition = StaticDefinition.Vector3Zero;

		SpecialMath.SetChildMaterials(clone.transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
	}
	
	
	/// <summary>
	/// Calculate size for scrolling manager.
	/// </summary>
	/// <param name="scroll">Target scrolling manager.</param>
	/// <param name="container">Icons container.</param>
	private void SetScroll(ScrollingManagerX scroll, GameObject container){
		float cumulatedWidth = 0;

		int iconCount = myHeroIcons.Count + mySpellsIcons.Count + myUnitIcons.Count;

		// Width is icon widths plus gaps. With an icon width of 0.65, four icons give 2.6 + 0.03 =
		// 2.63. With zero icons the result is negative and is raised to the area width below.
		cumulatedWidth = iconWidth * iconCount + SPACE_BETWEEN_ICONS * (iconCount - 1);

		if(cumulatedWidth < scroll.GetShaderAreaWidth){
			cumulatedWidth = scroll.GetShaderAreaWidth;
		}

		// The left limit lets the last icon reach the visible area. The right limit puts the first
		// icon at the area's left edge, where SetScrollToSoftLimitRight places it.
		scroll.SetSoftScrollLimitLeft = -cumulatedWidth + scroll.GetShaderAreaWidth/2 + iconWidth/2 + scroll.GetShaderAreaX;
		scroll.SetSoftScrollLimitRight = -scroll.GetShaderAreaWidth/2 + iconWidth/2 + scroll.GetShaderAreaX;

		scroll.SetScrollToSoftLimitRight();
	}

	// For scrolls positioning.
	private void Update(){
		// Icons are repositioned only after a scroll change or after a list changed and
		// refreshedBottom was cleared. Their order (spells, heroes, units) must agree with the
		// count in SetScroll.
		if(scrollManagerXBottom.IsScrollChanged || !refreshedBottom){
			// The flag is set before repositioning, so the next frame repeats it only on a new
			// scroll change or list change.
			refreshedBottom = true;

			int pos = 0;

			foreach(GameObject o in mySpellsIcons){
				o.transform.localPosition = new Vector3(scrollManagerXBottom.Scroll + pos * (iconWidth + SPACE_BETWEEN_ICONS), scrollManagerXBottom.GetShaderAreaY, o.transform.localPosition.z);
				pos++;
			}

			foreach(UnitCounter uc in myHeroIcons){
				uc.transform.localPosition = new Vector3(scrollManagerXBottom.Scroll + pos * (iconWidth + SPACE_BETWEEN_ICONS), scrollManagerXBottom.GetShaderAreaY, uc.transform.localPosition.z);
				pos++;
				// Each hero and unit icon's material is given the current clip area so the icon is
				// cut at the stairs' edges while scrolling.
				scrollManagerXBottom.UpdateShaderProperties(uc.miniatureScript.icon.sharedMaterial);
			}

			foreach(UnitCounter uc in myUnitIcons){
				uc.transform.localPosition = new Vector3(scrollManagerXBottom.Scroll + pos * (iconWidth + SPACE_BETWEEN_ICONS), scrollManagerXBottom.GetShaderAreaY, uc.transform.localPosition.z);
				pos++;
				scrollManagerXBottom.UpdateShaderProperties(uc.miniatureScript.icon.sharedMaterial);
			}
		}
	}

	/// <summary>
	/// Clone prefab and returns it with script.
	/// </summary>
	/// <returns>The clone.</returns>
	/// <param name="counter">Counter.</param>
	/// <param name="parent">Parent.</param>
	private UnitCounter CloneCounter(GameObject counter, Transform parent){
		GameObject clone = Instantiate(counter) as GameObject;
		clone.transform.parent = parent;
		clone.transform.localPosition = new Vector3(0f, 0f, 0f);
		
		return clone.GetComponent<UnitCounter>();
	}
	
	
	/// <summary>
	/// Counts the dead units.
	/// </summary>
	/// <returns>The dead units.</returns>
	/// <param name="friendly">If set to <c>true</c> friendlies.</param>
	/// <param name="type">Type.</param>
	public int CountDeadUnits(bool friendly, Unit.UnitType type){
		int result = 0;

		if(friendly) {
			// A null list counts as zero dead units.
			if(playerDeadUnits == null){ return 0; }

			foreach (Unit unit in playerDeadUnits) {
				if(unit.Type == type) { ++result; }
			}

		} else {
			if(enemyDeadUnits == null) { return 0; }
			
			foreach (Unit unit in enemyDeadUnits) {
				if(unit.Type == type) { ++result; }
			}

		}

		return result;
	}
	
	/// <summary>
	/// Counts all player dead units.
	/// </summary>
	/// <returns>The all player dead units.</returns>
	public int CountAllPlayerDeadUnits(){
		if (playerDeadUnits == null) {
			return 0;
		}
		return playerDeadUnits.Count;
	}
	#endregion

	public void ShowHorn() {
				horn.SetActive (true);
				// Stars.
				for (int i = 0; i<3; ++i) {
						// The first starsToSet of the three stars are shown; starsToSet 2 shows
						// stars 0 and 1. The array needs at least three entries.
						stars[i].SetActive(i < starsToSet);
				}
		}
	#endregion
}
