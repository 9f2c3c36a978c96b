/*
 * Avatar picker tile for the chat window. Init or Reset draws the frame and miniature and shows a
 * ribbon with the price, or an unavailable note, for avatars the player cannot use yet. When
 * asked, it marks the current avatar with a glow and turns its collider off. A click selects an
 * owned or free avatar, blocks special ones, offers the premium shop when funds are short, or asks
 * for confirmation before buying. SelectAvatar holds a global lock until the server confirms the
 * change and then tells ChatWindow.
 */
using UnityEngine;
using CatlikeCoding.TextBox;
using GameSparks.Api.Requests;

public class ChatMiniButton : ButtonScript {
	public SpriteRenderer icon;
	public SpriteRenderer frame;
	public GameObject ribbon;
	public TextBox price;

	ChatWindow.MiniatureData miniatureData;
	ChatWindow parent;
	/// <summary>
	/// Tracks whether this tile made a glow, so glows are made and removed only once and the
	/// collider state matches them.
	/// </summary>
	bool gotGlow = false;
	
	public void Init(ChatWindow.MiniatureData miniatureData, ChatWindow parent, bool checkIfSelected) {
		this.miniatureData = miniatureData;
		this.parent = parent;
		
		OnClickMethod = OnClick;
		
		ManualAwake();
		Reset(miniatureData, checkIfSelected);
	}
	
	public void Reset(ChatWindow.MiniatureData miniatureData, bool checkIfSelected) {
		frame.sprite = ReferenceDictionary.GetSprite(miniatureData.frameKey);
		icon.sprite = CommonReferences.FindMiniature(miniatureData.miniatureKey);
		icon.transform.localRotation = Quaternion.Euler(0, miniatureData.flipAxisX ? 0 : 180, 0);
		
		if(ribbon != null) {
			if(CanUse()) ribbon.SetActive(false);
			else if(IsSpecial()) {
				ribbon.SetActive(true);
				price.SetTextWithRender("<clipX>" + Translate.Simple("Chat.AvatarUnavailable"));
			} else {
				ribbon.SetActive(true);
				price.SetTextWithRender(SpecialIcons.GetPremiumX(miniatureData.price));
			}
		}

		// Without checkIfSelected, any glow is removed, as the parameterless Reset does.
		if(checkIfSelected) {
			if(miniatureData.uniqueKey == GameData.CurrentAvatar) {
				if(!gotGlow) {
					GlowScript.CreateGlow(frame.gameObject, GlowScript.GLOW_TYPE.MINIATURE, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
					gotGlow = true;
					SetColliderEnable(false);
				}
			} else {
				if(gotGlow) {
					GlowScript.DeleteGlow(frame.gameObject);
					gotGlow = false;
					SetColliderEnable(true);
				}
			}
		} else {
			if(gotGlow) {
				GlowScript.DeleteGlow(frame.gameObject);
				gotGlow = false;
				SetColliderEnable(true);
			}
		}
	}

	public void Reset() {
		Reset(miniatureData, false);
	}
	
	public bool CanUse() {
		// Free avatars (price 0) and owned ones count as usable.
		return miniatureData.price == 0 || GameData.AvatarArray.Contains(miniatureData.uniqueKey);
	}
	
	public bool IsSpecial() {
		// A price of -1 marks an avatar that cannot be bought.
		return miniatureData.price == -1;
	}
	
	void OnClick() {
		if(CanUse()) {
			SelectAvatar(false);
		} else {
			if(IsSpecial()) {
				DialogWindow.AddTranslatedMessage("Chat.AvatarDenied.Title", "Chat.AvatarDenied.Body");
				return;
			}
			
			if(GameData.Premium < miniatureData.price) {
				// Read at click time so the premium-purchase callback reopens the same view,
				// either avatar-only selection or the full chat window's avatar picker.
				bool onlyAvatars = parent.DisplayOnlyAvatarSelection;
				// The buy-premium dialog is offered only in the village gameplay type; elsewhere a
				// plain notice is shown.
				if(Main.gameplayType == GameplayType.Village) {
					DialogWindow.UsePremiumBuyDialog(miniatureData.price, delegate { 
						if(onlyAvatars) {
							parent.OpenOnlyAvatarSelect();
						} else {
							WindowManager.OpenWindow(WindowType.CHAT, true);
							parent.selectAvatar.OnClickMethod();
						}
					});
				} else {
					DialogWindow.AddMessage(Translate.Simple("Dialog.NoPremiumTitle"), Translate.Simple("Dialog.NoPremiumBody0"));
				}
			} else {
				DialogWindow.AddMessage(Translate.Simple("Chat.BuyAvatar.Title"), Translate.WithParams("Chat.BuyAvatar.Body", SpecialIcons.GetPremium(miniatureData.price)), 
					delegate {
					SelectAvatar(true);
				}, true);
			}
		}
	}
	
	void SelectAvatar(bool add) {
		LockItem li = GlobalLock.Create();
		li.text = Translate.Simple("OneMoment");
		li.shieldColor = new Color(0f,0f,0f,0.75f);
		li.minimalTime = 0.5f;
		
		// Premium is taken locally and logged before the request, only for an avatar that is not
		// owned yet and has a positive price.
		if(!GameData.AvatarArray.Contains(miniatureData.uniqueKey))
		{
			int price = miniatureData.price;
			if(price > 0)
			{
				GameData.SpendPremium(price);
				AnalyticsManager.LogBuyAvatar(price, miniatureData.uniqueKey);
			}
		}
		
		GS_Events.RequestEvent(GS_Events.AvatarChange, miniatureData, new SimpleDelegate(delegate {
			// The avatar key is added to the owned list only after the server callback, and only
			// for a purchase; the lock is released last.
			if(add) GameData.AvatarArray.Add(miniatureData.uniqueKey);
			parent.OnClickMiniature(miniatureData);
			li.Release();
		}));
	}
}
