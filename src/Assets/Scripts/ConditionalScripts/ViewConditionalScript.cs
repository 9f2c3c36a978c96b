/*
 * Sets up and runs the screen shown while viewing a base. At setup it wires the close button to
 * return to the village and the attack button to request an attack check. It hides the attack
 * button for a guild view, and disables and desaturates it when the static attack flag is false.
 * Each frame it shows the selected building's name and level. Update relies on labels fetched in
 * OnGUIScriptStart, so setup must run first.
 */
using UnityEngine;

public class ViewConditionalScript : AbstractConditionalScript
{
	private TextBoxWidthScript attackLabel;

	private TextBoxWidthScript closeWindowLabel;

	private TextBoxWidthScript selectedInfoLabel;

	public SpriteRenderer avatarIcon;

	public SpriteRenderer avatarFrame;

	/// <summary>
	/// Only read during setup, so it must be set before OnGUIScriptStart runs; nothing here resets
	/// it.
	/// </summary>
	public static bool isPlayerCanAttack = false;

	public override void OnGUIScriptStart()
	{
		selectedInfoLabel = ElementManager.Get<TextBoxWidthScript>("View.SelectedInfoLabel");
		attackLabel = ElementManager.Get<TextBoxWidthScript>("View.AttackLabel");
		closeWindowLabel = ElementManager.Get<TextBoxWidthScript>("View.CloseLabel");
		ButtonScript button = ElementManager.Get<ButtonScript>("View.Attack");
		ElementManager.Get<ButtonScript>("CloseViewButton").OnClickMethod = delegate
		{
			ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
			GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
		};
		button.OnClickMethod = delegate
		{
			GS_Events.RequestEvent(GS_Events.AttackCheck, Main.PlayerID);
		};
		// The guild-view flag is cleared once used, so the attack button is hidden only for this
		// one opening.
		if (GuildMemberPanel.isGuildView)
		{
			button.gameObject.SetActive(false);
			GuildMemberPanel.isGuildView = false;
		}
		attackLabel.SetText(Translate.Simple("Attack"));
		closeWindowLabel.SetText(Translate.Simple("View.Close"));
		if (!isPlayerCanAttack)
		{
			button.Disable(Color.white);
			Material material = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
			button.GetComponent<SpriteRenderer>().sharedMaterial = material;
		}
	}

	private void Update()
	{
		if (Map.IsBuildingSelected())
		{
			selectedInfoLabel.gameObject.SetActive(true);
			// Visibility follows the selection every frame, but the text is rebuilt only when a
			// new building is picked.
			if (MapController.UserSelectedNewBuilding)
			{
				string text = Translate.Simple(BuildingConfig.Load(Map.GetSelectedBuildingInfo().Type).name);
				selectedInfoLabel.SetText(text + " (" + Translate.Simple("Level") + " " + Map.GetSelectedBuildingInfo().CurrentUpgradeLevel + ")");
			}
		}
		else
		{
			selectedInfoLabel.gameObject.SetActive(false);
		}
	}

	public void SetAvatar(string avatarKey)
	{
		// Deferred until the windows are ready because the miniature data comes from the chat
		// window.
		WindowManager.ExecuteWhenAllWindowsAreReady(delegate
		{
			ChatWindow.MiniatureData miniatureByKey = ElementManager.Get<ChatWindow>("WindowType." + WindowType.CHAT).GetMiniatureByKey(avatarKey);
			avatarFrame.sprite = ReferenceDictionary.GetSprite(miniatureByKey.frameKey);
			avatarIcon.sprite = CommonReferences.FindMiniature(miniatureByKey.miniatureKey);
			// When flipAxisX is true the Y rotation is 0; when it is false it is 180, which
			// mirrors the icon.
			avatarIcon.transform.localRotation = Quaternion.Euler(0f, (float)((!miniatureByKey.flipAxisX) ? 180 : 0), 0f);
		});
	}
}
