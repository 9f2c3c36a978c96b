/// <summary>
/// Button on the summary window that advances to the next Wild Hunt fight. Its first click greys
/// out the surrender button, raises the Wild Hunt progress in GameData, starts the attack, shows
/// the sync shield and requests WildHuntNext; isClicked makes later clicks do nothing.
/// </summary>
public class WildHuntNextButtonScript : ButtonScript {

	public TextBoxWidthScript label;
    bool isClicked = false;

    public override void Start () {

		label.SetText(Translate.Simple("WildHunt.Next"));

		OnClickMethod = () => {

			if(isClicked)
			{
				return;
			}

			// grey out the surrender button
			var summary = ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY);
			summary.wildHuntButtonSurrender.Disable(UnityEngine.Color.white);
			SpecialMath.SetChildAndParentMaterials(summary.wildHuntButtonSurrender.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));

			isClicked = true;

			GameData.WildHuntIncrease();

			AttackWindow.Attack();

			ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
			GS_Events.RequestEvent(GS_Events.WildHuntNext);
		};
	}
}
