/*
 * Runs the ad lottery window as a state machine driven by Update. Ready shows a crystal ball, a
 * watch button, a skip button and sample placeholder cards. Pending deals three clickable cards.
 * Watched shows a stone ball and a cooldown timer. Unless sync is set, each frame polls AdManager
 * for curr, and a change from prev runs that state's setup once. Watching closes the window and
 * shows an ad after 0.25 s, while skipping spends SKIP_AD_COST premium and requests a full reward.
 * In Pending, a card click goes through OnClick to Reveal, which credits rewards from json. A
 * shield tap then hides the cards and returns to Watched.
 */
using CatlikeCoding.TextBox;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using GameSparks.Core;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;

public class AdWindow : GenericWindow {
	public const int SKIP_AD_COST = 10;
	/// <summary>
	/// Left, middle and right cards in slots 0-2; RunIdle creates them and DestroyCardScripts
	/// destroys their objects.
	/// </summary>
	CardScript[] cards;
	/// <summary>
	/// curr is the wanted state and prev the one last applied; setting prev to None forces the next
	/// Update to redo the setup.
	/// </summary>
	private AdState curr;
	private AdState prev;
	/// <summary>
	/// useJackpot waits for the selected card's animation to end before playing the jackpot
	/// animation.
	/// </summary>
	private bool useJackpot;
	public ButtonScript shield;
	/// <summary>
	/// openCard waits for all three cards to stop before showing the shield, and hideCard waits for
	/// the end animation before switching to Watched.
	/// </summary>
	private bool openCard;
	private bool hideCard;
	private int selectedCard;
	public GameObject[] cardsPlaceHolders;
	public TextBox timer;
	public TextBox skipCost;
	public TextBox skipLabel;
	public ButtonScript watchAdButon;
	private GameObject stoneBall;
	private GameObject crystalBall;
	private ulong easingID;
	public ButtonScript skipAdButton;
	private GameObject effect;
	/// <summary>
	/// Set when returning from the shop after a card reveal lacked premium, so BeforeWindowIsShown
	/// skips its reset.
	/// </summary>
	private bool reopen;
	/// <summary>
	/// Reward data read by Reveal: optional key F, plus P&lt;n&gt; for premium and R&lt;n&gt; for a
	/// bottle list, where n is revealItr.
	/// </summary>
	public IDictionary<string, object> json;
	/// <summary>
	/// Index of the next reveal; OnClick prices 1 at SKIP_AD_COST, 2 at 20 and others free.
	/// </summary>
	public int revealItr;
	/// <summary>
	/// While true, Update stops polling AdManager, so a reveal in progress is not pushed back to
	/// Ready or Pending.
	/// </summary>
	public bool sync;

	private enum AdState { 
		Ready,
		Watched,
		Pending,
		None
	}

	public override void OnWindowManagerStart() {
		cards = new CardScript[3];
		// A transparent, snake-less lock is held while the window closes and for 0.25 s before the
		// ad. If no ad is available by then, a dialog follows and a NONE reward is requested. The
		// lock is released in both branches.
		watchAdButon.OnClickMethod = delegate() {
			if (AdManager.CanWatchAd) {
				LockItem item = GlobalLock.Create();
				item.shieldColor = new Color(0, 0, 0, 0);
				item.minimalTime = 0;
				item.showSnake = false;
				WindowManager.CloseWindow();

				DelayDelegate.Add(0.25f, delegate() {
					if (AdManager.IsAdAvailable) {
						AdManager.DisplayAd();
					}
					else {
						DialogWindow.AddTranslatedMessage("Ads.NoAdd.Title", "Ads.NoAdd.Body", delegate() {
							GS_Events.RequestEvent(GS_Events.GetAdReward, "NONE", null, false);
						});
					}

					item.Release();
				});
			}
		};
		skipAdButton.OnClickMethod = delegate() {  
			// For example, with 4 premium the player is asked to buy 6. After the shop, LastAction
			// reopens this window and repeats the skip click.
			if (GameData.Premium < SKIP_AD_COST) {
				int premiumToBuy = SKIP_AD_COST - GameData.Premium;
				DialogWindow.AddMessage(Translate.Simple("Dialog.NoPremiumTitle"), Translate.VarMultiline("Dialog.NoPremiumBody", premiumToBuy.ToString()), delegate() {
					DialogWindow.LastAction = delegate() {
						WindowManager.OpenWindow(WindowType.AD, true);
						skipAdButton.OnClickMethod();
					};
					WindowManager.OpenShopAtPremium();
				}, true);
			}
			else {
				DialogWindow.AddMessage(Translate.Simple("AdWindow.Skip.Title"), Translate.WithParams("AdWindow.Skip.Body", SpecialIcons.GetPremium(SKIP_AD_COST)), delegate() {
					// Unlike the watch path, this lock is passed to the reward request rather than
					// released here.
					LockItem item = GlobalLock.Create();
					item.shieldColor = new Color(0, 0, 0, 0);
					item.minimalTime = 0;
					item.showSnake = false;
					WindowManager.CloseWindow();

					GameData.SpendPremium(SKIP_AD_COST);
					AnalyticsManager.LogAdvertSkip();
					GS_Events.RequestEvent(GS_Events.GetAdReward, "FULL", item, true);
				}, true);
			}
		};
		skipCost.SetTextWithRender(SKIP_AD_COST.ToString());
		skipLabel.SetTextWithRender(Translate.Simple("TasksWindow.Skip"));
		timer.SetText(string.Empty);
		timer.RenderText();

		Vector3 position = watchAdButon.transform.localPosition;
		crystalBall = GameObject.Instantiate(ResourceManager.GetResource("GUI/Prefabs/CrystalBall") as GameObject) as GameObject;
		crystalBall.transform.parent = gameObject.transform;
		crystalBall.transform.localPosition = position;
		stoneBall = GameObject.Instantiate(ResourceManager.GetResource("GUI/Prefabs/StoneBall") as GameObject) as GameObject;
		stoneBall.transform.parent = gameObject.transform;
		// The stone ball sits at the watch button's spot 1 unit lower on z than the crystal ball,
		// and it starts hidden.
		position.z -= 1.0f;
		stoneBall.transform.localPosition = position;
		stoneBall.SetActive(false);

		prev = AdState.None;
		Resize();

		shield.gameObject.transform.position = new Vector3(0, 0, shield.gameObject.transform.position.z);
		// A jackpot card has a filled third reward slot and plays its jackpot end. Otherwise each
		// card plays the end variant matching its last rotation. hideCard then lets Update move to
		// Watched once the selected card stops.
		shield.OnClickMethod = delegate() {
			shield.gameObject.SetActive(false);
			if (cards[selectedCard].rewards[2].transform.childCount > 0) {
				cards[selectedCard].PlayAnimation(cards[selectedCard].jackpotEnd);
			}
			else {
				foreach (CardScript card in cards) {
					string cardAnim = card.end;
					if (card.LastAnimation.Equals(card.rotateRight)) {
						cardAnim = card.endRight;
					}
					else if (card.LastAnimation.Equals(card.rotateLeft)) {
						cardAnim = card.endLeft;
					}

					card.PlayAnimation(cardAnim);
				}
			}

			hideCard = true;
		};
	}

	public override void BeforeWindowIsShown() {
		Title = Translate.Simple(AdManager.GotPendingReward ? "Ads.GetReward" : "AdLottery.Title");

		// A reopen after the shop keeps the current reveal sequence instead of resetting it.
		if (!reopen) {
			prev = AdState.None;
			// With nothing to watch and no pending reward, or during sync, the window starts in
			// Watched; otherwise Update sets curr from AdManager.
			if ((!AdManager.CanWatchAd && !AdManager.GotPendingReward) || sync) {
				curr = AdState.Watched;
			}

			useJackpot = false;
			openCard = false;
			hideCard = false;
			shield.gameObject.SetActive(false);
			AdManager.TryCollectReward();
		}

		reopen = false;
	}

	public override void OnGameLoadCompleted() {
		// Placeholder cards show a fixed sample of 3 C_URD, 1 BUILDING_TIME_L and 1 EVO_DUST, all
		// desaturated.
		GameObject bottleSlot = Resources.Load<GameObject>("GUI/Prefabs/BottleSlot");
		SetBottleOnCard(cardsPlaceHolders[0], Bottle.C_URD, 3, bottleSlot);
		SetBottleOnCard(cardsPlaceHolders[1], Bottle.BUILDING_TIME_L, 1, bottleSlot);
		SetBottleOnCard(cardsPlaceHolders[2], Bottle.EVO_DUST, 1, bottleSlot);

		foreach (GameObject cardsPlaceHolder in cardsPlaceHolders) {
			SpecialMath.SetChildAndParentMaterials(cardsPlaceHolder, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
		}
	}

	void Update() {
		if (!sync) {
			if (AdManager.CanWatchAd) {
				curr = AdState.Ready;
			}

			// Checked after CanWatchAd, so a pending reward wins when both are true.
			if (AdManager.GotPendingReward) {
				curr = AdState.Pending;
			}
		}

		if (useJackpot && !cards[selectedCard].anim.isPlaying) {
			cards[selectedCard].PlayAnimation(cards[selectedCard].jackpot);
			useJackpot = false;
		}

		if (openCard) {
			if (!cards[0].anim.isPlaying && !cards[1].anim.isPlaying && !cards[2].anim.isPlaying) {
				openCard = false;
				shield.gameObject.SetActive(true);
			}
		}

		// Switching to Watched here also triggers that state's setup in the same frame, which
		// destroys the cards.
		if (hideCard && !cards[selectedCard].anim.isPlaying) {
			hideCard = false;
			curr = AdState.Watched;
		}

		if (curr != prev) {
			switch (curr) {
				case AdState.Ready:
					Title = Translate.Simple("AdLottery.Title");
					shield.gameObject.SetActive(false);
					crystalBall.SetActive(true);
					skipAdButton.gameObject.SetActive(true);
					skipLabel.gameObject.SetActive(true);

					// Arriving from Watched, the stone fades out over 2 s and a stone-to-crystal
					// effect plays; from any other state the stone is simply hidden.
					if (prev == AdState.Watched) {
						easingID = EasingManager.Add(SpecialMath.EasingQuadOut, Color.white, new Color(1, 1, 1, 0), 2, stoneBall.GetComponentInChildren<SpriteRenderer>());

						DestroyEffect();
						effect = GameObject.Instantiate(ResourceManager.GetResource("GUI/Prefabs/StoneToCrystalEffect") as GameObject) as GameObject;
						effect.transform.parent = transform;
						Vector3 effectPos = watchAdButon.transform.localPosition;
						effectPos.z = -1.03f;
						effect.transform.localPosition = effectPos;
					}
					else {
						stoneBall.SetActive(false);
					}

					watchAdButon.Enable(Color.white);
					timer.SetText(string.Empty);
					timer.RenderText();

					DestroyCardScripts();
					ShowPlaceholders(true);
					break;
				case AdState.Pending:
					DisableBall();
					ShowPlaceholders(false);
					RunIdle();
					break;
				case AdState.Watched:
					DisableBall();
					DestroyCardScripts();
					// After a Pending round the placeholders stay hidden; arriving from any other
					// state shows them.
					ShowPlaceholders(!(prev == AdState.Pending));
					break;
			}
		}

		if (curr == AdState.Watched) {
			// The cooldown is rounded up to whole seconds before formatting, so 12.3 becomes 13;
			// at 0 or below the unavailable text is shown.
			if (AdManager.Timer > 0) {
				timer.SetText(SpecialMath.Format(Mathf.CeilToInt(AdManager.Timer)));
			}
			else {
				timer.SetText(Translate.Simple("AdLottery.Unavailable"));
			}

			timer.RenderText();
		}

		prev = curr;
	}

	void DisableBall() {
		// Finishing the fade first, and then forcing white, leaves the stone fully opaque even if
		// it was mid-fade.
		EasingManager.FinishAndRemove(easingID);
		crystalBall.SetActive(false);
		stoneBall.SetActive(true);
		skipAdButton.gameObject.SetActive(false);
		skipLabel.gameObject.SetActive(false);
		stoneBall.GetComponentInChildren<SpriteRenderer>().color = Color.white;
		watchAdButon.Disable(Color.white);
	}

	void ShowPlaceholders(bool show) {
		foreach (GameObject placeholder in cardsPlaceHolders) {
			placeholder.SetActive(show);
		}
	}

	void DestroyCardScripts() {
		foreach (CardScript card in cards) {
			if (card != null) {
				Destroy(card.gameObject);
			}
		}
		
		// The flags are cleared as well, since they refer to cards that were just destroyed.
		hideCard = false;
		openCard = false;
		useJackpot = false;
	}

	/// <summary>
	/// Always destroys any old cards before making new ones, so repeated Pending entries never
	/// stack cards.
	/// </summary>
	void RunIdle() {
		DestroyCardScripts();

		cards[0] = (GameObject.Instantiate(ResourceManager.GetResource("GUI/Prefabs/LeftCard") as GameObject) as GameObject).GetComponent<CardScript>();
		cards[1] = (GameObject.Instantiate(ResourceManager.GetResource("GUI/Prefabs/MiddleCard") as GameObject) as GameObject).GetComponent<CardScript>();
		cards[2] = (GameObject.Instantiate(ResourceManager.GetResource("GUI/Prefabs/RightCard") as GameObject) as GameObject).GetComponent<CardScript>();
        foreach (CardScript card in cards) {
			card.Create();
			Vector3 cardScale = card.transform.localScale;
			Vector3 adWindowScale = transform.localScale;
			// Each card's prefab scale is multiplied by the window's local scale; z is fixed at 1.
			card.transform.localScale = new Vector3(cardScale.x * adWindowScale.x, cardScale.y * adWindowScale.y, 1);
			card.gameObject.transform.parent = gameObject.transform;
			card.HideCost();
        }
		// The middle card sits lower than the two side cards, which mirror each other on x.
		cards[0].transform.localPosition = new Vector3(-2.692f, -1.764f, -1);
		cards[1].transform.localPosition = new Vector3(0, -2.222f, -1);
		cards[2].transform.localPosition = new Vector3(2.692f, -1.764f, -1);
		foreach (CardScript card in cards) {
			card.PlayAnimation(card.idle);
		}

		cards[0].GetComponent<ButtonScript>().OnClickMethod = delegate() {
			OnClick(0);
		};

		cards[1].GetComponent<ButtonScript>().OnClickMethod = delegate() {
			OnClick(1);
		};

		cards[2].GetComponent<ButtonScript>().OnClickMethod = delegate() {
			OnClick(2);
		};
	}

	void DestroyEffect() {
		if (effect != null) {
			Destroy(effect);
		}
	}

	public override void OnWindowClose() {
		DestroyEffect();
	}

	/// <summary>
	/// Handles one card reveal. It spends premiumCost, reports the current revealItr to the server
	/// and credits the json rewards for that index. It then animates the chosen card, hides or
	/// prices the other cards, and advances revealItr.
	/// </summary>
	void Reveal(int card, int premiumCost) {
		SoundManager.PlaySound(SoundName.AD_CARD_REVEAL);
		sync = true;
		selectedCard = card;
		openCard = true;
		GameData.SpendPremium(premiumCost);
		GS_Events.RequestEvent(GS_Events.AdCollect, revealItr);

		List<Bottle> bottles = new List<Bottle>();
		int premiumReward = 0;
		Dictionary<Bottle, int> historyBottles = new Dictionary<Bottle, int>();

		bool fake = false;
		if (json.ContainsKey("F")) {
			fake = SpecialMath.ToBool(json["F"]);
		}

		if (revealItr == 0) {
			AnalyticsManager.LogAdvert(null, fake);
		}

		// For example, on the second reveal revealItr is 1, so keys P1 and R1 are read.
		string premiumKey = "P" + revealItr;
		if (json.ContainsKey(premiumKey)) {
			GameData.AddPremium(premiumReward = SpecialMath.ToInt(json[premiumKey]));
		}

		string key = "R" + revealItr;
		if (json.ContainsKey(key)) {
			// Each item adds one bottle, and duplicates are counted, so [A, A, B] becomes A→2 and
			// B→1 for analytics and card slots.
			IEnumerable<object> rewardJson = (IEnumerable<object>)json[key];
			foreach (var item in rewardJson) {
				Bottle bottle = BottleManager.ParseBottle(item);
				BottleManager.GameSparks.Add(bottle, 1);
				bottles.Add(bottle);

				if (!historyBottles.ContainsKey(bottle)) {
					historyBottles.Add(bottle, 1);
				}
				else {
					historyBottles[bottle]++;
				}
			}

			foreach (KeyValuePair<Bottle, int> kv in historyBottles) {
				AnalyticsManager.LogAdvertItem(kv.Key, kv.Value, fake, CardScript.GetRevealCost(revealItr));
			}
		}

		// More than one distinct bottle type is a jackpot: task progress becomes 3 instead of 1,
		// and the other cards disappear.
		if (historyBottles.Count > 1) {
			useJackpot = true;
		}

		TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK114, useJackpot ? 3 : 1);

		GameObject bottleSlot = Resources.Load<GameObject>("GUI/Prefabs/BottleSlot");
		GameObject premiumSlot = Resources.Load<GameObject>("GUI/Prefabs/PremiumSlot");

		foreach (CardScript currentCard in cards) {
			if (currentCard == cards[selectedCard]) {
				currentCard.HideCost();
				currentCard.button.Disable(Color.white);
				currentCard.button.GetComponent<BoxCollider2D>().enabled = false;
				string rot = currentCard.rotate;
				// The first reveal uses the plain rotation. Later ones turn side cards outward,
				// and the middle card turns left if card 0 last played the plain rotate, otherwise
				// right.
				if (revealItr >= 1) { 
					if (selectedCard == 0) {
						rot = currentCard.rotateLeft;
					}
					else if (selectedCard == 2) {
						rot = currentCard.rotateRight;
					}
					else {
						rot = cards[0].LastAnimation.Equals(cards[0].rotate) ? currentCard.rotateLeft : currentCard.rotateRight;
					}
				}
				currentCard.PlayAnimation(rot);
				Vector3 position = currentCard.transform.localPosition;
				position.z = -2.5f;
				currentCard.transform.localPosition = position;

				// Slots fill in order, one per distinct bottle with its count, and then premium
				// takes the next slot.
				int i = 0;
				foreach (KeyValuePair<Bottle, int> kv in historyBottles) {
					SetBottleOnCard(currentCard.rewards[i], kv.Key, kv.Value, bottleSlot);
					i++;
				}

				if (premiumReward > 0) {
					SetPremiumOnCard(currentCard.rewards[i], premiumReward, premiumSlot);
					i++;
				}
			}
			else if (useJackpot) {
				currentCard.button.Disable(Color.white);
				currentCard.button.GetComponent<BoxCollider2D>().enabled = false;
				currentCard.anim.Play(currentCard.disappear);
			}
			else if (currentCard.LastAnimation == currentCard.idle) {
				// Receives revealItr before the increment below.
				currentCard.ShowCost(revealItr);
			}
		}

		revealItr++;
	}

	void OnClick(int card) {
		// The price depends on revealItr: 0 is free, 1 costs SKIP_AD_COST, 2 costs 20. For
		// example, at revealItr 2 with 15 premium the player is asked to buy 5. After the shop,
		// reopen is set, the window reopens and the same card is clicked again.
		int premiumCost = 0;
		if (revealItr == 1) {
			premiumCost = SKIP_AD_COST;
		}
		else if (revealItr == 2) {
			premiumCost = 20;
		}

		if (premiumCost > GameData.Premium) {
			int premiumToBuy = premiumCost - GameData.Premium;
			DialogWindow.AddMessage(Translate.Simple("Dialog.NoPremiumTitle"), Translate.VarMultiline("Dialog.NoPremiumBody", premiumToBuy.ToString()), delegate() {
				DialogWindow.LastAction = delegate() {
					reopen = true;
					WindowManager.OpenWindow(WindowType.AD, true);
					OnClick(card);
				};
				WindowManager.OpenShopAtPremium();
			}, true);
			
			return;
		}

		Reveal(card, premiumCost);
	}

	/// <summary>
	/// Builds a display-only bottle icon under parent. The slot's own sprite is hidden, and the
	/// slot is turned 180° about Y by default. Its script and collider are stripped after the
	/// bottle is set.
	/// </summary>
	private void SetBottleOnCard(GameObject parent, Bottle bottle, int value, GameObject bottleSlotPrefab, float rot = 180, float scale = 1) {
		GameObject bottleSlot = GameObject.Instantiate(bottleSlotPrefab) as GameObject;
		bottleSlot.GetComponent<SpriteRenderer>().enabled = false;

		BottleButtonScript reference = bottleSlot.GetComponent<BottleButtonReferenceScript>().childScript;
		reference.parentSlot = bottleSlot;
		reference.style = null;
		reference.SetBottle(bottle, value);
		bottleSlot.transform.parent = parent.transform;
		bottleSlot.transform.localRotation = Quaternion.Euler(0, rot, 0);
		bottleSlot.transform.localPosition = new Vector3(0, 0, -0.01f);
		bottleSlot.transform.localScale = new Vector3(scale, scale, 1);

		reference.DestroyScriptAndCollider();
	}

	/// <summary>
	/// Same layout as SetBottleOnCard, but the slot shows a formatted premium amount.
	/// </summary>
	private void SetPremiumOnCard(GameObject parent, int value, GameObject premiumSlotPrefab, float rot = 180, float scale = 1) {
		GameObject premiumSlot = GameObject.Instantiate(premiumSlotPrefab) as GameObject;
		premiumSlot.transform.parent = parent.transform;
		premiumSlot.transform.localRotation = Quaternion.Euler(0, rot, 0);
		premiumSlot.transform.localPosition = new Vector3(0, 0, -0.01f);
		premiumSlot.transform.localScale = new Vector3(scale, scale, 1);

		TextBox reference = premiumSlot.GetComponent<TextBoxReference>().textbox;
		reference.SetText(SpecialMath.FormatNumber(value));
		reference.RenderText();

		premiumSlot.GetComponent<SpriteRenderer>().enabled = false;
	}

	public void Resize() {
		Vector3 v = CameraElement.GUICamera.GetWidthHeight;
		// Stretches the shield over the GUI camera view in window-local units. For example, a
		// width of 10 at window scale 2 gives (10 + 1) × 100 / 2 = 550.
		v.x = (v.x + 1) * 100f / transform.localScale.x;
		v.y *= 100f / transform.localScale.y;
		v.z = 1;
		shield.gameObject.transform.localScale = v;
	}
}
