/*
 * Board list entry for one quest: clicking it stores questID in QuestDetailsWindow.SelectedQuest
 * and opens the details window, which reads that index when shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestItemScript : ButtonScript {

    public TextBoxWidthScript title;
    public TextBoxWidthScript time;
    public TextBoxWidthScript rewardsLabel;
    public TextBoxWidthScript xp;
    public TextBoxWidthScript trophies;
    public TextBoxWidthScript premium;

    [HideInInspector]
    public List<GameObject> bottles;
    [HideInInspector]
    public int questID;

    public override void Start()
    {
        OnClickMethod =
            () => {
                QuestDetailsWindow.SelectedQuest = questID;
                WindowManager.OpenWindow(WindowType.QUEST_DETAILS);
            };
    }
}
