// Part of the Unity engine stand-in: SceneManager (loads take effect at the end of the frame).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string sceneName;

        public string name
        {
            get { return sceneName; }
        }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            EngineHost.RequestSceneLoad(sceneName);
        }

        public static Scene GetActiveScene()
        {
            Scene scene = new Scene();
            scene.sceneName = EngineHost.ActiveSceneName;
            return scene;
        }
    }
}
