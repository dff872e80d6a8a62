// Stand-in for Unity's scene management (UnityEngine.SceneManagement): the player runs one scene,
// which holds every root object that is not marked DontDestroyOnLoad and is not a loaded asset.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
    }

    public struct Scene
    {
        public GameObject[] GetRootGameObjects() =>
            PlayerLoop.AllGameObjects().Where(g => g.transform.parent == null && !g.m_DontDestroy && g.m_AssetActive == null).ToArray();
    }
}
