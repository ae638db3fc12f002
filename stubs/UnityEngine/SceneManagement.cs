// Stand-in for Unity's SceneManagement: the active scene and loading by build index (at the end of the frame).
namespace UnityEngine.SceneManagement
{
    /// <summary>The loaded scene.</summary>
    public struct Scene
    {
        public int buildIndex { get; internal set; }

        // Active and inactive root objects of the scene, never prefabs.
        public GameObject[] GetRootGameObjects() => Engine.Roots().ToArray();
    }

    /// <summary>Scene loading: LoadScene rebuilds the scene through the host's builder at the end of the frame.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.scene };

        public static void LoadScene(int sceneBuildIndex) => Engine.nextScene = sceneBuildIndex;
    }
}
