/*
 * Once per second, shows contentActive if any cyclic event type other than NONE has an active
 * timer, and shows contentInactive otherwise.
 */
using System;

using UnityEngine;

public class EventIconButton : MonoBehaviour
{
    public GameObject contentActive;
    public GameObject contentInactive;

    private void Update()
    {
        if (CoreScript.NewSecondStarted)
        {
            bool eventIsActive = false;

            foreach (RankingWindow.MiscType miscType in Enum.GetValues(typeof(RankingWindow.MiscType)))
            {
                if (miscType == RankingWindow.MiscType.NONE)
                {
                    continue;
                }

                DateTime? endTime;
                EventTimerScript.GetEndTime(RewardsWindow.EVENT_TYPE.CYCLIC_EVENTS, miscType, out eventIsActive, out endTime);

                // The loop stops at the first active type; if none is active, the last call's
                // false result stays in place.
                if (eventIsActive)
                {
                    break;
                }
            }

            contentActive.SetActive(eventIsActive);
            contentInactive.SetActive(!eventIsActive);
        }
    }
}
