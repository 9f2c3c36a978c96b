// Stands in for the Facebook SDK (Facebook.Unity): a sign-in service that is not here; it is never logged in, has no access token, and a login answers cancelled.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface ILoginResult
    {
        bool Cancelled { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get { return null; } }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
    }

    public static class FB
    {
        public static bool IsLoggedIn { get { return false; } }

        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            if (callback != null)
                callback(new CancelledLogin());
        }

        public static void LogOut()
        {
        }

        class CancelledLogin : ILoginResult
        {
            public bool Cancelled { get { return true; } }
        }
    }
}
