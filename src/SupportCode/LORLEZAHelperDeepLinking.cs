/*
 * Handles deep links through a single kept instance. The URL callback, or regaining focus during
 * Village gameplay once the game is loaded, calls OnReturnToGame. That reads the link from the
 * plugin wrapper and starts a coroutine which waits for the tutorial and the nickname, then opens
 * either the promo codes window or the premium shop.
 */
using System.Collections;
using GooglePlayGames;
using UnityEngine;

public class LORLEZAHelperDeepLinking : MonoBehaviour {

    private string deeplink;
	public static bool isGameLoaded = false;

	void Awake() {
		// The first instance is kept; any later copy destroys its own GameObject.
		if ( instance != null && instance != this ) {
			Destroy( this.gameObject );
			return;
		}
		instance = this;
	}
	
	private static LORLEZAHelperDeepLinking instance = null;
	
	public static string GetDeepLink(){
		return instance.deeplink == null ? string.Empty : instance.deeplink;
	}
	
    public void _urlCallback(string link)
    {
		Log.Msg("Link: " + link);
        deeplink = link;
        OnReturnToGame();
    }
		
	private void OnApplicationFocus(bool focusStatus) {
		if (focusStatus && Main.gameplayType == GameplayType.Village && isGameLoaded) {
			OnReturnToGame();
		}
	}

	public static void OnReturnToGame() {
		string deeplinkString = LORLEZAExternalPluginsWrapper.GetDeepLink();
		// On iPhone the coroutine starts even when there is no link; in that case it only clears
		// deeplink.
		if ( (deeplinkString != "NONE" && !string.IsNullOrEmpty(deeplinkString)) || Application.platform == RuntimePlatform.IPhonePlayer) {
			instance.StartCoroutine( instance.WaitForTutorialFinish( deeplinkString ) );
		} 
    }
	
	private IEnumerator WaitForTutorialFinish( string link ) {	
		// Polls every 5 seconds until the tutorial is over and the village owner's nickname is
		// set.
		while ( Tutorial.isTutorial  || !GameData.VillageOwner.IsNickSet) {
			yield return new WaitForSeconds(5);
		}
		
		if ( link != "NONE" && !string.IsNullOrEmpty(link)) {
			Log.Msg("Deeplink: " + link);
			if ( link.Contains( "promocodes" )) {
				WindowManager.OpenWindow( WindowType.PROMOCODES, true );
				PromoCodesManager pc = FindObjectOfType<PromoCodesManager>();
				pc.SendCodeFromIntent( link );  
			} else if (link.Contains( "shop" )) {
				yield return new WaitForSeconds(1);					
				WindowManager.OpenShopAtPremium();
			}
		}

		instance.deeplink = string.Empty;
	}
		
}
