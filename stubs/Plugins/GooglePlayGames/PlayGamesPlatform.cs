// Stands in for Google Play Games (GooglePlayGames.PlayGamesPlatform): a sign-in service that is not here; it is never authenticated, a sign-in answers failure and reports are not sent.
using System;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Instance { get { return instance; } }

        public static PlayGamesPlatform Activate()
        {
            return instance;
        }

        public PlayGamesLocalUser localUser { get; } = new PlayGamesLocalUser();

        public bool IsAuthenticated()
        {
            return false;
        }

        public void ShowAchievementsUI()
        {
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }
    }

    public class PlayGamesLocalUser
    {
        public void Authenticate(Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }
    }
}
