/*
 * Decides when each HUD icon is revealed and keeps that decision across sessions. Start hides
 * every configured icon, plus the friend-list button as the CHAT icon, and keys them by type in a
 * dictionary that holds only icons not yet shown. Refresh runs one check per type, and CheckAny
 * reveals an icon when its saved tutorial bit is set or its condition holds, removes it from the
 * dictionary and saves the bit. Update refreshes on each new second while no window is open, but
 * only after OnGameLoadCompleted clears the wait flag. Static members reach the single instance
 * stored in Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIIconManager : MonoBehaviour
{
    [Serializable]
    public class IconData
    {
        public IconType iconType;
        public GameObject gameObject;
    }

    public enum IconType
    {
        /// <summary>
        /// Each value is a distinct power of two, so each type owns one bit of the SHOW_ICON_FLAG
        /// progress value, e.g. MAIL is bit value 2 and CHEST is 256.
        /// </summary>
        CHAT = 1 << 0,
        MAIL = 1 << 1,
        OPTIONS = 1 << 2,
        RANKING = 1 << 3,
        ACHIEVEMENTS = 1 << 4,
        UPGRADES = 1 << 5,
        TASKS = 1 << 6,
        DAILY = 1 << 7,
        CHEST = 1 << 8,
    }

    public IconData[] iconData;
    /// <summary>
    /// An icon type missing from this dictionary counts as visible, so removal is the only record
    /// of a reveal within a session.
    /// </summary>
    private Dictionary<IconType, IconData> iconDict;

    public static bool isChatVisible = false;

    private static GUIIconManager instance;

    private bool dailyTaskCompleted;
    private bool waitForGameLoad = true;

    private GameObject tutorialArrow;

    private void Start()
    {
        iconDict = new Dictionary<IconType, IconData>();

        // Dictionary.Add throws on a repeated key, so each type may appear at most once in
        // iconData, and CHAT is added separately below.
        foreach (IconData data in iconData)
        {
            iconDict.Add(data.iconType, data);
            data.gameObject.SetActive(false);
        }

        GameObject friendListButton = ElementManager.Get("FriendListButton").GetGameObject;
        friendListButton.SetActive(false);
        iconDict.Add(IconType.CHAT, new IconData() { iconType = IconType.CHAT, gameObject = friendListButton });

        instance = this;
    }

    private void Update()
    {
        // Checks stay off until OnGameLoadCompleted, so conditions are not read from data that has
        // not loaded.
        if (waitForGameLoad)
        {
            return;
        }

        if (CoreScript.NewSecondStarted && WindowManager.CurrentWindow == WindowType.NONE)
        {
            Refresh();
        }
    }

    public static void SetDailyTaskCompleted(bool isCompleted)
    {
        // Requires Start to have set the instance, and the value is only read on the next Refresh.
        instance.dailyTaskCompleted = isCompleted;
    }

    public static void OnGameLoadCompleted()
    {
        instance.waitForGameLoad = false;
        // Refreshes at once instead of waiting for the next second, so restored icons appear
        // without delay.
        Refresh();
    }

    public static void Refresh()
    {
        if (InstanceExists())
        {
            CheckChat();
            CheckMail();
            CheckOptions();
            CheckRanking();
            CheckAchievements();
            CheckUpgrades();
            CheckTasks();
            CheckDaily();
            CheckChest();

            // An empty dictionary means every icon is revealed, so disabling the component stops
            // Update from polling.
            if (instance.iconDict.Count == 0)
            {
                instance.enabled = false;
            }
        }
    }

    public static bool InstanceExists()
    {
        return instance != null;
    }

    private static bool CheckIconFlag(IconType iconType)
    {
        return SpecialMath.ContainsFlag(TutorialManager.GetProgress(TutorialType.SHOW_ICON_FLAG), (int)iconType);
    }

    public static bool IsIconVisible(IconType iconType)
    {
        // Any type absent from the dictionary returns true, including one that was never
        // configured.
        return !instance.iconDict.ContainsKey(iconType);
    }

    private static bool IsMainTutorialFinished()
    {
        // A MAIN_TUTORIAL progress of 14 or more counts as finished.
        return TutorialManager.GetProgress(TutorialType.MAIN_TUTORIAL) >= 14;
    }

    private static void CheckAny(IconType iconType, bool visibilityCondition)
    {
        if (IsIconVisible(iconType))
        {
            // Already visible before
            return;
        }

        // A set bit means the icon was revealed earlier, e.g. in a past session, so it is restored
        // without the pop-in animation.
        bool shown = CheckIconFlag(iconType);

        if (shown || visibilityCondition)
        {
            GameObject icon = instance.iconDict[iconType].gameObject;
            icon.SetActive(true);

            instance.iconDict.Remove(iconType);
            TutorialManager.AddFlagToProgress(TutorialType.SHOW_ICON_FLAG, (int)iconType, true);

            if (!shown)
            {
                // For an original scale of 1, the icon grows from 0 to 1.2 over 0.4 s, settles
                // back to 1 over 0.1 s, then shakes its z rotation within 12.5 degrees for 1.5 s.
                // Z scale is kept unchanged throughout.
                Vector3 originalScale = icon.transform.localScale;
                Vector3 enlargedScale = new Vector3(originalScale.x * 1.2f, originalScale.y * 1.2f, originalScale.z);
                Vector3 initialScale = new Vector3(0.0f, 0.0f, originalScale.z);

                icon.transform.localScale = initialScale;

                ulong preceedingEasingId = EasingManager.Add(SpecialMath.EasingQuadOut, icon, EasingManager.EasingTargetVector3.SCALE, initialScale, enlargedScale, 0.4f);
                ulong middleEasingID = EasingManager.AddAfter(preceedingEasingId, SpecialMath.EasingLerp, icon, EasingManager.EasingTargetVector3.SCALE, enlargedScale, originalScale, 0.1f);
                EasingManager.AddAfter(middleEasingID, SpecialMath.EasingShakeDescending, icon, EasingManager.EasingTargetVector3.ROTATION, StaticDefinition.Vector3Zero, new Vector3(0.0f, 0.0f, 12.5f), 1.5f);
            }

            // Runs on restores as well as first reveals. The arrow code itself checks MAIL
            // progress, so it builds the arrow at most once.
            if (iconType == IconType.MAIL)
            {
                instance.CreateMailTutorialArrow();
            }

            if (iconType == IconType.CHAT)
            {
                isChatVisible = true;
            }
        }
    }

    public void CreateMailTutorialArrow()
    {
        VillageConditionalScript vcs = ElementManager.GetIfContains<VillageConditionalScript>("ConditionalLayer.Village");

        // The delegate returns false once it has built the arrow and true while any condition is
        // unmet.
        AutoUpdateByDelegate.Create(() =>
            {
                if (TutorialManager.GetProgress(TutorialType.MAIL) == 0 && tutorialArrow == null && Main.IsWorldVisible && vcs != null && !vcs.IsEventTutorialActive())
                {
                    SpeechBubble.ShowHelper(null);
                    SpeechBubble.AddBubble(Translate.Simple("MailTutorial.Part1"));
                    SpeechBubble.AddBubble(Translate.Simple("MailTutorial.Part2"));
                    SpeechBubble.HideHelper();

                    Transform targetBuilding = ElementManager.Get<ButtonScript>("Village.MailboxButton").gameObject.transform;

                    tutorialArrow = new GameObject("TutorialArrow");
                    // Parented under the mailbox button's grandparent so it moves with that layer,
                    // offset 0.5 right and 0.03 up from the button.
                    tutorialArrow.transform.parent = targetBuilding.parent.parent;
                    tutorialArrow.transform.position = targetBuilding.transform.position + new Vector3(0.5f, 0.03f, 0);

                    GameObject prefab = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/TutorialArrow"));
                    prefab.GetComponentInChildren<SpriteRenderer>().sortingOrder = 0;

                    prefab.transform.parent = tutorialArrow.transform;
                    prefab.transform.localPosition = StaticDefinition.Vector3Zero;

                    // Doubled and turned -90 degrees about z.
                    tutorialArrow.transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
                    tutorialArrow.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -90.0f);

                    // Moving MAIL progress past 0 makes the first condition false on any later
                    // call, so no second arrow is created.
                    TutorialManager.SetProgress(TutorialType.MAIL, 1);

                    return false;
                }

                return true;
            }
        );
    }

    public static void DestroyMailTutorialArrow()
    {
        if (instance.tutorialArrow != null)
        {
            // Unity treats a destroyed object as equal to null, so the null check in the arrow
            // delegate passes again afterwards.
            GameObject.Destroy(instance.tutorialArrow);
        }
    }

    private static void CheckChat()
    {
        CheckAny
        (
            IconType.CHAT,
            FriendManager.ContainsAnyReference() ||
            !String.IsNullOrEmpty(GameData.GuildID)
        );
    }

    private static void CheckMail()
    {
        CheckAny
        (
            IconType.MAIL,
            (IsMainTutorialFinished() && MailManager.ContainsAnyMail()) ||
            GameData.MaxMight >= 200
        );
    }

    private static void CheckOptions()
    {
        CheckAny
        (
            IconType.OPTIONS,
            IsMainTutorialFinished()
        );
    }

    private static void CheckRanking()
    {
        // CheckChat runs before this in Refresh, so a chat reveal in the same pass also reveals
        // ranking.
        CheckAny
        (
            IconType.RANKING,
            IsIconVisible(IconType.CHAT) ||
            GameData.MaxMight >= 200 ||
            MailManager.ContainsMailOfType(MailManager.MailType.REPORT)
        );
    }

    private static void CheckAchievements()
    {
        CheckAny
        (
            IconType.ACHIEVEMENTS,
            AchievementManager.GetCounter > 0 ||
            GameData.MaxMight >= 200
        );
    }

    private static void CheckUpgrades()
    {
        // Reads the UpgradeLevel of the building with ID 0, cast to MainBuilding.
        CheckAny
        (
            IconType.UPGRADES,
            GameData.WorkerLimit >= 3 ||
            ((MainBuilding)Map.FindBuildingByID(0)).UpgradeLevel >= 5
        );
    }

    private static void CheckTasks()
    {
        CheckAny
        (
            IconType.TASKS,
            IsMainTutorialFinished()
        );
    }

    private static void CheckDaily()
    {
        CheckAny
        (
            IconType.DAILY,
            instance.dailyTaskCompleted ||
            TasksManager.ContainsTask(TasksManager.TaskID.TASK24)
        );
    }

    private static void CheckChest()
    {
        CheckAny
        (
            IconType.CHEST,
            !TasksManager.NoTasks && !TasksManager.ContainsTask(TasksManager.TaskID.TASK71)
        );
    }

    public static bool CanAutoshowAttendance()
    {
        // Uses the same flag that can reveal the DAILY icon.
        return instance.dailyTaskCompleted;
    }
}
