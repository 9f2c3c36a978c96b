/*
 * Builds the tab strip across the guild windows: the hall, applications and upgrades buttons each
 * open their window. The current tab is shown disabled with a glow. Show toggles the panel and
 * then refreshes it. Refresh grays out applications for anyone who is neither officer nor leader.
 * The applications label adds a pending count only for those two ranks.
 */
using CatlikeCoding.TextBox;
using UnityEngine;

public class GuildTopPanelScript : MonoBehaviour
{
    public ButtonScript hall;
    public ButtonScript applications;
    public ButtonScript upgrades;

    public TextBox hallLabel;
    public TextBox appLabel;
    public TextBox upLabel;

    private ButtonScript selectedButton;
    private bool startedOnce;

    public void Start()
    {
        // Start is public, so it may be called directly as well as by Unity; this guard prevents a
        // second call from re-assigning the handlers or moving the selection back to hall.
        if (this.startedOnce)
        {
            return;
        }

        this.startedOnce = true;
        this.SelectButton(this.hall);

        this.hall.OnClickMethod = delegate
        {
            this.SelectButton(this.hall);
            WindowManager.OpenWindow(WindowType.GUILD);
        };

        this.applications.OnClickMethod = delegate
        {
            this.SelectButton(this.applications);
            WindowManager.OpenWindow(WindowType.GUILD_APP);
        };

        this.upgrades.OnClickMethod = delegate
        {
            this.SelectButton(this.upgrades);
            WindowManager.OpenWindow(WindowType.GUILD_UPGRADES);
        };

        this.hallLabel.SetTextWithRender("<near>" + Translate.Simple("GuildWindow.Hall"));
        this.upLabel.SetTextWithRender("<near>" + Translate.Simple("GuildWindow.Upgrades"));
    }

    public void SelectButton(ButtonScript buttonToSelect)
    {
        // Selecting the current tab again changes nothing, so its glow is not duplicated.
        if (this.selectedButton == buttonToSelect)
        {
            return;
        }

        // The previous tab gets re-enabled and loses its glow; on the very first selection there
        // is none.
        if (this.selectedButton != null)
        {
            this.selectedButton.Enable();
            GlowScript.DeleteGlow(this.selectedButton.gameObject);
        }

        this.selectedButton = buttonToSelect;
        this.selectedButton.Disable(Color.white);
        GlowScript.CreateGlow(this.selectedButton.gameObject, GlowScript.GLOW_TYPE.BUTTON_230x70);
    }

    public void Show(bool show)
    {
        this.gameObject.SetActive(show);

        if (show)
        {
            this.RefreshApplicationButtonLabel();
        }

        // Refresh also runs when hiding, but its activeInHierarchy check makes it do nothing then.
        this.Refresh();
    }

    public void Refresh()
    {
        if (this.gameObject.activeInHierarchy)
        {
            if (GameData.GuildRank == GUILD_RANK.OFFICER || GameData.GuildRank == GUILD_RANK.LEADER)
            {
                this.applications.Enable();
                this.applications.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
            }
            else
            {
                this.applications.Disable(Color.white);
                this.applications.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
            }
        }
    }

    public void RefreshApplicationButtonLabel()
    {
        string textToInsert = Translate.Simple("GuildWindow.Applications");

        // Example: with 3 pending applications, an officer sees the label followed by " (3)"; a
        // plain member sees no count.
        if (GameData.GuildApplications > 0)
        {
            if (GameData.GuildRank == GUILD_RANK.OFFICER || GameData.GuildRank == GUILD_RANK.LEADER)
            {
                textToInsert += " (" + GameData.GuildApplications + ")";
            }
        }

        this.appLabel.SetTextWithRender("<near>" + textToInsert);
    }
}
