using UnityEngine;
using System;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class GooglePlusController : MonoBehaviour
{
    private const string redirectUrl = "http://oauth-return.example/__AUTH__/?oauth2callback";
    private const string clientId = "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
    private const string logoutUrl = "https://accounts.google.com/Logout?service=lso&continue=https://accounts.google.com/o/oauth2/auth?scope%3Dhttps://www.googleapis.com/auth/plus.login%26response_type%3Dcode%26redirect_uri%3Dhttp://oauth-return.example/__AUTH__/?oauth2callback%26as%3D-504f2aa7875c90f9%26client_id%3DYOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com%26hl%3Den";

    public static bool isLogInCancelled = false;

    private bool isLogInAnother = false;
    public static bool loggedInOnStart = false;
    
    private UniWebView webView;
    
    public bool IsLoggedIn()
    {
        return PlayerPrefs.HasKey("GPID") && !string.IsNullOrEmpty(PlayerPrefs.GetString("GPID"));
    }

    private static GooglePlusController instance = null;
    public static GooglePlusController Instance
    {
        get { return instance; }
    }

    void Awake()
    {
#if (UNITY_EDITOR || UNITY_ANDROID || UNITY_IOS)
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            Log.Msg("Stworzono instancje GooglePlus");
            instance = this;
            InstantiateWebBrowser();
        }
#endif
    }

    void InstantiateWebBrowser(bool show = true)
    {
        if (webView == null)
        {
            GameObject browserInstance = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/GUI/WebBrowser")) as GameObject;
            UniWebView.SetUserAgent("Mozilla/5.0 (Windows NT 6.1) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/41.0.2228.0 Safari/537.36");
            browserInstance.transform.parent = this.transform;
            webView = browserInstance.GetComponent<UniWebView>();
            webView.autoShowWhenLoadComplete = show;
            webView.OnLoadComplete += OnLoadComplete;
            webView.OnWebViewShouldClose += OnWebViewShouldClose;
        }
    }

    void DestroyWebBrowser()
    {
        if (webView)
        {
            webView.OnLoadComplete -= OnLoadComplete;
            webView.OnWebViewShouldClose -= OnWebViewShouldClose;
            Destroy(webView.gameObject);
        }
    }

    void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        if (success)
        {
            webView.ShowToolBar(true);
            string url = webView.currentUrl;

            if (url.Contains("google") && url.Contains("accounts") || url.Contains("oauth-return"))
                ParseUrl(url);
            else
            {
                webView.url = logoutUrl;
                webView.Load();
            }
        }
        else
        {
            Debug.LogError("Something wrong in webview loading: " + errorMessage);
        }
    }

    bool OnWebViewShouldClose(UniWebView webView)
    {
        if (LoadingController.IsInLoadingScene)
        {
            isLogInCancelled = true;
            GS_Events.Login();
        }

        return true;
    }
    
    private void ParseUrl(string url)
    {
        if (url.Contains(redirectUrl + "&code="))
        {
            DestroyWebBrowser();
            //start parse url
            string code = url.Substring(url.IndexOf("&code=") + 6);
            
            if (code.Contains("&"))
                code = code.Substring(0, code.IndexOf('&'));
            if (code.EndsWith("#"))
                code = code.Substring(0, code.Length - 1);
            
            Debug.Log("SourceUrl: " + url.Substring(0, url.IndexOf("&code=")));
            Debug.Log("FindCode: " + code.Length + " chars");
            
            string encodedCode = code;
            
            //send request
            if (LoadingController.IsInLoadingScene)
                GS_Events.GooglePlusAuthentication(encodedCode, redirectUrl);
            else if (isLogInAnother)
            {
                isLogInAnother = false;
                GooglePlusAuthenticationAnother(encodedCode);
            }
            else
                GooglePlusAuthentication(encodedCode);
        }
    }

    public void LogIn(bool show)
    {
        if (!IsLoggedIn())
            LogInCurrent(show);
        else
            DialogWindow.AddMessage(Translate.Simple("Dialog.ProfileSwitchTitle"), Translate.Simple("Dialog.ProfileSwitch"), ChangeProfile, true);
    }

    public void LogInCurrent(bool show = false)
    {
        if (webView == null || webView.gameObject == null)
            InstantiateWebBrowser(show);

        webView.url = "https://accounts.google.com/o/oauth2/auth?scope=https://www.googleapis.com/auth/plus.login&client_id=YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com&response_type=code&redirect_uri=http://oauth-return.example/__AUTH__/?oauth2callback";
        webView.Load();
    }

    private void GooglePlusAuthentication(string code)
    {
        if (!string.IsNullOrEmpty(code))
        {
            var segments = new GSRequestData();
            segments.AddString("PUBLISHER", "PUBLISHER_" + GS_Events.segment);
            new GooglePlusConnectRequest()
                .SetSegments(segments)
                .SetCode(code)
                .SetErrorOnSwitch(true) //kiedy chce zaalogowac sie na kogos innego
                .SetRedirectUri(redirectUrl)
                .Send((connectResponse) =>
                {
                    GS_Events.requesting = false;
                    if (!connectResponse.HasErrors)
                    {
                        if (!PlayerPrefs.HasKey("GPID") && !PlayerPrefs.HasKey("FBID"))
                        {
                            new AccountDetailsRequest().Send((accountResponse) =>
                            {
                                string gpid = accountResponse.ExternalIds.GetString("GP");
                                new ChangeUserDetailsRequest()
                                    .SetUserName(gpid)
                                    .Send((changeResponse) =>
                                    {
                                        if (!changeResponse.HasErrors)
                                        {
                                            GlobalController.Instance.UserID = accountResponse.UserId;
                                            PlayerPrefs.SetString("GPID", gpid);
                                            PlayerPrefs.SetString("FBID", string.Empty);
                                            PlayerPrefs.Save();
                                            Log.Msg("G+A Login success");
                                            GS_Events.SendLogOutMessage();
                                            DialogWindow.AddMessage(Translate.Simple("Dialog.ConnectedTitle"), Translate.Simple("Dialog.SocialConnected").Replace("XXX", "Google+"), null);
                                            loggedInOnStart = true;
                                            TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK65, 1, 0, false, null, true);
                                            TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK129, 1, 0, false, null, true);
                                            TasksManager.Synchronize();
                                        }
                                        else
                                        {
                                            Log.Error(changeResponse.Errors.JSON);
                                        }
                                    });
                            });
                        }
                        GoogleAnalytics();
                        Log.Msg("GoogleAnalytics job");
                    }
                    else if (connectResponse.Errors.JSON.Contains("ACCOUNT_SWITCH") || connectResponse.Errors.JSON.Contains("NOT_FOUND"))
                    {
                        DialogWindow.AddMessage(Translate.Simple("Dialog.ProfileSwitchTitle"), Translate.Simple("Dialog.ProfileSwitchExisting").Replace("XXX", "Google+"), LogInAnother, true);
                    }
                    else if(connectResponse.Errors.JSON.Contains("ACCOUNT_ALREADY_LINKED"))
                    {
                        LogInAnother();
                    }
                    else
                    {
                        Log.Msg("Nie udalo sie przypisac mapy gracza do konta GP");
                        DialogWindow.AddMessage(Translate.Simple("Dialog.ErrorTitle"), Translate.Simple("Dialog.SocialConnectFailed").Replace("XXX", "Google+"), null);
                    }
                });
        }
        else
        {
            Log.Msg("No GP Access Code");
            DialogWindow.AddMessage(Translate.Simple("Dialog.ErrorTitle"), Translate.Simple("Dialog.SocialConnectFailed").Replace("XXX", "Google+"), null);
        }
    }

    private void LogInAnother()
    {
        InstantiateWebBrowser();
        isLogInAnother = true;
        webView.url = "https://accounts.google.com/o/oauth2/auth?scope=https://www.googleapis.com/auth/plus.login&client_id=YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com&response_type=code&redirect_uri=http://oauth-return.example/__AUTH__/?oauth2callback";
        webView.Load();
    }

    private void GooglePlusAuthenticationAnother(string code)
    {

        var segments = new GSRequestData();
        segments.AddString("PUBLISHER", "PUBLISHER_" + GS_Events.segment);
        new GooglePlusConnectRequest()
            .SetSegments(segments)
            .SetCode(code)
            .SetDoNotLinkToCurrentPlayer(true)
            .SetRedirectUri(redirectUrl)
            .Send((connectAnotherResponse) =>
            {
                if (!connectAnotherResponse.HasErrors)
                {
                    new AccountDetailsRequest().Send((accountResponse) =>
                    {
                        GlobalController.Instance.UserID = accountResponse.UserId;
                        var new_gpid = accountResponse.ExternalIds.GetString("GP");
                        PlayerPrefs.SetString("GPID", new_gpid);
                        PlayerPrefs.SetString("FBID", string.Empty);
                        PlayerPrefs.Save();
                        loggedInOnStart = true;
                        Log.Msg("G+AA Login success");
                        GS_Events.SendLogOutMessage();
                        ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
                        GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
                    });
                }
                else
                {
                    Log.Msg("Nie udalo sie przypisac mapy gracza do konta GP");
                    DialogWindow.AddMessage(Translate.Simple("Dialog.ErrorTitle"), Translate.Simple("Dialog.FacebookConnectFailed"), null);
                }
            });
    }

    private void CancelChange()
    {
        ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
        GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
    }

    public void ChangeProfile()
    {
        InstantiateWebBrowser();
        webView.url = logoutUrl;
        webView.Load();
    }

    private void GoogleAnalytics()
    {
        AnalyticsManager.LogLinkGooglePlus();
    }
}
