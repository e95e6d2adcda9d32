// Stand-in for Unity's SceneManager: loads a scene that the host registered, at the end of the current frame.
using System;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineHost.RequestLoad(sceneName); }
    }
}
