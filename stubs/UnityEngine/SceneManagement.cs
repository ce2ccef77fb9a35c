// Stand-in for the Unity engine's scene manager (not Unity itself): a scene is a layout file that the host
// supplies in Engine.ScenesFolder; objects kept with DontDestroyOnLoad stay when another scene is loaded.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.activeScene };
        }

        // Loaded at the start of the next frame.
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }
    }
}
