/*
 * Drives one row of the arena ranking list: the name, an online icon, a view button and a
 * friend/chat button. Init creates the friend button from a placeholder on first use, so Init
 * should come before UserID or PlayerName push values into it. The local user's own row gets a
 * desaturated view button with its collider off and a ribbon glow on the name. Other rows get a
 * clickable view button. View clicks request an arena preview for the stored userID and place, but
 * only while IsClickPanelAllowed is true.
 */
using System;
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;

public class ArenaRankingEntry : RootRankingEntry {
	public TextBoxWidthScript playerNameLabel;
	public TextBoxWidthScript placeLabel;
	public TextBoxWidthScript eloLabel;
	public TextBoxWidthScript viewLabel;
	public ButtonScript viewButton;
	public GameObject nameBackground;
	public SpriteRenderer onlineIcon;
	public Sprite onlineSprite;
	public Sprite offlineSprite;
	public ReplacePlaceholderScript replacePlaceholderScript;

	[HideInInspector]
	public FriendAddOrChatButton friendButton;

	public int place;
	string userID;
	bool isOnline;
	bool clickAllowed;
    public static bool devOptionArena = false;

	void Awake() {
		viewButton.OnClickMethod = delegate() {
			if (clickAllowed) {
				GS_Events.RequestEvent(GS_Events.ArenaPreview, userID, place);
			}
		};
		viewLabel.SetText("<clipY>" + Translate.Simple("Button.View"));
	}
	
	public string UserID {
		get {
			return userID;
		}
		set {
			userID = value;

			if (friendButton != null) {
				friendButton.PlayerID = value;
			}
		}
	}
	
	public string PlayerName {
		set {
			playerNameLabel.Text = "<clipY>" + value;
			if (friendButton != null) {
				friendButton.DisplayName = value;
			}
		}
	}
	
	public bool IsOnline {
		get {
			return isOnline;
		}
		set {
			isOnline = value;
			if (value) {
				onlineIcon.sprite = onlineSprite;
			}
			else {
				onlineIcon.sprite = offlineSprite;
			}
		}
	}

	public void Init(string userID) {
		if (friendButton == null) {
			friendButton = replacePlaceholderScript.ManualExecution<FriendAddOrChatButton>();
		}

		UserID = userID;
		// Any earlier glow is removed before the check, so calling Init again with another ID
		// leaves no stale ribbon.
		GlowScript.DeleteGlow(nameBackground);

		if (userID.Equals(GlobalController.Instance.UserID)) {
			Material mat = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);

			viewButton.SetColliderEnable(false);
			viewButton.GetComponent<Renderer>().sharedMaterial = mat;

			GlowScript.CreateGlow(nameBackground, GlowScript.GLOW_TYPE.RIBBON, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
		}
		else {
			Material mat = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);

			viewButton.SetColliderEnable(true);
			viewButton.GetComponent<Renderer>().sharedMaterial = mat;
		}
	}

	public override bool IsClickPanelAllowed {
		get {
			return clickAllowed;
		}
		set {
			// Only a real change touches the buttons; the friend button gets the same flag for
			// both downscaling and clicking.
			if (clickAllowed != value) {
				clickAllowed = value;
				if (viewButton != null) {
					viewButton.IsDownscaleAllowed = value; 
				}

				if (friendButton != null) {
					friendButton.IsDownscaleAllowed = value;
                    friendButton.allowClick = value;
				}
			}
		}
	}

	public void SetMaterial(float topValue, float botValue) {
        Material mat = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
        SpecialMath.SetChildAndParentMaterials(gameObject, mat);
	}
}
