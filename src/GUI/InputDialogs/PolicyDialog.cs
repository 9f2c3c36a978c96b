/*
 * Shows a consent dialog for the privacy policy, the terms of use, or both. Declining quits the
 * application. Accepting destroys the dialog and reports which documents were accepted. The static
 * IsActive flag records that a dialog is open: Show sets it, accept clears it, and Start uses it
 * to keep an instance hidden until Show is called.
 */
using UnityEngine;

public class PolicyDialog : MonoBehaviour
{
    /// <summary>
    /// The values are bit flags, so Both is 3, and the chosen value is sent as an int when the
    /// player accepts.
    /// </summary>
    public enum DISPLAY_TYPE
    {
        OnlyPrivacy = 1,
        OnlyTerms = 2,
        Both = OnlyPrivacy | OnlyTerms
    }
    DISPLAY_TYPE displayType;

    public TextBoxWidthScript titleLabel;
    public CatlikeCoding.TextBox.TextBox body;
    public CatlikeCoding.TextBox.TextBox termsOfUseLabel;
    public CatlikeCoding.TextBox.TextBox privacyLabel;
    public ButtonScript cancel;
    public ButtonScript accept;
    public ButtonScript termsOfUse;
    public ButtonScript privacy;

    public static bool IsActive { get; private set; }

    /// <summary>
    /// An instance that has not been shown hides itself; if Show has already set IsActive, it stays
    /// visible.
    /// </summary>
    void Start()
    {
        if (!IsActive)
        {
            gameObject.SetActive(false);
        }
    }

    public void Show(DISPLAY_TYPE display)
    {
        displayType = display;

        IsActive = true;
        privacyLabel.SetTextWithRender("<near>" + Translate.Simple("OptionsWindow.Privacy"));
        termsOfUseLabel.SetTextWithRender("<near>" + Translate.Simple("OptionsWindow.TermsOfService"));

        cancel.OnClickMethod = delegate()
        {
            Application.Quit();
        };

        accept.OnClickMethod = delegate()
        {
            Destroy(gameObject);
            IsActive = false;
            // The event carries the display type as a number, for example 2 when only the terms
            // were shown.
            GS_Events.RequestEvent(GS_Events.PolicyAndTermsAccept, (int) displayType);
        };

        termsOfUse.OnClickMethod = delegate()
        {
            Application.OpenURL("http://legal.example/___/redirect.php?type=ToS");
        };

        privacy.OnClickMethod = delegate()
        {
            Application.OpenURL("http://legal.example/___/redirect.php?type=PP");
        };

        titleLabel.SetText( Translate.Simple("PolicyDialog.Title") );
        // For a single document, the other link button is hidden and the remaining one is centred;
        // Both keeps both buttons where they are.
        if (display == DISPLAY_TYPE.OnlyPrivacy)
        {
            body.SetTextWithRender( Translate.Simple("PolicyDialog.Policy.Body") );
            ShowOne(privacy.gameObject, termsOfUse.gameObject);
        }
        else if (display == DISPLAY_TYPE.OnlyTerms)
        {
            body.SetTextWithRender( Translate.Simple("PolicyDialog.Terms.Body") );
            ShowOne(termsOfUse.gameObject, privacy.gameObject);
        }
        else
        {
            body.SetTextWithRender( Translate.Simple("PolicyDialog.Both.Body") );
        }
        
        gameObject.transform.position = new Vector3(0.0f, 0.0f, -29.97f);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Centres the shown button horizontally by zeroing only its local x, so its y and z stay
    /// unchanged.
    /// </summary>
    void ShowOne(GameObject show, GameObject hide)
    {
        hide.SetActive(false);

        var tPos = show.transform.localPosition;
        tPos.x = 0;
        show.transform.localPosition = tPos;
    }
}
