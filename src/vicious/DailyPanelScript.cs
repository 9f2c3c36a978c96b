/*
 * Runs a small panel whose two buttons open the daily window or the attendance window. ActivateAs
 * moves the panel under a given parent, resets its local scale and position, and moves the
 * highlight glow to the given button. That button is also disabled, which marks it as the current
 * one.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class DailyPanelScript : MonoBehaviour
{
    public ButtonScript dailyButton;
    public ButtonScript attendanceButton;

    public TextBoxWidthScript dailyLabel;
    public TextBoxWidthScript attendanceLabel;

    private ButtonScript lastClickedButton;

    void Start()
    {
        dailyLabel.SetText(Translate.Simple("AttendanceRewardsWindow.DailyButton"));
        attendanceLabel.SetText(Translate.Simple("AttendanceRewardsWindow.BoxButton"));

        dailyButton.OnClickMethod = () => WindowManager.OpenWindow(WindowType.DAILY);

        attendanceButton.OnClickMethod = () => WindowManager.OpenWindow(WindowType.ATTENDANCE);
    }

    /// <summary>
    /// Removes the glow from the previously marked button and re-enables it, then glows and
    /// disables the new one, so at most one button stays marked.
    /// </summary>
    private void RepositionGlow(ButtonScript whatsClicked)
    {
        if (lastClickedButton != null)
        {
            GlowScript.DeleteGlow(lastClickedButton.gameObject);
            lastClickedButton.Enable(Color.white);
        }

        lastClickedButton = whatsClicked;
        GlowScript.CreateGlow(lastClickedButton.gameObject, GlowScript.GLOW_TYPE.BUTTON_230x70);

        lastClickedButton.Disable(Color.white);
    }

    public void ActivateAs(Transform parent, ButtonScript button)
    {
        gameObject.SetActive(true);

        // Setting transform.parent keeps the world transform, so the local scale and position are
        // reset right after.
        gameObject.transform.parent = parent;

        gameObject.transform.localScale = StaticDefinition.Vector3One;
        gameObject.transform.localPosition = StaticDefinition.Vector3Zero;

        RepositionGlow(button);
    }
}
