/*
 * Sets the button to open the offer wall when clicked and gives it a localized label.
 */
using UnityEngine;

public class OfferWallButton : BuyStuffButton
{
    public TextBoxWidthScript label;
    
    public void ManualActivation()
    {
        OnClickMethod = FyberScript.Instance.ShowOfferWall;
        ForceRightMaterials();
        label.SetText("<clipX>" + Translate.Simple("OfferWallLabel"));
    }
}
