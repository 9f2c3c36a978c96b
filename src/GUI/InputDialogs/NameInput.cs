/*
 * Collects a player nickname and sends it as either a free or a paid rename request. Activate
 * wires the confirm, close, keyboard and accept handlers, then hides the dialog. Show clears the
 * field, picks free or priced labels and sets clickLock, which blocks confirmation until the
 * keyboard is opened, a generated nick is set, or a failed request restores the entry. Confirm
 * checks the text and passes it to OnNickVerified, which sends the request at once, asks the
 * player to confirm spending premium currency, or opens a purchase dialog. The static CheckNick
 * prompts a village owner who has no nick yet.
 */
using System;
using UnityEngine;

public class NameInput : MonoBehaviour
{
    public const int RENAME_COST = 200;

    public ButtonScript confirm;
    public TextBoxWidthScript enterYourNameLabel;
    public TextBoxWidthScript confirmLabel;
    public InputFieldScript input;

    string in_text;
    bool clickLock;

    public GameObject paidRenameContainer;
    public ButtonScript closeButton;
    public TextBoxWidthScript currentNameLabel;
    public CatlikeCoding.TextBox.TextBox changeNameLabel;

    public void Activate()
    {
        confirm.OnClickMethod = delegate()
        {
            // Spaces are ignored when counting, so "a b" becomes "ab" (length 2) and passes, while
            // " x " becomes "x" and is rejected; a locked dialog is refused the same way.
            if (string.IsNullOrEmpty(in_text) || (in_text.Replace(" ", string.Empty).Length < 2) || clickLock)
                DialogWindow.AddMessage(Translate.Simple("Dialog.NameInputErrorTitle"), Translate.Simple("Dialog.NameInputErrorBody"));
            else
                OnNickVerified(in_text);
        };

        closeButton.OnClickMethod = Hide;

        // Only the first keyboard open after Show clears the field and unlocks it; later opens
        // keep the typed text because clickLock is already false.
        input.OnKeyboardOpen = delegate()
        {
            if (clickLock)
            {
                in_text = string.Empty;
                input.textBox.SetText(string.Empty);
                input.textBox.RenderText();
                clickLock = false;
            }
        };

        // in_text changes only when the field accepts input, so confirm always checks the last
        // accepted value.
        input.OnAccept = delegate(string param)
        {
            in_text = param;
        };

        Hide();
    }

    private void OnNickVerified(string verified_nick)
    {
        // requestEvt captures this variable, so it sends 0 for a free change and RENAME_COST only
        // after the paid confirmation sets it.
        int cost = 0;

        SimpleDelegate requestEvt = delegate()
        {
            // The lock item shows a dimmed shield with a waiting text and is passed along with the
            // request.
            LockItem lockItem = GlobalLock.Create();
            lockItem.text = Translate.Simple("OneMoment");
            lockItem.shieldColor = new Color(0.0f, 0.0f, 0.0f, 0.75f);
            lockItem.minimalTime = 0;
            GS_Events.RequestEvent(GS_Events.SetNick, verified_nick, cost, lockItem);
            Hide();
        };

        SimpleDelegate failMethod = delegate()
        {
            Show();//We cancel nickname selections at this point so let's reopen!
            clickLock = false;//let's unlock and show user its own choice :)
            in_text = verified_nick;
            input.textBox.SetText(verified_nick);
            input.textBox.RenderText();
        };

        // A first nick, or a granted free change, skips pricing and the confirmation.
        if (!GameData.VillageOwner.IsNickSet || GameData.FreeNickChange)
        {
            requestEvt();
        }
        else if (GameData.Premium >= RENAME_COST)
        {
            Hide();
            // Renaming to the current nick is refused before anything is charged.
            if (verified_nick == GameData.VillageOwner.Nick)
            {
                DialogWindow.AddTranslatedMessage("ChangeNick.ErrorTitle", "ChangeNick.ErrorBody", failMethod);
            }
            else
            {
                DialogWindow.AddMessage(Translate.Simple("ChangeNick.Title"), Translate.WithParams("ChangeNick.Body",
                    "<nickName>" + GameData.VillageOwner.Nick + "</>", "<nickName>" + verified_nick + "</>", SpecialIcons.GetPremium(RENAME_COST)),
                     delegate ()
                    {
                        // The cost is set before requestEvt runs, so the request carries 200 and
                        // matches the premium just spent.
                        cost = RENAME_COST;
                        GameData.SpendPremium(cost);
                        requestEvt();
                    }
                , true, failMethod);
            }
        }
        else
        {
            // Without enough premium the player gets the buy dialog, and cancelling it reopens
            // this one through failMethod.
            Hide();
            DialogWindow.UsePremiumBuyDialog(RENAME_COST, failMethod);
        }
    }

    public void Show()
    {
        in_text = string.Empty;
        input.textBox.SetText(string.Empty);
        input.textBox.RenderText();
        enterYourNameLabel.SetText(Translate.Simple("Label.EnterName"));
        clickLock = true;

        // The paid-rename area appears only when a nick already exists: a free change shows a
        // plain Confirm, otherwise the button shows the premium price.
        if (GameData.VillageOwner.IsNickSet)
        {
            currentNameLabel.SetText(Translate.WithParams("ChangeNick.Prompt", "<nickName>" + GameData.VillageOwner.Nick));

            if (GameData.FreeNickChange)
            {
                changeNameLabel.SetText(string.Empty);
                changeNameLabel.RenderText();
                confirmLabel.SetText(Translate.Simple("Button.Confirm"));
            }
            else
            {
                changeNameLabel.SetText( Translate.Simple("Button.Confirm") + ":" );
                changeNameLabel.RenderText();
                confirmLabel.SetText(SpecialIcons.GetPremium(RENAME_COST));
            }

            paidRenameContainer.SetActive(true);
        }
        else
        {
            paidRenameContainer.SetActive(false);
            confirmLabel.SetText(Translate.Simple("Button.Confirm"));
        }

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Acts only in village gameplay for an owner without a nick: tutorial progress 1 on
    /// INVALID_NICK gives an error dialog, and any other value gives a helper speech bubble; both
    /// open this dialog afterwards.
    /// </summary>
    public static void CheckNick()
    {
        if (Main.gameplayType == GameplayType.Village)
        {
            if (!GameData.VillageOwner.IsNickSet)
            {
                if (TutorialManager.GetProgress(TutorialType.INVALID_NICK) == 1)
                {
                    DialogWindow.AddMessage(Translate.Simple("InvalidNick.Title"), Translate.Simple("InvalidNick.Body"),
                    new SimpleDelegate(delegate()
                    {
                        ElementManager.Get<NameInput>("NameInput").Show();
                    }));
                }
                else
                {
                    // These calls only queue commands in SpeechBubble, in order: show the helper
                    // with a fully transparent shield, wait on the line whose callback opens the
                    // dialog, then hide the helper.
                    SpeechBubble.ShowHelper(null, false, 0f);
                    SpeechBubble.AddBubble(Translate.Simple("Speech.AskForName1"), false, delegate()
                    {
                        ElementManager.Get<NameInput>("NameInput").Show();
                    });
                    SpeechBubble.HideHelper();
                }
            }
        }
    }

    /// <summary>
    /// Sets the field directly and unlocks it, so confirm accepts the generated nick without the
    /// keyboard being opened.
    /// </summary>
    public void SetGeneratedNick(string newNick)
    {
        in_text = newNick;
        input.Text = newNick;
        clickLock = false;
    }
}
