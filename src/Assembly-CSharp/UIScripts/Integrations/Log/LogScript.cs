using System;
using System.Collections.Generic;
using UnityEngine;
using CatlikeCoding.TextBox;

/// <summary>
/// The log window ("Log"): the last messages kept in LogOld's memory, of the channels whose ChannelButtons are on.
/// </summary>
public class LogScript : MonoBehaviour
{
    public TextBox textbox;

    private List<LogOld.InnerCode.Channel> enabledChannels = new List<LogOld.InnerCode.Channel>();

    public void Show()
    {
        gameObject.SetActive(true);
        RefreshText();
    }

    /// <summary>
    /// Takes the channels as the ChannelButtons saved them (all on by default) and starts hidden.
    /// </summary>
    public void LoadVisibility()
    {
        enabledChannels.Clear();
        foreach (LogOld.InnerCode.Channel channel in Enum.GetValues(typeof(LogOld.InnerCode.Channel)))
        {
            if (PlayerPrefs.GetInt(channel.ToString(), 1) == 1)
            {
                enabledChannels.Add(channel);
            }
        }
        gameObject.SetActive(false);
    }

    public void FindEnabledChannels()
    {
        enabledChannels.Clear();
        foreach (ChannelButton button in GetComponentsInChildren<ChannelButton>(true))
        {
            if (button.IsTurnedOn && !enabledChannels.Contains(button.channel))
            {
                enabledChannels.Add(button.channel);
            }
        }
        RefreshText();
    }

    private void Update()
    {
        if (LogOld.InnerCode.CheckMemory())
        {
            RefreshText();
        }
    }

    private void RefreshText()
    {
        textbox.SetText(LogOld.InnerCode.PullMemory(0, enabledChannels, string.Empty));
        textbox.RenderText();
    }
}
