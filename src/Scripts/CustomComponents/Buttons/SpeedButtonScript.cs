/*
 * Cycles the battle speed through x1, x2 and x4 on each click, starting from the stored
 * "BattleSpeed" preference. It applies the speed through Time.timeScale only while the button is
 * enabled, and disabling it resets the scale to 1.
 */
using UnityEngine;

public class SpeedButtonScript : ButtonScript
{
    public CatlikeCoding.TextBox.TextBox speedScale;
    private int speedState;

    public override void Start()
    {
        speedState = PlayerPrefs.GetInt("BattleSpeed", 0);

        SetSpeed();

        OnClickMethod = delegate()
        {
            speedState++;

            SetSpeed();
        };
    }

    public override void Disable(Color color)
    {
        base.Disable(color);

        Time.timeScale = 1f;
    }

    public override void Enable()
    {
        base.Enable();

        SetSpeed();
    }

    private void SetSpeed()
    {
        // Wraps the third click back to x1 and also resets a stored value of 3 or more. A negative
        // stored value falls to default and changes nothing.
        if (speedState >= 3)
            speedState = 0;

        switch (speedState)
        {
            case 0:
                SetTimeScale(1f);
                speedScale.SetTextWithRender("x1");
                break;
            case 1:
                SetTimeScale(2f);
                speedScale.SetTextWithRender("x2");
                break;
            case 2:
                SetTimeScale(4f);
                speedScale.SetTextWithRender("x4");
                // During two specific tasks, reaching x4 hides the tutorial arrow on this button.
                if(TasksManager.LastSelectedTask == TasksManager.TaskID.TASK69 || TasksManager.LastSelectedTask == TasksManager.TaskID.TASK75)
                    ArrowManager.HideArrow(true, this.gameObject);
                break;
            default:
                break;
        }
    }

    private void SetTimeScale(float scale)
    {
        // While disabled, the scale stays at the 1 set by Disable. Enable then re-applies the
        // current state through SetSpeed.
        if (!IsDisabled)
        {
            Time.timeScale = scale;
        }
    }
}
