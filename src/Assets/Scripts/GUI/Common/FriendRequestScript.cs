using UnityEngine;
using SmartLocalization;
using CatlikeCoding.TextBox;

public class FriendRequestScript : MonoBehaviour {

	public string 					PlayerID			{ get; private set; }
	public string 					PlayerName			{ get; private set; }

	public ButtonScript 			cancelRequestButton;
	public ButtonScript 			acceptRequestButton;
	public ButtonScript 			viewPlayerButton;

	public TextBoxWidthScript 		messageLabel;
	public TextBox					dateLabel;

	private bool					isSend;
	private bool					materialsSet;

	public void Prepare( string playerID, string playerNick, string guildName, string date, float clipTop, float clipDown ) {
		if( !materialsSet ) {
			SpecialMath.SetChildAndParentMaterials( gameObject, ReferenceDictionary.GetMaterial( ReferenceDictionary.MATERIAL_KEY.CLIP_Y ) );
			materialsSet = true;
		}

		PlayerID						= playerID;
		isSend							= acceptRequestButton == null;
		
		if( !isSend )					acceptRequestButton.OnClickMethod = OnClickAccept;
		cancelRequestButton.OnClickMethod = OnClickCancel;
		viewPlayerButton.OnClickMethod	= OnClickView;

		dateLabel.SetText( "<cyanY>" + SpecialMath.JavascriptTimeToDiffString( SpecialMath.ToLong( date ), true ) );
		dateLabel.RenderText();

		string text;

		if( isSend ) {
			if( guildName == null )		text = Translate.Simple( "Friendlist.RequestSendNoGuild", false );
			else {
				text					= Translate.Simple( "Friendlist.RequestSendFull", false );
				text					= text.Replace( "{GUILD}", ( "</><brownClipY>" + guildName + "</><clipY>" ) );
			}
		} else {
			if( guildName == null )		text = Translate.Simple( "Friendlist.RequestRecvNoGuild", false );
			else {
				text					= Translate.Simple( "Friendlist.RequestRecvFull", false );
				text					= text.Replace( "{GUILD}", ( "</><brownClipY>" + guildName + "</><clipY>" ) );
			}
		}

		if( playerNick == null )		PlayerName = SpecialMath.GenerateAnonymousName( playerID );
		else							PlayerName = playerNick;

		text							= text.Replace( "{PLAYER}", ( "</><nickNameY>" + PlayerName + "</><clipY>" ) );

		messageLabel.SetText( "<clipY>" + text + "</>" );

		if( Main.gameplayType != GameplayType.Village && viewPlayerButton != null ) {
			SpecialMath.SetChildAndParentMaterials( viewPlayerButton.gameObject, ReferenceDictionary.GetMaterial( ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y ) );
			viewPlayerButton.DestroyScriptAndCollider();
			viewPlayerButton			= null;
		}
	}

	private void OnClickCancel() {
		if( isSend ) {
			DialogWindow.AddTranslatedMessage( "Friendlist.CancelRequest.Title", "Friendlist.CancelRequest.Body", delegate() { GS_Events.RequestEvent( GS_Events.FriendReqCan, PlayerID ); }, true );
		} else {
			DialogWindow.AddTranslatedMessage( "Friendlist.DeclineRequest.Title", "Friendlist.DeclineRequest.Body", delegate() { GS_Events.RequestEvent( GS_Events.FriendReqDec, PlayerID ); }, true );
		}
	}

	private void OnClickAccept() {
		if( isSend )		return;
		DialogWindow.AddTranslatedMessage( "Friendlist.AcceptRequest.Title", "Friendlist.AcceptRequest.Body", delegate() { GS_Events.RequestEvent( GS_Events.FriendReqAcc, PlayerID ); }, true );
	}

	private void OnClickView() {
		ViewConditionalScript.isPlayerCanAttack = UnitManager.Instance.CheckIfCanStartAttack();
		GS_Events.RequestEvent( GS_Events.ChangeGameplayType, GameplayType.View, PlayerID );
		ElementManager.Get( "SyncEventShield" ).GetComponent<ServerSyncScript>().Show();
	}

	public bool SetClickAllowed {
		set {
			cancelRequestButton.SetClickAllowed			= value;
			if( acceptRequestButton != null )				acceptRequestButton.SetClickAllowed = value;
			if( viewPlayerButton != null )					viewPlayerButton.SetClickAllowed = value;
		}
	}
}
