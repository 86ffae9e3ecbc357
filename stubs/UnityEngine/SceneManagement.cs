// Stand-in for UnityEngine.SceneManagement (no rendering): loading a scene (at the start of the next
// frame, as Unity does) destroys the current scene's objects and
// calls the host's SceneManager.SceneBuilder to build the named scene; Awake/OnEnable of the new
// objects run once the whole scene is built.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_Name;
        internal int m_Handle;

        public string name => m_Name ?? string.Empty;
    }

    public static class SceneManager
    {
        private static Scene s_Active;
        private static int s_NextHandle;
        private static readonly List<(string name, AsyncOperation op)> s_Pending = new List<(string, AsyncOperation)>();

        /// <summary>Host hook: creates the objects of the named scene.</summary>
        public static Action<string> SceneBuilder { get; set; }

        public static Scene GetActiveScene() => s_Active;

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            s_Pending.Add((sceneName, op));
            return op;
        }

        internal static void ProcessPendingLoad()
        {
            if (s_Pending.Count == 0)
                return;
            (string name, AsyncOperation op) = s_Pending[s_Pending.Count - 1];
            List<(string, AsyncOperation)> all = new List<(string, AsyncOperation)>(s_Pending);
            s_Pending.Clear();
            PlayerLoop.DestroyScene();
            s_Active = new Scene { m_Name = name, m_Handle = ++s_NextHandle };
            if (SceneBuilder == null)
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded: no SceneManager.SceneBuilder is set.");
            }
            else
            {
                PlayerLoop.s_SuspendActivation++;
                try
                {
                    SceneBuilder(name);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    PlayerLoop.s_SuspendActivation--;
                }
                PlayerLoop.ActivateAll();
            }
            foreach ((string _, AsyncOperation pending) in all)
                pending.isDone = true;
        }
    }
}
