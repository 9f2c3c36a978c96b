/*
 * Shows a guild's uber ranking: a result line and a scrolling list of players sorted by damage,
 * with a summary row at the top. Update polls the shared GuildWindow.UberStatsChanged flag; when
 * it is set and no custom view is shown, it clears the flag, picks the still-fighting, victory or
 * defeat text, and rebuilds the list from GuildWindow's stats. ShowCustom fills the same list from
 * supplied data and sets showingCustom, so Update stops overwriting it until the window closes.
 * RefreshStats destroys and re-creates the rows and recomputes the scroll limits, and Update moves
 * the rows whenever ScrollingManagerY reports a scroll change.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class UberModeSummaryWindow : GenericWindow
{

	/// <summary>
	/// Per-player record built from the stats dictionary only to sort rows by damage.
	/// </summary>
	private struct RankingSortingData
	{
	
		public string nick;
		public float damage;

	}

	/// <summary>
	/// True while ActiveUber is set, UberStart is not negative and UberState is below 100.
	/// </summary>
	public bool isActiveUber;
	public ButtonScript closeMode;
	public GameObject shaderClippingArea;
	public TextBoxWidthScript resultText;
	public TextBoxWidthScript closeModeText;
	
	[HideInInspector]
	public List<UberRankingEntryScript> uberEntries;
	
	
	ScrollingManagerY scrollManagerY;
	/// <summary>
	/// Row height: 0.8 once any row exists, and used with SPACE_BETWEEN_ITEMS for both row
	/// positions and scroll limits.
	/// </summary>
	float anyItemHeight;
	float totalItemHeight;
	/// <summary>
	/// Set on show so that the first RefreshStats after opening can jump to the top scroll limit.
	/// </summary>
	bool openWindow;
	/// <summary>
	/// While true, Update leaves the list and result text alone.
	/// </summary>
	bool showingCustom;
	
	const float SPACE_BETWEEN_ITEMS = 0.4f;
	
	public override void OnWindowManagerStart ()
	{
		// Raising the shared flag makes the first Update rebuild the list.
		GuildWindow.UberStatsChanged = true;

		closeMode.OnClickMethod = () => { GS_Events.RequestEvent(()=>{GS_Events.UberClose();}); };
		uberEntries = new List<UberRankingEntryScript>();
		scrollManagerY = new ScrollingManagerY(shaderClippingArea, gameObject);
		
		closeModeText.SetText(Translate.Simple("GuildDonationDialog.Close", false));
	}

	public override void BeforeWindowIsShown ()
	{
		Title = Translate.Simple("Uber.RankingWindowTitle", false);

		isActiveUber = (GuildWindow.ActiveUber != null && GuildWindow.UberStart >= 0 && GuildWindow.UberState < 100);

		if(!isActiveUber)
		{
			// When no uber is active, the close button is shown only to leaders and officers, and
			// never in custom view.
			closeMode.gameObject.SetActive((GameData.GuildRank == GUILD_RANK.LEADER || GameData.GuildRank == GUILD_RANK.OFFICER) && !showingCustom);
		}

		openWindow = true;
		scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y);
		scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
		scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_Y);

		// Raised again on every show so the next Update rebuilds from current GuildWindow state.
		GuildWindow.UberStatsChanged = true;
	}

	public override void OnWindowClose ()
	{
		// Cleared on close so the next opening shows live stats again.
		showingCustom = false;

		base.OnWindowClose ();
	}

	public void ShowCustom(float customUberState, int customUberCycle, IDictionary<string, object> customUberStats, string customLabel)
	{
		showingCustom = true;
		resultText.SetText(customLabel);
		RefreshStats(customUberState, customUberCycle, customUberStats);
	}
	
	void Update()
	{
		if(!showingCustom && GuildWindow.UberStatsChanged)
		{
			GuildWindow.UberStatsChanged = false;

			isActiveUber = (GuildWindow.ActiveUber != null && GuildWindow.UberStart >= 0 && GuildWindow.UberState < 100);

			// Unlike BeforeWindowIsShown, this check also hides the close button while an uber is
			// still active.
			closeMode.gameObject.SetActive((GameData.GuildRank == GUILD_RANK.LEADER || GameData.GuildRank == GUILD_RANK.OFFICER) && !isActiveUber);

			if(isActiveUber)
			{
				resultText.SetText(Translate.Simple("Uber.StillFightLabel", false).Replace("{0}", "<flatBrown>" + GameData.GuildName + "</>").Replace("{1}", "<silver>" + Translate.Simple("Uber." + GuildWindow.ActiveUber + ".Title", false) + "</>"));
			}
			else if(GuildWindow.UberState >= 100 || GuildWindow.UberCycle > 0)
			{
				resultText.SetText(Translate.Simple("Uber.VictoryLabel", false).Replace("{0}", "<flatBrown>" + GameData.GuildName + "</>").Replace("{1}", "<silver>" + Translate.Simple("Uber." + GuildWindow.ActiveUber + ".Title", false) + "</>"));
			}
			else
			{
				resultText.SetText(Translate.Simple("Uber.DefeatLabel", false).Replace("{0}", "<flatBrown>" + GameData.GuildName + "</>").Replace("{1}", "<silver>" + Translate.Simple("Uber." + GuildWindow.ActiveUber + ".Title", false) + "</>"));
			}
			RefreshStats(GuildWindow.UberState, GuildWindow.UberCycle, GuildWindow.UberStats);
		}

		if(scrollManagerY.IsScrollChanged)
		{
			// Row i sits at Scroll - i * (0.8 + 0.4) - 0.2; at Scroll 0 row 0, the summary, is at
			// -0.2 and row 2 at -2.6.
			for (int i=0 ; i<uberEntries.Count ; i++)
			{
				uberEntries[i].transform.localPosition = new Vector3(uberEntries[i].transform.localPosition.x, 
				                                                              scrollManagerY.Scroll - 
				                                                              i * (anyItemHeight + SPACE_BETWEEN_ITEMS) -
																				  0.2f,
                                                                              uberEntries[i].transform.localPosition.z);
			}
		}
	}

	void RefreshStats(float uberState, int uberCycle, IDictionary<string, object> uberStats)
	{
		// With null stats the current rows and limits are kept.
		if(uberStats != null)
		{
			// The code below updates all the ranking itemm

			foreach (UberRankingEntryScript entry in uberEntries)
			{
				Destroy(entry.gameObject);
			}
			uberEntries.Clear();
			
			List<RankingSortingData> rankingData = new List<RankingSortingData>();
			// Sum of the DMG fractions, shown times 100; DMG values 0.25 and 0.5 give "75.00%".
			float totalDamagePercent = 0f;
			foreach (KeyValuePair<string, object> data in uberStats)
			{
				IDictionary<string, object> dataValue = (IDictionary<string, object>)data.Value;
				RankingSortingData item = new RankingSortingData();
				item.damage = SpecialMath.ToFloat(dataValue["DMG"]);
				totalDamagePercent += item.damage;
				// A null NICK is replaced by a name generated from the player's key.
				if(dataValue["NICK"] == null)
				{
					item.nick = SpecialMath.GenerateAnonymousName(data.Key); 
				}
				else
				{
					item.nick = dataValue["NICK"].ToString();
				}
				rankingData.Add(item);
			}
			
			GameObject rankingEntryResource = Resources.Load<GameObject>("GUI/Prefabs/UberRankingEntry");
			int position = 1;
			int maxPlayers = 0;
			// Ordering by negated damage puts the highest damage first; rank numbers count up from
			// 1 in this order.
			foreach (RankingSortingData item in rankingData.OrderBy((obj) => -obj.damage))
			{
				maxPlayers ++;
				UberRankingEntryScript rankingEntry = (Instantiate(rankingEntryResource) as GameObject).GetComponent<UberRankingEntryScript>();
				rankingEntry.nick.SetText("<clipY>" + item.nick);
				rankingEntry.dmg.SetText("<clipY>" + Translate.Simple("UberRanking.DamageLabel", false) + ": " + (item.damage * 100f).ToString("0.00") + "%");
				rankingEntry.pos.SetText("<clipY>#" + SpecialMath.FormatNumber(position));
				position ++;
				rankingEntry.transform.parent = gameObject.transform;
				rankingEntry.transform.localScale = StaticDefinition.Vector3One;
				// Only z matters here; Update sets the y position once a scroll change is
				// reported.
				rankingEntry.transform.localPosition = new Vector3(0, 0, -0.1f);
				
				uberEntries.Add(rankingEntry);
			}
			
			UberRankingEntryScript summaryEntry = (Instantiate(Resources.Load<GameObject>("GUI/Prefabs/UberRankingSummary")) as GameObject).GetComponent<UberRankingEntryScript>();
			summaryEntry.nick.SetText("<clipY>" + Translate.Simple("UberRanking.Summary", false));
			summaryEntry.dmg.SetText("<clipY>" + Translate.Simple("UberRanking.DamageLabel", false) + ": " + (totalDamagePercent * 100f).ToString("0.00") + "%");
			summaryEntry.pos.SetText("<clipY>" + Translate.Simple("UberRanking.Players", false) + " " + maxPlayers);
			summaryEntry.transform.parent = gameObject.transform;
			summaryEntry.transform.localScale = StaticDefinition.Vector3One;
			summaryEntry.transform.localPosition = new Vector3(0, 0, -0.1f);
			// Inserted at index 0 so the summary is the first row and the ranked players follow
			// it.
			uberEntries.Insert(0, summaryEntry);
			
			
			if(uberEntries.Count > 0)
			{
				anyItemHeight = 0.8f;
				// Every row takes height plus gap; five rows give 5 * 0.8 + 5 * 0.4 = 6.0.
				totalItemHeight = anyItemHeight * uberEntries.Count +
					SPACE_BETWEEN_ITEMS * uberEntries.Count;
			}
			else
			{
				anyItemHeight = 0f;
				totalItemHeight = 0f;
			}
			
			// Content is treated as at least as tall as the clipping area, so short lists do not
			// scroll.
			if(totalItemHeight < scrollManagerY.GetShaderAreaHeight)
			{
				totalItemHeight = scrollManagerY.GetShaderAreaHeight;
			}
			
			// With area height 4, area Y 0 and total 6, the top limit is 2 - 0.4 = 1.6 and the
			// bottom limit 6 - 2 - 0.4 = 3.6.
			scrollManagerY.SetSoftScrollLimitTop = scrollManagerY.GetShaderAreaHeight / 2f -
				anyItemHeight / 2f +
					scrollManagerY.GetShaderAreaY;
			
			scrollManagerY.SetSoftScrollLimitBot = -scrollManagerY.GetShaderAreaHeight / 2f +
				totalItemHeight - 
					anyItemHeight / 2f +
					scrollManagerY.GetShaderAreaY;
			
			// Keeps the bottom limit no lower than the top limit.
			if(scrollManagerY.GetSoftScrollLimitBot < scrollManagerY.GetSoftScrollLimitTop)
			{
				scrollManagerY.SetSoftScrollLimitBot = scrollManagerY.GetSoftScrollLimitTop;
			}
			
			if(openWindow)
			{
				scrollManagerY.SetScrollToSoftLimitTop();
				openWindow = false;
			}
			
			scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y);
			scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
			// Every refresh returns the scroll to the top limit.
			scrollManagerY.SetScrollToSoftLimitTop();
		}
	}

	public void AddEmptyStat(string id, string nick)
	{
		// A placeholder with zero damage and the given nick is added only for unknown IDs; the
		// list is rebuilt from GuildWindow stats in either case.
		if(!GuildWindow.UberStats.ContainsKey(id))
		{
			IDictionary<string, object> emptyStat = new Dictionary<string, object>();
			emptyStat.Add("DMG", 0);
			emptyStat.Add("NICK", nick);
			GuildWindow.UberStats.Add(id, emptyStat);
		}
		RefreshStats(GuildWindow.UberState, GuildWindow.UberCycle, GuildWindow.UberStats);
	}
}
