/*
 * Window for choosing up to seven Valhalla defenders. Before it is shown, it builds seven
 * fixed-position slots filled from GameData.ValhallaHeroesIDs and a scrollable list of available
 * heroes, and it hides from the list every hero type that is already placed. Clicking a slot and a
 * listed hero, in either order, places that hero; each change is written to GameData and sent as a
 * ValhallaSetHeroes event through GSCreateEntry. The start button requires at least one stored
 * defender, then charges energy or premium depending on the "VH" multiplier. OnWindowManagerStart
 * creates the lists that the other methods fill, and OnWindowClose destroys every slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ValhallaWindowScript : GenericWindow
{
	public const int VALHALLA_PREMIUM_COST = 50;
	public const int VALHALLA_HEROES = 7;

	public ButtonScript autoButton;
	public ButtonScript clearButton;
	public ButtonScript startButton;
	public TextBoxWidthScript startLabel;

	List<HeroDataSlot> availableHeroes;
	List<HeroDataSlot> selectedHeroes;

	public GUIWrapPanel wrapPanel;
	public GUIScrollBehaviour availableScrollBehaviour;
	public Transform selectedAvatarsPos;
	
	Vector3 avHeroSlotScale = new Vector3(0.9f, 0.9f, 1.0f);
	Vector3 selHeroSlotScale = new Vector3(0.9f, 0.9f, 1.0f);

	/// <summary>
	/// Slot in the seven-slot formation that is currently picked; it waits for a hero chosen from
	/// the list.
	/// </summary>
	HeroDataSlot selectedSlot;
	/// <summary>
	/// Hero picked in the list while no slot was picked; it waits for a slot click to be placed.
	/// </summary>
	HeroDataSlot selectedAvailableHero;

	public override void OnWindowManagerStart ()
	{
		autoButton.OnClickMethod	= OnClickAuto;
		clearButton.OnClickMethod	= OnClickClear;
		
		availableHeroes = new List<HeroDataSlot>();
		selectedHeroes = new List<HeroDataSlot>();
	}

	public override void OnGameLoadCompleted ()
	{
		string reqPremiumMessage = null;
		int costVal = 0;

		// The multiplier drives both cost and label. For example, 1 or 2 costs the Valhalla energy
		// entry cost times the multiplier. 3 costs 50 premium and shows "(2/6)". 6 costs 200
		// premium and shows "(5/6)". 7 or more shows the maximum and disables start.
		int hcMult = GameData.miscData["VH"].ToInt(0);
		if(hcMult <= 2)
			reqPremiumMessage = SpecialIcons.GetEnergy(LimitManager.entryCost["VALHALLA"] * hcMult);
		else
		{
			costVal = (hcMult - 2) * ValhallaWindowScript.VALHALLA_PREMIUM_COST;
			reqPremiumMessage = SpecialIcons.GetPremium( costVal );
		}

		if(hcMult <= 6)
			startLabel.SetText( Translate.Var("ValhallaWindow.Start", reqPremiumMessage) + "- (" + (hcMult - 1) + "/6)");
		else
		{
			startLabel.SetText(Translate.Simple("ShortMax") + " - (6/6)");
			startButton.Disable();
			SpecialMath.SetChildAndParentMaterials(startButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
		}
		
		// The handler captures hcMult and costVal as read at game load, and it checks the stored
		// ValhallaHeroesIDs, not the slots on screen.
		startButton.OnClickMethod = delegate() {
			bool heroesSetForDefense = false;
			for(int i = 0; i < GameData.ValhallaHeroesIDs.Length; i++)
			{
				if(GameData.ValhallaHeroesIDs[i] != null)
				{
					heroesSetForDefense = true;
					break;
				}
			}
			if(heroesSetForDefense)
			{
				if(hcMult > 2)
				{
					if(GameData.Premium >= costVal)
					{
						DialogWindow.AddMessage(Translate.Simple("ValhallaWindow.PayTitle"),
						                        Translate.WithParams("ValhallaWindow.PayBody", SpecialIcons.GetPremium(costVal)),
						                        delegate()
						                        {
							AnalyticsManager.LogValhallaBuyEntry(costVal);
							DefenseManager.RunDefenseMode(DefenseManager.DEFENSE_LEVEL.DEFENSE_10001);
						}, true);
					}
					else
					{
						// After premium is bought, the window is reopened and this same handler
						// runs again, which rechecks the balance before charging.
						DialogWindow.UsePremiumBuyDialog(costVal, delegate() {
							WindowManager.OpenWindow(WindowType.VALHALLA);
							startButton.OnClickMethod.Invoke();
						});
					}
				}
				else if(LimitManager.GetEntries() >= LimitManager.entryCost["VALHALLA"] * hcMult)
					DefenseManager.RunDefenseMode(DefenseManager.DEFENSE_LEVEL.DEFENSE_10001);
				else
				{
					SpeechBubble.ShowHelper(null, false, 0.5f);
					SpeechBubble.AddBubble(Translate.Simple("Limit.NoEnergy"), false);
					SpeechBubble.HideHelper();
				}
			}
			else
			{
				DialogWindow.AddMessage(Translate.Simple("ValhallaWindow.NoHeroes.Title"),
				                        Translate.Simple("ValhallaWindow.NoHeroes.Body"));
			}
		};
	}
	public override void BeforeWindowIsShown ()
	{
		Title = Translate.Simple("Defense.Hardcore.Name");
		ManagedAtlas.LoadAtlas(ManagedAtlas.AtlasName.HeroIcons);
		EntryLimiter.Show("DEFENSE");
		GameObject source = ResourceManager.Load("GUI/Prefabs/HeroDataSlot");
		PrepareSelectedHeroes(source);
		PrepareAvailableHeroes(source);
	}
	private Vector3 GetSelectedPosition(int id)
	{
		switch (id)
		{
			// Slot 0 is in the centre, 1 to 4 are the corners at (±1.3, ±2.0), and 5 and 6 are
			// left and right at ±2.5. Any other id falls back to the centre.
			case 0:		default :	return new Vector3(0, 0, 0);
			case 1:					return new Vector3(-1.3f, -2.0f, 0.0f);
			case 2:					return new Vector3(1.3f, -2.0f, 0.0f);
			case 3:					return new Vector3(-1.3f, 2.0f, 0.0f);
			case 4:					return new Vector3(1.3f, 2.0f, 0.0f);
			case 5:					return new Vector3(-2.5f, 0.0f, 0.0f);
			case 6:					return new Vector3(2.5f, 0.0f, 0.0f);
		}
	}
	private void PrepareSelectedHeroes(GameObject sourcePrefab)
	{
		for(int i = 0; i < ValhallaWindowScript.VALHALLA_HEROES; i++)
		{
			HeroDataSlot hdslot = (Instantiate(sourcePrefab) as GameObject).GetComponent<HeroDataSlot>();
			int? id = GameData.ValhallaHeroesIDs[i];
			// A stored id that is missing from DictionaryOfHeroes leaves the slot empty instead of
			// throwing.
			SetHeroOnHeroDataSlot(hdslot, (id != null && HeroManager.DictionaryOfHeroes.ContainsKey((int)id) ? HeroManager.DictionaryOfHeroes[(int)id] : null), selectedAvatarsPos, false, selHeroSlotScale);
			hdslot.transform.localPosition = GetSelectedPosition(i);
			hdslot.UniqueID = i;
			
			// Clicking the picked slot again takes its hero back to the list and saves, and the
			// slot stays picked with the empty-slot glow. If that slot is already empty, the click
			// only unpicks it. Clicking another slot picks it, and a hero already picked in the
			// list is placed there at once.
			hdslot.button.OnClickMethod = delegate() {
				if(selectedSlot != null)
					GlowScript.DeleteGlow(selectedSlot.frameIcon.gameObject);
				if(selectedSlot == hdslot)
				{
					if(selectedSlot.Hero != null)
					{
						GlowScript.CreateGlow(selectedSlot.frameIcon.gameObject, GlowScript.GLOW_TYPE.MINIATURE);
						ShowHeroInAvailable(selectedSlot.Hero.Id);
						hdslot.SetHero(null);
						hdslot.button.Enable();
						wrapPanel.Refresh();
						GSSaveSingle(hdslot.UniqueID);
					}
					else
						selectedSlot = null;
				}
				else
				{
					selectedSlot = hdslot;
					if(selectedAvailableHero != null)
					{
						GlowScript.DeleteGlow(selectedAvailableHero.frameIcon.gameObject);
						// The new hero's type is hidden before the replaced hero's type is shown.
						// If both share a type, it therefore ends up visible.
						ShowHeroInAvailable(selectedAvailableHero.Hero.Id, false);
						if(selectedSlot.Hero != null)
							ShowHeroInAvailable(selectedSlot.Hero.Id, true);
						hdslot.SetHero(selectedAvailableHero.Hero);
						selectedAvailableHero = null;
						wrapPanel.Refresh();
						GSSaveSingle(hdslot.UniqueID);
					}
					if(selectedSlot.Hero == null)
						GlowScript.CreateGlow(selectedSlot.frameIcon.gameObject, GlowScript.GLOW_TYPE.MINIATURE);
					else
						GlowScript.CreateGlow(selectedSlot.frameIcon.gameObject, GlowScript.GLOW_TYPE.COLLECTABLES_MINIATURE);
				}
			};
			
			selectedHeroes.Add(hdslot);
		}
	}
	private void PrepareAvailableHeroes(GameObject sourcePrefab)
	{
		wrapPanel.LockRefreshFromEvents = true;
		// Ordered by SortingValue; heroes with a negative Id are left out of the list.
		foreach(var kv in HeroManager.DictionaryOfHeroes.OrderBy( h => h.Value.SortingValue ))
		{
			if(kv.Value.Id < 0)
				continue;
			HeroDataSlot hdslot = (Instantiate(sourcePrefab) as GameObject).GetComponent<HeroDataSlot>();
			SetHeroOnHeroDataSlot(hdslot, kv.Value, wrapPanel.transform, true, avHeroSlotScale);
			hdslot.button.OnClickMethod = delegate() {
				if(selectedAvailableHero != null) // jeżeli wcześniej wybrany hero jest
					GlowScript.DeleteGlow(selectedAvailableHero.frameIcon.gameObject); // usunięcie świecenia wybranego przy nacisnięciu na następny
				if(selectedSlot != null) // wybrany jest slot
				{
					GlowScript.DeleteGlow(selectedSlot.frameIcon.gameObject);
					GlowScript.CreateGlow(selectedSlot.frameIcon.gameObject, GlowScript.GLOW_TYPE.COLLECTABLES_MINIATURE);
					ShowHeroInAvailable(hdslot.Hero.Id, false);
					if(selectedSlot.Hero != null)
						ShowHeroInAvailable(selectedSlot.Hero.Id, true);
					selectedSlot.SetHero(hdslot.Hero);
					wrapPanel.Refresh();
					GSSaveSingle(selectedSlot.UniqueID);
				}
				else if(selectedAvailableHero != null && selectedAvailableHero == hdslot)
					selectedAvailableHero = null;
				else
				{
					selectedAvailableHero = hdslot;
					GlowScript.CreateGlow(selectedAvailableHero.frameIcon.gameObject, GlowScript.GLOW_TYPE.COLLECTABLES_MINIATURE, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
				}
			};
			
			availableHeroes.Add(hdslot);
		}
		// Hides the types of heroes already stored for Valhalla, so the list offers only types not
		// yet placed.
		foreach(HeroDataSlot hds in availableHeroes)
		{
			for(int i = 0; i < GameData.ValhallaHeroesIDs.Length; i++)
				if(GameData.ValhallaHeroesIDs[i] != null && GameData.ValhallaHeroesIDs[i] == hds.Hero.Id)
				{
					ShowHeroInAvailable(hds.Hero.Id, false);
					break;
				}
		}
		wrapPanel.Refresh();
		availableScrollBehaviour.ScrollManager.SetScrollToSoftLimitTop();
	}
	/// <summary>
	/// Toggles every listed hero of the same HeroType, not just the one id, which keeps one hero
	/// per type in the formation. The id must be a key of DictionaryOfHeroes, or the lookup throws.
	/// </summary>
	private void ShowHeroInAvailable(int heroID, bool show = true)
	{
		HeroType ht = HeroManager.DictionaryOfHeroes[heroID].HeroType;
		foreach(HeroDataSlot hds in availableHeroes)
			if(hds.Hero.HeroType == ht)
				hds.gameObject.SetActive(show);
	}
	private void Update()
	{
		// Skin clipping materials are refreshed only on frames where the scroll position changed.
		if(availableScrollBehaviour.ScrollManager.IsScrollChanged)
			foreach(HeroDataSlot hds in availableHeroes)
				hds.UpdateSkinMaterial(availableScrollBehaviour.ScrollManager);
	}
	private void SetHeroOnHeroDataSlot(HeroDataSlot slot, Hero hero, Transform parent, bool scrollY, Vector3 scale)
	{
		slot.IgnoreInvaderStatus	= true;
		slot.IgnoreQuestStatus		= true;
		slot.IgnoreDeadStatus		= true;
		slot.transform.parent = parent;
		slot.transform.localPosition = StaticDefinition.Vector3Zero;
		slot.SetHero(hero);
		// Only list slots get Y clipping, so they are masked to the scroll area; the formation
		// slots are not clipped.
		if(scrollY)
			slot.SetMaterialClipY();
		slot.transform.localScale = scale;
		slot.button.Enable();
	}
	public override void OnWindowClose ()
	{
		EntryLimiter.Hide();
		
		// Both lists are emptied after destroying their slots, so the next BeforeWindowIsShown
		// rebuilds them from scratch instead of adding to stale entries.
		for(int i = 0; i < availableHeroes.Count; i++)
			Destroy (availableHeroes[i].gameObject);
		availableHeroes.Clear();
		
		for(int i = 0; i < selectedHeroes.Count; i++)
			Destroy (selectedHeroes[i].gameObject);
		selectedHeroes.Clear();
		
		ManagedAtlas.UnloadAtlas(ManagedAtlas.AtlasName.HeroIcons, 0.15f);
	}
	/// <summary>
	/// Drops only the pending picks and their glows; heroes already placed stay.
	/// </summary>
	public void ClearSelectedSlots()
	{
		if(selectedSlot != null)
		{
			GlowScript.DeleteGlow(selectedSlot.frameIcon.gameObject);
			selectedSlot = null;
		}
		if(selectedAvailableHero != null)
		{
			GlowScript.DeleteGlow(selectedAvailableHero.frameIcon.gameObject);
			selectedAvailableHero = null;
		}
	}
	/// <summary>
	/// Empties all seven slots and shows every listed hero without saving; OnClickClear and
	/// OnClickAuto send the result afterwards.
	/// </summary>
	private void ClearAllSlots()
	{
		ClearSelectedSlots();
		foreach(HeroDataSlot hds in selectedHeroes)
		{
			hds.SetHero(null);
			hds.button.Enable();
		}
		foreach(HeroDataSlot hds in availableHeroes)
			hds.gameObject.SetActive(true);
	}
	private void OnClickClear()
	{
		ClearAllSlots();
		wrapPanel.Refresh();
		GSChangeAll();
	}
	private void OnClickAuto()
	{
		ClearAllSlots();
		
		var ValhallaSortedHeroesList =
			HeroManager.DictionaryOfHeroes
				.OrderByDescending( h => h.Value.IsOnPlatform )	// first heroes on platform
				.ThenByDescending( h => h.Value.Level )			// second, the higher the lvl the better
				.ThenBy( h => h.Value.Rarity )					// third by rarity
				.ThenBy( h => h.Value.Stars )					// fourth by stars
				.ThenBy( h => h.Value.Id );						// and finally by id
		
		// Slots fill in order from 0 to 6 with the first hero of each type in sort order. For
		// example, of two heroes of one type on the platform, only the higher-level one is taken,
		// and the rest wait for a free slot type.
		int putHeroIndex = 0;
		HashSet<HeroType> setHeroType = new HashSet<HeroType>();
		foreach( var kv in ValhallaSortedHeroesList )
		{
			if(kv.Value.Id < 0 || setHeroType.Contains(kv.Value.HeroType))	// temporary ghost
				continue;												// or already placed hero type
			if(putHeroIndex >= ValhallaWindowScript.VALHALLA_HEROES)
				break;
			
			setHeroType.Add(kv.Value.HeroType);
			selectedHeroes[putHeroIndex].SetHero(kv.Value);
			ShowHeroInAvailable(kv.Value.Id, false);
			putHeroIndex++;
		}
		wrapPanel.Refresh();
		GSChangeAll();
	}
	
	// GS Connection
	private void GSChangeAll()
	{
		Dictionary<string, object> request = new Dictionary<string, object>();
		
		List<GameSparks.Core.GSData> listOfEntries = new List<GameSparks.Core.GSData>();
		for(int i = 0; i < selectedHeroes.Count; i++)
			listOfEntries.Add(new GameSparks.Core.GSData(GSCreateEntry(i)));
		
		request.Add("H", listOfEntries);
		
		GS_Events.RequestEvent (GS_Events.ValhallaSetHeroes, new GameSparks.Core.GSData(request));
	}
	/// <summary>
	/// Same payload as GSChangeAll but with a single entry, used after one slot changes.
	/// </summary>
	private void GSSaveSingle(int slot)
	{
		Dictionary<string, object> request = new Dictionary<string, object>();
		
		List<GameSparks.Core.GSData> listOfEntries = new List<GameSparks.Core.GSData>();
		listOfEntries.Add(new GameSparks.Core.GSData(GSCreateEntry(slot)));
		
		request.Add("H", listOfEntries);
		
		GS_Events.RequestEvent (GS_Events.ValhallaSetHeroes, new GameSparks.Core.GSData(request));
	}
	private Dictionary<string, object> GSCreateEntry(int slot)
	{
		int? id = null;
		if(selectedHeroes[slot].Hero != null)
			id = selectedHeroes[slot].Hero.Id;
		
		Dictionary<string, object> request = new Dictionary<string, object>();
		
		request.Add("P", slot);
		request.Add("ID", id);
		
		// Building the entry also updates GameData, so the local formation matches before the
		// event is sent.
		GameData.SetValhallaHero(slot, id);
		return request;
	}
}
