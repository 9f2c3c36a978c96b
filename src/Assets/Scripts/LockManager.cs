using System.Collections.Generic;

/// <summary>
/// The table of what the game keeps locked: the achievement conditions this client can't count
/// and the defense mode until the player's might and tutorial open it.
/// </summary>
public class LockManager
{
    private static HashSet<AchievementStructures.AchievementCondition> lockedConditions;

    public static void CreateLocks()
    {
        lockedConditions = new HashSet<AchievementStructures.AchievementCondition>()
        {
            AchievementStructures.AchievementCondition.UNKNOWN
        };
    }

    public static bool IsLocked(AchievementStructures.AchievementCondition condition)
    {
        return lockedConditions.Contains(condition);
    }

    /// <summary>As the attack window's defense lock</summary>
    public static bool IsLockedDefense()
    {
        return GameData.MaxMight < GameData.ModeUnlocks["DEFENSE"] || TutorialManager.GetProgress(TutorialType.DEFENSE) == -1;
    }
}
