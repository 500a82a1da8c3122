// Stand-in for UnityEngine.SceneManagement: scenes are placeholders; loads and unloads complete at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        // The scene files are not here: a scene is a placeholder whose objects appear on demand through
        // placeholder lookups. The host puts the scripts a scene starts on its tagged root (AddScene):
        // loading the scene does that, unloading it destroys that root.
        private static readonly Dictionary<string, KeyValuePair<string, Action<GameObject>>> s_scenes = new Dictionary<string, KeyValuePair<string, Action<GameObject>>>();
        private static readonly Dictionary<string, GameObject> s_roots = new Dictionary<string, GameObject>();

        public static void AddScene(string sceneName, string rootTag, Action<GameObject> scripts)
        {
            s_scenes[sceneName] = new KeyValuePair<string, Action<GameObject>>(rootTag, scripts);
        }

        public static void LoadScene(string sceneName)
        {
            LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            StandIn.World.AtEndOfFrame(() =>
            {
                if (s_scenes.TryGetValue(sceneName, out KeyValuePair<string, Action<GameObject>> scene))
                {
                    GameObject root = GameObject.FindGameObjectWithTag(scene.Key);
                    s_roots[sceneName] = root;
                    scene.Value(root);
                }
                op.Finish();
            });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            if (s_roots.TryGetValue(sceneName, out GameObject root))
            {
                s_roots.Remove(sceneName);
                Object.Destroy(root);
            }
            op.FinishAtEndOfFrame();
            return op;
        }
    }
}
