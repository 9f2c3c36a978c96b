/*
 * Handles the promo code dialog. The OK button hands the entered code to PromoCodesManager, and
 * ShowInfoWindow displays what a redeemed code granted. ShowInfoWindow reads the reward list "R"
 * from the GameSparks response, credits premium currency, bottles and heroes, and logs analytics.
 * It then lays out one slot per bottle and opens the info panel. Bottle slots from the previous
 * redemption are destroyed first, so each call shows only its own rewards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using GameSparks.Core;

public class PromoCodesWindow : GenericWindow {
	public ButtonScript buttonOk;
	public InputFieldScript inputCode;
    public PromoCodesManager promoCodesManager;

	public GameObject infoWindow;
	public GameObject infoRew;
	public CatlikeCoding.TextBox.TextBox infoRewLabel;
	public CatlikeCoding.TextBox.TextBox enterLabel;
	public TextBoxWidthScript infoTitle;
	public TextBoxWidthScript infoTxt;
	public ButtonScript infoCloseButton;
	
	/// <summary>
	/// Slots created for the current info panel, kept so the next call can destroy them.
	/// </summary>
	private List<GameObject> bottlePrefabs;
	/// <summary>
	/// Width of the last created slot. It is used as the spacing for all slots.
	/// </summary>
	private float bottleWidth = 0;
     
	public override void OnWindowManagerStart ()
	{
		bottlePrefabs = new List<GameObject>();
		infoTitle.SetText( Translate.Simple( "AdLottery.Congratulate"));
		infoRewLabel.SetText( "<flatBrown>" + Translate.Simple( "Dialog.PromoPrizes"));
		infoRewLabel.RenderText ();
		enterLabel.SetTextWithRender(Translate.Simple( "PromoCodesWindow.EnterCodeLabel" ));
		infoCloseButton.OnClickMethod = delegate {
			infoWindow.SetActive(false);
		};
		buttonOk.OnClickMethod = delegate {
            promoCodesManager.HandleonPromoCodeOk();
		};
	}
	
	public override void BeforeWindowIsShown ()
	{
		Title = Translate.Simple ("Dialog.PromoCodesTitle");
	}
	
	public void ShowInfoWindow(GSData data, string cleanCode) {
		// Clears the slots left from the previous redemption before new rewards are added.
		foreach(GameObject go in bottlePrefabs) {
			UnityEngine.Object.Destroy(go);
		}
		
		bottlePrefabs.Clear();
		string reward = string.Empty;
		GameObject bitre = Resources.Load<GameObject>("GUI/Prefabs/BottleSlot") as GameObject;

		Dictionary<Bottle, int> bottlesForAnalytics = new Dictionary<Bottle, int>();

		//rewards 
		IEnumerable<object> bis = data.GetObjectList ("R");
		// Total premium granted across all PREMIUM entries, logged once after the loop.
		int logPremium = 0;
		foreach(object ob in bis) {
			IDictionary<string, object> item = (IDictionary<string, object>) ob;
			switch(item["type"].ToString() ) {
				case "PREMIUM":
					int val = SpecialMath.ToInt(item["value"], 0);
					reward += SpecialMath.FormatNumber( val) + "<symbols>$</>";
					GameData.AddPremium(val);
					logPremium += val;
					break;
				case "HERO":
					CreateBottle (bitre, BottleManager.ParseBottle(item["value"]), 1);
					//create Hero manually
					if(item.ContainsKey("hero")) {
						 IDictionary<string, object> newHeroStats = (IDictionary<string, object>) item["hero"];
						HeroType newHeroType = SpecialMath.ToEnum<HeroType>(newHeroStats["H"]);
						int newHeroId = SpecialMath.ToInt(newHeroStats["ID"], 0);
						TalentType newHeroTalent = SpecialMath.ToEnum<TalentType>(newHeroStats["T"]);
						Hero h = new Hero(newHeroId, newHeroType, 1, 0, Talent.Create(newHeroTalent, 0), 0, 0, true);
						HeroManager.DictionaryOfHeroes.Add(newHeroId, h);
						HeroManager.AvailableHeroes.Add(newHeroId);
						HeroManager.OrderOfHeroes.Add(newHeroId);
					} else { //just put bottle on GS and server should handle hero creation
						BottleManager.GameSparks.Add(BottleManager.ParseBottle(item["value"]), 1);
					}
					break;
				case "BOTTLE":
					int bottleStack = SpecialMath.ToInt(item["value"], 0);
					Bottle parsedBottle = BottleManager.ParseBottle(item["name"]);
					CreateBottle (bitre, parsedBottle, bottleStack);
					BottleManager.GameSparks.Add(parsedBottle, bottleStack);
					bottlesForAnalytics.Add(parsedBottle, bottleStack);
					break;
			}
		}
		//analytics events
		AnalyticsManager.LogPromoCode (logPremium, cleanCode);
		foreach(KeyValuePair<Bottle, int> pair in bottlesForAnalytics) {
			AnalyticsManager.LogPromoCodeItem(pair.Key, pair.Value);
		}
		//with keeping proper gaps
		infoTxt.SetText( reward);
		// Centres the slots around zero. The division is integer division: 3 slots start at -1 and
		// land at -1, 0 and 1, while 4 slots start at -2 + 0.5 and land at -1.5, -0.5, 0.5 and
		// 1.5, each multiplied by width plus 0.1.
		float currentOffset = -bottlePrefabs.Count / 2 ;
		if( bottlePrefabs.Count % 2 == 0 )
			currentOffset += 0.5f;
		for( int i = 0; i < bottlePrefabs.Count; ++i ) {  
			bottlePrefabs[i].transform.localPosition = new Vector3( currentOffset * ( bottleWidth + 0.1f ), 0, -0.01f );
			++currentOffset;
		}
		// The sprite on infoRew is shown only when no bottle slots were created.
		infoRew.GetComponent<SpriteRenderer>().enabled = bottlePrefabs.Count == 0;
		infoWindow.SetActive(true);
	}
	
	private void CreateBottle(GameObject srcPrefab, Bottle bottleType, int stack)
	{
		// Each slot is parented to infoRew with unit scale and zero local position. It is shown
		// disabled with a white tint, so it is display only.
		GameObject bottlePrefab = Instantiate( srcPrefab ) as GameObject;
		BottleButtonScript bb = bottlePrefab.GetComponent<BottleButtonReferenceScript>().childScript;
		bb.parentSlot = bottlePrefab;
		bottlePrefab.transform.parent = infoRew.transform;
		bottlePrefab.transform.localScale = StaticDefinition.Vector3One;
		bottlePrefab.transform.localPosition = StaticDefinition.Vector3Zero;
		bb.SetBottle( bottleType, stack );
		bb.Disable( Color.white );

		bottleWidth = bb.Width;
		bottlePrefabs.Add( bottlePrefab ); 
	}
}
