using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The controller of "LoadingScene". It marks the game as started through that scene and shows the loading text
/// (or that there is no connection) while:
/// LOGIN     - GS_Events logs in (GlobalController updates it);
/// GAME_LOAD - "VillageBuilder" is loaded, and its Main loads the player's game (GAME_LOAD, GS_Events.LoadGameCoroutine);
/// ALL_DONE  - the game is loaded: the loading screen goes away.
/// It is kept across the scene change, so that it covers the village until the game is loaded.
/// </summary>
public class LoadingController : MonoBehaviour
{
	public enum LoadingStage
	{
		LOGIN,
		GAME_LOAD,
		ALL_DONE
	}

	private const string LOADING_SCENE = "LoadingScene";

	private static LoadingController instance;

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
