// Stand-in for the Unity engine's UnityEngine.SceneManagement namespace: the code imports it but calls
// nothing in it; scenes are built by the host, not loaded. The namespace needs one type to exist.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
