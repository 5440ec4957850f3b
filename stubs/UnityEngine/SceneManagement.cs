// Stand-in for UnityEngine.SceneManagement (plain engine stand-in): the host registers scenes by
// name as code that builds their objects; loading (single or additive, sync or async) runs that
// code at the start of the next frame, and a single load destroys the other scenes' objects that
// are not DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>
    /// Only name, isLoaded, IsValid and the root objects are kept; Unity's Scene also gives
    /// buildIndex, path, handle and rootCount, none of which this stub has.
    /// </summary>
    public struct Scene : IEquatable<Scene>
    {
        internal SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data?.name; } }
        public bool isLoaded { get { return data != null && data.loaded; } }

        public bool IsValid() { return data != null; }

        public GameObject[] GetRootGameObjects()
        {
            Scene self = this;
            return GameObject.all.Where(g => Object.IsAlive(g) && g.transform.parent == null && g.sceneValue == self).ToArray();
        }

        public bool Equals(Scene other) { return ReferenceEquals(data, other.data); }
        public override bool Equals(object obj) { return obj is Scene s && Equals(s); }
        public override int GetHashCode() { return data?.handle ?? 0; }
        public static bool operator ==(Scene a, Scene b) { return a.Equals(b); }
        public static bool operator !=(Scene a, Scene b) { return !a.Equals(b); }
    }

    internal class SceneData
    {
        static int nextHandle = 1;
        public readonly string name;
        public readonly int handle = nextHandle++;
        public bool loaded;
        public SceneData(string name) { this.name = name; }
    }

    public static class SceneManager
    {
        class PendingLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }

        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<PendingLoad> pending = new List<PendingLoad>();
        static SceneData active;
        static SceneData building;
        static SceneData dontDestroyOnLoad;

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        #region Host registration
        /// <summary>Registers a scene under _name; _build creates its objects when it loads.</summary>
        public static void Register(string _name, Action _build)
        {
            builders[_name] = _build;
        }

        internal static bool IsBuilding { get { return building != null; } }

        /// <summary>The scene new GameObjects are put into: the one being built, else the active one.</summary>
        internal static Scene TargetScene
        {
            get
            {
                if (building != null) return new Scene(building);
                if (active == null)
                {
                    active = new SceneData("Untitled") { loaded = true };
                    loaded.Add(active);
                }
                return new Scene(active);
            }
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            if (dontDestroyOnLoad == null) dontDestroyOnLoad = new SceneData("DontDestroyOnLoad") { loaded = true };
            root.sceneValue = new Scene(dontDestroyOnLoad);
        }

        internal static void Reset()
        {
            loaded.Clear();
            pending.Clear();
            active = building = dontDestroyOnLoad = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
        #endregion

        public static int sceneCount { get { return loaded.Count; } }

        /// <summary>
        /// Without an active scene this returns an invalid Scene (before any load, or once the
        /// active scene is unloaded), whereas Unity always reports an active scene while playing.
        /// </summary>
        public static Scene GetActiveScene() { return new Scene(active); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene previous = GetActiveScene();
            active = scene.data;
            activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        public static Scene GetSceneAt(int index) { return new Scene(loaded[index]); }
        public static Scene GetSceneByName(string name) { return new Scene(loaded.FirstOrDefault(s => s.name == name)); }

        /// <summary>
        /// A child object takes its whole root along here; Unity moves root objects only and
        /// rejects a child.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene) { go.transform.root.gameObject.sceneValue = scene; }

        #region Loading
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Enqueue(sceneName, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Enqueue(sceneName, mode); }

        static AsyncOperation Enqueue(string sceneName, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add(new PendingLoad { name = sceneName, mode = mode, operation = op });
            return op;
        }

        /// <summary>Runs at the start of each frame: loads the scenes asked for, in order; an async load
        /// waits at 0.9 progress while allowSceneActivation is false and holds back the loads after it.</summary>
        internal static void ProcessPendingLoads()
        {
            while (pending.Count > 0)
            {
                PendingLoad next = pending[0];
                if (!next.operation.allowSceneActivation)
                {
                    // Progress jumps to 0.9 at once instead of climbing over several frames as in
                    // Unity.
                    next.operation.progress = 0.9f;
                    return;
                }
                pending.RemoveAt(0);
                Load(next.name, next.mode);
                next.operation.Complete();
            }
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in loaded.ToArray()) Unload(old);
                EngineLoop.FlushDestroyed();
                Time.MarkLevelLoad();
            }
            var data = new SceneData(sceneName);
            loaded.Add(data);
            SceneData outer = building;
            building = data;
            try { builders[sceneName](); }
            finally { building = outer; }
            data.loaded = true;
            if (mode == LoadSceneMode.Single || active == null) SetActiveScene(new Scene(data));
            foreach (GameObject root in new Scene(data).GetRootGameObjects()) root.ActivateTree();
            sceneLoaded?.Invoke(new Scene(data), mode);
        }

        static void Unload(SceneData data)
        {
            foreach (GameObject root in new Scene(data).GetRootGameObjects()) Object.Destroy(root);
            loaded.Remove(data);
            data.loaded = false;
            if (active == data) active = null;
            sceneUnloaded?.Invoke(new Scene(data));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        /// <summary>
        /// Unloads at once and hands back a finished operation, even when this empties the loaded
        /// list; Unity unloads over later frames and refuses to unload the last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            if (scene.IsValid()) Unload(scene.data);
            if (active == null && loaded.Count > 0) SetActiveScene(new Scene(loaded[0]));
            op.Complete();
            return op;
        }

        public static bool UnloadScene(string sceneName) { return UnloadSceneAsync(sceneName).isDone; }
        #endregion
    }
}
