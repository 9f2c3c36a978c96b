/*
 * Settings dialog that lists fixed language buttons and marks one as selected: the code saved in
 * PlayerPrefs, or the first button when no code is saved. A confirmed click saves the new code and
 * requests a game-wide language change. The selected button is shown disabled with a glow, and the
 * previous choice is re-enabled and loses its glow. ManualInitialize builds the buttons, hides the
 * dialog and must run before any selection.
 */
using UnityEngine;
using System.Collections.Generic;
using CatlikeCoding.TextBox;

public class LanguageDialogScript : MonoBehaviour
{
    public ButtonScript languageDialogClose;
    public TextBox title;
    public GUIWrapPanel wrapPanel;

    // buttons selecting language
    private List<LanguageButtonScript> languageButtons;
    // currently selected button
    private ButtonScript selectedLanguage;

    public void ManualInitialize()
    {
        gameObject.SetActive(false);
        title.SetTextWithRender(Translate.Simple("OptionsWindow.Language"));
        languageButtons = new List<LanguageButtonScript>();

        // Event-driven refreshes are locked while buttons are added; the single Refresh call after
        // the last one lays them out.
        wrapPanel.LockRefreshFromEvents = true;
        CreateLanguageButton("English", "EN");
        CreateLanguageButton("Polski", "PL");
        CreateLanguageButton("العربية", "AR");
        wrapPanel.Refresh();

        // A saved code that matches no button leaves nothing selected; only a missing key falls
        // back to the first button.
        if (PlayerPrefs.HasKey("Language"))
        {
            string savedLanguage = PlayerPrefs.GetString("Language");
            foreach (var item in languageButtons)
            {
                if (item.code == savedLanguage)
                {
                    SelectLanguage(item);
                }
            }
        }
        else
        {
            SelectLanguage(languageButtons[0]);
        }
        this.languageDialogClose.OnClickMethod = () =>
        {
            gameObject.SetActive(false);
        };
    }

    #region Language button
    private void CreateLanguageButton(string label, string code)
    {
        var tmp = Instantiate(Resources.Load<GameObject>("GUI/Prefabs/LanguageButton"));
        var langButtonScript = tmp.GetComponent<LanguageButtonScript>();
        // The click lambda captures this script and its code, so each button applies its own
        // language.
        langButtonScript.label.SetTextWithRender("<clipY>" + label);
        langButtonScript.code = code;

        langButtonScript.gameObject.transform.SetParent(this.wrapPanel.gameObject.transform);
        langButtonScript.gameObject.transform.localPosition = StaticDefinition.Vector3Zero;

        langButtonScript.OnClickMethod = () =>
        {
            // Nothing changes until the player confirms; selection and saving then happen
            // together.
            DialogWindow.AddMessage(Translate.Simple("Dialog.ChangeLanguageTitle"), Translate.Simple("Dialog.ChangeLanguageBody"), () =>
            {
                SelectLanguage(langButtonScript);
                SetLanguage(code);
            }, true);
        };
        languageButtons.Add(langButtonScript);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Clicking the already selected button returns early, so a button never gets a second glow.
    /// </summary>
    private void SelectLanguage(ButtonScript languageButton)
    {
        if (this.selectedLanguage == languageButton)
        {
            return;
        }
        else if (this.selectedLanguage != null)
        {
            this.selectedLanguage.Enable();
            GlowScript.DeleteGlow(this.selectedLanguage.gameObject);
        }
        this.selectedLanguage = languageButton;
        this.selectedLanguage.Disable();
        GlowScript.CreateGlow(this.selectedLanguage.gameObject, GlowScript.GLOW_TYPE.BUTTON_230x70, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
    }

    /// <summary>
    /// The code is saved and flushed before the sync shield is shown and the language-change and
    /// return-to-village events are requested.
    /// </summary>
    private void SetLanguage(string language)
    {
        PlayerPrefs.SetString("Language", language);
        PlayerPrefs.Save();

        var sync = ElementManager.GetIfContains("SyncEventShield");
        sync.GetComponent<ServerSyncScript>().Show();
        GlobalController.Instance.ChangeLaguage();
        UnitManager.PreparationToCombat(false);
        GS_Events.RequestEvent(GS_Events.ChangeLang, language);
        GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
    }
    #endregion
}
