/*
 * Shows the guild's trophy total in a text box and lets the player donate their own trophies
 * through a slider dialog. Prepare must run before Init, because Init reads the saved position and
 * scale with .Value. Update counts a timer down: once it drops below 3 seconds it asks the server
 * for the guild trophy count, and when it reaches zero it redraws the label and restarts at 60
 * seconds. Donate sends the event and also adds the amount to GuildWindow.GuildTrophies locally,
 * so the label changes before any reply.
 */
using UnityEngine;

public class GuildTrophiesScript : MonoBehaviour
{
    //Settings
    public TextBoxWidthScript trophies;

    private ulong myMessageID;
    private float timeToUpdateGuildTrophies;
    private bool eventSend;

    private Vector3? initPos;
    private Vector3? initScale;

    public void Prepare()
    {
        this.initPos = this.transform.position;
        this.initScale = this.transform.localScale;
    }

    public void Init(Transform parent, float timeToUpdateGuildTrophies = 0.5f)
    {
        this.timeToUpdateGuildTrophies = timeToUpdateGuildTrophies;
        this.UpdateTrophiesInfoGUI();

        // Detaching first makes position and localScale act in world terms; SetParent then keeps
        // that world placement by default, so the element ends up where Prepare captured it.
        this.transform.parent = null;
        this.transform.position = initPos.Value;
        this.transform.localScale = initScale.Value;
        this.transform.SetParent(parent);
    }

    public void OpenDonationWindow(int initialVal = 1)
    {
        if (GameData.Trophies > 0)
        {
            // The slider runs from 1 up to every trophy the player holds.
            int max = GameData.Trophies;
            myMessageID = DialogWindow.AddMessage(Translate.Simple("Dialog.GuildDonateTitle"),
                Translate.Var("Dialog.GuildDonateBody", "0<symbols>C</>"),
                () => this.Donate(DialogWindow.GetLastKnownSliderValue), true, null,
                new DialogSliderConfig
                {
                    initialValue = initialVal,
                    maxValue = max,
                    minValue = 1,
                });
        }
        else
        {
            DialogWindow.AddMessage(Translate.Simple("Dialog.GuildDonateNoResourceTitle"),
                Translate.Var("Dialog.GuildDonateNoResourceBody", "<symbols>C</>"));
        }
    }

    private void Donate(int value)
    {
        if (value > 0)
        {
            GS_Events.RequestEvent(GS_Events.DonateGuildTrophies, value);
            GuildWindow.GuildTrophies += value;
            this.UpdateTrophiesInfoGUI();
        }
    }

    private void Update()
    {
        if (DialogWindow.IsCurrent(myMessageID))
        {
            // While this dialog is on top, its body is rewritten each frame to show the slider's
            // current amount.
            DialogWindow.ModifyCurrentBody(Translate.Var("Dialog.GuildDonateBody", SpecialIcons.GetTrophies(DialogWindow.GetLastKnownSliderValue)));
        }

        if (this.timeToUpdateGuildTrophies > 0)
        {
            this.timeToUpdateGuildTrophies -= Time.deltaTime;

            // eventSend allows one request per cycle. With Init's default of 0.5, the request goes
            // out on the first frame; the label is redrawn about half a second later, and the next
            // request follows about 57 seconds after that.
            if (this.timeToUpdateGuildTrophies < 3 && !this.eventSend)
            {
                this.CheckGuildTrophiesOnServer();
            }
        }
        else
        {
            this.UpdateTrophiesInfoGUI();
            this.timeToUpdateGuildTrophies = 60;
            this.eventSend = false;
        }
    }

    public void ForceRefresh(float timeToUpdateGuildTrophies = 60)
    {
        this.timeToUpdateGuildTrophies = timeToUpdateGuildTrophies;
        this.UpdateTrophiesInfoGUI();
    }

    void UpdateTrophiesInfoGUI()
    {
        this.trophies.SetText(GameData.GuildID == null ? string.Empty : "<near>" + SpecialMath.ShortenedNumberNotation(GuildWindow.GuildTrophies) + "\n<symbols>G</>");
    }

    private void CheckGuildTrophiesOnServer()
    {
        // Without a guild, eventSend stays false, so the check repeats every frame while the timer
        // is below 3.
        if (GameData.GuildID != null)
        {
            GS_Events.RequestEvent(GS_Events.GetGuildTrophies);
            this.eventSend = true;
        }
    }
}
