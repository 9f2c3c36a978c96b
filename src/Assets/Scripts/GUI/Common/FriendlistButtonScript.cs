/*
 * Keeps the friend-list button's two badges in step with unread chat messages and received friend
 * requests. It polls both counts every 0.2 seconds and redraws, animates and plays a sound only
 * when a count changes. Clicking the button opens the friend-list window.
 */
using CatlikeCoding.TextBox;
using SmartLocalization;
using UnityEngine;

public class FriendlistButtonScript : ButtonScript {

	public 			TextBox msgCounter;
	public 			TextBox friendRequestCount;

	private			float updateTimer;
	/// <summary>
	/// Starting at -1 makes the first poll differ from any non-negative count, so both badges
	/// render on the first update.
	/// </summary>
	private			int prevChatCount				= -1;
	private			int prevReqCount				= -1;

	public override void Start () {
		OnClickMethod = Open;

		if( Main.gameplayType != GameplayType.Village && !GUIIconManager.isChatVisible )		gameObject.SetActive( false );

		msgCounter.SetTextWithRender( string.Empty );
		friendRequestCount.SetTextWithRender( string.Empty );
	}

	private void Update() {

		// Timer
		updateTimer			-= Time.unscaledDeltaTime;
		// Unscaled time keeps the polling going while the game's time scale is zero.
		if( updateTimer >= 0f )		return;
		updateTimer			= 0.2f;

		// Chat logic
		int newMsgCount		= ChatManager.CountAllNewMessages();

		if( newMsgCount != prevChatCount ) {

			// Any change to a positive count, up or down, replays the animation and sound, and a
			// count of zero clears the badge.
			if( newMsgCount > 0 ) {
				msgCounter.SetText( ( "<cyan>" + newMsgCount ) );
				ChatManager.NewMessageAnimation( msgCounter.gameObject );
				SoundManager.PlaySound( SoundName.CHAT_MESSAGE );
			} else {
				msgCounter.SetText( string.Empty );
			}

			msgCounter.RenderText();
			prevChatCount = newMsgCount;
		}

		// Request logic
		int newReqCount		= FriendManager.CountRecv();

		if( newReqCount != prevReqCount ) {

			if( newReqCount > 0 ) {
				friendRequestCount.SetText( ( "<statGain>" + newReqCount ) );
				ChatManager.NewMessageAnimation( friendRequestCount.gameObject );
				SoundManager.PlaySound( SoundName.FRIEND_INVITE );
			} else {
				friendRequestCount.SetText( string.Empty );
			}

			friendRequestCount.RenderText();
			prevReqCount = newReqCount;
		}
	}

	private static void Open() {
		WindowManager.OpenWindow( WindowType.FRIENDLIST, true );
	}

}
