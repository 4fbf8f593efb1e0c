// Stand-in for the engine API (headless): scene loading through the builders the host registers with Engine.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
    }

    // The load happens at the end of the frame: every root object not kept by DontDestroyOnLoad is
    // destroyed, then the scene's builder runs.
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.LoadScene(sceneBuildIndex);
        }

        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return Engine.ActiveScene();
        }
    }
}
