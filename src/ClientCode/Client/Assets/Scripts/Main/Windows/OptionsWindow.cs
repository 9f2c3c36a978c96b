/*
 * Options window that connects settings, social buttons and sub dialogs. OnWindowManagerStart runs
 * once: it initializes the language, graphics and notifications dialogs and sets the translated
 * labels and the version and player id text. It also wires the music and sound toggles, social
 * logins, achievements and follow links. BeforeWindowIsShown selects the Options tab in the shared
 * side panel and syncs both toggles with SoundManager. OnWindowClose releases the panel and
 * deactivates all three sub dialogs, which are opened only by activating their game objects.
 */
using UnityEngine;

using CatlikeCoding.TextBox;

public class OptionsWindow : GenericWindow
{
    public ToggleButtonScript musicToggle;
    public ToggleButtonScript soundToggle;

    public ButtonScript moreGames;
    public ButtonScript promoCodes;
    public ButtonScript connectGP;
    public ButtonScript connectFB;
    public ButtonScript connectSocial;
    public ButtonScript followGoogle;
    public ButtonScript followInstagram;
    public ButtonScript followFacebook;
    public ButtonScript followTwitter;
    public ButtonScript languageOptions;
    public ButtonScript graphicsOptions;

    public TextBoxWidthScript moreGamesLabel;
    public TextBoxWidthScript promoCodesLabel;
    public TextBoxWidthScript languageLabel;
    public TextBoxWidthScript musicLabel;
    public TextBoxWidthScript soundLabel;
    public TextBoxWidthScript connectLabel;
    public TextBoxWidthScript followUsLabel;
    public TextBoxWidthScript graphicsLabel;

    public TextBox infoTxt;

    public Sprite gameCenter;

    public GraphicsDialogScript graphicsDialog;
    public LanguageDialogScript languageDialog;

    public ButtonScript notificationsButton;
    public TextBoxWidthScript notificationsLabel;
    public NotificationsDialogScript notificationsDialog;

    public override void OnWindowManagerStart()
    {
        // ---------------
        // Inicjalizacja
        // ---------------        
        languageDialog.ManualInitialize();
        graphicsDialog.Initialize();
        // The notifications dialog deactivates its own object during Initialize, so it stays
        // hidden until the notifications button below activates it.
        notificationsDialog.Initialize();

        languageOptions.OnClickMethod = () =>
        {
            this.languageDialog.gameObject.SetActive(true);
        };

        this.graphicsOptions.OnClickMethod = () =>
        {
            this.graphicsDialog.gameObject.SetActive(true);
        };

        this.notificationsButton.OnClickMethod = () =>
        {
            this.notificationsDialog.gameObject.SetActive(true);
        };

        // The more games button is hidden; no handler or label is set for it here.
        moreGames.gameObject.SetActive(false);

        // Etykiety:
        string language = Translate.Simple("OptionsWindow.Language");
        string music = Translate.Simple("OptionsWindow.Music");     
        string sound = Translate.Simple("OptionsWindow.Sound");
        string connect = Translate.Simple("OptionsWindow.Connect");
        string followUs = Translate.Simple("OptionsWindow.FallowUs");
        string notificationsMsg = Translate.Simple("OptionsWindow.Notifications.Title");
        languageLabel.SetText(language);
        musicLabel.SetText(music);
        soundLabel.SetText(sound);
        connectLabel.SetText(connect);
        followUsLabel.SetText(followUs);
        this.notificationsLabel.SetText(notificationsMsg);

        string promoCodes = Translate.Simple("OptionsWindow.PromoCode");
        promoCodesLabel.SetText(promoCodes);

        this.promoCodes.OnClickMethod = () =>
        {
            WindowManager.OpenWindow(WindowType.PROMOCODES, true);            
        };

        infoTxt.SetText(Translate.Simple("OptionsWindow.GameName") + " " + VersionInfo.Load().ToServerString() + "\n"
                        + Translate.Simple("OptionsWindow.Copyright") + "\n"
                        + Translate.Simple("OptionsWindow.PlayerId") + ": " + GlobalController.Instance.UserID);

        // Rendered once here, since this text is not changed again in this class.
        infoTxt.RenderText();

        // Przyciski:
        // ---------------
        // Music
        // ---------------
        musicToggle.ManualCreate();
        // This toggle does not play the button click sound.
        musicToggle.ClickSoundEnabled = false;

        musicToggle.OnToggleOnMethod = () =>
        {
            SoundManager.Instance.MusicOn = true;
        };
        musicToggle.OnToggleOffMethod = () =>
        {
            SoundManager.Instance.MusicOn = false;
        };

        // ---------------
        // Sound
        // ---------------
        soundToggle.ManualCreate();
        soundToggle.ClickSoundEnabled = false;

        soundToggle.OnToggleOnMethod = () =>
        {
            SoundManager.Instance.SoundOn = true;
        };
        soundToggle.OnToggleOffMethod = () =>
        {
            SoundManager.Instance.SoundOn = false;
        };

        connectFB.OnClickMethod = () =>
        {
            FacebookControlCore.LogIn();
        };

        connectGP.OnClickMethod = () =>
        {
            GooglePlusController.Instance.LogIn(true);
        };

        connectSocial.OnClickMethod = () =>
        {
            AchievementController.ShowAchievements();
        };
        
        this.followGoogle.OnClickMethod = () =>
        {
            Application.OpenURL("https://plus.google.com/000000000000000000000/about");
        };

        this.followInstagram.OnClickMethod = () =>
        {
            Application.OpenURL("https://instagram.com/example_game/");
        };

        this.followFacebook.OnClickMethod = () =>
        {
            Application.OpenURL("https://www.facebook.com/ExampleGame/");
        };

        this.followTwitter.OnClickMethod = () =>
        {
            Application.OpenURL("https://twitter.com/ExampleGame");
        };

        this.graphicsLabel.SetText(Translate.Simple("OptionsWindow.Quality"));
    }

    public override void BeforeWindowIsShown()
    {
        // Selects the Options tab and shows the side panel before this window appears.
        ElementManager.Get<OptionsPanelScript>("OptionsPanel").Show(WindowType.OPTIONS);
        Title = Translate.Simple("Options");

        // If SoundManager does not exist yet, both toggles keep whatever state they last had.
        if (SoundManager.Instance)
        {
            if (SoundManager.Instance.MusicOn)
            {
                musicToggle.SetToggleOn();
            }
            else
            {
                musicToggle.SetToggleOff();
            }

            if (SoundManager.Instance.SoundOn)
            {
                soundToggle.SetToggleOn();
            }
            else
            {
                soundToggle.SetToggleOff();
            }
        }
    }

    public override void OnWindowClose()
    {
        // Passing NONE makes the panel fall back to WindowManager.CurrentWindow, so it stays
        // visible only if that is the options or legal info window.
        ElementManager.Get<OptionsPanelScript>("OptionsPanel").Show(WindowType.NONE);

        // Hiding the sub dialogs means that reopening the window starts with none of them open.
        languageDialog.gameObject.SetActive(false);
        this.graphicsDialog.gameObject.SetActive(false);
        this.notificationsDialog.gameObject.SetActive(false);
    }
}
