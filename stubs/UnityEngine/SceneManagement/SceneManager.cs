// Stand-in for Unity's scene management (UnityEngine.SceneManagement): the player runs one scene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
