/// <summary>
/// Scriptpart of a button on the summary screeen after fighting
/// </summary>
public class WildHuntTryAgainButtonScript : ButtonScript {

	public TextBoxWidthScript label;
    bool isClicked = false;
    /// <summary>
    /// Static and set only here; this class never resets it.
    /// </summary>
    public static bool WasClickedThisRun = false;

    public override void Start () {

		OnClickMethod = () => {

			// isClicked lets only the first click take effect for this button instance.
			if(isClicked)
			{
				return;
			}

			// grey out the end button
			var summary = ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY);
			summary.wildHuntButtonEnd.Disable(UnityEngine.Color.white);
			SpecialMath.SetChildAndParentMaterials(summary.wildHuntButtonEnd.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));

			isClicked = true;
            WasClickedThisRun = true;

			AttackWindow.Attack();

			ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
            // Requests the same WildHuntNext event as the next button, with an extra argument of
            // 1, and unlike that button does not raise the Wild Hunt progress first.
            GS_Events.RequestEvent(GS_Events.WildHuntNext, 1);

		};
	}
}
