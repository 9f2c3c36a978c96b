using UnityEngine;
using CatlikeCoding.TextBox;

public class FriendEntryScript : MonoBehaviour {
	
	public string 						PlayerID					{ get; private set; }
	public string 						PlayerName					{ get; private set; }
	public bool							IsOnline					{ get; private set; }
	public string 						Channel						{ get; private set; }
	public int							GetUnreadMessageCount		{ get { return lastMsgCount; } }
	public bool							RequestSorting				{ get; set; }

	public ButtonScript 				removeFriendButton;
	public ButtonScript 				viewFriendButton;
	public ButtonScript 				openFriendChatButton;
	public ButtonScript 				playerNameOpenChat;

	public TextBoxWidthScript 			playerNameLabel;
	public TextBoxWidthScript			playerMightLabel;
	public TextBoxWidthScript			guildNameLabel;
	public TextBoxWidthScript			guildPointsLabel;
	public TextBox						lastOnlineLabel;

	public SpriteRenderer				guildPanelRenderer;
	public SpriteRenderer				playerPanelRenderer;
	public AutoPanel					background;

	public GameObject					noGuildObject;
	public TextBoxWidthScript			unreadMessagesLabel;

	private bool						materialsSet;
	private int							lastMsgCount				= -1;

	public void Prepare( string playerID, string playerNick, string guildName, int guildPoints, bool isOnline, string lastOnline, int might, float clipTop, float clipDown ) {

		if( !materialsSet ) {
			SpecialMath.SetChildAndParentMaterials( gameObject, ReferenceDictionary.GetMaterial( ReferenceDictionary.MATERIAL_KEY.CLIP_Y ) );
			materialsSet = true;
		}

		PlayerID							= playerID;

		removeFriendButton.OnClickMethod	= OnClickRemove;
		viewFriendButton.OnClickMethod		= OnClickView;
		openFriendChatButton.OnClickMethod	= OnClickOpenChat;
		playerNameOpenChat.OnClickMethod	= OnClickOpenChat;

		if( playerNick == null )			PlayerName = SpecialMath.GenerateAnonymousName( playerID );
		else								PlayerName = playerNick;

		playerNameLabel.SetText( "<nickNameY>" + PlayerName );
		playerMightLabel.SetText( SpecialIcons.GetMightY( might ) );

		if( guildName == null ) {
			guildNameLabel.SetText( string.Empty );
			guildPointsLabel.SetText( string.Empty );
			noGuildObject.SetActive( true );
		} else {
			guildNameLabel.SetText( ( "<brownClipY>" + guildName ) );
			guildPointsLabel.SetText( SpecialIcons.GetGuildPointsY( guildPoints ) );
			noGuildObject.SetActive( false );
		}

		RefreshStatus( isOnline, lastOnline );

		Channel								= ChatManager.CreateChannelName( PlayerID );
		lastMsgCount						= ChatManager.CountNewMessages( Channel );

		if( lastMsgCount > 0 )				unreadMessagesLabel.SetText( "<clipY>" + lastMsgCount );
		else								unreadMessagesLabel.SetText( string.Empty );

		if( Main.gameplayType != GameplayType.Village && viewFriendButton != null ) {
			SpecialMath.SetChildAndParentMaterials( viewFriendButton.gameObject, ReferenceDictionary.GetMaterial( ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y ) );
			viewFriendButton.DestroyScriptAndCollider();
			viewFriendButton				= null;
		}
	}

	public void RefreshStatus( bool isOnline, string lastOnline ) {

		IsOnline 							= isOnline;

		if( isOnline ) {

			background.panelMaterial		= AutoPanel.PanelMaterial.CLIP_Y;

			playerPanelRenderer.sharedMaterial = ReferenceDictionary.GetMaterial( ReferenceDictionary.MATERIAL_KEY.CLIP_Y );
			lastOnlineLabel.gameObject.SetActive( false );

		} else {

			background.panelMaterial		= AutoPanel.PanelMaterial.DESATURATION_CLIP_Y;

			playerPanelRenderer.sharedMaterial = ReferenceDictionary.GetMaterial( ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y );
			lastOnlineLabel.gameObject.SetActive( true );
			lastOnlineLabel.SetText( "<clipY>" + Translate.Simple( "Friendlist.LastOnline", false ) + ":\n" + ( lastOnline == null ? "error" : SpecialMath.JavascriptTimeToDiffString( SpecialMath.ToLong( lastOnline ), true ) ) );
			lastOnlineLabel.RenderText();
		}

		background.UpdateMaterials();
	}

	private void OnClickRemove() {
		DialogWindow.AddTranslatedMessage( "Friendlist.RemoveFriend.Title", "Friendlist.RemoveFriend.Body", delegate() { GS_Events.RequestEvent( GS_Events.FriendRemove, PlayerID ); }, true );
	}

	private void OnClickView() {
		ViewConditionalScript.isPlayerCanAttack = UnitManager.Instance.CheckIfCanStartAttack();
		GS_Events.RequestEvent( GS_Events.ChangeGameplayType, GameplayType.View, PlayerID );
		ElementManager.Get( "SyncEventShield" ).GetComponent<ServerSyncScript>().Show();
	}

	private void OnClickOpenChat() {
		FriendManager.OpenFriendChatByChannel( Channel, PlayerName );
	}

	public bool SetClickAllowed {
		set {
			removeFriendButton.SetClickAllowed			= value;
			
			if( viewFriendButton != null )					viewFriendButton.SetClickAllowed = value;
			
			openFriendChatButton.SetClickAllowed		= value;
			playerNameOpenChat.SetClickAllowed			= value;
		}
	}

	private void Update() {

		int check										= ChatManager.CountNewMessages( Channel );

		if( check != lastMsgCount ) {

			lastMsgCount								= check;

			if( check > 0 ) {
				
				unreadMessagesLabel.SetText( "<clipY>" + check );
				ChatManager.NewMessageAnimation( unreadMessagesLabel.gameObject );

			} else {

				unreadMessagesLabel.SetText( string.Empty );
			}

			RequestSorting								= true;
		}
	}
}
