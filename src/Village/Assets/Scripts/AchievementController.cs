/*
 * Wraps Google Play Games sign-in and achievement unlocking behind static methods. CreateInstance
 * activates the platform once, then signs in automatically if the "social" PlayerPrefs key exists,
 * which only a successful sign-in writes. On success, achievements are refreshed, the channel name
 * is stored under that key and analytics is notified.
 */
using GooglePlayGames;
using UnityEngine;

public class AchievementController
{
    public static bool IsAuthenticated
    {
        get { return PlayGamesPlatform.Instance.IsAuthenticated(); }
    }

    private static readonly string[] achievementsIDs =
    {
        "AQ", "Ag", "Aw", "BA", "BQ",
        "Bg", "Bw", "CA", "CQ", "Cg",
        "Cw", "DA", "DQ", "Dg"
    };

    private const string achievementID = "YOUR_ACHIEVEMENT_ID_PREFIX";

    private static AchievementController instance;

    public static void CreateInstance()
    {
        if (instance == null)
        {
            instance = new AchievementController();
            Init();
        }
    }

    private static void Init()
    {
        PlayGamesPlatform.Activate();

        if (PlayerPrefs.HasKey("social"))
        {
            LogIn();
        }
    }

    public static void LogIn()
    {
        PlayGamesPlatform.Instance.localUser.Authenticate((success) =>
        {
            if (success)
            {
                SaveLogIn();
            }
        });
    }

    private static void SaveLogIn()
    {
        AchievementManager.UpdateSocialAchievements();

        string chanelUsedForLoad = null;
        chanelUsedForLoad = "Google Play Games";

        if (chanelUsedForLoad != null)
        {
            PlayerPrefs.SetString("social", chanelUsedForLoad);
            PlayerPrefs.Save();

            AnalyticsManager.LogLinkGameService(chanelUsedForLoad);
        }
    }

    #region Metody statyczne

    public static void ShowAchievements()
    {
        if (IsAuthenticated)
        {
           PlayGamesPlatform.Instance.ShowAchievementsUI();
        }
        else
        {
            // Showing achievements while signed out only starts sign-in, so the caller must ask
            // again after it succeeds.
            LogIn();
        }
    }

    public static void ReportAchievements(int sum)
    {
        if (IsAuthenticated)
        {
            // One achievement per full five points. Sum 12 gives startID 1, reporting entries 0
            // and 1, while a sum under 5 gives a negative startID and reports nothing.
            int startID = sum/5 - 1;

            if (startID >= 0)
            {
                for (int i = 0; i <= startID; i++)
                {
                    // Caps reporting at the table's 14 entries, whatever the sum.
                    if (i >= achievementsIDs.Length)
                    {
                        break;
                    }

                    string fullID = achievementID + achievementsIDs[i];

                    // Reports 100 progress, unlocking it, and ignores the result.
                    PlayGamesPlatform.Instance.ReportProgress(fullID, 100, (success) => {});
                }
            }
        }
    }

    #endregion
}
