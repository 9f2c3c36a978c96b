/*
 * Reads a promo code from a text field or the touch keyboard and normalises it. The OK button is
 * enabled only once the cleaned code reaches 20 characters. A valid code, which must pass the
 * checksum and be exactly 20 characters, is sent as the SEND_PROMOCODE event. Update keeps the
 * code and the field in sync, and it clears a shown error message and the code after three
 * seconds. Server answers marked USED, INCORRECT or LIMIT show an error. Any other answer opens
 * the promo codes window with the returned data.
 */
using UnityEngine;
using CatlikeCoding.TextBox;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Messages;

using GarleRia;
public class PromoCodesManager : MonoBehaviour
{
    public string code = string.Empty;
    /// <summary>
    /// Static, so every instance shares one keyboard; HandleonPromoCodeOk clears it so Update goes
    /// back to reading the text field.
    /// </summary>
    public static TouchScreenKeyboard keyboard;
    public InputFieldScript codeBox;
    
    public TextBox messageBox;
    /// <summary>
    /// The code actually sent; SendCode reads it when the reply arrives, so it must be set before
    /// the request.
    /// </summary>
    private string cleanCode = string.Empty;
    /// <summary>
    /// A non-empty message starts the three-second timer in Update; the text returned by UpdateText
    /// is stored here for that check.
    /// </summary>
    private string textMessage = string.Empty;
    private float currentTimeForMessage;
    private float timeForMessage = 3f;
    public ButtonScript buttonOK;

    void EnableButton(ButtonScript button)
    {
        button.Enable();
        button.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
    }

    void DisableButton(ButtonScript button)
    {
        button.Disable(Color.white);
        button.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);
    }

    /// <summary>
    /// Clears the field and keyboard first, validates the cleaned code, then either sends it or
    /// shows the invalid message. The OK button is disabled afterwards in both cases until Update
    /// sees 20 characters again.
    /// </summary>
    public void HandleonPromoCodeOk()
    {
        UpdateText(codeBox, string.Empty);

        keyboard = null;

        cleanCode = string.Empty;
        cleanCode = GetCleanCode(code);

        if (CodeUtils.isChecksumOk(cleanCode) && cleanCode.Length == 20)
        {
            SendCode();
        }
        else
        {
            FailedCodeMessage();
        }

        if (buttonOK != null)
            DisableButton(buttonOK);
    }

    void FailedCodeMessage( )
    {
        textMessage = UpdateText(messageBox, "<priceBad>" + Translate.Simple("Dialog.InvalidCode"));
    }


    /// <summary>
    /// The button state follows the cleaned length, so pasted links or dashes still count
    /// correctly.
    /// </summary>
    void Update()
    {
        if (GetCleanCode(code).Length >= 20)
        {
            if (buttonOK != null && buttonOK.IsDisabled)
                EnableButton(buttonOK);
        }
        else
        {
            if (buttonOK != null && !buttonOK.IsDisabled)
                  DisableButton(buttonOK);
        }

        if (keyboard != null && codeBox != null)
        {
            // Once the keyboard holds 24 characters its text is reset to the previous code, which
            // stops the input growing past that length.
            if (keyboard.text.Length >= 24)
                keyboard.text = code;
            else
                code = keyboard.text;

            UpdateText(codeBox, code.ToUpper());
        }
        else if (keyboard == null)
        {        
            code = codeBox.Text;
        }

        // The timer only runs while a message is shown; when it expires the message, code and
        // field are all cleared.
        if (textMessage!= null && textMessage.Length > 0)
        {
            currentTimeForMessage += Time.deltaTime;

            if (currentTimeForMessage >= timeForMessage)
            {
                currentTimeForMessage = 0f;
                textMessage = UpdateText(messageBox, string.Empty);
                code = string.Empty;
                UpdateText(codeBox, code);
            }
        }
    }

    public string UpdateText(TextBox textBox, string text)
    {
        if (textBox != null)
        {
            textBox.SetText(text);
            textBox.RenderText();
        }

        return text;
    }

    public string UpdateText(InputFieldScript textBox, string text)
    {
        if (textBox != null)
        {
            textBox.Text = text;
        }

        return text;
    }



    /// <summary>
    /// Keeps only the part after "promocodes/" (11 characters), then drops newlines, dashes and
    /// spaces and upper-cases the rest: "promocodes/ab-cd ef" becomes "ABCDEF".
    /// </summary>
    public string GetCleanCode(string sInput)
    {
        string result = sInput;

        if (result.IndexOf("promocodes/") >= 0)
        {
            result = result.Substring(result.IndexOf("promocodes/") + 11);
        }

        result = result.Replace("\n", string.Empty);
        result = result.Replace("-", string.Empty);
        result = result.Replace(" ", string.Empty);
        result = result.ToUpper();

        return result;
    }

    /// <summary>
    /// Validates before touching the field, so an invalid code from outside clears the field and
    /// shows the invalid message without sending.
    /// </summary>
    public void SendCodeFromIntent(string c)
    {
        c = GetCleanCode(c);

        if (CodeUtils.isChecksumOk(c) && c.Length == 20)
        {
            code = c;
            UpdateText(codeBox, code);
            HandleonPromoCodeOk();
        }
        else
        {
            code = string.Empty;
            UpdateText(codeBox, code);
            FailedCodeMessage();
        }

    }


    public void SendCode()
    {
        new LogEventRequest_Manual("SEND_PROMOCODE")
            .SetString("PROMO_CODE", cleanCode)
            .Send((answer) =>
        {
            if (answer.HasErrors)
            {
                Log.Error(answer.Errors.JSON);
               textMessage= UpdateText(messageBox,"<priceBad>" + answer.Errors.JSON);
               AnalyticsManager.LogPromoCodeFailed(cleanCode);
               
            }
            else
            {
                ParseAnswer(answer.ScriptData.GetObject("answer"), cleanCode);

            }
        });
    }

    /// <summary>
    /// Error keys are checked in order, so a reply holding both USED and LIMIT shows the used
    /// message. Success clears the code and resets the timer so that no pending message clears the
    /// field.
    /// </summary>
    private void ParseAnswer(GSData data, string cleanCode)
    {
        if(data.ContainsKey("USED"))
        {
            textMessage = UpdateText(messageBox, "<priceBad>" + Translate.Simple("Dialog.UsedCode"));
            AnalyticsManager.LogPromoCodeFailed(cleanCode);
            
        }
        else if (data.ContainsKey("INCORRECT"))
        {
            textMessage = UpdateText(messageBox, "<priceBad>" + Translate.Simple("Dialog.InvalidCode"));
            AnalyticsManager.LogPromoCodeFailed(cleanCode);
            
        }
        else if (data.ContainsKey("LIMIT"))
        {
            textMessage = UpdateText(messageBox, "<priceBad>" + Translate.WithParams("Promo.GroupLimit",
                                                                                 data.GetInt("LIMIT").ToString()));
            AnalyticsManager.LogPromoCodeFailed(cleanCode);
            
        }
        else
        {
            code = string.Empty;

            ElementManager.Get<PromoCodesWindow>("WindowType." + WindowType.PROMOCODES).ShowInfoWindow(data, cleanCode);
            currentTimeForMessage = 0;
            
        }
    }
}
