/*
 * Shows the player's might value, tier number and progress toward the next tier, and runs a popup
 * that lists tier rewards. SetMight works out the tier and the might bounds of the current tier
 * from cached tier data, which holds a list of fixed ranks followed by endless ranks that repeat
 * every Period of might. It then starts an eased count-up that Update advances each frame, and in
 * village gameplay a tier change requests a server rank check. MightCheckResponse queues from/to
 * ranks, and Update opens the popup on the rewards view for one queued entry at a time.
 * ListRewards builds reward lists, and BuildPanelContent turns them into prefab icons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using CatlikeCoding.TextBox;

public class MightPanelScript : MonoBehaviour
{
	/// <summary>
	/// Duration of the might counter ease; timeCurr starts at this value on the first SetMight, so
	/// the first value appears at once without counting up.
	/// </summary>
	private const float EASE_TIME = 0.5f;
	private const float IN_DURATION = 0.5f;
	private const float OUT_DURATION = 0.25f;
	
	//Main
	public TextBox mightValue;
	public TextBox rankNumber;
	public SpriteRenderer rankSymbol;
	public ProgressBarShaderScript progressBar;
	public GameObject popup;
	public GameObject popupCategoryRank;
	public GameObject popupCategoryInfo;
	public GameObject popupCategoryRewards;
	public SpriteRenderer shield;
	public GameObject secondShield;
	public ButtonScript closeButton;
	public ButtonScript backButton;
	public ButtonScript openButton;
	public ButtonScript infoButton;
	public TextBoxWidthScript popupTitle;
	public TextBox description;
	public GUIStackPanel rewardsPanel;
	public GUIStackPanel rankPanel;
	public ButtonScript leftButton;
	public ButtonScript rightButton;


	//-----
	public static int LastKnownMightTier = -1;
	//-----
	
	private bool firstCurr = true;
	/// <summary>
	/// Target might the counter eases toward; startCurr is where the current ease began.
	/// </summary>
	private int currentValue;
	private bool easeCurr = false;
	private float timeCurr;
	private int startCurr;
	/// <summary>
	/// Last intermediate eased value, kept so that a SetMight arriving mid-animation restarts from
	/// the number on screen instead of jumping.
	/// </summary>
	private float? tmpCurr;
	/// <summary>
	/// Might bounds of the current tier, used for the progress bar fraction and the default popup
	/// description.
	/// </summary>
	private int nextTierMight;
	private int highiestTierMight;

	/// <summary>
	/// Only changed in village gameplay when the tier differs; -1 makes the first village SetMight
	/// count as a tier change and request a rank check.
	/// </summary>
	private static int lastKnownTier = -1;
	/// <summary>
	/// Page offset in tiers relative to lastKnownTier in the default view; the left and right
	/// buttons step it by one.
	/// </summary>
	private int lastKnownPageOffset;
	private Vector3 defaultPopupPosition;
	private Queue<RankUpData> rankUpQueue = new Queue<RankUpData>();

	private List<GameObject> rewardItems = new List<GameObject>();
	private List<GameObject> rankItems = new List<GameObject>();
	private bool shootFx1 = false;
	private bool shootFx2 = false;
	private bool isPopupOpen;
	public bool serverSync = false;
	/// <summary>
	/// True while waiting for the server rank check, while the popup is open, or while rank-ups are
	/// queued but not yet shown.
	/// </summary>
	public bool ScreenLock { get { return serverSync || isPopupOpen || (rankUpQueue.Count > 0 && !isPopupOpen); } }

	private RankUpData lastRankUpData;

	public static void ResetLastTier() {
		lastKnownTier = -1;
	}
	
	void Start()
	{
		// The design position is captured before hiding; open and close slide the popup between it
		// and y=10.
		defaultPopupPosition = popup.transform.localPosition;

		popup.SetActive(false);
		shield.gameObject.SetActive(false);
		secondShield.SetActive(false);

		openButton.OnClickMethod = () => { OpenPopup(false); };
		closeButton.OnClickMethod = ClosePopup;
		infoButton.OnClickMethod = OpenInfoView;
		backButton.OnClickMethod = () => { OpenDefaultView(0); };
		leftButton.OnClickMethod = () => { OpenDefaultView(lastKnownPageOffset-1); };
		rightButton.OnClickMethod = () => { OpenDefaultView(lastKnownPageOffset+1); };
	}

	/// <summary>
	/// Rank-ups are queued rather than shown at once; Update pops one only when the village window
	/// is loaded and the popup is closed.
	/// </summary>
	public void MightCheckResponse(int rankFrom, int rankTo) {
		rankUpQueue.Enqueue(new RankUpData(rankFrom, rankTo));
	}

	/// <summary>
	/// If the popup is already open, this only switches the view and does not animate again.
	/// </summary>
	private void OpenPopup(bool atRewards) {
		if (isPopupOpen) {
			if (atRewards) { OpenRewardsView(); }
			else { OpenDefaultView(0); }
			return;
		}

		popupTitle.SetText(Translate.WithParams("MightInfo.CurrentLevel", lastKnownTier));

		isPopupOpen = true;
		// Running easings on popup and shield are dropped without finishing, so an in-progress
		// close stops instead of completing over the new open.
		EasingManager.BatchProcessing (EasingManager.NoFinishJustRemove, EasingManager.ListEasingIDAffectingObject(popup));
		EasingManager.BatchProcessing (EasingManager.NoFinishJustRemove, EasingManager.ListEasingIDAffectingObject(shield.gameObject));
		Vector3 targetPos = new Vector3 (defaultPopupPosition.x, 10, defaultPopupPosition.z);

		// The second shield stays active for the whole slide and is turned off by the
		// after-callback.
		secondShield.SetActive(true);
		// Content is built before the slide so it is visible while the popup moves in.
		if (atRewards) { OpenRewardsView(); } else { OpenDefaultView(0); }
		popup.SetActive (true);
		popup.transform.localPosition = targetPos;
		
		shield.gameObject.SetActive (true);
		shield.color = new Color (0, 0, 0, 0);
		openButton.SetColliderEnable(false);
		EasingManager.Add (SpecialMath.EasingQuadOut, new Color (0, 0, 0, 0), new Color (0, 0, 0, 1), .3f, shield);
		ulong endEasingID = EasingManager.Add (SpecialMath.EasingQuadOut, popup, EasingManager.EasingTargetVector3.LOCAL_POSITION, targetPos, defaultPopupPosition, 0.5f);
		EasingManager.AddAfter (endEasingID, popup, () => {
			secondShield.SetActive(false);
			// The scroll area is refreshed only after the popup reaches its resting position.
			if (atRewards) { rewardsPanel.GetComponent<GUIScrollBehaviour>().Refresh(); }
			else { rankPanel.GetComponent<GUIScrollBehaviour>().Refresh(); }
		});
	}

	/// <summary>
	/// isPopupOpen stays true until the slide-out ends, so Update cannot dequeue another rank-up
	/// and the open button stays disabled mid-close.
	/// </summary>
	private void ClosePopup() {
		if (!isPopupOpen) { return; }

		EasingManager.BatchProcessing (EasingManager.NoFinishJustRemove, EasingManager.ListEasingIDAffectingObject(popup));
		EasingManager.BatchProcessing (EasingManager.NoFinishJustRemove, EasingManager.ListEasingIDAffectingObject(shield.gameObject));
		Vector3 targetPos = new Vector3 (defaultPopupPosition.x, 10, defaultPopupPosition.z);

		secondShield.SetActive(true);
		EasingManager.Add (SpecialMath.EasingQuadIn, new Color (0, 0, 0, 1), new Color (0, 0, 0, 0), OUT_DURATION, shield);
		ulong endEasingID = EasingManager.Add (SpecialMath.EasingQuadIn, popup, EasingManager.EasingTargetVector3.LOCAL_POSITION, defaultPopupPosition, targetPos, OUT_DURATION);	
		EasingManager.AddAfter (endEasingID, popup, () => {
			secondShield.SetActive(false);
			popup.SetActive (false);
			shield.gameObject.SetActive (false);
			openButton.SetColliderEnable(true);
			isPopupOpen = false;
		});
	}

	private void OpenInfoView() {
		popupCategoryRank.SetActive(false);
		popupCategoryInfo.SetActive(true);
		popupCategoryRewards.SetActive(false);
		description.SetTextWithRender(Translate.Simple("MightInfo.TitleInfo"));
	}

	/// <summary>
	/// Each page covers exactly one tier. For example, with lastKnownTier 3 and offset 0,
	/// ListRewards(3, 4) lists rank 4, the next tier to reach. Offset 0 uses nextTierMight from
	/// SetMight, and other offsets compute the might for tier lastKnownTier+pageOffset+1.
	/// </summary>
	private void OpenDefaultView(int pageOffset) {
		lastKnownPageOffset = pageOffset;
		popupCategoryRank.SetActive(true);
		popupCategoryInfo.SetActive(false);
		popupCategoryRewards.SetActive(false);
		if (pageOffset == 0) {
			description.SetTextWithRender(Translate.Simple("MightInfo.TitleRank")+'\n'+SpecialIcons.GetMight(nextTierMight));
		} else {
			description.SetTextWithRender(Translate.WithParams("MightInfo.SpecificRank", lastKnownTier+pageOffset+1)+'\n'+SpecialIcons.GetMight(GetMightForSpecificTier(lastKnownTier+pageOffset+1)));
		}
		
		List<RewardData> rewardData = ListRewards(lastKnownTier+pageOffset, lastKnownTier+pageOffset+1, false);
		BuildPanelContent(rankPanel, rankItems, rewardData);

		// Left stops at the page whose base tier is 0 or lower.
		if (lastKnownTier+pageOffset <= 0) {
			leftButton.Disable();
		} else {
			leftButton.Enable();
		}
	}

	/// <summary>
	/// Shows the rank-up stored by Update. Passing true makes ListRewards also grant and log each
	/// reward, so opening this view is what credits a rank-up.
	/// </summary>
	private void OpenRewardsView() {
		popupCategoryRank.SetActive(false);
		popupCategoryInfo.SetActive(false);
		popupCategoryRewards.SetActive(true);
		description.SetTextWithRender(Translate.WithParams("MightInfo.TitleRewards", lastRankUpData.rankFrom, lastRankUpData.rankTo));
		
		List<RewardData> rewardData = ListRewards(lastRankUpData.rankFrom, lastRankUpData.rankTo, true);
		BuildPanelContent(rewardsPanel, rewardItems, rewardData);
	}

	/// <summary>
	/// Tiers are 1-based. A tier within the fixed list reads Ranks[tier-1].Might; past the list,
	/// Period is added once per extra tier. Example: 10 fixed ranks, last might 5000, period 1000,
	/// tier 12 gives 5000+2*1000=7000.
	/// </summary>
	private int GetMightForSpecificTier(int currTier) {
		IDictionary<string, object> CachedTierData = CacheManager.ReadMisc (MiscCache.MIGHT_TIER);
		IEnumerable<object> fixedRanks = CachedTierData["Ranks"] as List<object>;
		int fixedRankCount = fixedRanks.Count();
		
		if (fixedRankCount < currTier) {
			int lastMight = SpecialMath.ToInt(((IDictionary<string, object>)fixedRanks.Last())["Might"]);
			IDictionary<string, object> endlessRanks = (IDictionary<string, object>)CachedTierData["EndlessRanks"];
			int period = SpecialMath.ToInt(endlessRanks["Period"]);
			int rankUpCount = currTier - fixedRankCount;
			return lastMight + ((period) * rankUpCount); 
		} else {
			return SpecialMath.ToInt(((IDictionary<string, object>)fixedRanks.ElementAt(currTier-1))["Might"]);
		}
	}

	/// <summary>
	/// Returns the index of the first fixed rank whose Might exceeds might, at least 1. Past all
	/// fixed ranks, it adds whole periods above the last one. Example: Mights [0,100,250], might
	/// 150 gives 2; might 420 with period 100 gives 3+(170/100)=4.
	/// </summary>
	public static int GetMightTier(int might) {
		IDictionary<string, object> CachedTierData = CacheManager.ReadMisc (MiscCache.MIGHT_TIER);
		IEnumerable<object> fixedRanks = CachedTierData["Ranks"] as List<object>;
		int fixedRankCount = fixedRanks.Count();

		for (int i = 0; i < fixedRankCount; i++) {
			int currMight = SpecialMath.ToInt(((IDictionary<string, object>)fixedRanks.ElementAt(i))["Might"]);
			if (currMight > might) {
				return Mathf.Max(1, i);
			}
		}

		int lastMight = SpecialMath.ToInt(((IDictionary<string, object>)fixedRanks.Last())["Might"]);
		IDictionary<string, object> endlessRanks = (IDictionary<string, object>)CachedTierData["EndlessRanks"];
		int period = SpecialMath.ToInt(endlessRanks["Period"]);

		int restMight = might - lastMight;
		return fixedRankCount + (restMight / period);
	}
	
	/// <summary>
	/// The tier comes from maxMight, the highest might reached, while the displayed and animated
	/// value comes from might.
	/// </summary>
	public void SetMight(int might, int maxMight)
	{
		IDictionary<string, object> CachedTierData = CacheManager.ReadMisc(MiscCache.MIGHT_TIER);

		//Determine Rank
		IEnumerable<object> fixedRanks = CachedTierData["Ranks"] as List<object>;
		int currTier = 0; 
		highiestTierMight = 0;
		bool addExtendedRanks = true;
		nextTierMight = 0;
		// Counts fixed ranks whose Might is reached; the first one not reached becomes the next
		// tier's might and stops the loop.
		foreach (IDictionary<string, object> curr in fixedRanks) {
			int currMight = SpecialMath.ToInt(curr["Might"], 0);
			if (maxMight >= currMight) {
				currTier++;
				highiestTierMight = currMight;
			} else {
				addExtendedRanks = false;
				nextTierMight = currMight;
				break;
			}
		}

		// Reached only when every fixed rank is reached. Example: last fixed 5000 at tier 10,
		// period 1000, maxMight 7400 gives 2 extra tiers, so tier 12, bounds 7000 and 8000.
		if (addExtendedRanks)
		{
			IDictionary<string, object> endlessRanks = (IDictionary<string, object>)CachedTierData["EndlessRanks"];
			int period = SpecialMath.ToInt(endlessRanks["Period"]);
			int rankUpCount = Mathf.FloorToInt((maxMight - highiestTierMight) / period);
			currTier += rankUpCount;
			highiestTierMight = highiestTierMight + (period) * rankUpCount;
			nextTierMight = highiestTierMight + (period);
		}


		//Animate Value
		easeCurr = true;
		// A value left from an unfinished ease becomes the new start point.
		if (tmpCurr.HasValue) {
			startCurr = (int)tmpCurr.Value;
		} else {
			startCurr = currentValue;
		}

		timeCurr = (firstCurr ? EASE_TIME : 0);
		firstCurr = false;

		// Gain fx fires only when there was a previous non-zero value and might rose, so the
		// initial load does not play it.
		if (currentValue != 0) {
			if (might > currentValue) {
				shootFx1 = true;
			}
		}

		currentValue = might;

		//Rank
		LastKnownMightTier = currTier;
		rankNumber.SetText(currTier.ToString());
		rankNumber.RenderText();

		if (Main.gameplayType == GameplayType.Village)
		{
			// A tier change turns a pending gain fx into the level-up fx, resets the bar and sets
			// serverSync, which holds ScreenLock true.
			if (lastKnownTier != currTier) {
				if (shootFx1) {
					shootFx1 = false;
					shootFx2 = true;
				}
				progressBar.Percent = 0;
				lastKnownTier = currTier;
				serverSync = true;
				GS_Events.RequestEvent(GS_Events.CheckMightRank);
			}
		}
	}

	/// <summary>
	/// Appends display entries in the order FixedReward, BottleReward, Knowledge, Runes, Trophies
	/// for the keys present. With addLocally set, it also applies each reward to game data and logs
	/// analytics; resource amounts of 0 or less are skipped entirely.
	/// </summary>
	void AddRewardToList(List<RewardData> rewardData, IDictionary<string, object> tierData, bool addLocally, int rank) {
		int? extraKnowledge = null, extraTrophies = null, extraPremium = null;

		if (tierData.ContainsKey("FixedReward"))
		{
			foreach (string currReward in (List<object>)tierData["FixedReward"])
			{
				// Fixed rewards are not items; BuildPanelContent loads a prefab named after type
				// and sets this translated text on it.
				rewardData.Add(new RewardData() { type = currReward, amount = 1, isItem = false, setText = "<nearX>" + Translate.Simple("MightInfo." + currReward) });
				if (addLocally) { AnalyticsManager.LogMightLevelItem(rank, "FIXED_" + currReward, 1); }
			}
		}
		
		if (tierData.ContainsKey("BottleReward"))
		{
			foreach (KeyValuePair<string, object> currReward in (IDictionary<string, object>)tierData["BottleReward"])
			{
				RewardData currReward2 = new RewardData() { type = currReward.Key, amount = SpecialMath.ToInt(currReward.Value), isItem = true };
				rewardData.Add(currReward2);
				if (addLocally) {
					Bottle addBottle = BottleManager.ParseBottle(currReward2.type);
					BottleManager.GameSparks.Add(addBottle, currReward2.amount);
					AnalyticsManager.LogMightLevelItem(rank, addBottle.ToString(), currReward2.amount);
				}
			}
		}

		if (tierData.ContainsKey("Knowledge"))
		{
			int amount = SpecialMath.ToInt(tierData["Knowledge"]);
			if (amount > 0)
			{
				rewardData.Add(new RewardData() { type = "RESOURCE", amount = amount, isItem = true, resourceType = SpecialOfferReward_Resource.en_ResourcesTypes.Knowledge });
				if (addLocally) { GameData.AddToExperiencePool(amount); extraKnowledge = amount; }
			}
		}

		if (tierData.ContainsKey("Runes"))
		{
			int amount = SpecialMath.ToInt(tierData["Runes"]);
			if (amount > 0)
			{
				// Runes are granted and shown as the Premium resource.
				rewardData.Add(new RewardData() { type = "RESOURCE", amount = amount, isItem = true, resourceType = SpecialOfferReward_Resource.en_ResourcesTypes.Premium });
				if (addLocally) { GameData.AddPremium(amount); extraPremium = amount; }
			}
		}

		if (tierData.ContainsKey("Trophies"))
		{
			int amount = SpecialMath.ToInt(tierData["Trophies"]);
			if (amount > 0)
			{
				rewardData.Add(new RewardData() { type = "RESOURCE", amount = amount, isItem = true, resourceType = SpecialOfferReward_Resource.en_ResourcesTypes.Trophies });
				if (addLocally) { GameData.AddTrophies(amount); extraTrophies = amount; }
			}
		}

		// One level log per tier, with null for resources this tier did not grant.
		if (addLocally) { AnalyticsManager.LogMightLevel(rank, extraKnowledge, extraTrophies, extraPremium); }
	}

	struct RankUpData {
		public int rankFrom;
		public int rankTo;
		public RankUpData(int rankFrom, int rankTo) {
			this.rankFrom = rankFrom;
			this.rankTo = rankTo;
		}
	}

	/// <summary>
	/// BuildPanelContent treats item entries whose resourceType is Unknown as bottles parsed from
	/// type; fixed rewards use setText instead.
	/// </summary>
	class RewardData {
		public string type;
		public int amount;
		public bool isItem;
		public string setText;
		public SpecialOfferReward_Resource.en_ResourcesTypes resourceType;
		
		public override string ToString ()
		{
			return "{ type: "+type+", amount: "+amount+", isItem: "+isItem+" }";
		}
	}

	/// <summary>
	/// Lists ranks by 0-based index in the half-open range [fromRank, toRank); the rank number
	/// passed on is index+1. Fixed ranks come first, then endless ranks for indices past the fixed
	/// list.
	/// </summary>
	List<RewardData> ListRewards(int fromRank, int toRank, bool addLocally) {
		List<RewardData> result = new List<RewardData>();
		
		IDictionary<string, object> CachedTierData = CacheManager.ReadMisc(MiscCache.MIGHT_TIER);
		List<object> fixedRanks = CachedTierData["Ranks"] as List<object>;
		for (int i = fromRank; i < Mathf.Min(toRank, fixedRanks.Count); i++)
		{
			IDictionary<string, object> currTierData = (IDictionary<string, object>)fixedRanks[i];
			AddRewardToList(result, currTierData, addLocally, i+1);
		}

		if (toRank > fixedRanks.Count) {
			int realFromRank = Mathf.Max(fromRank, fixedRanks.Count);
			IDictionary<string, object> infinitePanel = (IDictionary<string, object>)CachedTierData["EndlessRanks"];


			List<object> infiniteRanks = infinitePanel["Cycle"] as List<object>;
			List<object> infiniteAdditional = infinitePanel["Additional"] as List<object>;
			int infiniteCount = infiniteRanks.Count;
			int period = SpecialMath.ToInt(infinitePanel["Period"]);

			// Starts one slot before the cycle position so the increment below lands on it.
			// Example: 10 fixed, cycle length 3, realFromRank 10 gives -1, then Cycle[0] for rank
			// 11; realFromRank 11 gives 0, then Cycle[1] for rank 12.
			int offset = (realFromRank - fixedRanks.Count) % infiniteCount - 1;

			int mightFromLastFix = SpecialMath.ToInt(((IDictionary<string, object>)fixedRanks[fixedRanks.Count-1])["Might"]);
			// Might of tier realFromRank; the increment at the top of the loop makes it match the
			// rank being added, realFromRank+1.
			int mightListed = mightFromLastFix + ((realFromRank - fixedRanks.Count) * period );
			
			while (realFromRank < toRank)
			{
				mightListed += period;
				
				// Additional rewards match by exact might, only the first match is used, and they
				// are only displayed, never granted through addLocally.
				foreach (IDictionary<string, object> potentialAdditional in infiniteAdditional) {
					if (SpecialMath.ToInt(potentialAdditional["Might"]) == mightListed) {
						foreach (string currReward in (List<object>)potentialAdditional["FixedReward"])
						{
							result.Add(new RewardData() { type = currReward, amount = 1, isItem = false, setText = "<nearX>" + Translate.Simple("MightInfo." + currReward) });
						}
						break;
					}
				}
				
				offset = (offset+1) % infiniteCount;
				IDictionary<string, object> currTierData = (IDictionary<string, object>)infiniteRanks[offset];
				realFromRank++;
				AddRewardToList(result, currTierData, addLocally, realFromRank);
			}
		}

		return result;
	}

	private void BuildPanelContent(GUIStackPanel targetPanel, List<GameObject> targetList, List<RewardData> rewardData)
	{
		// Refreshes from events are held off while children are destroyed and added, then one
		// explicit Refresh runs at the end.
		targetPanel.LockRefreshFromEvents = true;
		foreach (GameObject currItem in targetList)
		{
			Destroy(currItem);
		}
		targetList.Clear();
		
		foreach (RewardData currReward in rewardData)
		{
			GameObject newIcon;
			if (currReward.isItem) {
				string overrideName = null;
				Bottle? bType = null;
				// An Unknown resource type means the entry is a bottle; hero card bottles get the
				// named prefab with a shared label.
				if (currReward.resourceType == SpecialOfferReward_Resource.en_ResourcesTypes.Unknown) {
					bType = BottleManager.ParseBottle(currReward.type);
					//Special case for hero cards
					if (bType != null) {
						switch (bType.Value) {
						case Bottle.HERO_COMMON: 
						case Bottle.HERO_RARE: 
						case Bottle.HERO_EPIC: 
						case Bottle.HERO_LEGEND: overrideName = Translate.Simple("MightInfo.Name.HeroCard"); break;
						}
					}
				}

				newIcon = (GameObject)Instantiate(ResourceManager.Load(overrideName == null ? "GUI/Prefabs/MightReward/ITEM" : "GUI/Prefabs/MightReward/NAMED_ITEM"));

				if (overrideName != null) {
					TextBox label = newIcon.GetComponent<TextBoxReference>().textbox;
					label.SetTextWithRender("<nearX>"+overrideName);
				}

				// The bottle or resource slot sits inside the icon, slightly in front on z and
				// scaled 1.6.
				GameObject newReward = (GameObject)Instantiate(ResourceManager.Load("GUI/Prefabs/BindableBottleSlot"));
				newReward.transform.parent = newIcon.transform;
				newReward.transform.localPosition = new Vector3(0, 0, -0.01f);
				newReward.transform.localScale = new Vector3(1.6f, 1.6f, 1f);
				SpecialOfferRewardSlot newReward2 = newReward.GetComponent<SpecialOfferRewardSlot>();
				if (currReward.resourceType == SpecialOfferReward_Resource.en_ResourcesTypes.Unknown) {
					newReward2.SetBinding(new SpecialOfferReward_Bottle() { Type = bType.Value, Count = currReward.amount, ClipType = en_ClipTypes.Horizontal, DisplayBackground = false }); 
				} else {
					newReward2.SetBinding(new SpecialOfferReward_Resource() { Type = currReward.resourceType, Count = currReward.amount, ClipType = en_ClipTypes.Horizontal, DisplayBackground = false }); 
				}
			} else {
				newIcon = (GameObject)Instantiate(ResourceManager.Load("GUI/Prefabs/MightReward/" + currReward.type));
				TextBox label = newIcon.GetComponent<TextBoxReference>().textbox;
				label.SetText(currReward.setText);
				label.RenderText();
			}
			newIcon.transform.parent = targetPanel.transform;
			newIcon.transform.localPosition = StaticDefinition.Vector3Zero;
			targetList.Add(newIcon);
		}

		targetPanel.LockRefreshFromEvents = false;
		targetPanel.Refresh();
	}
	
	void Update()
	{
		// Nothing runs, including the counter ease, outside the loaded village window.
		if (WindowManager.CurrentWindow != WindowType.VILLAGE || !WindowManager.IsLoadingFinished) { return; }
		
		// Only one rank-up is dequeued per closed-popup frame; the next waits until ClosePopup
		// finishes.
		if (rankUpQueue.Count > 0 && !isPopupOpen) {
			lastRankUpData = rankUpQueue.Dequeue();
			OpenPopup(true);
		}

		if (shootFx1) {
			GameObject addedFx = (GameObject)Instantiate(ResourceManager.GetResource("FxPrefabs/MightGain"));
			addedFx.transform.parent = rankSymbol.transform;
			addedFx.transform.localPosition = StaticDefinition.Vector3Zero;
			shootFx1 = false;
		}
		if (shootFx2) {
			GameObject addedFx = (GameObject)Instantiate(ResourceManager.GetResource("FxPrefabs/MightLevelUp"));
			addedFx.transform.parent = rankSymbol.transform;
			addedFx.transform.localPosition = StaticDefinition.Vector3Zero;
			shootFx2 = false;
			SoundManager.PlaySound(SoundName.MIGHT_LEVEL);
		}

		float newCurr = currentValue;
		if (easeCurr)
		{
			float differenceCurr = currentValue - startCurr;
			if (differenceCurr < 0) { timeCurr = EASE_TIME; } //hack to remove ease because of reset stats
			// Returns true when the ease has finished, which clears tmpCurr so the next SetMight
			// starts from currentValue.
			if (SpecialMath.UpdateEasing(SpecialMath.EasingQuadOut, out newCurr, ref timeCurr, startCurr, differenceCurr, EASE_TIME))
			{
				easeCurr = false;
				tmpCurr = null;
			}
			else
			{
				tmpCurr = newCurr;
			}
			// Fraction within the current tier. Example: bounds 7000 and 8000 with newCurr 7400
			// give 0.4.
			progressBar.Percent = Mathf.Clamp01((newCurr - highiestTierMight) / (nextTierMight - highiestTierMight));
			mightValue.SetText(SpecialIcons.GetMight((int)newCurr));
			mightValue.RenderText();
		}
	}

	public void ShowGainFx() {
		shootFx1 = true;
	}
}
