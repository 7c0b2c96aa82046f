// Plain stand-in for the Unity engine: UnityEngine.SceneManagement.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(int buildIndex, string name)
        {
            this.buildIndex = buildIndex;
            this.name = name;
        }

        public int buildIndex { get; }
        public string name { get; }
    }

    // Scenes are the ones the host registered, in build order. A load asked for during a frame
    // happens when that frame ends; one asked for between frames happens at once.
    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Engine.scenes.Count;

        public static Scene GetActiveScene() => Engine.scene;

        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);

        public static void LoadScene(string sceneName) => Engine.RequestLoad(Engine.scenes.FindIndex(s => s.name == sceneName));

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.RequestLoadAsync(sceneBuildIndex);
    }
}
