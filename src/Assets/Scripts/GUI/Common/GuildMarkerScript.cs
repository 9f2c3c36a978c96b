/*
 * Shows a guild marker with the guild name and at most one clickable icon. Refresh picks the icon:
 * unclaimed trophies when the reward upgrade is owned; otherwise a pulsing guild-war icon while a
 * guild war is active and unfinished; otherwise none. It then rebuilds the label, adding the
 * pending application count for leaders and officers. currentView records the icon shown and gates
 * both the trophy click and the pulse in Update.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class GuildMarkerScript : MonoBehaviour {

	public 			Sprite 			trophiesIcon;
	public 			Sprite 			guildWarIcon;

	public 			TextBox			text;
	public 			ButtonScript	button;
	public			Transform		scalableObject;

	public			SpriteRenderer	icon;
	public			EasingComponent easingComp;

	public			bool			sync;

	private			MarkerView		currentView					= MarkerView.None;

	private enum MarkerView {
		Trophies						= 0,
		GuildWar						= 1,
		None							= 2,
	}

	private void Start() {
		HideIcon();
	}

	private void ShowTrophies() {
		easingComp.ResetAndPlay();
		button.SetColliderEnable( true );
		ShowIcon( trophiesIcon, delegate { CollectTrophies(); }, 0f );
		currentView													= MarkerView.Trophies;
	}

	public void CollectTrophies() {
		// Once set, sync blocks repeat reward requests until it is cleared outside this method.
		if( !sync && currentView == MarkerView.Trophies ) {
			GS_Events.RequestEvent( GS_Events.GuildReward, this, icon.transform.position );
			sync													= true;
		}
	}

	private void ShowGuildWar() {
		easingComp.ResetAndPlay();
		// The easing is reset and then disabled, and the war icon is scaled by the shared marker
		// pulse in Update.
		easingComp.enabled											= false;
		button.SetColliderEnable( true );
		ShowIcon( guildWarIcon, delegate { UberModeButtonScript.ExecuteClick(); }, 0.13f );
		currentView													= MarkerView.GuildWar;
	}

	private void ShowIcon( Sprite iconSprite, SimpleDelegate onClick, float xPos ) {
		icon.gameObject.SetActive( true );
		icon.sprite													= iconSprite;
		Vector3 lPos												= icon.gameObject.transform.localPosition;
		lPos.x														= xPos;
		icon.gameObject.transform.localPosition						= lPos;

		if( onClick != null ) {
			button.Enable();
			button.OnClickMethod									= onClick;
		} else {
			button.Disable();
		}
	}

	public void HideIcon() {
		button.SetColliderEnable( false );
		icon.sprite													= null;
		icon.gameObject.SetActive( false );
		button.Disable();
		// The scale reset matters because Update only writes the scale while the guild-war view is
		// shown.
		scalableObject.localScale 									= StaticDefinition.Vector3One;
		currentView													= MarkerView.None;
	}
	
	private void Update() {
		if( CoreScript.DoRareUpdate && currentView == MarkerView.GuildWar )
			scalableObject.localScale								= GeneratorMarkerScript.scale;
	}

	public void Refresh() {
		string 		guildName										= GameData.GuildName;

		// Refresh icon status
		if( !GameData.GuildReward && GameData.Player.GetGuildUpgradesLevels( GuildUpgradeConfig.GUILD_UPGRADE.GUILD_REWARD ) >= 1 ) {
			
			// Enable collectable trophies
			ShowTrophies();
			
		} else if( GuildWindow.ActiveUber != null && GuildWindow.UberState < 100f && GuildWindow.UberStart > 0f ) {
			
			// Other guild can scout us. Let's go to battle!
			ShowGuildWar();
			
		} else {
			HideIcon();
		}

		// Refresh text
		if( GameData.GuildRank == GUILD_RANK.LEADER || GameData.GuildRank == GUILD_RANK.OFFICER ) {
			if( GameData.GuildApplications > 0 )
				guildName											+= "\n" + Translate.Simple( "Tooltop.NewAplication" ) + " " + GameData.GuildApplications;
		}

		text.SetTextWithRender( ( "<near>" + guildName ) );
	}
}
