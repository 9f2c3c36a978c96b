/*
 * Turns a button into a text field backed by the touch-screen keyboard. Clicking the button opens
 * the keyboard, or reactivates an existing one, and fires the open callbacks. Update polls the
 * keyboard each frame: while it is active it enforces the length limit and reports cleaned text.
 * On cancel it drops the keyboard, and on done it cleans, caps, trims and word-breaks the text
 * before storing and rendering it and calling OnAccept.
 */
using CatlikeCoding.TextBox;
using UnityEngine;

public class InputFieldScript : MonoBehaviour
{
    public TouchScreenKeyboardType keyboardType;
    public bool autocorrection, multiline, secure, alert, trim;
    public int breakLongWords;
    public TextBox textBox;
    public string placeholder = string.Empty;
    /// <summary>
    /// -1 means no length limit. Any other value caps both the live keyboard text and the accepted
    /// text.
    /// </summary>
    public int characterLimit = -1;

    public ButtonScript buttonScript;

    public StringDelegate OnAccept;
    public SimpleDelegate OnCancel, OnKeyboardOpen, BeforeKeyboardOpen;
    public StringDelegate OnActiveUpdate;

    // Inner state.
    TouchScreenKeyboard keyboard;
    string currText = string.Empty;
    public bool allowEmotes;
    /// <summary>
    /// Done is true only during the frame in which the keyboard finished, because Update clears it
    /// at the start of each frame.
    /// </summary>
    bool done = false;

    #region Properties
    public bool Done
    {
        get
        {
            return done;
        }
    }
    public string Text
    {
        get
        {
            return currText;
        }
        // The setter changes only the stored and rendered text. An open keyboard keeps its own
        // text.
        set
        {
            currText = value;
            if (textBox != null)
            {
                textBox.SetText(currText);
                textBox.RenderText();
            }
        }
    }
    #endregion

    void Start()
    {
        buttonScript.OnClickMethod = () =>
        {
            // A keyboard is opened only if none exists. Later clicks reuse the existing keyboard
            // and make it active again.
            if (keyboard == null)
            {
                if (BeforeKeyboardOpen != null)
                {
                    BeforeKeyboardOpen();
                }
                keyboard = TouchScreenKeyboard.Open(currText, keyboardType, autocorrection, false, false, false, placeholder);
                if (OnKeyboardOpen != null) OnKeyboardOpen();
            }

            if (keyboard != null && !keyboard.active)
            {
                keyboard.active = true;
            }
        };
    }

    void Update()
    {
        done = false;
        if (keyboard != null)
        {
            // Check limit.
            if (keyboard.active)
            {
                // The limit check runs before the callback, so OnActiveUpdate never sees text
                // longer than characterLimit.
                if (keyboard.text.Length > characterLimit && characterLimit != -1)
                    keyboard.text = keyboard.text.Substring(0, characterLimit);
                if (OnActiveUpdate != null)
                {
                    OnActiveUpdate(AllowedLetters.RegexCleanNotAllowed(keyboard.text, allowEmotes));
                }
            }

            // Check canceled.
            if (keyboard.wasCanceled)
            {
                // Clearing the reference lets the next click open a fresh keyboard seeded with
                // currText.
                keyboard = null;
                if (OnCancel != null) OnCancel();
            }
            // Check done.
            else if (keyboard.done)
            {
                done = true;
                // The order is clean, cap, trim, then break words. For example, with limit 5 the
                // text "  hello" is cut to "  hel" and then trimmed to "hel", so trimming can
                // leave fewer characters than the limit.
                string newText = AllowedLetters.RegexCleanNotAllowed(keyboard.text, allowEmotes);

                if (characterLimit != -1)
                {
                    newText = newText.Substring(0, Mathf.Min(characterLimit, newText.Length));
                }

                if(trim)
                {
                    newText = newText.Trim();
                }

                if (breakLongWords > 0)
                {
                    newText = SpecialMath.BreakLongWords(newText, breakLongWords);
                }

                currText = newText;

                if (textBox != null)
                {
                    textBox.SetText(currText);
                    textBox.RenderText();
                }
                // The keyboard is released before OnAccept runs, so a handler that clicks again
                // opens a new one.
                keyboard = null;
                if (OnAccept != null) OnAccept(newText);
            }
        }
    }
}
