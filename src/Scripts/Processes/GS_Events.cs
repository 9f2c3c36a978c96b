/*
 * Queues GameSparks event requests and runs them one at a time from a per-frame Update, pairing
 * each queued delegate with a parameter list whose last entry is the GS_Events instance that
 * queued it. A response goes through OnReceive, which removes the finished event or keeps it at
 * the front for another try, and timeouts send control to Reconnect. Update also tracks connection
 * state, starts a login when the session is missing, and counts an idle timer that logs the player
 * out after 900 seconds without a left click. Facebook login links a Facebook token to a
 * GameSparks account, and Login takes over when no token is present.
 */
#define AGLDEBUG_ENABLED

using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using Facebook.Unity;
using GameSparks.Api.Requests;
using GameSparks.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.SceneManagement;

//Class for all events with GameSparks.
public partial class GS_Events
{
    /// <summary>
    /// Sent during Facebook login as the PUBLISHER segment value, for example "PUBLISHER_XYR".
    /// </summary>
    public static readonly GS_Events.Segment segment = Segment.XYR;
    #region Initialization

    //Maximum time between requests.
    const float REQUEST_COOLDOWN = 3f;
    //Time before display window "Kicked".
    const float timeToLogOutConst = 900f;//900f
    /// <summary>
    /// Current instance. Static members read its fields, so CreateInstance must run before Update,
    /// RequestEvent or the properties.
    /// </summary>
    static GS_Events instance = null;
    /// <summary>
    /// Reset to 0 by DequeueEvent and increased in Update when an event is dispatched again before
    /// its response arrives.
    /// </summary>
    int tryCounter = 0;
    /// <summary>
    /// While true, Update returns at once: it does not dispatch events and does not count down the
    /// idle timer.
    /// </summary>
    bool isAsyncLoading = false;

    //Class for executing coroutine on start of the game.
    CoroutineStarter asyncCoroutineExecutor = null;

    //Bool to skip request for eventCheck.
    bool eventCheck;

    //Callback when request cannot process because of loading level.
    System.Action<LogEventResponse> lastCallback;

    /// <summary>
    /// True while the idle-logout dialog is open. It pauses the idle countdown and stops clicks
    /// from resetting it.
    /// </summary>
    bool isWindowLogOutShow;
    bool isLogInCancelled;

    /// <summary>
    /// Each new instance creates its own GameObject carrying the CoroutineStarter.
    /// </summary>
    private GS_Events()
    {
        asyncCoroutineExecutor = new GameObject("CoroutineExecutor").AddComponent<CoroutineStarter>();
    }

    #region API

    /// <summary>
    /// Queued events are static and outlive the instance. Entries queued by an earlier instance
    /// then fail CheckInstance and Update drops them without running them.
    /// </summary>
    public static void CreateInstance()
    {        
        if (instance != null) Destroy();
        instance = new GS_Events();
    }

    /// <summary>
    /// Destroy instance of GSEvents.
    /// </summary>
    public static void Destroy()
    {
        // Only clears the static reference, so every instance member used after this will fail
        // until CreateInstance runs.
        instance = null;
    }

    /// <summary>
    /// Get param by default index.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="num"></param>
    /// <returns></returns>
    private static T GetParam<T>(int num)
    {
        // Reads the front parameter list, which belongs to the event now running. After
        // RequestEvent(m, 5, "a") the list is [5, "a", instance], so GetParam<int>(0) returns 5.
        return (T)parameters.First.Value[num];
    }

    /// <summary>
    /// Count params.
    /// </summary>
    /// <returns></returns>
    private static int CountParams()
    {
        // Includes the trailing instance entry. For the example above it returns 3, not 2.
        return parameters.First.Value.Count;
    }

    public static bool GetIsWindowLogOutShow { get { return instance.isWindowLogOutShow; } }
    public static bool GetIsReconnecting { get { return instance.reconnecting; } }
        
    #endregion

    #endregion

    #region Request Methods

    //List of request events.
    static LinkedList<SimpleDelegate> events = new LinkedList<SimpleDelegate>();
    //List of parameters for this events.
    static LinkedList<List<object>> parameters = new LinkedList<List<object>>();

    //Timer to avoid spamming.
    static float requestTimer = 0f;

    //Is anything requesting right now?
    public static bool requesting = false;

    //Is there new events?
    bool newEvent = true;

    /// <summary>
    /// Starts true, so Update treats the first frame with GS.Available as a reconnect and clears
    /// the no-connection UI before it dispatches anything.
    /// </summary>
    bool reconnecting = true;

    //Time before display window "Kicked".
    float timeToLogOut = timeToLogOutConst;

    /// <summary>
    /// Request event and add this to list of events.
    /// </summary>
    /// <param name="eventMethod"></param>
    /// <param name="rawParams"></param>
    public static void RequestEvent(SimpleDelegate eventMethod, params object[] rawParams)
    {
        Log.Msg("Request event : " + (eventMethod.Method.Name));
        // The events and parameters lists are parallel. Each node in one must match the node at
        // the same position in the other, so both are always added and removed together.
        events.AddLast(eventMethod);
        List<object> p = new List<object>();
        foreach (var param in rawParams)
        {
            p.Add(param);
        }

        // Appended last so that CheckInstance can find out which instance queued this event.
        p.Add(instance);
        parameters.AddLast(p);
    }

    /// <summary>
    /// Dequeue all events.
    /// </summary>
    private static void DequeueEvent()
    {
        instance.tryCounter = 0;
        // Clearing the cooldown lets Update dispatch the next event on the next frame instead of
        // waiting up to REQUEST_COOLDOWN seconds.
        requestTimer = 0;
        var val = events.First.Value;
        events.RemoveFirst();
        Log.Msg("Dequeue event : " + (val.Method.Name));
        parameters.RemoveFirst();
        requesting = false;
        // Marks that the dispatched event got an answer. Without this, the next dispatch would
        // look like a repeat and take the desync path in Update.
        instance.newEvent = true;
    }

    public struct OnReceiveStruct
    {
        public bool noErrors;
        public GSData success;
        public GSData failure;
    }

    ///Method that calls when the request is prepared for execution.
    private static OnReceiveStruct OnReceive(LogEventResponse response)
    {
        var stru = new OnReceiveStruct();
        requesting = false;
        // Fails if the event was queued by an older instance or the response carries errors.
        // Either case goes to TimeoutReconnect below.
        stru.noErrors = CheckInstance() && !response.HasErrors;
        if (stru.noErrors)
        {
            if (response.ScriptData != null)
            {
                if (response.ScriptData.ContainsKey("DATA"))
                {
                    GSData data = response.ScriptData.GetObject("DATA");
                    if (data != null)
                    {
                        if (data.ContainsKey("Success"))
                        {
                            stru.success = data.GetObject("Success");
                        }
                        if (data.ContainsKey("Failure"))
                        {
                            stru.failure = data.GetObject("Failure");
                            // A Failure block counts as an error even though the call itself
                            // succeeded. The event is not dequeued here.
                            stru.noErrors = false;
                        }
                    }
                }
            }
            // Only a response without a Failure block removes the event. With one, the event stays
            // at the front of the queue.
            if (stru.failure == null) DequeueEvent();
        }
        else
        {
            Log.Msg(response.JSONString);
            // Only errors that look like timeouts lead to a reconnect. Other errors are only
            // logged.
            instance.TimeoutReconnect(response);
        }
        return stru;
    }

    ///Method that calls when the response is not successful.
    private static void ErrorHandler(LogEventResponse response)
    {
        UnityEngine.Debug.LogWarning(response.JSONString);
    }

    ///This method is called when time out is happen. 
    void Reconnect()
    {
        Log.Msg("Reconnecting...");
        // Setting reconnecting stops dispatching in Update until GS.Available and newEvent bring
        // the flow back through the reconnect-clear branch.
        instance.reconnecting = true;
        instance.newEvent = true;
        LoadingController.showNoConnection = true;
        if (ElementManager.IsCreated)
        {
            Element element = ElementManager.GetIfContains("NoConnection");
            if (element != null)
            {
                element.IsEnabled = true;
            }
        }

        GS.Reset();
    }

    private void TimeoutReconnect(LogEventResponse response)
    {
        TimeoutReconnect(response.JSONData);
    }

    private void TimeoutReconnect(IDictionary<string, object> response)
    {
        if (response.ContainsKey("error"))
        {
            IDictionary<string, object> errorData = null;
            // The error payload can arrive as GSData or as a plain dictionary, so both shapes are
            // turned into one dictionary.
            if (response["error"].GetType() == typeof(GSData))
            {
                errorData = ((GSData)response["error"]).BaseData;
            }
            else
            {
                errorData = (IDictionary<string, object>)response["error"];
            }

            // Because && binds tighter than ||, this matches either a "timeout" key or an "error"
            // entry equal to "timeout".
            if (errorData.ContainsKey("timeout") || errorData.ContainsKey("error") && ((string)errorData["error"]) == "timeout")
            {
                // Only one EventCheck is queued per pending check, keyed to the id of the request
                // that timed out.
                if (!eventCheck)
                {
                    RequestEventCheck(response["requestId"].ToString());
                }
                Reconnect();
            }
        }
    }

    /// <summary>
    /// Request event for checking desync.
    /// </summary>
    /// <param name="prevRequestID"></param>
    private static void RequestEventCheck(string prevRequestID)
    {
        instance.eventCheck = true;
        // Put at the front so that it runs before the event that timed out, which is still queued.
        events.AddFirst(new SimpleDelegate(EventCheck));
        List<object> p = new List<object>();
        p.Add(prevRequestID);
        p.Add(instance);
        parameters.AddFirst(p);
    }

    /// <summary>
    /// Update.
    /// </summary>
    public static void Update()
    {
        if (instance.isAsyncLoading) return;
        // REQUEST_COOLDOWN is 3 seconds. After a dispatch the timer is counted down by deltaTime
        // each frame, about 180 frames at 60 fps, unless a dequeue or a Facebook response sets it
        // back to 0.
        if (requestTimer <= 0)
        {
            if (!requesting)
            {
                // Events are dispatched only when connected, authenticated, not reconnecting and
                // holding a user id. Otherwise control falls to the connection and login handling
                // below.
                if (GS.Available && !instance.reconnecting && GameSparks.GameSparksApi.isAuthenticated() && !string.IsNullOrEmpty(GlobalController.Instance.UserID))
                {
                    if (events.Count > 0)
                    {
                        if (CheckInstance())
                        {
                            // newEvent is false when the last dispatched event got no dequeue and
                            // no reconnect. Dispatching again would repeat it, so this branch
                            // reloads the village scene.
                            if (!instance.newEvent)
                            {
                                instance.tryCounter++;
                                if (instance.tryCounter > 0)
                                {
                                    AnalyticsManager.LogException("Desync upon event " + events.First.Value.Method.Name, false);
                                    Log.Error("Desync");
                                    ServerSyncScript sysncEventScript = ElementManager.GetIfContains<ServerSyncScript>("SyncEventShield");
                                    if (sysncEventScript != null)
                                        sysncEventScript.SetText("Server Error : Reconnecting");
                                    Main.gameplayType = GameplayType.Village;
                                    // Puts pooled map and building objects back and unloads
                                    // atlases before the scene changes.
                                    BeforeLoadLevel();
                                    SceneManager.LoadScene("VillageBuilder");
                                    return;
                                }
                            }
                            // Set before the call so that Update does not dispatch again while
                            // this request is in flight.
                            requesting = true;
                            requestTimer = REQUEST_COOLDOWN;
                            var nextEvent = events.First.Value;
                            instance.newEvent = false;
                            Log.Msg("Execute event : " + nextEvent.Method.Name + " (Params: " + parameters.First.Value.Count + ")");
                            nextEvent();
                        }
                        else
                        {
                            DequeueEvent();   //Пропускаем событие, если инстанс уже не актуален (куда-то ушли и уже вернулись)
                        }
                    }
                }
                else
                {
                    if (GS.Available)
                    {
                        // Connection is back: clear the no-connection UI only once the previous
                        // event has been settled (newEvent true).
                        if (instance.reconnecting && instance.newEvent)
                        {
                            instance.reconnecting = false;
                            LoadingController.showNoConnection = false;
                            if (ElementManager.IsCreated)
                            {
                                Element element = ElementManager.GetIfContains("NoConnection");
                                if (element != null)
                                {
                                    element.IsEnabled = false;
                                    FyberScript.Instance.UpdateAdAvailability();
                                }
                            }

                        }
                        // Logs in again only outside a reconnect and when no idle dialog is open,
                        // and applies the same cooldown as event requests.
                        if (!instance.reconnecting && !instance.isWindowLogOutShow)
                        {
                            if (!GameSparks.GameSparksApi.isAuthenticated() || string.IsNullOrEmpty(GlobalController.Instance.UserID))
                            {
                                requesting = true;
                                requestTimer = REQUEST_COOLDOWN;
                                Log.Msg("Login...");
                                Login();
                            }
                        }
                    }
                    else
                    {
                        // Connection was lost: show the no-connection UI once. The reconnecting
                        // flag keeps this branch from running again on later frames.
                        if (!instance.reconnecting && instance.newEvent)
                        {
                            instance.reconnecting = true;
                            LoadingController.showNoConnection = true;
                            if (ElementManager.IsCreated)
                            {
                                Element element = ElementManager.GetIfContains("NoConnection");
                                if (element != null)
                                {
                                    element.IsEnabled = true;
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            requestTimer -= Time.deltaTime;
        }
        if (!instance.isWindowLogOutShow)
        {
            // Counts down every frame, even while requests wait for cooldown, until the dialog
            // opens.
            instance.timeToLogOut -= Time.deltaTime;
            if (instance.timeToLogOut <= 0)
            {
                GameSparks.GameSparksApi.logout();
                GameSparks.GameSparksApi.disconnect();
                instance.isWindowLogOutShow = true;
                ServerSyncScript syncEventScript = ElementManager.GetIfContains<ServerSyncScript>("SyncEventShield");
                if (syncEventScript != null)
                    syncEventScript.Hide();
                instance.reconnecting = false;
                // The first callback resumes the session and the second quits the game.
                DialogWindow.AddMessage(Translate.Simple("ReloadWindow.Title", false),
                    Translate.Simple("ReloadWindow.Info", false),
                    new SimpleDelegate(() => { LogInAfterTimeOut(); }),
                    true,
                    new SimpleDelegate(() => { CoreScript.Quit(); }));
            }
        }

        // Only a left click counts as activity. Any such click gives the full 900 seconds back.
        if (Input.GetMouseButtonDown(0) && !instance.isWindowLogOutShow)
        {
            ResetTimeToLogOut();
        }
    }

    public static void BeforeLoadLevel()
    {
		Map.ReturnBordersToObjectPool();
		BuildingPrefab.ReturnAllToPool();

        ManagedAtlas.UnloadAll();
    }

	public static void ResetTimeToLogOut()
	{
		instance.timeToLogOut = timeToLogOutConst;
	}
    public static void LogInAfterTimeOut()
    {
        instance.timeToLogOut = timeToLogOutConst;
        GameSparks.GameSparksApi.connect();
        // Marks the session as reconnecting so that Update waits for GS.Available before
        // dispatching the queued gameplay change.
        instance.reconnecting = true;
        instance.isWindowLogOutShow = false;
        ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
        // Queues a switch back to the village, to run once the session is usable again.
        RequestEvent(new SimpleDelegate(ChangeGameplayType), GameplayType.Village);
    }

    private static bool CheckInstance()
    {
        // The last parameter of the front event holds the instance that queued it. This check
        // needs at least one queued event.
        var c = parameters.First.Value[parameters.First.Value.Count - 1];
        return c == instance;
    }

    #region Facebook

    void InitFB()
    {
        // Starts the Facebook flow: OnInitComplete either logs in with Facebook or goes straight
        // to FacebookAuthentication.
        FB.Init(instance.OnInitComplete, instance.OnHideUnity);
    }

    void OnInitComplete()
    {
        if (!FB.IsLoggedIn)
        {
            FB.LogInWithReadPermissions(new List<string>() { "user_friends" }, instance.OnLoginCompleted);
        }
        else
        {
            instance.FacebookAuthentication();
        }
    }

    void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pauses game time while Facebook UI hides the game and restores normal speed when it
            // comes back.
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    void OnLoginCompleted(ILoginResult result)
    {
        // Runs whether or not the login succeeded. FacebookAuthentication then falls back to Login
        // if no token came back.
        instance.FacebookAuthentication();
    }

    void FacebookAuthentication()
    {
        // and if FB access token has been received our GameSparks registered player can attempt to link their account to FB.
        AccessToken accessToken = AccessToken.CurrentAccessToken;
        if (accessToken != null && !String.IsNullOrEmpty(accessToken.TokenString))
        {
            GSRequestData data = new GSRequestData();
            data.AddString("PUBLISHER", "PUBLISHER_" + segment.ToString());
            new FacebookConnectRequest()
                .SetSegments(data)
                .SetAccessToken(accessToken.TokenString)
                .SetDoNotLinkToCurrentPlayer(true)
                .Send((response) =>
                {
                    // Clears the in-flight flag and cooldown that Update set before calling Login,
                    // so dispatching can resume at once.
                    requesting = false;
                    requestTimer = 0;

                    if (!response.HasErrors)
                    {
                        Log.Msg("FB Login success");
                        // Update checks UserID before dispatching, so setting it here lets queued
                        // events run.
                        GlobalController.Instance.UserID = response.UserId;
                        instance.reconnecting = false;
                        SendLogOutMessage();
                        if (!Main.Loading && ElementManager.IsCreated)
                        {
                            Element element = ElementManager.GetIfContains("SyncEventShield");
                            if (element != null)
                            {
                                element.GetComponent<ServerSyncScript>().Hide();
                            }
                        }
                    }
                    else
                    {
                        Log.Msg("Login error: " + response.Errors.JSON);
                        // A failed Facebook connect gets the same timeout check as event
                        // responses.
                        instance.TimeoutReconnect(response.JSONData);
                    }
                }
            );
        }
        else
        {
            Log.Msg("No FB.AccessToken");
            // Flags that Facebook login gave no token before handing over to Login.
            instance.isLogInCancelled = true;
            Login();
        }
    }
    #endregion

    #endregion

    /// <summary>
    /// Its name becomes the suffix of the PUBLISHER segment sent with Facebook login.
    /// </summary>
    public enum Segment
    {
        XYR, XY, R
    }
}
