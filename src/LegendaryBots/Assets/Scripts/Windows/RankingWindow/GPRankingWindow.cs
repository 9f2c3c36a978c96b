/*
 * Shows the guild-points page of the player ranking inside the shared RankingWindow layout.
 * BeforeWindowIsShown either reopens the remembered page or asks for the player's own page. Each
 * request goes through UpdateRankingData, which puts up a loading lock and queues a GS_Events pull
 * that is handed this window. ParseRanking then fills the pooled rows, releases that lock, sets
 * the scroll limits and shows the page arrows, which stay hidden while data loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Casanova.Prelude;
using UniLinq;
using UnityEngine;

public class GPRankingWindow : RankingWindow
{
	public override void BeforeWindowIsShown ()
	{

		Title = Translate.Simple("Ranking.Title") + " <symbols>G</>";
		searchLabel.Text = GlobalController.GetTextTranslate ("Label.Search");

		scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
		scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
		scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y);
		scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_Y);
		scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_Y);
		
		searchInput.Text = string.Empty;
		// The remembered page is reused only when the game started straight into the ranking
		// window; otherwise the saved scroll is dropped so ParseRanking won't restore it.
		if(lastOpenPage != null && Main.openOnStart == WindowType.RANKING){
			OpenRankingPage(lastOpenPage.Value);
		}else{
			lastScroll = null;
			OpenMyRankingPage();
		}
		lastOpenPage =null;
		
		arrowContainer.SetActive(false);

		RankingPanelScript panel = ElementManager.Get<RankingPanelScript> ("RankingPanel");
		panel.Show (true);
		panel.SelectButton (panel.playersGP);



	}

	protected override void UpdateRankingData(int where){
		if (currentLock != null) {
			currentLock.Release();
		}

		currentLock = GlobalLock.Create();
		currentLock.text = '\n' + Translate.Simple ("Loading");
		currentLock.textColor = Color.cyan;
		currentLock.characterSize = 0.12f;
		currentLock.minimalTime = 0.0f;
		currentLock.shieldColor = new Color(0 ,0 ,0 , 0.35f);

		// The search text is read when the queued request runs, not when it is queued.
		GS_Events.RequestEvent(()=>{GS_Events.PullGPRanking(where, searchInput.Text, this);});
	}

	public override void ParseRanking(IEnumerable<object> rawRanking, long serverTime)
	{
		foreach (var e in entries) {
			e.gameObject.SetActive(false);
		}
		
		if (currentLock != null) {
			currentLock.Release();
			currentLock = null;
		}
		
		float? scrollFix = null;
		
		for(int i = 0; i < rawRanking.Count(); i++){
			
			var entry = rawRanking.ElementAt(i) as IDictionary<string, object>;
			
			// Rows are filled by their index in the raw list, so the row of a skipped entry stays
			// hidden and later rows keep their slots.
			if (!entry.ContainsKey("_id") || !entry.ContainsKey("PLAYER_DATA"))
			{
				continue;
			}
			
			var player = entry["PLAYER_DATA"] as IDictionary<string, object>;
			
			if (!player.ContainsKey("GUILD_POINTS"))
			{
				continue;
			}

			var playerObjID = entry["_id"].ToString();
			
			string playerName = null;
			if (player.ContainsKey("NICK") && player["NICK"] != null)
			{
				playerName = player["NICK"].ToString();
			}
			
			int cities = SpecialMath.TryToIntCheckNaN(player,"GUILD_POINTS", 0);

			long shield = 0L;
			if (player.ContainsKey ("SHIELD")) {
				shield = SpecialMath.ToLong (player ["SHIELD"]);

			}

			// A shield counts only while its stored time is after the server time.
			if(shield - serverTime > 0){
				entries[i].IsShielded = true;
			}else{
				entries[i].IsShielded = false;
			}

			if (entry.ContainsKey ("ONLINE")) {
				entries[i].IsOnline = SpecialMath.ToBool (entry["ONLINE"]);
			}else{
				entries[i].IsOnline = false;
			}
			
			int place;
			// A server Place is zero-based, so 0 shows as #1; without it, page 2 at index 3 gives
			// 10*2+3+1 = #24.
			if (entry.ContainsKey ("Place")) {
				place = SpecialMath.ToInt(entry ["Place"],0)+1;
			} else {
				place = 10 * rankingPage + i + 1;
			}
				
			entries[i].placeLabel.Text = "<clipY>#" + SpecialMath.FormatNumber (place);


			if (playerObjID.Equals (GlobalController.Instance.UserID)) {
				// Offset that brings the player's own row near the top of the view: at index 5
				// with a row height of 1 it is (5-1.5)*1 = 3.5.
				scrollFix = (i-1.5f)*rankingEntrySize.Height;
			}

			entries[i].mightLabel.Text = SpecialIcons.GetGuildPointsY(cities);
			
			entries[i].gameObject.SetActive(true);
			entries[i].Init(playerObjID);
			if(playerName != null && playerName.Length > 0){
				entries[i].PlayerName = playerName;
			}else{
				entries[i].PlayerName = RankingWindow.GenerateAnonymousName(playerObjID);
			}

			// The row may now show another player, so its friend button marker is reset and
			// redrawn.
			entries[i].friendButton.lastKnownChange = 0UL;
			entries[i].friendButton.SetMatterialsAndIcon();

		}
		
		RecalculateLimits(rawRanking.Count());
		// Scrolling starts at the top limit, the own-row offset is added and clamped to the soft
		// limits, and a saved scroll, when present, overrides both.
		scrollManagerY.SetScrollToSoftLimitTop();
		
		if (scrollFix != null) {
			scrollManagerY.Scroll = Mathf.Clamp(scrollManagerY.Scroll + scrollFix.Value, scrollManagerY.GetSoftScrollLimitTop, scrollManagerY.GetSoftScrollLimitBot);
		}

		if (lastScroll != null) {
			scrollManagerY.Scroll = lastScroll.Value;
			lastScroll = null;
		}
		
		arrowContainer.SetActive(true);
	}
}
