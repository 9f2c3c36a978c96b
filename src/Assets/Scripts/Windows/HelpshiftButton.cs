/*
 * Sets the button's translated label and installs a click handler that builds a plain-text
 * diagnostic report and opens it as the body of a support mail through a mailto link. The report
 * depends on session state: full player details when both a user ID and game data exist, only the
 * ID when game data is absent, and a not-connected line otherwise.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class HelpshiftButton : ButtonScript
{
	public TextBoxWidthScript label;
	public TextBoxWidthScript counterLabel;
	public GameObject counter;
	
	public override void Start ()
	{
		// The counter badge starts hidden, and the null check allows it to be absent.
		if(counter != null){ counter.SetActive(false); }
		label.SetText(Translate.Simple("Options.Help"));
		
		OnClickMethod = delegate() {
			
			string mailBody = string.Empty;
			if(!string.IsNullOrEmpty(GlobalController.Instance.UserID) && !GameData.IsInstanceNull()){
				mailBody += "ID: " + GlobalController.Instance.UserID;
				if(!string.IsNullOrEmpty(GameData.Player.Nick)){
					mailBody += "\r\nName: " + GameData.Player.Nick;
				}
				mailBody += "\r\nLang: " + GlobalController.SelectedLangCode;
				// A nonzero master texture limit means textures are drawn at reduced resolution,
				// which is reported as Low.
				mailBody += "\r\nQuality: " + (QualitySettings.masterTextureLimit != 0 ? "Low" : "High");
				mailBody += "\r\nGlory: " + GameData.Might + "/" + GameData.MaxMight;
				mailBody += "\r\nCity Hall Level: " + Map.FindBuildingByID(0).UpgradeLevel;
				// Created is read as milliseconds since the Unix epoch: multiplying by 10000 turns
				// milliseconds into 100-nanosecond ticks, so Created = 1000 gives one second after
				// 1970-01-01 UTC.
				mailBody += "\r\nCreated: " + new System.DateTime((new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).Ticks + GameData.Created * 10000, System.DateTimeKind.Utc).ToString("yyyy-MM-dd HH:mm:ss");
				
				string accCodename = "Default";
				// The login checks run in order, so the first provider found logged in names the
				// account.
				if(FacebookControlCore.IsLoggedIn()) accCodename = "Facebook";
				else if(GooglePlusController.Instance.IsLoggedIn()) accCodename = "Google+";
				mailBody += "\r\nAccount: " + accCodename;
				if(!string.IsNullOrEmpty(GameData.GuildName)){
					mailBody += "\r\nAlliance: " + GameData.GuildName;
				}
				
				string lt = "D";
				// Below 3600000*24*14 the tag is N, above 3600000*24*30 it is T, and between the
				// two it stays D.
				if(GameData.VillageLifetime < 3600000L*24*14){ lt = "N"; }
				if(GameData.VillageLifetime > 3600000L*24*30){ lt = "T"; }
				
				string pr = "N";
				if(GameData.Payer){ pr = "P"; }
				
				mailBody += "\r\nDebug Tags: " + lt + "/" + pr;
				
			}else if(!string.IsNullOrEmpty(GlobalController.Instance.UserID) && GameData.IsInstanceNull()){
				mailBody += "ID: " + GlobalController.Instance.UserID;
			}else{
				mailBody += "Not connected to any server.";
			}

			string system = "Android";
			
			mailBody += "\r\nSystem: " + system;
			mailBody += "\r\nDevice: " + SystemInfo.deviceModel;

			// EscapeURL encodes spaces as plus signs, which mail clients would show literally, so
			// they are swapped for %20.
			Application.OpenURL("mailto:support@game.example?subject=Please%20Help!&body="+ WWW.EscapeURL(mailBody+"\r\n\r\n").Replace("+","%20"));

		};
	}
}
