/*
 * Drives the shared per-frame services. Each Update refreshes the timing flags that other scripts
 * read (DynamicDelta, NewSecondStarted, DoRareUpdate and IsResizeDetected), updates Main,
 * AutoUpdater and ManagedAtlas, and then sends the Escape key through a fixed chain of back
 * handlers. Awake forces LoadingScene when wasStartedViaLoadingScene is false, and Start builds
 * the camera and Main only when it is true. OnApplicationPause records the time of each pause, and
 * OnResume turns that gap into one long DynamicDelta frame.
 */
using UnityEngine;
using System;

public class CoreScript : MonoBehaviour
{
	/// <summary>
	/// Awake, Start and OnApplicationPause all check this flag; while it is false, Main is not
	/// created and resume handling is skipped.
	/// </summary>
	public static bool wasStartedViaLoadingScene = false;

	#region Public data members

	/// <summary>
	/// Gets a dynamic delta - it is slowed when frameRate is low to ease animations and game functioning.
	/// IT SHOULD BE USED WHEN SMOOTH ANIMATION IS MORE IMPORTANT THAN SPEED, FE. INGAME ONLY VISUAL PURPOSES.
	/// </summary>
	/// <value>The delta.</value>
	public static float DynamicDelta { get; private set; }
	public static bool NewSecondStarted { get; private set; }
	/// <summary>
	/// True for a single frame each time the Update accumulator rolls over, which is about 24 times
	/// per second and never more than once per frame.
	/// </summary>
	public static bool DoRareUpdate { get; private set; }
	public static bool IsResizeDetected { get { return isResizeDetected; } }

	#endregion

	#region Private data members

	private static bool isResizeDetected = false;
	private float previousAspect = 0;

	/// <summary>
	/// Both timers start at 1, so NewSecondStarted and DoRareUpdate are true on the first Update.
	/// </summary>
	private float newSecondTimer = 1;
	private float rareUpdateTimer = 1;

	/// <summary>
	/// OnResume clears this so the next Update keeps the pause-length DynamicDelta instead of
	/// Time.deltaTime; that Update then sets it back to true.
	/// </summary>
	private bool updateDelta = true;

	#endregion

	#region Main class methods

	private void Awake()
	{
		if (!wasStartedViaLoadingScene)
		{
			Log.Msg("CoreScript> Forcing execution of 'LoadingScene'.");
			UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScene");
		}

		ElementManager.Create();
		AutoUpdater.Create();

		overrideBackButton = null;
		disableBackButton = false;

		if(texturesMemory == null)
			texturesMemory = textures;
	}

	private void Start()
	{
		if (!wasStartedViaLoadingScene)
		{
			return;
		}

		CameraElement.Create(false);

		main = new Main();

		PushController.onPauseGameOverride += HandleonPauseGameOverride;
	}


	private void Update()
	{
		if (updateDelta)
			DynamicDelta = Time.deltaTime;
		else
			updateDelta = true;

		// This is an exact float comparison, true only on frames where the main camera's aspect
		// differs from the previous frame; previousAspect starts at 0, so the first frame reports
		// a resize.
		isResizeDetected = (previousAspect == Element.MainCamera.GetAspect) ? false : true; 
		previousAspect = Element.MainCamera.GetAspect;

		NewSecondStarted = false;
		newSecondTimer += Time.deltaTime;
		if (newSecondTimer >= 1)
		{
			newSecondTimer -= 1;
			NewSecondStarted = true;
		}

		DoRareUpdate = false;
		// At 60 fps each frame adds about 24 × 0.0167 ≈ 0.4, so a run such as 0.2, 0.6, 1.0 (not
		// above 1), 1.4 (fires) makes DoRareUpdate true on about two frames in five.
		rareUpdateTimer += Time.deltaTime * 24;
		if (rareUpdateTimer > 1)
		{
			rareUpdateTimer -= 1;
			DoRareUpdate = true;
		}

		main.Update();

		AutoUpdater.Update();

		ManagedAtlas.Update();

		// funny high quality gravel
		moatMaterial.SetFloat("_GravelScale", (1-DraggableCamera.GetZoomPercent())*0.25f + 0.05f);

		// The first matching case wins, in this order: an open dialog; the summary window, which
		// shows the sync shield and requests Village gameplay; WindowManager's own back handling;
		// the new-building cancel button; then overrideBackButton. If none applies, the app is
		// sent to the background.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (!disableBackButton)
			{
				Element connectionCancelButton = ElementManager.GetIfContains("Cancel Button (For New Buildings)");

				if (DialogWindow.ShowingMessage)
				{
					DialogWindow.OnTapBackButton();

					return;
				}
				else if (WindowManager.CurrentWindow == WindowType.SUMMARY)
				{
					ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();

					GS_Events.RequestEvent(new SimpleDelegate(GS_Events.ChangeGameplayType), GameplayType.Village.ToString());

					return;
				}
                else if (WindowManager.OnTapBackButton())
                {
                    return;
                }
                else if (connectionCancelButton != null && connectionCancelButton.IsEnabled)
                {
                    if (Map.IsConnectionBuilderActive)
                    {
                        Map.CancelConnectionBuilding();
                    }
                    else
                    {
                        Map.UnselectBuilding();
                    }

                    Map.ShowSpawnFields(false, false);

                    return;
                }
                else if (overrideBackButton != null)
                {
                    overrideBackButton();

                    return;
                }

                SoftQuit();
            }
        }
    }

    public static void Quit()
	{
		Application.Quit();
	}

	/// <summary>
	/// Uses Android Java interop to call moveTaskToBack on the current activity, which backgrounds
	/// the app instead of ending the process, so it only works in an Android player.
	/// </summary>
	public static void SoftQuit()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

		jo.Call<bool>("moveTaskToBack", true);
	}

	private void OnResume()
	{
		if(pauseTime.HasValue)
		{
			// Converts the pause to milliseconds; for example, a 2,500 ms pause gives a
			// DynamicDelta of 2.5 for the next frame.
			long timeDifference = (System.DateTime.Now.Ticks - pauseTime.Value) / System.TimeSpan.TicksPerMillisecond;
			DynamicDelta = timeDifference/1000f;

			updateDelta = false;

			pauseTime = null;
		}

		main.OnResume();
	}

	public static bool disableBackButton;
	public static SimpleDelegate overrideBackButton;
	private System.Nullable<long> pauseTime;
	public Sprite[] textures;
	private static Sprite[] texturesMemory;
	private Main main;
	public Material moatMaterial;
	#endregion

	void OnApplicationPause(bool pauseStatus)
	{
		// On resume, the needed permissions must still be granted before OnResume runs; otherwise
		// a permissions dialog is spawned at z -25.1 and OnResume is not called here.
		if(!pauseStatus && wasStartedViaLoadingScene)
		{
			if(AndroidHelper.CheckPermissions(GlobalController.GetNeededPermissions()))
			{
				OnResume();
			}
			else
			{
                AndroidPermissionsDialogWindow dialog = Instantiate(Resources.Load<GameObject>("GUI/Prefabs/PermissionsDialog")).GetComponent<AndroidPermissionsDialogWindow>();
                dialog.transform.position = new Vector3(0, 0, -25.1f);
                dialog.Initialize();
			}
		}

		if(pauseStatus)
		{
			// OnResume reads and clears this value.
			pauseTime = System.DateTime.Now.Ticks;
		}
	}

	void OnDestroy()
	{
		PushController.onPauseGameOverride -= HandleonPauseGameOverride;
		ResourceManager.Clear ();
		Map.DestroyTemporaryData ();
		ArrowManager.OnDestroy ();
	}

	public void HandleonPauseGameOverride ()
	{
		string message = Translate.Simple("Push.offline_reward");
		// Each delay is in seconds; the first one is (3 × 24 + 2) × 3600 = 266,400.
		PushController.Instance.SceduleLocalNotification(message, (3 * 24 + 2) * 60 * 60, true); // 3 days and 2 hours
		PushController.Instance.SceduleLocalNotification(message, (7 * 24 + 2) * 60 * 60, true); // 7 days and 2 hours
		PushController.Instance.SceduleLocalNotification(message, (14 * 24 + 2) * 60 * 60, true); // 14 days and 2 hours
		PushController.Instance.SceduleLocalNotification(message, (30 * 24 + 2) * 60 * 60, true); // 30 days and 2 hours

	}
}
