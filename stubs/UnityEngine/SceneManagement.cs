// Stand-in for Unity's UnityEngine.SceneManagement: scene loads go to the host's scene builders.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get { return name != null; } }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Host.ActiveScene }; }
        public static void LoadScene(string sceneName) { Host.RequestScene(sceneName); }
    }
}
