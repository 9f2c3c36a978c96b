using UnityEngine;
using System;
using System.Collections.Generic;
using GameSparks.Core;
using Facebook.Unity;
using Facebook;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class FacebookControlCore
{
    private static FacebookControlCore instance;

    public static void CreateInstance()
    {
        if (instance == null)
        {
            Log.Msg("Stworzono instancje Facebook");
            instance = new FacebookControlCore();
            instance.SetInit();
        }
    }

    public static void Destroy()
    {
        instance = null;
    }

    public static void LogIn()
    {
        if (!FB.IsLoggedIn)
        {
            var perms = new List<string>() { "user_friends" };
            FB.LogInWithReadPermissions(perms, instance.OnLoginCompleted);
        }
        else
            DialogWindow.AddMessage(Translate.Simple("Dialog.ProfileSwitchTitle"), Translate.Simple("Dialog.ProfileSwitch"), instance.ChangeProfile, true);

    }

    public static bool IsLoggedIn()
    {
        return FB.IsLoggedIn;
    }

    void OnLoginCompleted(ILoginResult result)
    {
        if (result.Cancelled)
            return;

        instance.FacebookAuthentication();
    }

    void OnLoginAnotherComleted(ILoginResult result)
    {
        if (result.Cancelled)
            return;

        instance.FacebookAuthenticationAnother();
    }

    private void SetInit()
    {
#if (UNITY_IOS || UNITY_ANDROID)
        if (!FB.IsInitialized)
        {
            FB.Init(instance.OnInitComplete, instance.OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }
#endif
    }

    void OnInitComplete()
    {
    }

    void OnHideUnity(bool isGameShown)
    {
        Log.Msg("Is game showing? " + isGameShown);
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    private void FacebookAuthentication()
    {
        AccessToken fbAccessToken = AccessToken.CurrentAccessToken;

        if (fbAccessToken != null && !string.IsNullOrEmpty(fbAccessToken.TokenString))
        {
#if (UNITY_IOS || UNITY_ANDROID)
            var segments = new GSRequestData();
            segments.AddString("PUBLISHER", "PUBLISHER_" + GS_Events.segment);
            new FacebookConnectRequest()
                .SetSegments(segments)
                .SetErrorOnSwitch(true)
                .SetAccessToken(fbAccessToken.TokenString)
                .Send((connectResponse) =>
                {
                    if (!connectResponse.HasErrors)
                    {
                        if (!PlayerPrefs.HasKey("FBID") && !PlayerPrefs.HasKey("GPID"))
                        {
                            new ChangeUserDetailsRequest()
                                .SetUserName(fbAccessToken.UserId)
                                .Send((changeResponse) =>
                                {
                                    if (!changeResponse.HasErrors)
                                    {
                                        GlobalController.Instance.UserID = connectResponse.UserId;
                                        PlayerPrefs.SetString("FBID", fbAccessToken.UserId);
                                        PlayerPrefs.SetString("GPID", string.Empty);
                                        PlayerPrefs.Save();
                                        GS_Events.SendLogOutMessage();
                                        DialogWindow.AddMessage(Translate.Simple("Dialog.ConnectedTitle"), Translate.Simple("Dialog.SocialConnected").Replace("XXX", "Facebook"), null);
                                        TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK65, 1, 0, false, null, true);
                                        TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK129, 1, 0, false, null, true);
                                        TasksManager.Synchronize();
                                    }
                                    else
                                    {
                                        Log.Error(changeResponse.Errors.JSON);
                                    }
                                });
                        }
                        instance.GoogleAnalytics();
                        Log.Msg("GoogleAnalytics job");
                    }
                    else if (connectResponse.Errors.JSON.Contains("ACCOUNT_SWITCH") || connectResponse.Errors.JSON.Contains("NOT_FOUND"))
                    {
                        DialogWindow.AddMessage(Translate.Simple("Dialog.ProfileSwitchTitle"), Translate.Simple("Dialog.ProfileSwitchExisting").Replace("XXX", "Facebook"), instance.FacebookAuthenticationAnother, true);
                    }
                    else if(connectResponse.Errors.JSON.Contains("ACCOUNT_ALREADY_LINKED"))
                    {
                        instance.FacebookAuthenticationAnother();
                    }
                    else
                    {
                        Log.Msg("Nie udalo sie przypisac mapy gracza do konta FB");
                        DialogWindow.AddMessage(Translate.Simple("Dialog.ErrorTitle"), Translate.Simple("Dialog.SocialConnectFailed").Replace("XXX", "Facebook"), null);
                    }
                });
#endif
        }
        else
        {
            Log.Msg("No FB.AccessToken");
            DialogWindow.AddMessage(Translate.Simple("Dialog.ErrorTitle"), Translate.Simple("Dialog.SocialConnectFailed").Replace("XXX", "Facebook"), null);
        }
    }

    private void FacebookAuthenticationAnother()
    {
        AccessToken fbAccessToken = AccessToken.CurrentAccessToken;

        if (fbAccessToken != null && !string.IsNullOrEmpty(fbAccessToken.TokenString))
        {
#if (UNITY_IOS || UNITY_ANDROID)
            var segments = new GSRequestData();
            segments.AddString("PUBLISHER", "PUBLISHER_" + GS_Events.segment);
            new FacebookConnectRequest()
                .SetSegments(segments)
                .SetDoNotLinkToCurrentPlayer(true)
                .SetAccessToken(fbAccessToken.TokenString)
                .Send((response) =>
                {
                    if (!response.HasErrors)
                    {
                        Debug.Log("ANSWER: " + response.UserId);
                        GlobalController.Instance.UserID = response.UserId;
                        PlayerPrefs.SetString("FBID", fbAccessToken.UserId);
                        PlayerPrefs.SetString("GPID", string.Empty);
                        PlayerPrefs.Save();
                        GS_Events.SendLogOutMessage();
                        ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
                        GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
                    }
                    else
                    {
                        Log.Msg("Nie udalo sie przypisac mapy gracza do konta FB");
                        DialogWindow.AddMessage(Translate.Simple("Dialog.ErrorTitle"), Translate.Simple("Dialog.SocialConnectFailed").Replace("XXX", "Facebook"), null);
                    }
                });
#endif
        }
        else
        {
            Log.Msg("No FB.AccessToken");
            DialogWindow.AddMessage(Translate.Simple("Dialog.ErrorTitle"), Translate.Simple("Dialog.SocialConnectFailed").Replace("XXX", "Facebook"), null);
        }
    }

    private void CancelChange()
    {
        ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
        GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
    }

    private void ChangeProfile()
    {
        FB.LogOut(); 
        if (!FB.IsLoggedIn)
        {
            var perms = new List<string>() { "user_friends" };
            FB.LogInWithReadPermissions(perms, instance.OnLoginAnotherComleted);
        }
        else
            DialogWindow.AddMessage(Translate.Simple("Dialog.ProfileSwitchTitle"), Translate.Simple("Dialog.ProfileSwitch"), instance.ChangeProfile, true);
    }

    private void GoogleAnalytics()
    {
        AnalyticsManager.LogLinkFacebook();
    }
}
