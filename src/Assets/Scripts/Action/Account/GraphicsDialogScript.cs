/*
 * Sets up a two-button texture quality dialog. Initialize hides the panel, wires both buttons, and
 * marks the option that matches the current QualitySettings.masterTextureLimit. Picking an option
 * stores the limit in QualitySettings and under the "Quality" PlayerPrefs key, then saves prefs.
 * It then shows the sync shield and requests a switch to the Village gameplay type.
 */
using CatlikeCoding.TextBox;
using UnityEngine;

public class GraphicsDialogScript : MonoBehaviour
{
    public ButtonScript lowQuality;
    public ButtonScript highQuality;
    public ButtonScript graphicsClose;
    public TextBoxWidthScript lowQualityLabel;
    public TextBoxWidthScript highQualityLabel;
    public TextBox titleLabel;

    public void Initialize()
    {
        // The dialog starts hidden. Initialize only prepares it, and graphicsClose hides it again.
        gameObject.SetActive(false);
        highQuality.OnClickMethod = () =>
        {
            // High quality asks for confirmation first. The settings change runs only in the
            // callback passed here.
            DialogWindow.AddMessage(
                Translate.Simple("OptionsWindow.QualityTitle"),
                Translate.Simple("OptionsWindow.QualityBody"),
                () =>
                {
                    QualitySettings.masterTextureLimit = 0;
                    PlayerPrefs.SetInt("Quality", 0);
                    PlayerPrefs.Save();
                    ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
                    GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
                }, true);
        };
        lowQuality.OnClickMethod = () =>
        {
            // A limit of 1 skips the top mip level, so textures load at half resolution on each
            // axis. The high branch uses 0, which keeps full resolution.
            QualitySettings.masterTextureLimit = 1;
            PlayerPrefs.SetInt("Quality", 1);
            PlayerPrefs.Save();
            ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
            GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
        };

        graphicsClose.OnClickMethod = delegate { gameObject.SetActive(false); };

        // Only a limit of exactly 1 counts as low. Any other value, including 2 or more set
        // elsewhere, marks the high button instead. The current option is disabled and given a
        // glow.
        switch (QualitySettings.masterTextureLimit)
        {
            case 1:
                lowQuality.Disable(Color.white);
                GlowScript.CreateGlow(lowQuality.gameObject, GlowScript.GLOW_TYPE.BUTTON_230x70, null);
                break;
            default:
                highQuality.Disable(Color.white);
                GlowScript.CreateGlow(highQuality.gameObject, GlowScript.GLOW_TYPE.BUTTON_230x70, null);
                break;
        }

        titleLabel.SetTextWithRender(Translate.Simple("OptionsWindow.Quality"));
        lowQualityLabel.SetText(Translate.Simple("OptionsWindow.QualityLow"));
        highQualityLabel.SetText(Translate.Simple("OptionsWindow.QualityHigh"));
    }
}
