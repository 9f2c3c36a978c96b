/*
 * Shows one player's row in a ranking list and passes its view and attack clicks to the owning
 * RankingWindow. Init binds the row to a user ID, creates the friend button from a placeholder the
 * first time, and styles the row. The local player's own row has both buttons switched off and a
 * ribbon glow behind the name. For every other row, Update keeps the attack button in step with
 * UnitManager.CheckIfCanStartAttack. Clicks only act while clickAllowed is set through
 * IsClickPanelAllowed, and the static devOptionArena flag sends attack clicks to an arena gameplay
 * switch instead of the window.
 */
using System;
using CatlikeCoding.TextBox;
using UnityEngine;

/// <summary>
/// It's a scrollbale panel which keeps one sinlge player data on the ranking
/// </summary>
public class RankingEntry : RootRankingEntry
{
    public TextBoxWidthScript playerNameLabel, placeLabel, mightLabel, attackLabel, viewLabel;
    public ButtonScript viewButton, attackButton;
    public GameObject shieldIcon, nameBackground;
    public SpriteRenderer onlineIcon;
    public Sprite onlineSprite, offlineSprite;
    public ReplacePlaceholderScript replacePlaceholderScript;

    /// <summary>
    /// Static, so it is shared by every row. When true, an attack click requests a switch to Arena
    /// gameplay for that user instead of calling parent.ClickAttack.
    /// </summary>
    public static bool devOptionArena = false;

    [HideInInspector]
    public FriendAddOrChatButton friendButton;
    private string userID;

    private bool isShielded;
    private bool isOnline;
    private bool disabledOnStart;

    public string UserID
    {
        get
        {
            return userID;
        }
        // Setting the ID also forwards it to the friend button when one exists, so the button
        // targets the same player as the row.
        set
        {
            userID = value;

            if (friendButton != null)
            {
                friendButton.PlayerID = value;
            }
        }
    }

    public string PlayerName
    {
        set
        {
            // The "<clipY>" prefix matches the other labels of this row, which get the same prefix
            // in Awake.
            playerNameLabel.Text = "<clipY>" + value;

            if (friendButton != null)
            {
                friendButton.DisplayName = value;
            }
        }
    }

    public bool IsShielded
    {
        get
        {
            return isShielded;
        }
        set
        {
            isShielded = value;
            shieldIcon.SetActive(value);
        }
    }

    public bool IsOnline
    {
        get
        {
            return isOnline;
        }
        set
        {
            isOnline = value;

            if (value)
            {
                onlineIcon.sprite = onlineSprite;
            }
            else
            {
                onlineIcon.sprite = offlineSprite;
            }
        }
    }

    /// <summary>
    /// The click handlers read userID when they are clicked, not now, so they follow whatever ID
    /// Init sets later. Both do nothing while clickAllowed is false.
    /// </summary>
    private void Awake()
    {
        attackButton.OnClickMethod = delegate()
        {
            if (clickAllowed)
            {
                if (!devOptionArena)
                {
                    parent.ClickAttack(userID);
                }
                else
                {
                    // The sync shield is shown before the gameplay change is requested.
                    ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
                    GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Arena, userID);
                }
            }
        };

        viewButton.OnClickMethod = delegate()
        {
            if (clickAllowed)
            {
                parent.ClickView(userID);
            }
        };

        viewLabel.SetText("<clipY>" + Translate.Simple("Button.View"));
        attackLabel.SetText("<clipY>" + Translate.Simple("Button.Attack"));
    }

    public void Init(string userID)
    {
        // The friend button is built on the first Init only. Later calls reuse it, which lets the
        // same row be initialised again for another user.
        if (friendButton == null)
        {
            friendButton = replacePlaceholderScript.ManualExecution<FriendAddOrChatButton>();
        }

        UserID = userID;

		// Any glow left from a previous user is cleared before deciding whether this row belongs
		// to the local player.
		GlowScript.DeleteGlow(nameBackground);

		if (userID.Equals(GlobalController.Instance.UserID))
		{
			Material mat = ReferenceDictionary.GetMaterial(
				ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
			viewButton.SetColliderEnable(false);
			viewButton.GetComponent<Renderer>().sharedMaterial = mat;
			attackButton.SetColliderEnable(false);
			attackButton.GetComponent<Renderer>().sharedMaterial = mat;
			// Marks the row so that Update returns early and never re-enables the attack button on
			// the player's own row.
			disabledOnStart = true;

            GlowScript.CreateGlow(nameBackground, GlowScript.GLOW_TYPE.RIBBON,
                ReferenceDictionary.GetMaterial(
                    ReferenceDictionary.MATERIAL_KEY.CLIP_Y)
            );
		}
		else
		{
            Material mat =
                ReferenceDictionary.GetMaterial(
                    ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
            viewButton.SetColliderEnable(true);
            viewButton.GetComponent<Renderer>().sharedMaterial = mat;
            attackButton.SetColliderEnable(true);
            attackButton.GetComponent<Renderer>().sharedMaterial = mat;
            disabledOnStart = false;
		}
    }

    /// <summary>
    /// Each frame, for rows of other players, this enables or disables the attack button according
    /// to whether an attack can start. The IsDisabled checks mean the button and its material
    /// change only when that state flips, not on every frame.
    /// </summary>
    void Update()
    {
        if (disabledOnStart)
        {
            return;
        }
        if (UnitManager.Instance.CheckIfCanStartAttack())
        {
            if (attackButton.IsDisabled)
            {
                attackButton.Enable(Color.white);
                attackButton.GetComponent<Renderer>().sharedMaterial =
                    ReferenceDictionary.GetMaterial(
                        ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
            }
        }
        else if (!attackButton.IsDisabled)
        {
            attackButton.Disable(Color.white);
            Material mat =
                ReferenceDictionary.GetMaterial(
                    ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
            attackButton.GetComponent<Renderer>().sharedMaterial = mat;
        }
    }

    //click enabling/disabling
    bool clickAllowed;
    public override bool IsClickPanelAllowed
    {
        get { return clickAllowed; }
        set
        {
            clickAllowed = value;
        }
    }

    /// <summary>
    /// Applies the CLIP_Y material to this entry through SetChildAndParentMaterials.
    /// </summary>
    public void SetMaterial(float topValue, float botValue)
    {
        Material mat = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
        gameObject.SetChildAndParentMaterials(mat);
    }
}
