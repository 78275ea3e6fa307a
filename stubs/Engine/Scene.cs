// Stand-in for the Unity engine: SceneManager (scene switch at the end of the frame) and Resources (blank assets).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
        /// <summary>Switches at the end of the current frame: clears all but DontDestroyOnLoad and builds the scene's root.</summary>
        public static void LoadScene(string sceneName)
        {
            EngineHost.pendingScene = sceneName;
            EngineHost.pendingOp = null;
        }

        /// <summary>Reports progress 0.9 until allowSceneActivation, then switches at the end of that frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            op.progress = 0.9f;
            EngineHost.pendingScene = sceneName;
            EngineHost.pendingOp = op;
            return op;
        }

        // Scenes are never loaded additively here, so there is nothing to unload.
        public static bool UnloadScene(string sceneName) { return false; }
    }
}

namespace UnityEngine
{
    public sealed class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (path.StartsWith("Sound")) return Load(path, typeof(AudioClip));
            if (path.StartsWith("Material")) return Load(path, typeof(Material));
            return Load(path, typeof(GameObject));
        }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>A blank asset of the asked type, the same one for the same path (a prefab is a placeholder object).</summary>
        public static Object Load(string path, Type type)
        {
            bool component = typeof(Component).IsAssignableFrom(type);
            string key = (component ? typeof(GameObject) : type).Name + ":" + path;
            Object asset;
            if (!cache.TryGetValue(key, out asset))
            {
                string name = path.Substring(path.LastIndexOf('/') + 1);
                if (component || type == typeof(GameObject) || type == typeof(Object))
                {
                    var prefab = new GameObject(name, true) { asset = true, placeholder = true };
                    prefab.MakeRectTransform();
                    asset = prefab;
                }
                else
                {
                    // Blank textures are 48x48, so the window art the scripts slice into 16x16 parts gives its 3x3 parts.
                    asset = type == typeof(Texture2D) ? new Texture2D(48, 48) : (Object)Activator.CreateInstance(type);
                    asset.name = name;
                }
                cache[key] = asset;
            }
            return component ? ((GameObject)asset).GetComponent(type) : asset;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return new ResourceRequest { asset = Load(path), isDone = true, progress = 1f };
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var all = new List<Object>();
            foreach (GameObject g in EngineHost.LiveObjects())
            {
                if (type.IsInstanceOfType(g)) all.Add(g);
                all.AddRange(g.components.Where(type.IsInstanceOfType));
            }
            all.AddRange(cache.Values.Where(type.IsInstanceOfType));
            return all.ToArray();
        }
    }
}
