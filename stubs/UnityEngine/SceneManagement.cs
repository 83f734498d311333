// Part of the Unity engine stand-in: SceneManager (loads take effect at the end of the frame).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            EngineHost.RequestSceneLoad(sceneName);
        }
    }
}
