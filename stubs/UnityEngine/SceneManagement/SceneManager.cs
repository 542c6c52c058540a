// Stand-in for Unity (UnityEngine.SceneManagement): SceneManager and Scene - scenes are built by the builders play/ registers (Engine.RegisterScene). Written from what the game's scripts call.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Carried out at the end of the current frame (at once when no frame is running).
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

        public static Scene GetActiveScene() => new Scene(Engine.ActiveSceneName);
    }

    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }

        // The scene's root objects, inactive ones included.
        public GameObject[] GetRootGameObjects() => Engine.SceneRoots.ToArray();
    }
}
