// The start: does the engine's part of starting the game, and no more.
// It creates the first scene's objects, the root objects of each scene that the game then loads,
// and runs frames until the game quits, or for the number of frames given on the command line.
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	const float FrameTime = 1f / 30f;

	static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 300;

		SceneManager.sceneLoaded += OnSceneLoaded;
		CreateMainCamera();
		new GameObject("Launcher").AddComponent<LauncherScript>();

		for (int i = 0; i < frames && !EngineLoop.QuitRequested; i++)
			EngineLoop.RunFrame(FrameTime);
		Debug.Log("The start ran " + Time.frameCount + " frames; the scene is \"" + SceneManager.GetActiveScene().name + "\".");
		return 0;
	}

	// The root objects whose scripts each scene runs.
	static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		switch (scene.name)
		{
			case "LoadingScene":
				new GameObject("GlobalController").AddComponent<GlobalController>();
				new GameObject("LoadingController").AddComponent<LoadingController>();
				break;
			case "VillageBuilder":
				CreateMainCamera();
				new GameObject("ObjectPool").AddComponent<ObjectPool>();
				new GameObject("Astar").AddComponent<Astar>();
				new GameObject("Core").AddComponent<CoreScript>();
				CreateGUI();
				break;
		}
	}

	// The GUI root, with the lock that the scene gives its GUIScript before Awake.
	static void CreateGUI()
	{
		GameObject gui = new GameObject("GUI");
		gui.SetActive(false);
		GUIScript script = gui.AddComponent<GUIScript>();
		script.globalLock = new GameObject("GlobalLock").AddComponent<GlobalLock>();
		script.globalLock.transform.parent = gui.transform;
		gui.SetActive(true);
	}

	static void CreateMainCamera()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
	}
}
