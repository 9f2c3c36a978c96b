/// <summary>
/// Button on the summary window that ends the Wild Hunt run. Below progress 19 it first asks for
/// confirmation through a dialog. Finish then greys out the next button, requests the surrender
/// event and passes the current progress to the GON_LEVEL achievement.
/// </summary>
public class WildHuntSurrenderButtonScript : ButtonScript {

	public TextBoxWidthScript label;

	public override void Start () {

		label.SetText(Translate.Simple("WildHunt.Surrender"));

		OnClickMethod = () => 
        {

            // At progress 19 or more, Finish runs without asking.
            if(GameData.WildHuntProgress < 19)
            {
                DialogWindow.AddMessage(Translate.Simple("SummaryWindow.WildHuntExitConfirm.Title"),
                                        Translate.Simple("SummaryWindow.WildHuntExitConfirm.Body"),
                                        () => {Finish();}
                                        );
            }
            else
            {
                Finish();
            }
		};
	}

    void Finish()
    {
        // grey out the next button
        var summary = ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY);
        summary.wildHuntButtonNext.Disable(UnityEngine.Color.white);
        SpecialMath.SetChildAndParentMaterials(summary.wildHuntButtonNext.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));

        GS_Events.RequestEvent(GS_Events.WildHuntSurrender);

        AchievementManager.Find(AchievementStructures.AchievementCondition.GON_LEVEL).SetProgressIfBigger(GameData.WildHuntProgress);
    }
}
