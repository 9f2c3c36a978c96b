/*
 * A button that either opens a chat with a player who is already a friend or offers to send that
 * player a friend request. Start registers it with the auto-updater and wires the click handler.
 * From then on, AutoUpdate polls FriendManager's change counter and only refreshes when it differs
 * from lastKnownChange. A refresh picks the icon, material and enabled state for PlayerID. The
 * inChatMode flag set during a refresh decides what a later click does.
 */
using UnityEngine;

public class FriendAddOrChatButton : ButtonScript, IAutoUpdatable
{
    public Sprite addIcon, chatIcon;
    public SpriteRenderer iconRenderer;

    [HideInInspector]
    public ulong lastKnownChange = 0;
    [HideInInspector]
    public bool allowClick = true;
    private bool inChatMode;

    [HideInInspector]
    public string PlayerID { get; set; }
    [HideInInspector]
    public string DisplayName { get; set; }

    public override void Start()
    {
		AutoUpdater.Register(this);
		OnClickMethod = OnButtonClick;
    }

    private void OnButtonClick()
    {
        if (!allowClick)
            return;

        if (inChatMode)
        {
            FriendManager.OpenFriendChatByID(PlayerID, DisplayName);
        }
        else if (FriendManager.CanRequestFriend(PlayerID))
        {
            // The request event is sent only from the dialog's confirm callback, and it holds a
            // global lock with no minimal time.
            DialogWindow.AddTranslatedMessage("Friendlist.SendRequest.Title", "Friendlist.SendRequest.Body", delegate {
				LockItem gsLock = GlobalLock.Create();
				gsLock.minimalTime = 0f;
				GS_Events.RequestEvent(GS_Events.FriendReqSend, PlayerID, gsLock);
			});
        }
    }

	public void AutoUpdate()
    {
        // Unity's overloaded equality reports a destroyed component as null, so a destroyed button
        // removes itself from the auto-updater here.
        if (this == null)
        {
            AutoUpdater.Unregister(this);
            return;
        }

        // Without a player the button hides itself and clears lastKnownChange, so it refreshes
        // once an ID is assigned.
        if (PlayerID == null)
        {
            gameObject.SetActive(false);
            lastKnownChange = 0;
            return;
        }

		// While the parent is inactive the refresh is skipped and lastKnownChange stays stale, so
		// a pending change is applied once the parent is shown.
		if (!gameObject.transform.parent.gameObject.activeSelf)
			return;

		SetMatterialsAndIcon();
    }

	public void SetMatterialsAndIcon()
	{
		if (FriendManager.LastChangeID != lastKnownChange)
		{
			gameObject.SetActive(true);
			lastKnownChange = FriendManager.LastChangeID;

			// Branch order matters. A friend gets an enabled chat button. A pending sent request
			// gets a greyed, disabled add button, as does any other case where no request is
			// allowed, such as the player's own ID. Everyone else gets an enabled add button.
			if (FriendManager.IsFriend(PlayerID))
			{
                iconRenderer.sprite = chatIcon;
                inChatMode = true;
                SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
                Enable(Color.white);
            }
            else if (FriendManager.IsRequestSend(PlayerID))
            {
                iconRenderer.sprite = addIcon;
                inChatMode = false;
                SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y));
                Disable(Color.white);
			}
			else if (FriendManager.CanRequestFriend(PlayerID))
			{
                iconRenderer.sprite = addIcon;
                inChatMode = false;
                SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
                Enable(Color.white);
			}
			else {
                iconRenderer.sprite = addIcon;
                inChatMode = false;
                SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y));
                Disable(Color.white);
            }
        }
    }
}
