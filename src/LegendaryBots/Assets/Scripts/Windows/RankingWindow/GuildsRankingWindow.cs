/*
 * Shows a paged list of guilds, ten per page, with a join button on each row. OnWindowManagerStart
 * builds the row pool once and wires the arrows, the can-join toggle and the search button to
 * ShowGuildsRanking. That method clears the rows, updates the arrows and range label, and sends a
 * request through UpdateRankingData, which puts up a loading lock. ParseRanking releases that lock
 * after filling the rows and resetting the scroll limits, and Update moves the rows whenever the
 * scroll value changes. OpenMyRankingPage requests with -1 and the far-right arrow with -2 instead
 * of a row offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Casanova.Prelude;
using UniLinq;
using UnityEngine;

public class GuildsRankingWindow : GenericWindow
{

	/// <summary>
	/// Sets both the rows per page and the size of the row pool that ParseRanking fills by index.
	/// </summary>
	public const int ENTRIES_PER_PAGE = 10;
	public const int MIN_PAGE = 0;
	/// <summary>
	/// Upper clamp for page numbers; the right arrows are disabled only on this page.
	/// </summary>
	public const int MAX_PAGE = 99999;
	
	public ButtonScript leftArrow;
	public ButtonScript rightArrow;
	public ButtonScript leftEndArrow;
	public ButtonScript rightEndArrow;
	public ButtonScript searchButton;
	public TextBoxWidthScript rangeLabel;
	public TextBoxWidthScript joinFilterLabel;
	public TextBoxWidthScript searchLabel;
	public ToggleButtonScript onlyJoin;
	
	public InputFieldScript searchInput;
	
	private GuildRankingEntry[] entries;
	
	private int rankingPage;
	private LockItem currentLock;
	
	private ScrollingManagerY scrollManagerY;
	
	public GameObject shaderClippingArea;
	
	private SizeScript rankingEntrySize;
	
	public float spaceBetweenEntries;
	
	public int CurrentRankingPage{
		get{
			return rankingPage;
		}
	}


	public override void OnWindowManagerStart ()
	{

		joinFilterLabel.Text = GlobalController.GetTextTranslate ("Ranking.Guilds.CanJoin");
		onlyJoin.ManualCreate ();
		
		GameObject entryPrefab = Resources.Load<GameObject>("GUI/Prefabs/GuildRankingEntry");

		PrepareGuildEntries(entryPrefab);

		// Page changes go through ShowGuildsRanking, which clamps the page, so stepping left from
		// page 0 stays on page 0.
		leftArrow.OnClickMethod = ()=>{
			ShowGuildsRanking(rankingPage - 1);
		};
		
		rightArrow.OnClickMethod = ()=>{
			ShowGuildsRanking(rankingPage + 1);
		};

		leftEndArrow.OnClickMethod = ()=>{
			ShowGuildsRanking(0);
		};
		
		// With max set, the page and range label are left as they were and the request uses -2.
		rightEndArrow.OnClickMethod = ()=>{
			ShowGuildsRanking(MAX_PAGE, true);
		};

		// Switching the filter either way restarts at page 0, as does a search.
		onlyJoin.OnToggleOnMethod = ()=>{
			ShowGuildsRanking(0);
		};

		onlyJoin.OnToggleOffMethod = ()=>{
			ShowGuildsRanking(0);
		};

		searchButton.OnClickMethod = ()=>{
			ShowGuildsRanking(0);
		};
		
		// Row height comes from the prefab; RecalculateLimits and Update both need it.
		rankingEntrySize = entryPrefab.GetComponent<SizeScript>();
		
		scrollManagerY = new ScrollingManagerY(shaderClippingArea, this.gameObject);

		// Must follow the creation of scrollManagerY, since each row's material takes its top and
		// bottom shader values.
		SetMaterials ();
	}
	
	/// <summary>
	/// The bottom limit drops by one row pitch for each row missing from a full page. Example with
	/// shader area height 6, area Y 0, row height 1 and no spacing: the top is -10+6-3+0.5-0.2 =
	/// -6.7. Ten rows give a bottom of -2.5. Five rows give -7.5, which is below the top, so the
	/// bottom is raised to -6.7 and there is no room to scroll.
	/// </summary>
	private void RecalculateLimits(int entryCount)
	{
		float height = spaceBetweenEntries + rankingEntrySize.Height;
		
		scrollManagerY.SetSoftScrollLimitTop = (-height*ENTRIES_PER_PAGE + scrollManagerY.GetShaderAreaHeight + spaceBetweenEntries / 2) - scrollManagerY.GetShaderAreaHeight / 2 + rankingEntrySize.Height / 2 + scrollManagerY.GetShaderAreaY - 0.2f;
		scrollManagerY.SetSoftScrollLimitBot = (-scrollManagerY.GetShaderAreaHeight / 2 + rankingEntrySize.Height / 2 + scrollManagerY.GetShaderAreaY - (ENTRIES_PER_PAGE - entryCount)*height);
		
		if (scrollManagerY.GetSoftScrollLimitBot < scrollManagerY.GetSoftScrollLimitTop) {
			scrollManagerY.SetSoftScrollLimitBot = scrollManagerY.GetSoftScrollLimitTop;
		}
	}
	
	/// <summary>
	/// Rows are placed bottom-up from the scroll value: row i sits (9 - i) row pitches above it
	/// plus 0.1, so row 0 is highest. Click permission is copied to every row only when the scroll
	/// manager reports a change.
	/// </summary>
	private void Update()
	{		

		if (scrollManagerY.IsScrollChanged) {
			
			var height = rankingEntrySize.Height + spaceBetweenEntries;
			
			for (int i = 0; i < entries.Length; i++) {
				entries[i].gameObject.transform.localPosition = new Vector3(0f, scrollManagerY.Scroll + height * (entries.Length - i - 1) + 0.1f, 0f);
			}
		}
		
		if (scrollManagerY.IsClickBanChanged) {
			
			for (int i = 0; i < entries.Length; i++) {
				entries[i].SetClickAllowed = scrollManagerY.IsClickAllowed;
			}
		}
	}
	
	/// <summary>
	/// Rows are created once, parented to the window at unit scale and hidden. Their starting
	/// heights, 5 - i - 1.4 for row i, hold until Update first repositions them.
	/// </summary>
	private void PrepareGuildEntries(GameObject srcPrefab)
	{	
		entries = new GuildRankingEntry[ENTRIES_PER_PAGE];
		
		float height = 1f;
		float y = -1.4f;
		
		for(int i = 0; i < ENTRIES_PER_PAGE; i++){

			var entryGO = GameObject.Instantiate(srcPrefab);

			entries[i] = entryGO.GetComponent<GuildRankingEntry>();

			entryGO.transform.parent = this.transform;
			entryGO.transform.localScale = Vector3.one;
			entryGO.transform.localPosition = new Vector3(0f, height*10/2 - height*i + y, 0f);
			
			entries[i].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Clamps the page and enables the left arrows unless on MIN_PAGE and the right ones unless on
	/// MAX_PAGE, with a desaturated material when disabled. It also shows the row range, e.g. page
	/// 3 gives 31-40.
	/// </summary>
	private void OpenRankingPage(int page)
	{	
		rankingPage = Mathf.Clamp(page, MIN_PAGE, MAX_PAGE);

		var material_default = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
		var material_disable = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);

		if (rankingPage != MIN_PAGE) {
			leftArrow.Enable(Color.white);
			leftArrow.gameObject.SetChildAndParentMaterials(material_default);
			leftEndArrow.Enable(Color.white);
			leftEndArrow.gameObject.SetChildAndParentMaterials(material_default);
		} else {
			leftArrow.Disable(Color.white);
			leftArrow.gameObject.SetChildAndParentMaterials(material_disable);
			leftEndArrow.Disable (Color.white);
			leftEndArrow.gameObject.SetChildAndParentMaterials(material_disable);
		}
		
		if (rankingPage != MAX_PAGE) {
			rightArrow.Enable(Color.white);
			rightArrow.gameObject.SetChildAndParentMaterials(material_default);
			rightEndArrow.Enable(Color.white);
			rightEndArrow.gameObject.SetChildAndParentMaterials(material_default);
		} else {
			rightArrow.Disable(Color.white);
			rightArrow.gameObject.SetChildAndParentMaterials(material_disable);
			rightEndArrow.Disable (Color.white);
			rightEndArrow.gameObject.SetChildAndParentMaterials(material_disable);
		}
		
		rangeLabel.Text = SpecialMath.SmartFormat(rankingPage * ENTRIES_PER_PAGE + 1)
			+ "-"
				+ SpecialMath.SmartFormat(rankingPage * ENTRIES_PER_PAGE + ENTRIES_PER_PAGE);
	}
	
	public void ShowGuildsRanking(int page, bool max = false)
	{
		ClearCurrentRanking ();

		if (!max) {
			OpenRankingPage(page);
		}

		// The request offset is the first row index of the page, e.g. 20 for page 2.
		UpdateRankingData(max ? -2 : ENTRIES_PER_PAGE * rankingPage);
	}

	public void Refresh(){
		ShowGuildsRanking (CurrentRankingPage);
	}

	public override void BeforeWindowIsShown(){

		scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
		scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
		scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y);
		scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_Y);
		scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_Y);

		Title = GlobalController.GetTextTranslate ("GuildWindow.Title");
		searchLabel.Text = GlobalController.GetTextTranslate ("Label.Search");
		searchInput.Text = string.Empty;
		ElementManager.Get<RankingPanelScript> ("RankingPanel").Show(true);

		// The can-join filter is shown only to a player without a guild, and it starts switched
		// off.
		onlyJoin.transform.parent.gameObject.SetActive (GameData.GuildID == null);
		onlyJoin.SetToggleOff ();
		OpenMyRankingPage();

	}


	private void SetMaterials(){

		for(int i = 0; i < entries.Length; i++){
			entries[i].SetMaterial(scrollManagerY.GetTopShaderValue, scrollManagerY.GetBotShaderValue);
		}
	}
	
	private void ClearCurrentRanking(){
		foreach (var e in entries) {
			e.gameObject.SetActive(false);
			e.guildID = null;
		}
	}
	
	private void OpenMyRankingPage(){
		
		ClearCurrentRanking();
		
		UpdateRankingData(-1);
	}
	
	private void UpdateRankingData(int where){
		
		// Only one loading lock is kept: an older one is released before a new request replaces
		// it.
		if (currentLock != null) {
			currentLock.Release();
		}
		
		currentLock = GlobalLock.Create();
		currentLock.text = '\n' + Translate.Simple ("Loading");
		currentLock.textColor = Color.cyan;
		currentLock.characterSize = 0.12f;
		currentLock.minimalTime = 0.0f;
		currentLock.shieldColor = new Color(0 ,0 ,0 , 0.35f);
		
		GS_Events.RequestEvent (() => {
			// The toggle state and search text are read when the queued request runs.
			GS_Events.PullGlobalGuildsRanking (where, onlyJoin.IsToggled, this.searchInput.Text, this);
		});
	}
	
	/// <summary>
	/// Updates the arrows and range label for the given page without requesting data.
	/// </summary>
	public void OnOpenMyRankingPage(int page)
	{
		OpenRankingPage(page);
	}

	public override void OnWindowClose ()
	{
		ElementManager.Get<RankingPanelScript> ("RankingPanel").Show(false);
	}
	
	public void ParseRanking(IEnumerable<object> rawRanking)
	{
		foreach (var e in entries) {
			e.gameObject.SetActive(false);
		}
		
		if (currentLock != null) {
			currentLock.Release();
			currentLock = null;
		}
		
		// Join buttons can be active only when a guild hall exists on the map and is finished.
		bool canJoin = false;
		
		Building guildHall = Map.FindFirstBuildingByType (Building.BUILDING_TYPE.GUILDHALL);
		if (guildHall != null && !guildHall.IsUnderConstruction) {
			canJoin = true;
		}

		for (int i = 0; i < rawRanking.Count(); i++) {
			
			var entry = rawRanking.ElementAt(i) as IDictionary<string, object>;
			// The id is a nested object whose $oid field holds the guild id string.
			var entryID = entry["_id"] as IDictionary<string, object>;
			
			entries[i].guildID = entryID ["$oid"].ToString ();;
			entries[i].guildName.Text = "<clipY>" + entry["Name"].ToString();

			entries[i].points.Text = SpecialIcons.GetGuildPointsY(SpecialMath.ToInt(entry["Points"],0));
			
			// A server Place is zero-based; without it, page 1 at index 4 gives #15.
			int place;
			if (entry.ContainsKey ("Place")) {
				place = SpecialMath.ToInt(entry ["Place"],0)+1;
			} else {
				place = ENTRIES_PER_PAGE * rankingPage + i + 1;
			}
			
			entries[i].place.Text = "<clipY>#" + SpecialMath.FormatNumber(place);
			entries[i].members.Text = "<clipY>" + entry["Members"].ToString() +  "/" + entry["Limit"].ToString();
			
			// Recrutation 0 shows the open text and 1 the request text; any other value leaves the
			// label empty.
			int recType = int.Parse(entry["Recrutation"].ToString());
			string recruitment = string.Empty;
			switch (recType) {
			case 0:
				recruitment = GlobalController.GetTextTranslate("GuildWindow.Edit.Recruitment.Open");
				break;
			case 1:
				recruitment = GlobalController.GetTextTranslate("GuildWindow.Edit.Recruitment.Request");
				break;
			}
			
			entries[i].gpLabel.Text = "<brownClipY>"+ Translate.Simple ("Guild.Points");
			entries[i].membersLabel.Text = "<brownClipY>"+ Translate.Simple ("Guild.Members");
			entries[i].recruitLabel.Text = "<brownClipY>"+ Translate.Simple ("GuildWindow.Edit.Recruitment");
			entries[i].mightLabel.Text = "<brownClipY>"+ Translate.Simple ("Hero.Might") + ": ";
			
			entries[i].mightTotal.Text = SpecialIcons.GetMightY(SpecialMath.ToInt(entry["Might"],0));
			
			entries[i].recrutationType.Text = "<clipY>" + recruitment;
			
			entries[i].mightReq.Text = SpecialIcons.GetMightY(SpecialMath.ToInt(entry["Req"],0));
			

			 // A guild passes when it takes no applications or has open recruitment.
			 bool appFilter = !bool.Parse(entry["Applications"].ToString()) || recType == 0;
			
			// The player must also have no guild and at least the required might, and the guild
			// must have a free place. For example, 19/20 members with Req 5000 and might 6000
			// passes, but 20/20 does not. These keys are read without presence checks, so each
			// must be in the entry.
			bool willBeActive = 
				appFilter
					&& canJoin
				&& GameData.GuildID == null
				&& int.Parse(entry["Req"].ToString()) <= GameData.Might
				&& int.Parse(entry["Members"].ToString()) < int.Parse(entry["Limit"].ToString());
			entries[i].ActivateButton(willBeActive);
			
			entries[i].gameObject.SetActive(true);
			entries[i].SetGlow();
		}
		
		RecalculateLimits (rawRanking.Count ());
		scrollManagerY.SetScrollToSoftLimitTop ();
		
		// The filter row's visibility is recomputed once data arrives, and for a player in a guild
		// the toggle is forced off.
		onlyJoin.transform.parent.gameObject.SetActive (GameData.GuildID == null);
		if (GameData.GuildID != null) {
			onlyJoin.SetToggleOff ();
		}
	}
}
