using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The controller of "LoadingScene". It marks the game as started through that scene and shows the loading text
/// (or that there is no connection) while:
/// LOGIN     - GS_Events logs in (GlobalController updates it);
/// VERSION   - GET_VERSION is asked: a ban, or a newer required version, stops the game with its dialog;
/// GAME_LOAD - "VillageBuilder" is loaded, and its Main loads the player's game (GAME_LOAD, GS_Events.LoadGameCoroutine);
/// ALL_DONE  - the game is loaded: the loading screen goes away.
/// It is kept across the scene change, so that it covers the village until the game is loaded.
/// </summary>
public class LoadingController : MonoBehaviour
{
	public enum LoadingStage
	{
		LOGIN,
		VERSION,
		GAME_LOAD,
		ALL_DONE
	}

	private const string LOADING_SCENE = "LoadingScene";

	private static LoadingController instance;
	private bool versionAccepted;

	public static bool showNoConnection = false;

	public static string LoadingText { get; set; }
	public static LoadingStage CurrentLoadingStage { get; private set; }

	public static bool IsInLoadingScene
	{
		get { return SceneManager.GetActiveScene().name == LOADING_SCENE; }
	}

	public static bool IsLoadingSceneVisible
	{
		get { return instance != null; }
	}

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		CoreScript.wasStartedViaLoadingScene = true;
		CurrentLoadingStage = LoadingStage.LOGIN;
	}

	void Start()
	{
		LoadingText = Translate.Simple("Loading");
	}

	void Update()
	{
		switch (CurrentLoadingStage)
		{
			case LoadingStage.LOGIN:
				if (GameSparks.GameSparksApi.isAuthenticated() && !string.IsNullOrEmpty(GlobalController.Instance.UserID))
				{
					Log.Msg("LoadingController> Logged in, asking GET_VERSION.");
					CurrentLoadingStage = LoadingStage.VERSION;
					GS_Events.RequestEvent(GS_Events.GetVersion, new GS_Events.VersionDelegate(OnVersion));
				}
				break;

			case LoadingStage.VERSION:
				if (versionAccepted)
				{
					Log.Msg("LoadingController> Logged in, loading the village.");
					CurrentLoadingStage = LoadingStage.GAME_LOAD;
					Main.gameplayType = GameplayType.Village;
					GS_Events.BeforeLoadLevel();
					SceneManager.LoadScene("VillageBuilder");
				}
				break;

			case LoadingStage.GAME_LOAD:
				if (!IsInLoadingScene && Main.GameLoadCompleted)
				{
					Log.Msg("LoadingController> Game loaded.");
					CurrentLoadingStage = LoadingStage.ALL_DONE;
					Destroy(gameObject);
				}
				break;
		}
	}

	// The answer of GET_VERSION: the village loads only for a player who is not banned, on a version the server still takes.
	void OnVersion(string requiredClientVersion, bool waitForMarket, bool banned, long banTime)
	{
		if (banned)
		{
			GS_Listener.ShowBan(banTime);
		}
		else if (waitForMarket || new System.Version(requiredClientVersion) > new System.Version(VersionInfo.Load().ToSimplifiedString()))
		{
			DialogWindow.DisplayVersionErrorMessage(CoreScript.Quit);
		}
		else
		{
			versionAccepted = true;
		}
	}

	void OnGUI()
	{
		GUI.Label(new Rect(0, Screen.height - 40, Screen.width, 40), showNoConnection ? Translate.Simple("NoConnection") : LoadingText);
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
