/*
 * Drives the side panel of tab buttons shown next to the options and legal info windows. Start
 * sets the translated labels and click handlers, each of which opens one of the two windows or an
 * external page. Show picks which tab to highlight from the given window type or from the current
 * window. SelectButton moves the disabled, glowing state from the previously selected button to
 * the new one, which is tracked in the selected field.
 */
using UnityEngine;

using CatlikeCoding.TextBox;

public class OptionsPanelScript : MonoBehaviour
{
    /// <summary>
    /// The highlighted button; null until the first SelectButton call.
    /// </summary>
    private ButtonScript selected;

    public ButtonScript options;
    public ButtonScript legalInfo;
    public ButtonScript termsOfUse;
    public ButtonScript privacy;

    public TextBox optionsLabel;
    public TextBox legalInfoLabel;
    public TextBox privacyLabel;
    public TextBox termsOfUseLabel;

    private void Start()
    {
        optionsLabel.SetTextWithRender("<near>" + Translate.Simple("Options"));
        legalInfoLabel.SetTextWithRender("<near>" + Translate.Simple("LegalInfo"));
		privacyLabel.SetTextWithRender("<near>" + Translate.Simple("OptionsWindow.Privacy"));
		termsOfUseLabel.SetTextWithRender("<near>" + Translate.Simple("OptionsWindow.TermsOfService"));

        options.OnClickMethod = () =>
        {
            WindowManager.OpenWindow(WindowType.OPTIONS);
        };

        legalInfo.OnClickMethod = () =>
        {
            WindowManager.OpenWindow(WindowType.LEGAL_INFO);
        };

        termsOfUse.OnClickMethod = () =>
        {
            Application.OpenURL("http://studio.example/___/redirect.php?type=ToS");
        };

        privacy.OnClickMethod = () =>
        {
            Application.OpenURL("http://studio.example/___/redirect.php?type=PP");
        };
    }

    public void Show(WindowType wType = WindowType.NONE)
    {
        // NONE means follow whatever window is current, and any other value overrides it. For
        // example, Show() while LEGAL_INFO is current selects legalInfo.
        WindowType forWindowType = WindowManager.CurrentWindow;

        if (wType != WindowType.NONE)
        {
            forWindowType = wType;
        }

        switch (forWindowType)
        {
            case WindowType.OPTIONS:
                SelectButton(options);
                break;

            case WindowType.LEGAL_INFO:
                SelectButton(legalInfo);
                break;

            // Any other window type, including NONE when no matching window is current, hides the
            // whole panel.
            default:
                this.gameObject.SetActive(false);
                break;
        }
    }

    private void SelectButton(ButtonScript button)
    {
        // Reselecting the current button skips the swap but still activates the panel below.
        if (selected != button)
        {
            if (selected != null)
            {
                // The previous button loses its glow and is enabled again before the new one is
                // disabled, so at most one tab is locked at a time.
                GlowScript.DeleteGlow(selected.gameObject);             

                //odblokowanie poprzedniego przycisku
                selected.Enable(Color.white);
            }

            // zablowoanie aktualnego przycisku
            button.Disable(Color.white);            

            //tworze glow na aktualnym przycisku
            GlowScript.CreateGlow(button.gameObject, GlowScript.GLOW_TYPE.BUTTON_230x70);

            // zminiemona kolorów na domyślny
            button.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);

            selected = button;
        }

        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows a button as available, with the default material, when the building exists and is not
    /// under construction; otherwise the button is disabled and desaturated. The selected button is
    /// left untouched, and any glow on other buttons is removed.
    /// </summary>
    private void CheckBuildingButton(Building building, ButtonScript button)
    {
        if (selected != button)
        {
            GlowScript.DeleteGlow(button.gameObject);    
            
            if (building != null && !building.IsUnderConstruction)
            {
                button.Enable();

                // zminiemona kolorów na domyślny
                button.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
            }
            else
            {
                button.Disable(Color.white);

                button.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);      
            }
        }
    }
}
