/*
 * Shows how many milliseconds each loading stage has taken so far. It adds each frame's unscaled
 * time to the current stage's total and re-renders every total. It stops at ALL_DONE, so the last
 * totals stay on screen.
 */
using UnityEngine;
using System.Collections.Generic;
using CatlikeCoding.TextBox;
using System.Text;

public class LoadingAnalyserScript : MonoBehaviour
{
    public TextBox textbox;

    private Dictionary<LoadingController.LoadingStage, long> timers = new Dictionary<LoadingController.LoadingStage, long>();

    private void Update()
    {
        if (LoadingController.CurrentLoadingStage == LoadingController.LoadingStage.ALL_DONE)
        {
            return;
        }

        if (timers.ContainsKey(LoadingController.CurrentLoadingStage))
        {
            // Each frame's time is truncated to whole milliseconds, so fractions are lost. A 16.7
            // ms frame adds 16.
            timers[LoadingController.CurrentLoadingStage] +=
                (long)(Time.unscaledDeltaTime * 1000);
        }
        else
        {
            timers.Add(LoadingController.CurrentLoadingStage,
                (long)(Time.unscaledDeltaTime * 1000));
        }

        System.Text.StringBuilder builder = new StringBuilder();
        foreach (KeyValuePair<LoadingController.LoadingStage, long> pair in timers)
        {
            builder.Append(pair.Key);
            builder.Append(": ");
            builder.Append(pair.Value);
            builder.AppendLine("ms");
        }

        // Removes the last character of the final line break.
        if (builder.Length > 1)
        {
            builder.Remove(builder.Length - 1, 1);
        }

        textbox.SetText(builder.ToString());
        textbox.RenderText();
    }
}
