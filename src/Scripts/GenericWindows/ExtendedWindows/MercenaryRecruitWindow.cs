/*
 * Lists mercenary offers from the server. Showing the window requests a free pull, and the reroll
 * button asks for a paid one. Each pull unbinds and destroys the current entries, clears the
 * scroll's extra materials, holds a loading lock in currentLock and sends MercenaryPull.
 * OnServerResponse releases that lock and creates one MercenaryRecruitEntry per offer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MercenaryRecruitWindow : GenericWindow
{
    /// <summary>
    /// Premium price of a reroll. This class only compares the balance with it and passes isPaid to
    /// the server event.
    /// </summary>
    private const int REROLL_COST = 20;

	public SimpleScrollY scroll;
	public ButtonScript infoButton;
	public ButtonScript rerollButton;
	public CatlikeCoding.TextBox.TextBox rerollLabel;
	
	private LockItem currentLock;
	/// <summary>
	/// Entries currently shown. They are unbound and destroyed on each pull, and only unbound when
	/// the window closes.
	/// </summary>
	private List< MercenaryRecruitEntry > allEntries = new List< MercenaryRecruitEntry >();

	public override void OnWindowManagerStart()
	{
		infoButton.OnClickMethod = MercenaryManager.OnClickInfoButton;
		rerollButton.OnClickMethod = OnClickReroll;
		rerollLabel.SetText(SpecialIcons.GetPremium(REROLL_COST));
	}

	public override void BeforeWindowIsShown()
	{
		Title = Translate.Simple("MercenaryRecruit.WindowTitle");
		PullMercenaries(false);
	}

	private void OnClickReroll()
	{
		// With too little premium, the buy dialog opens and then reopens this window and retries.
		// Otherwise the player confirms first.
		if(GameData.Premium < REROLL_COST) {
			DialogWindow.UsePremiumBuyDialog(REROLL_COST, () => {
				WindowManager.OpenWindow(WindowType.MERCENARY_RECRUIT, true);
				OnClickReroll();
			});
			return;
		}
        DialogWindow.AddMessage(Translate.Simple("MercenaryRecruit.Reroll.Title"), 
            Translate.WithParams("MercenaryRecruit.Reroll.Body", SpecialIcons.GetPremium(REROLL_COST)),
            () => {
				PullMercenaries(true);
			}, true);
	}
	
	private void PullMercenaries(bool isPaid)
	{
		scroll.ResetPosition();
		foreach (var entry in allEntries) {
			entry.Unbind();
			Destroy(entry.gameObject);
		}
		allEntries.Clear();
		scroll.ClearCustomMaterials();
		// Any earlier lock is released before a new one is made, so a repeated pull leaves only
		// one lock held.
		if(currentLock != null) {
			currentLock.Release ();
			currentLock = null;
		}
		currentLock = GlobalLock.Create();
		currentLock.text = '\n' + Translate.Simple("Loading");
		currentLock.textColor = Color.cyan;
		currentLock.characterSize = 0.12f;
		currentLock.minimalTime = 0;
		currentLock.shieldColor = new Color(0,0,0, 0.35f);

		GS_Events.RequestEvent(GS_Events.MercenaryPull, (ArrayProcessDelegate)OnServerResponse, isPaid);
	}
	
	private void OnServerResponse(IEnumerable< object > serverMercenaryList)
	{
		if(currentLock != null) {
			currentLock.Release();
			currentLock = null;
		}
		GameObject prefab = Resources.Load< GameObject >("GUI/Prefabs/MercenaryRecruitEntry");
		// These levels are read once and applied to every offer. The per-offer values come from
		// each server dictionary, where every key except "Bonus" must be present.
		int heroLevel = MercenaryManager.HeroLevel;
		int talentLevel = MercenaryManager.TalentLevel;
		int skillLevel = MercenaryManager.SkillLevel;
		foreach(IDictionary< string, object > ocMercenaryData in serverMercenaryList) {
			GameObject go = Instantiate(prefab) as GameObject;
			int offerID = SpecialMath.ToInt(ocMercenaryData["OfferID"]);
			HeroType heroType = SpecialMath.ToEnum< HeroType >(ocMercenaryData["HeroType"]);
			int stars = SpecialMath.ToInt(ocMercenaryData["Stars"]);
			Rarity heroRarity = SpecialMath.ToEnum< Rarity >(ocMercenaryData["Rarity"]);
			int talentID = SpecialMath.ToInt(ocMercenaryData["TalentID"]);
			int days = SpecialMath.ToInt(ocMercenaryData["DurationDays"]);
			MercenaryRecruitEntry entry = go.GetComponent< MercenaryRecruitEntry >();
            IDictionary<string, object> bonus = ocMercenaryData.ContainsKey("Bonus") ? SpecialMath.CastToDictionary(ocMercenaryData["Bonus"]) : null;
			entry.Init(offerID, heroType, stars, heroRarity, heroLevel, talentID, talentLevel, skillLevel, days, scroll, SpecialMath.ToInt(ocMercenaryData["Cost"]), ocMercenaryData["Currency"].ToString(), bonus);
			// Entries are parented under the scroll's transform, and no position is set here.
			go.transform.parent = scroll.transform;
			allEntries.Add(entry);
		}
	}

	public override void OnWindowClose()
	{
		foreach(var entry in allEntries) {
			entry.Unbind();
		}
	}
}
