/*
 * Tracks one unit upgrade ("training") at a time for the village owner, through a singleton that
 * CreateInstance must build before Instance, Update or CanUpgradeAnyUnit are used. StartTraining
 * records the unit and upgrade slot and takes the total time from the unit's research times. Each
 * static Update call adds elapsed time until the total is reached, then sends a sync event whose
 * callback, OnUpgradeCompleted, raises the slot level and refreshes the details window.
 * PremiumSkipTime ends training early for premium currency, and RefreshTimes restores a running
 * timer. In Village gameplay, pausing schedules a local notification for the remaining time.
 */
using UnityEngine;

public class TrainingManager
{
    static TrainingManager instance;

    float totalTrainingTime;
    float currTrainingTime;
    bool isTraining;

    [HideInInspector]
    public Unit.UnitType trainingUnit;
    [HideInInspector]
    public int trainingUpgradeID;

    /// <summary>
    /// The constructor is private, so CreateInstance is the only way to build one; the pause
    /// handler is subscribed only when the gameplay type is Village.
    /// </summary>
    TrainingManager()
    {   
        isTraining = false;
        if (Main.gameplayType == GameplayType.Village)
        {
            PushController.onPauseGame += HandleonPauseGame;
        }
    }

    public static TrainingManager Instance
    {
        get
        {
            return instance;
        }
    }

    public static void CreateInstance()
    {
        instance = new TrainingManager();
    }

    public bool IsTraining
    {
        get
        {
            return isTraining;
        }
    }

    public float TotalTrainingTime
    {
        get
        {
            return totalTrainingTime;
        }
    }

    public float CurrTrainingTime
    {
        get
        {
            return currTrainingTime;
        }
    }

    public static void Update()
    {
        Instance.TrainingUpdate();
    }

    public void PremiumSkipTime()
    {
        // This cost is only shown in the dialog; the confirm callback recomputes it because the
        // timer keeps running while the dialog is open.
        int PremiumAmount = GameData.TimeExchange(totalTrainingTime - currTrainingTime);

        DialogWindow.AddMessage(Translate.Simple("Dialog.InstantTraining"), Translate.VarMultiline("Dialog.TrainingWindowSkip", PremiumAmount + "<symbols>$</>"),
        () =>
        {
            // Training can finish while the dialog is open, and then the player gets the "too
            // late" message instead of being charged.
            if (isTraining)
            {
                if (GameData.SpendPremium(GameData.TimeExchange(totalTrainingTime - currTrainingTime)))
                {
                    currTrainingTime = 0f;
                    isTraining = false;
                    GS_Events.RequestEvent(GS_Events.UnitTrainInstant, new SimpleDelegate(OnUpgradeCompleted), GameData.Premium);
                }
                else
                {
                    DialogWindow.AddMessage(Translate.Simple("Dialog.NoPremiumTitle"), Translate.Simple("Dialog.VisitShop"), () =>
                        {
                            // The stored action reopens the training details window and offers the
                            // skip again, with a fresh cost.
                            DialogWindow.LastAction = delegate
                            {
                                WindowManager.OpenWindow(WindowType.TRAINING_DETAILS);
                                PremiumSkipTime();
                            };
                            WindowManager.OpenShopAtPremium();
                        }, true);
                }
            }
            else
            {
                DialogWindow.AddMessage(Translate.Simple("Dialog.TooLate"), Translate.Simple("Dialog.TrainingAlreadyDone"), null);
            }
        }, true);
    }

    public void TrainingUpdate()
    {
        if (isTraining)
        {
            currTrainingTime += CoreScript.DynamicDelta;

            // Example: total 60, elapsed 59.98, delta 0.05 gives 60.03, so training completes; the
            // overshoot is dropped because elapsed resets to 0.
            if (currTrainingTime >= totalTrainingTime)
            {
                currTrainingTime = 0;
                isTraining = false;
                // The level increase is not applied here; it happens in OnUpgradeCompleted when
                // the event calls it back.
                GS_Events.RequestEvent(GS_Events.UnitTrainSync, new SimpleDelegate(OnUpgradeCompleted));

                TrainingCamp tc = (TrainingCamp)Map.FindFirstBuildingByType(Building.BUILDING_TYPE.TRAINING_CAMP);
                tc.PlayTrainingDoneFx();
            }
        }
    }

    /// <summary>
    /// Always marks training as running, whatever the given values are.
    /// </summary>
    public void RefreshTimes(float curr, float total)
    {
        currTrainingTime = curr;
        totalTrainingTime = total;
        isTraining = true;
    }

    public void StartTraining(Unit.UnitType uType, int upg, bool premium)
    {
        trainingUnit = uType;
        trainingUpgradeID = upg;
        int[] uLevel = GameData.VillageOwner.GetUnitLevels(trainingUnit);
        // The total time is indexed by the current level of the chosen slot: with upg 1 and levels
        // {2,0,3}, level 0 gives ResearchTime[0].
        totalTrainingTime = UnitConfig.Get(trainingUnit).ResearchTime[uLevel[upg]];
        currTrainingTime = 0;
        isTraining = true;

        TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK9, 1, 0);
        if (trainingUnit == Unit.UnitType.VIKING)
        {
            TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK82, 1, 0);
        }

        GS_Events.RequestEvent(GS_Events.UnitTrain, trainingUnit, trainingUpgradeID, premium);
        TrainingCamp.CheckTooltip();
    }

    /// <summary>
    /// Resets elapsed time but leaves isTraining unchanged.
    /// </summary>
    public void SetTotalTime(int time)
    {
        currTrainingTime = 0;
        totalTrainingTime = time;
    }

    void OnUpgradeCompleted()
    {
        TrainingDetailsWindow g = ElementManager.Get<TrainingDetailsWindow>("WindowType." + WindowType.TRAINING_DETAILS);
        g.ShowOnCompleteFX();

        // trainingUnit must still hold the trained type here, so it is cleared only after the
        // level is read.
        int[] uLevel = GameData.VillageOwner.GetUnitLevels(trainingUnit);
        // Caps the level at 5: level 4 becomes 5, and level 5 stays 5.
        if (uLevel[trainingUpgradeID] < 5) uLevel[trainingUpgradeID]++;
        trainingUnit = Unit.UnitType.UNKNOWN;
        g.ShowInfo();

        SoundManager.PlaySound(SoundName.UNIT_UPGRADE);

        TrainingCamp.CheckTooltip();
    }

    private void HandleonPauseGame()
    {
        // The remaining time is truncated to whole seconds: 90.7 - 30.2 = 60.5 gives 60, so the
        // notification fires after 60 seconds.
        int totalTime = (int)(TotalTrainingTime - CurrTrainingTime);
        if (totalTime > 0 && isTraining && NotificationsDialogScript.CanQueuePush("OptionsWindow.Notifications.UnitTrainingDone"))
        {
            string messageText = Translate.VarMultiline("Push.finished_unit.1", Translate.Simple("Unit." + trainingUnit));
            PushController.Instance.SceduleLocalNotification(messageText, totalTime);
        }
    }

    /// <summary>
    /// Returns false while training. Otherwise it returns true on the first unlocked unit other
    /// than UNKNOWN or HERO whose slot levels sum below 20, for example {5,5,5,4} = 19.
    /// </summary>
    public static bool CanUpgradeAnyUnit()
    {
        if (!Instance.IsTraining)
        {
            System.Array allUnits = System.Enum.GetValues(typeof(Unit.UnitType));
            foreach (Unit.UnitType u in allUnits)
            {
                if (u == Unit.UnitType.UNKNOWN || u == Unit.UnitType.HERO) continue;

                if (GameData.VillageOwner.IsUnitUnlocked(u))
                {
                    int[] unitLevel = GameData.VillageOwner.GetUnitLevels(u);
                    int sumLevels = 0;

                    for (int i = 0; i < unitLevel.Length; i++)
                    {
                        sumLevels += unitLevel[i];
                    }

                    if (sumLevels < 20) return true;
                }
            }
        }

        return false;
    }
}
