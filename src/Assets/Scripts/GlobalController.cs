/*
 * Keeps one controller alive across scenes that, on Awake, picks and saves a texture quality
 * level, keeps only the first instance, and picks the UI language from saved prefs, the system
 * language or a default. TryInitGA, called separately, creates a Google Analytics object from one
 * of three prefabs based on the server key and build kind, then starts Adjust. Adjust's
 * attribution callback sends campaign data to analytics and to the game server events. The UserID
 * setter fires an account change when the ID switches, pushes the ID into analytics and raises
 * OnUserIDChange. The static accessors read from the single instance, so they need Awake to have
 * run first.
 */
using UnityEngine;
using System;
using System.Linq;
using SmartLocalization;

public class GlobalController : MonoBehaviour
{
    /// <summary>
    /// Default Language (last fallback)
    /// </summary>
    public const string DEFAULT_LANG = "EN";
    /// <summary>
    /// Prefs key containing selected Language
    /// </summary>
    public const string LANGUAGE_PREFS = "Language";
    /// <summary>
    /// Simple bool for testing purposes
    /// </summary>
    public static bool FirstStart = true;
    /// <summary>
    /// Value to mark if any attribution data fetched from google needs to be syncronized with GS.
    /// </summary>
    public static bool attributionGSSync = true;

    /// <summary>
    /// Dispatched whenever we receive/change the UserID
    /// </summary>
    public static event SimpleDelegate OnUserIDChange
    {
        add { onUserIDChange += value; }
        remove { onUserIDChange -= value; }
    }
    /// <summary>
    /// Starts with an empty handler that no subscriber can remove, so onUserIDChange() can be
    /// invoked without a null check even when nobody has subscribed.
    /// </summary>
    private static event SimpleDelegate onUserIDChange = delegate() { };

    /// <summary>
    /// Indicates that the current Language is Right-to-Left style (Arabian)
    /// </summary>
    public static bool ModeRightToLeft { get; private set; }
    /// <summary>
    /// Provides the currently set language
    /// </summary>
    private static string selectedLangCode;
    public static string SelectedLangCode
    {
        get { return selectedLangCode; }
        private set { selectedLangCode = value; }
    }
    /// <summary>
    /// Provides the currently loaded culture information
    /// </summary>
    public static System.Globalization.CultureInfo CurrentCultureInfo { get; private set; }

    private static GlobalController instance;
    /// <summary>
    /// Singleton instance
    /// </summary>
    public static GlobalController Instance { get { return instance; } }

    /// <summary>
    /// Determines if this Build should start analytics on the development server.
    /// The WebPlayer will ALWAYS start the analytics on the DEV server!
    /// </summary>
    public bool createLoadingAnalyser;
    public GameObject GAPrefabDev;
    public GameObject GAPrefabLive;
    public GameObject GAPrefabTest;

    [HideInInspector]
    public GoogleAnalyticsV4 googleAnalytics;

    //attributions we keep locally for further synching
    [HideInInspector]
    public string adgroup;
    [HideInInspector]
    public string campaign;
    [HideInInspector]
    public string creative;
    [HideInInspector]
    public string network;
    /// <summary>
    /// These static accessors read the instance fields filled by the attribution callback; they
    /// hold null until that callback runs, and they throw if no instance has been set yet.
    /// </summary>
    public static string Adgroup
    {
        get { return instance.adgroup; }
    }

    public static string Campaign
    {
        get { return instance.campaign; }
    }

    public static string Creative
    {
        get { return instance.creative; }
    }

    public static string Network
    {
        get { return instance.network; }
    }

    /// <summary>
    /// Passed as the app token when StartAdjust builds its config.
    /// </summary>
    public string adjustToken;

    private LanguageManager languageManager;
    private SmartCultureInfo systemLanguage;

    public string output;
    public string stack;

    /// <summary>
    /// Authentication ID of a User - also used by Google Analytics to identify users
    /// </summary>
    private string userID;
    public string UserID
    {
        get
        {
            return userID;
        }

        // Null or empty values are ignored. A change from one non-null ID to a different one calls
        // Main.OnAccountChange before the new value is stored. Setting the same ID again still
        // updates analytics and raises the event.
        set
        {
            if (string.IsNullOrEmpty(value))
                return;
            if (userID != value && userID != null)
            {
                Log.Msg("UserID changed from " + userID + " to " + value + ". Executing Main.OnAccountChange();");
                Main.OnAccountChange();
            }
            else
                Log.Msg("Set UserID to: " + value);
            userID = value;
            SetUserIDToGA();
            onUserIDChange();
        }
    }

    /// <summary>
    /// If an instance of GA exists, set the current user id into it
    /// </summary>
    private void SetUserIDToGA()
    {
        // Does nothing until TryInitGA has created the analytics object; TryInitGA calls this
        // again at its end, so an ID set earlier is applied then.
        if (Instance.googleAnalytics != null && !string.IsNullOrEmpty(UserID))
        {
            Log.Msg("Set UserID in GA to: " + userID);
            Instance.googleAnalytics.SetUserIDOverride(UserID);
        }
    }

    private void Awake()
    {
        // -1 means no choice is stored yet. 0 forces high quality and skips detection. 1 forces
        // low quality. Any other value runs the device check below.
        int setQuality = PlayerPrefs.GetInt("Quality", -1);
        if (setQuality != 0)
        {
            // Screen height in inches. For example, 800 px at 240 dpi is about 3.3 inches, which
            // counts as small; 1920 px at 480 dpi is 4 inches, but the UHD check keeps it out of
            // low mode.
            float sizeInInch = (Screen.height / Screen.dpi);
            bool smallScreen = sizeInInch < 5.0f;
            bool uhd = Screen.height > 1080;
            bool iOS = false;

            // Low mode applies when it is forced, or when the GPU reports 1 to 256 MB of VRAM with
            // a shader level under 40, or when the screen is small and not taller than 1080 px.
            if ((setQuality == 1) || ((SystemInfo.graphicsMemorySize > 0
                   && SystemInfo.graphicsMemorySize <= 256 && SystemInfo.graphicsShaderLevel < 40)
                   || smallScreen && !uhd) && !iOS)
            {
                //low mode
                QualitySettings.masterTextureLimit = 1; // Shift one Zoom down
                // Storing the result means later launches skip detection. A stored 0 takes the
                // else branch of the outer check, and a stored 1 forces low mode.
                PlayerPrefs.SetInt("Quality", 1);
                Log.Msg("Low Quality Mode");
            }
            else
            {
                //high mode
                QualitySettings.masterTextureLimit = 0;
                PlayerPrefs.SetInt("Quality", 0);
                Log.Msg("High Quality Mode");
            }
            Log.Msg("Device Info: VRAM: " + SystemInfo.graphicsMemorySize +
                    " | ShaderLevel: " + SystemInfo.graphicsShaderLevel +
                    " | SmallScreen: " + smallScreen +
                    " | UHD: " + uhd +
                    " | iOS: " + iOS);
            PlayerPrefs.Save();
        }
        else
            QualitySettings.masterTextureLimit = 0;

        // Destroy only takes effect at the end of the frame, so on a duplicate object the rest of
        // Awake still runs after this call.
        CheckInstantce();
        GS_Events.CreateInstance();

        Prime31.FlurryAnalytics.startSession("YOUR_FLURRY_API_KEY", false);
    }

    //load gameAnalytics and setup adjust
    public void TryInitGA()
    {
        // The analytics object is created only once; later calls only re-apply the user ID.
        if (googleAnalytics == null)
        {
            // The configured server key and the preview flag choose the prefab. A preview build
            // with the test key uses the dev prefab, and a non-preview build with the test key
            // uses the test prefab.
            if (GameSparksSettings.ApiKey == "YOUR_GAMESPARKS_TEST_API_KEY" && GameSparksSettings.PreviewBuild)
            {
                googleAnalytics = Instantiate(GAPrefabDev).GetComponent<GoogleAnalyticsV4>();
                googleAnalytics.transform.parent = transform;
                googleAnalytics.bundleVersion = VersionInfo.Load().ToSimplifiedString();
                googleAnalytics.ManualAwake();
                Log.Msg("GA started for dev server.");
                // Only the live key in a non-preview build starts Adjust in Production; every
                // other branch uses Sandbox.
                StartAdjust(com.adjust.sdk.AdjustEnvironment.Sandbox);
            }
            else if (GameSparksSettings.ApiKey == "YOUR_GAMESPARKS_TEST_API_KEY" && !GameSparksSettings.PreviewBuild)
            {
                googleAnalytics = Instantiate(GAPrefabTest).GetComponent<GoogleAnalyticsV4>();
                googleAnalytics.transform.parent = transform;
                googleAnalytics.bundleVersion = VersionInfo.Load().ToSimplifiedString();
                googleAnalytics.ManualAwake();
                Log.Msg("GA started for test server.");
                StartAdjust(com.adjust.sdk.AdjustEnvironment.Sandbox);
            }
            else if (GameSparksSettings.ApiKey == "YOUR_GAMESPARKS_LIVE_API_KEY" && !GameSparksSettings.PreviewBuild)
            {
                googleAnalytics = Instantiate(GAPrefabLive).GetComponent<GoogleAnalyticsV4>();
                googleAnalytics.transform.parent = transform;
                googleAnalytics.bundleVersion = VersionInfo.Load().ToSimplifiedString();
                googleAnalytics.ManualAwake();
                Log.Msg("GA started for live serwer.");
                StartAdjust(com.adjust.sdk.AdjustEnvironment.Production);
            }
            else
            {
                // No analytics object is created here, so the attribution callback will log an
                // error instead of recording campaign data.
                Log.Msg("GA is disabled for this server.");
                StartAdjust(com.adjust.sdk.AdjustEnvironment.Sandbox);
            }
        }
        SetUserIDToGA();
    }

    private void CheckInstantce()
    {
        // The first instance wins; any later copy, for example from reloading a scene that
        // contains the prefab, removes its whole GameObject.
        if (Instance)
        {
            Destroy(gameObject);
        }
        else
        {
            DebugCore.AddUserSupportModule(new UserSupportModules.UserSupportModule_GameInfo(), 0);

            instance = gameObject.GetComponent<GlobalController>();
            // Passing the component applies to its GameObject, which keeps this controller and its
            // child analytics and Adjust objects across scene loads.
            DontDestroyOnLoad(this);

            languageManager = LanguageManager.Instance;
            // This needs languageManager to be set on the line above; calling ChangeLaguage before
            // that would dereference a null manager.
            ChangeLaguage();
        }
    }
    private void Update()
    {
        GS_Events.Update();
    }

    public void ChangeLaguage()
    {
        // Both right-to-left flags are reset first, so switching away from Arabic clears them
        // before the check near the end sets them again.
        CatlikeCoding.TextBox.TextBox.AssumeArabic = false;
        ModeRightToLeft = false;
        bool fallback = true;
        // A saved language always wins over the system language, even if the saved code is not
        // among the supported languages.
        if (PlayerPrefs.HasKey(LANGUAGE_PREFS))
        {
            SelectedLangCode = PlayerPrefs.GetString(LANGUAGE_PREFS);
            languageManager.ChangeLanguage(SelectedLangCode);
            fallback = false;
        }
        else
        {
            // The key is known to be missing here, so this returns the system language's enum
            // name, such as "German", which is compared with each language's English name.
            string sys = PlayerPrefs.GetString(LANGUAGE_PREFS, Application.systemLanguage.ToString());
            //look in all languages and find the language with the systems settings
            foreach (SmartCultureInfo lang in languageManager.GetSupportedLanguages())
            {
                if (lang.englishName.Equals(sys, StringComparison.OrdinalIgnoreCase))
                {
                    // The matched code is stored upper-cased, so the next launch takes the
                    // saved-pref branch.
                    SelectedLangCode = lang.languageCode;
                    languageManager.ChangeLanguage(SelectedLangCode);
                    //store new language
                    PlayerPrefs.SetString(LANGUAGE_PREFS, lang.languageCode.ToUpper());
                    PlayerPrefs.Save();
                    fallback = false;
                    break;
                }
            }
        }

        //always fallback to the default language if nothing else was found
        if (fallback)
        {
            // This is reached only when nothing was saved and no supported language matched the
            // system language.
            SelectedLangCode = DEFAULT_LANG;
            languageManager.ChangeLanguage(SelectedLangCode);
            PlayerPrefs.SetString(LANGUAGE_PREFS, DEFAULT_LANG);
            PlayerPrefs.Save();
        }

        // The check ignores case because codes may come from prefs upper-cased or straight from
        // the manager.
        if (string.Equals(SelectedLangCode, "AR", StringComparison.OrdinalIgnoreCase))
        {
            CatlikeCoding.TextBox.TextBox.AssumeArabic = true;
            ModeRightToLeft = true;
        }

        try
        {
            // If the loaded language name is not a culture .NET recognises, CreateSpecificCulture
            // throws, and the code falls back to en-US.
            CurrentCultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture(languageManager.LoadedLanguage);
        }
        catch (Exception)
        {
            CurrentCultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
        }
    }

    private void StartAdjust(com.adjust.sdk.AdjustEnvironment environment)
    {
        GameObject adjustGameObject = new GameObject("Adjust");
        // Adjust lives on a child of the persistent controller, so it also survives scene loads.
        adjustGameObject.transform.parent = instance.gameObject.transform;

        com.adjust.sdk.AdjustConfig adjustConfig = new com.adjust.sdk.AdjustConfig(adjustToken, environment);

        // The attribution callback is registered before start so that the first attribution result
        // is delivered to it.
        adjustConfig.setAttributionChangedDelegate(adjustAttributionChangedDelegate, "Adjust"); // mandatory second parameter - name of the method to listen to
        adjustConfig.logLevel = com.adjust.sdk.AdjustLogLevel.Info;
        adjustConfig.setLogDelegate(msg =>
        {
            Debug.Log(msg);
        });

        // instantiating Adjust component, adding it to the scene
        com.adjust.sdk.Adjust adjustComponent = adjustGameObject.AddComponent<com.adjust.sdk.Adjust>();
        adjustComponent.appToken = adjustConfig.appToken;
        adjustComponent.environment = adjustConfig.environment;
        adjustComponent.logLevel = adjustConfig.logLevel.Value;
        // Manual start stops the component from starting by itself, so the explicit start below,
        // with the callbacks set in the config, is the one that starts the SDK.
        adjustComponent.startManually = true;
        com.adjust.sdk.Adjust.start(adjustConfig);
    }

    //requires a AdjustAttribution as a parameter
    private void adjustAttributionChangedDelegate(com.adjust.sdk.AdjustAttribution attribution)
    {
        // Attribution is stored and sent only once analytics exists; if this callback fires before
        // TryInitGA has created it, the data is not kept.
        if (Instance.googleAnalytics != null)
        {
            // Null fields become empty strings so that the unescaping and string concatenation
            // that follow always get a string.
            adgroup = attribution.adgroup ?? string.Empty;
            creative = attribution.creative ?? string.Empty;
            campaign = attribution.campaign ?? string.Empty;
            network = attribution.network ?? string.Empty;
            Log.Msg("AdjustAttribution befor escape: Adgroup: " + adgroup + " | Creative: " + creative + " | Campaign: " + campaign + " | Network: " + network);

            // The attribution values may arrive percent-encoded; for example "summer%20sale"
            // becomes "summer sale" before it is logged and sent.
            adgroup = Uri.UnescapeDataString(adgroup);
            creative = Uri.UnescapeDataString(creative);
            campaign = Uri.UnescapeDataString(campaign);
            network = Uri.UnescapeDataString(network);
            Log.Msg("AdjustAttribution after escape: Adgroup: " + adgroup + " | Creative: " + creative + " | Campaign: " + campaign + " | Network: " + network);
            // The Adjust attribution is logged as a game attribution event with value 1, with the
            // ad group, creative, campaign and network placed in the campaign fields.
            Instance.googleAnalytics.LogEvent(new EventHitBuilder()
                                                .SetEventCategory(AnalyticsManager.Category.Game.ToString())
                                                .SetEventAction(AnalyticsManager.Action.Attribution.ToString())
                                                .SetEventLabel("Adjust")
                                                .SetEventValue((long)Convert.ToSingle(1))
                                                .SetCampaignContent(adgroup)
                                                .SetCampaignKeyword(creative)
                                                .SetCampaignName(campaign)
                                                .SetCampaignSource(network));
            
            //sync to GS if user is already logged in, or mark as unsynced and sync later onLogin in Main.cs
            if (Main.GameLoadCompleted)
            {
                // The static properties read the same instance fields that were just unescaped, so
                // the server gets the decoded values.
                GS_Events.RequestEvent(GS_Events.SetAttribution, new object[] { Adgroup, Creative, Campaign, Network });
                attributionGSSync = true;
            }
            else
            {
                // The false flag marks the attribution as still to be sent once the game has
                // finished loading.
                attributionGSSync = false;
            }
        }
        else
            Log.Error("AdjustAttribution - googleAnalytics is still NULL!");
    }

    #region static
    public static string _DontUseThisMethod(string key)
    {
        // This returns the localized text for a key from the current language; it needs the
        // singleton to exist and its language manager to be set.
        return Instance.languageManager.GetTextValue(key);
    }
    #endregion

    #region Android OS Stuff

    /// <summary>
    /// Used for permissions in Main.cs/Awake()
    /// </summary>
    public static AndroidHelper.Permission[] GetNeededPermissions()
    {
        // A new array is built on each call, so callers may change it without affecting one
        // another.
        return new AndroidHelper.Permission[] { AndroidHelper.Permission.WRITE_EXTERNAL_STORAGE, AndroidHelper.Permission.READ_EXTERNAL_STORAGE };
    }
    #endregion
}
