/*
 * Asks the player to rate the game with three buttons whose handlers and labels are set in Start.
 * Each button reports its own answer code through GS_Events (1 yes, 2 later, 3 never) and hides
 * the dialog; Yes also opens the store page first.
 */
using UnityEngine;

public class RateGameInput : MonoBehaviour
{
    public ButtonScript buttonYes;
    public ButtonScript buttonNo;
    public ButtonScript buttonNever;
    public TextBoxWidthScript buttonYesText;
    public TextBoxWidthScript buttonNoText;
    public TextBoxWidthScript buttonNeverText;
    public TextBoxWidthScript titleText;
    public TextBoxWidthScript rateDescriptionText;

    /// <summary>
    /// Nothing happens here; setup waits for Start, which Unity runs the first time the object is
    /// active.
    /// </summary>
    public void Activate() { /* NOP */ }

    private void Start()
    {
        buttonYes.OnClickMethod = delegate()
        {
            // The store page opens before the answer is reported and the dialog hides.
            Application.OpenURL("market://details?id=com.worldclash.mobile");
            GS_Events.RequestEvent(GS_Events.RateGame, 1);
            Hide();
        };

        buttonNo.OnClickMethod = delegate()
        {
            GS_Events.RequestEvent(GS_Events.RateGame, 2);
            Hide();
        };

        buttonNever.OnClickMethod = delegate()
        {
            GS_Events.RequestEvent(GS_Events.RateGame, 3);
            Hide();
        };

        buttonYesText.SetText(Translate.Simple("Dialog.RateYes"));
        buttonNoText.SetText(Translate.Simple("Dialog.RateSoon"));
        buttonNeverText.SetText(Translate.Simple("Dialog.RateNever"));
        titleText.SetText(Translate.Simple("Dialog.RateTitile"));
        rateDescriptionText.SetText(Translate.Simple("Dialog.RateDescription"));
    }

    private void Update()
    {
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
