// Stands in for Unity's SceneManager, Scene and LoadSceneMode: a load ends the frame by destroying every root object DontDestroyOnLoad did not keep, then raises sceneLoaded, whose handlers create the new scene's objects.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name { get { return sceneName; } }
    }

    public static class SceneManager
    {
        static Scene active = new Scene("");

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { EngineLoop.sceneToLoad = sceneName; }

        // A null name returns to the first scene (EngineLoop.Reset).
        internal static void Loaded(string sceneName)
        {
            active = new Scene(sceneName ?? "");
            if (sceneName != null) sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
