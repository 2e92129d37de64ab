// Stand-in for UnityEngine.SceneManagement (engine core, see README): scenes are builder callbacks the host registers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal SceneManager.SceneData Data => SceneManager.GetData(m_Handle);
        public int handle => m_Handle;
        public string name => Data?.name;
        /// <summary>
        /// The path here is built from the registered name under a fixed Assets/Scenes folder,
        /// whereas Unity returns the scene asset's actual project path.
        /// </summary>
        public string path => Data == null ? null : "Assets/Scenes/" + Data.name + ".unity";
        public int buildIndex => Data?.buildIndex ?? -1;
        public bool isLoaded => Data?.isLoaded ?? false;
        /// <summary>
        /// isDirty is fixed at false in this stub, while in Unity it reports whether the scene has
        /// unsaved modifications in the Editor.
        /// </summary>
        public bool isDirty => false;
        public int rootCount => GetRootGameObjects().Length;
        public bool IsValid() => Data != null;
        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return h == 0 ? new GameObject[0] : EngineLoop.LiveObjects().Where(g => g.m_Transform.m_Parent == null && g.m_SceneHandle == h).ToArray();
        }
        public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene o) => m_Handle == o.m_Handle;
        public override bool Equals(object o) => o is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal class SceneData { public int handle; public string name; public int buildIndex; public bool isLoaded; }
        internal const int DontDestroyHandle = -1;
        static readonly Dictionary<int, (string name, Action build)> s_Builders = new Dictionary<int, (string, Action)>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly SceneData s_DontDestroy = new SceneData { handle = DontDestroyHandle, name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
        static readonly List<AsyncOperation> s_Pending = new List<AsyncOperation>();
        static SceneData s_Active;
        static int s_NextHandle = 1, s_BuildTarget;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>Host API: the code that builds scene <paramref name="buildIndex"/>.</summary>
        public static void Register(int buildIndex, string name, Action build) => s_Builders[buildIndex] = (name, build);

        internal static void Reset()
        {
            s_Loaded.Clear(); s_Pending.Clear(); s_Active = null; s_BuildTarget = 0;
        }
        internal static SceneData GetData(int handle) =>
            handle == DontDestroyHandle ? s_DontDestroy : s_Loaded.FirstOrDefault(s => s.handle == handle);
        internal static int CurrentHandle()
        {
            if (s_BuildTarget != 0) return s_BuildTarget;
            if (s_Active == null)
            {
                s_Active = new SceneData { handle = s_NextHandle++, name = "Untitled", buildIndex = -1, isLoaded = true };
                s_Loaded.Add(s_Active);
            }
            return s_Active.handle;
        }

        public static int sceneCount => s_Loaded.Count;
        public static int loadedSceneCount => s_Loaded.Count(s => s.isLoaded);
        public static int sceneCountInBuildSettings => s_Builders.Count;
        public static Scene GetActiveScene() { CurrentHandle(); return new Scene(s_Active.handle); }
        public static bool SetActiveScene(Scene scene)
        {
            var d = scene.Data;
            if (d == null || !d.isLoaded || d == s_DontDestroy) return false;
            var old = s_Active; s_Active = d;
            if (old != d) activeSceneChanged?.Invoke(old == null ? default : new Scene(old.handle), scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(s_Loaded[index].handle);
        public static Scene[] GetAllScenes() => s_Loaded.Select(s => new Scene(s.handle)).ToArray();
        public static Scene GetSceneByName(string name) => new Scene(s_Loaded.FirstOrDefault(s => s.name == name)?.handle ?? 0);
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(s_Loaded.FirstOrDefault(s => s.buildIndex == buildIndex)?.handle ?? 0);
        public static Scene GetSceneByPath(string path) => new Scene(s_Loaded.FirstOrDefault(s => new Scene(s.handle).path == path)?.handle ?? 0);
        public static Scene CreateScene(string name)
        {
            var d = new SceneData { handle = s_NextHandle++, name = name, buildIndex = -1, isLoaded = true };
            s_Loaded.Add(d);
            return new Scene(d.handle);
        }
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // A non-root object or an invalid scene is silently ignored here, whereas Unity throws
            // an ArgumentException for either.
            if (go.transform.parent == null && scene.IsValid()) go.m_SceneHandle = scene.handle;
        }

        static int FindIndex(string name)
        {
            foreach (var kv in s_Builders)
                if (kv.Value.name == name || name.EndsWith("/" + kv.Value.name + ".unity") || name.EndsWith("/" + kv.Value.name)) return kv.Key;
            return int.MinValue;
        }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(FindIndex(sceneName), mode, sceneName);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(sceneBuildIndex, mode, sceneBuildIndex.ToString());
        static void LoadScene(int index, LoadSceneMode mode, string label)
        {
            if (!s_Builders.ContainsKey(index)) { Debug.LogError($"Scene '{label}' couldn't be loaded because it has not been added to the build settings"); return; }
            // Outside a frame this stub builds the scene at once, unlike Unity, whose LoadScene
            // never loads immediately but completes in the next frame.
            if (!EngineLoop.InFrame) { DoLoad(index, mode); return; }
            var op = new AsyncOperation { m_StartFrame = Time.frameCount - 1 };
            op.m_Run = () => DoLoad(index, mode);
            s_Pending.Add(op);
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(FindIndex(sceneName), mode, sceneName);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(sceneBuildIndex, mode, sceneBuildIndex.ToString());
        static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode, string label)
        {
            if (!s_Builders.ContainsKey(index)) { Debug.LogError($"Scene '{label}' couldn't be loaded because it has not been added to the build settings"); return null; }
            var op = new AsyncOperation { m_StartFrame = Time.frameCount };
            op.m_Run = () => DoLoad(index, mode);
            s_Pending.Add(op);
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        /// <summary>
        /// options is ignored in this stub, while Unity uses UnloadAllEmbeddedSceneObjects to
        /// unload every object loaded from the scene's file, not only its hierarchy.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var d = scene.Data;
            // Unlike Unity, which refuses to unload the only loaded scene, this stub has no such
            // check, so the last scene can be unloaded and the active scene then becomes none.
            if (d == null || d == s_DontDestroy) { Debug.LogError("Scene to unload is invalid"); return null; }
            var op = new AsyncOperation { m_StartFrame = Time.frameCount };
            op.m_Run = () => Unload(d);
            s_Pending.Add(op);
            return op;
        }
        public static bool UnloadScene(int sceneBuildIndex) => UnloadScene(GetSceneByBuildIndex(sceneBuildIndex));
        public static bool UnloadScene(string sceneName) => UnloadScene(GetSceneByName(sceneName));
        public static bool UnloadScene(Scene scene)
        {
            var d = scene.Data;
            if (d == null || d == s_DontDestroy) return false;
            Unload(d);
            return true;
        }

        internal static void ProcessPending()
        {
            // A load requested while another one builds (e.g. from an Awake) is done in the same pass.
            for (bool ran = true; ran;)
            {
                ran = false;
                foreach (var op in s_Pending.ToArray())
                {
                    if (Time.frameCount <= op.m_StartFrame) { op.progress = 0.5f; continue; }
                    if (!op.allowSceneActivation) { op.progress = 0.9f; continue; }
                    s_Pending.Remove(op);
                    op.m_Run();
                    op.Finish();
                    ran = true;
                }
            }
        }

        static void Unload(SceneData d)
        {
            if (!s_Loaded.Contains(d)) return;
            foreach (var go in new Scene(d.handle).GetRootGameObjects()) EngineLoop.DestroyNow(go);
            d.isLoaded = false;
            s_Loaded.Remove(d);
            if (s_Active == d) s_Active = s_Loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(d.handle));
        }

        static void DoLoad(int index, LoadSceneMode mode)
        {
            var (name, build) = s_Builders[index];
            if (mode == LoadSceneMode.Single) foreach (var s in s_Loaded.ToArray()) Unload(s);
            var d = new SceneData { handle = s_NextHandle++, name = name, buildIndex = index };
            s_Loaded.Add(d);
            var old = s_Active;
            if (mode == LoadSceneMode.Single || s_Active == null) { s_Active = d; Time.s_LevelStart = Time.s_Time; }
            int prev = s_BuildTarget;
            s_BuildTarget = d.handle;
            EngineLoop.Suspend();
            try { build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                s_BuildTarget = prev;
                d.isLoaded = true;
                EngineLoop.Resume();
            }
            if (s_Active == d && old != d) activeSceneChanged?.Invoke(old == null ? default : new Scene(old.handle), new Scene(d.handle));
            sceneLoaded?.Invoke(new Scene(d.handle), mode);
        }
    }
}
