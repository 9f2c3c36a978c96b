/// <summary>
/// Clicking opens a confirmation dialog, and on confirm it shows the sync shield and requests a
/// switch to Edit gameplay.
/// </summary>
public class EditModeButtonScript : BBSButton
{
	public override void Start()
	{
		OnClickMethod = delegate
		{
			DialogWindow.AddMessage(
				Translate.Simple("EnterEditModeTitle", false),
				Translate.Simple("EnterEditMode", false),
				delegate
				{
					ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
					GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Edit);
				},
				true
			);
		};
	}
}
