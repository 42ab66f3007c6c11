// Stand-in for the Unity engine: the player loop (lifecycle, messages, coroutines, Destroy, scenes), Time and SceneManager.
// Written from the callers in src and Unity's documented behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        /// <summary>
        /// Each Step advances game time by this fixed 1/30 s (about 0.0333 s), whereas Unity takes
        /// its frame time from the real clock.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(int order, Action step)> systems = new List<(int, Action)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
        static readonly List<MonoBehaviour> toAwake = new List<MonoBehaviour>();
        static int building;
        static bool buildingAsset;
        static string pendingScene;
        internal static AsyncOperation pendingAsync;

        public static Action<string> Output = Console.WriteLine;
        // Real milliseconds each frame leaves to the game's own threads (DBManager's file and upload work), as a device's frame would.
        public static int FrameSleepMs = 1;
        public static bool QuitRequested { get; internal set; }
        public static string ActiveScene { get; private set; } = "";

        public static void Out(string line) { Output(line); }

        // Starts afresh: no objects, a new data directory for PlayerPrefs and the game's files.
        public static void Reset(string dataPath)
        {
            foreach (var go in objects.ToList()) go.destroyed = true;
            objects.Clear(); systems.Clear(); toDestroy.Clear(); toAwake.Clear(); prefabs.Clear();
            scenes.Clear(); prefabBuilders.Clear();
            pendingScene = null; pendingAsync = null; QuitRequested = false; ActiveScene = "";
            Time.Reset();
            Random.Reset();
            Application.persistentDataPath = dataPath;
            System.IO.Directory.CreateDirectory(dataPath);
            PlayerPrefs.Load();
            Input.Reset();
            Resources.Reset();
            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.Reset();
            GooglePlayGames.PlayGamesPlatform.Reset();
            foreach (var name in new[] { "AnimatorSystem", "NavMeshSystem", "PhysicsSystem", "AudioSystem", "GuiSystem" })
                typeof(Engine).Assembly.GetType("UnityEngine." + name)?.GetMethod("Register", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(null, null);
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void RegisterPrefab(string resourcePath, Func<GameObject> build) { prefabBuilders[resourcePath] = build; }
        internal static void AddSystem(int order, Action step) { systems.Add((order, step)); systems.Sort((a, b) => a.order.CompareTo(b.order)); }

        // Builds a scene object tree, as a scene file would: components' Awake runs once the builder has set their fields.
        public static void Build(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
            if (building == 0) FlushAwake();
        }

        internal static GameObject LoadPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out var p)) return p;
            if (!prefabBuilders.TryGetValue(path, out var b)) return null;
            bool was = buildingAsset; buildingAsset = true; building++;
            try { p = b(); }
            finally { buildingAsset = was; building--; }
            foreach (var go in Descendants(p)) { go.isAsset = true; objects.Remove(go); }
            toAwake.RemoveAll(m => m.gameObject.isAsset);
            prefabs[path] = p;
            return p;
        }

        public static void LoadScene(string name) { pendingScene = name; }
        /// <summary>
        /// This method itself broadcasts no FixedUpdate, which Unity sends on its fixed-timestep
        /// loop.
        /// </summary>
        public static void Step()
        {
            Time.Advance();
            foreach (var s in systems.Where(s => s.order < 0).ToList()) s.step();
            foreach (var m in Live<MonoBehaviour>().ToList())
                if (!m.started && m.awoken && m.isActiveAndEnabled && !m.IsDestroyed) { m.started = true; Call(m, "Start"); }
            Broadcast("Update");
            RunCoroutines();
            foreach (var s in systems.Where(s => s.order >= 0).ToList()) s.step();
            Broadcast("LateUpdate");
            Broadcast("OnGUI");
            EndOfFrame();
            if (FrameSleepMs > 0) System.Threading.Thread.Sleep(FrameSleepMs);
        }
        // A per-frame message to every started, enabled script on an active object.
        static void Broadcast(string message)
        {
            foreach (var m in Live<MonoBehaviour>().ToList()) if (m.started && m.isActiveAndEnabled && !m.IsDestroyed) Call(m, message);
        }
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        static void EndOfFrame()
        {
            Input.EndFrame();
            foreach (var d in toDestroy.Where(d => d.at <= Time.time).ToList()) { toDestroy.Remove(d); if (Object.IsAlive(d.obj)) DestroyNow(d.obj); }
            if (pendingAsync != null && pendingAsync.allowSceneActivation && pendingAsync.progress >= 0.9f)
            {
                pendingScene = pendingAsync.sceneName; pendingAsync.isDone = true; pendingAsync.progress = 1f; pendingAsync = null;
            }
            else if (pendingAsync != null) pendingAsync.progress = Mathf.Min(0.9f, pendingAsync.progress + 0.3f);
            if (pendingScene != null) { string s = pendingScene; pendingScene = null; DoLoadScene(s); }
        }

        static void DoLoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                // Unity reports an error for a scene missing from the build; here a line is
                // printed and the current scene stays.
                Out("[scene] " + name + " is not built in this player");
                return;
            }
            foreach (var go in objects.Where(g => g.transform.parent == null && !g.dontDestroy).ToList()) DestroyNow(go);
            toDestroy.RemoveAll(d => !Object.IsAlive(d.obj));
            ActiveScene = name;
            Time.LevelLoaded();
            Out("[scene] " + name);
            Build(build);
        }

        // ---- object registry ----
        internal static void Register(GameObject go) { if (buildingAsset) go.isAsset = true; else objects.Add(go); }
        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed); }
        internal static IEnumerable<T> Live<T>() where T : Component
        {
            foreach (var go in objects.ToList())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components.ToList())
                        if (c is T t && !c.destroyed) yield return t;
        }
        static IEnumerable<GameObject> Descendants(GameObject go)
        {
            yield return go;
            foreach (var c in go.transform.children.ToList()) foreach (var d in Descendants(c.gameObject)) yield return d;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour m && !c.gameObject.isAsset)
            {
                if (building > 0) toAwake.Add(m);
                else if (c.gameObject.activeInHierarchy) Awake(m);
            }
        }
        static void FlushAwake()
        {
            while (toAwake.Count > 0)
            {
                var list = toAwake.ToList(); toAwake.Clear();
                foreach (var m in list) if (!m.IsDestroyed && m.gameObject.activeInHierarchy) Awake(m);
            }
        }
        /// <summary>
        /// Only Awake is sent, whereas Unity follows it with OnEnable, which this method does not
        /// call.
        /// </summary>
        static void Awake(MonoBehaviour m) { if (m.awoken) return; m.awoken = true; Call(m, "Awake"); }
        internal static void Activated(GameObject go)
        {
            if (building > 0 || go.isAsset) return;
            foreach (var d in Descendants(go)) if (d.activeInHierarchy) foreach (var m in d.components.OfType<MonoBehaviour>().ToList()) if (!m.IsDestroyed) Awake(m);
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        static MethodInfo[] Methods(Type t, string name)
        {
            if (!methodCache.TryGetValue((t, name), out var ms))
            {
                var list = new List<MethodInfo>();
                for (var ty = t; ty != null && ty != typeof(MonoBehaviour); ty = ty.BaseType)
                    list.AddRange(ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(mi => mi.Name == name));
                // an override hides the base declaration
                ms = list.GroupBy(mi => mi.GetParameters().Length).Select(g => g.First()).ToArray();
                methodCache[(t, name)] = ms;
            }
            return ms;
        }
        internal static bool Has(Type t, string name) { return Methods(t, name).Length > 0; }
        static void Call(MonoBehaviour m, string name, params object[] args)
        {
            var ms = Methods(m.GetType(), name);
            if (ms.Length == 0) return;
            var mi = ms.FirstOrDefault(x => x.GetParameters().Length == args.Length) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0);
            if (mi == null) return;
            object result;
            try { result = mi.Invoke(m, mi.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
            if (result is IEnumerator e2 && name == "Start") StartCoroutine(m, e2);
        }
        internal static void Invoke(MonoBehaviour m, string name) { if (Object.IsAlive(m)) Call(m, name); }
        internal static void Send(GameObject go, string message, params object[] args)
        {
            if (!Object.IsAlive(go)) return;
            bool physics = message.StartsWith("OnTrigger") || message.StartsWith("OnCollision"); // sent to disabled scripts too, as Unity does
            foreach (var m in go.components.OfType<MonoBehaviour>().ToList())
                if (!m.IsDestroyed && (m.enabled || physics) && (m.started || !message.StartsWith("OnAnimator"))) Call(m, message, args);  // the animator's callbacks only after Start, as Update
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            owner.coroutines.Add(c);
            Advance(c);
            return c;
        }
        static void RunCoroutines()
        {
            foreach (var m in Live<MonoBehaviour>().ToList())
                foreach (var c in m.coroutines.ToList())
                    if (!c.done && !m.IsDestroyed && Ready(c)) Advance(c);
        }
        static bool Ready(Coroutine c)
        {
            switch (c.waitFor)
            {
                case null: return true;
                case WaitForSeconds w: return Time.time >= c.waitUntil;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                // Any other yielded value resumes on the next frame's coroutine pass after Update,
                // whatever point Unity would wait for.
                default: return true;
            }
        }
        static void Advance(Coroutine c)
        {
            c.waitFor = null;
            while (c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; c.stack.Clear(); break; }
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waitFor = y;
                if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
                return;
            }
            c.done = true;
            c.owner.coroutines.Remove(c);
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float t) { toDestroy.Add((obj, Time.time + Mathf.Max(0f, t))); }
        /// <summary>
        /// No OnDisable or OnDestroy message reaches the destroyed scripts here, whereas Unity
        /// sends OnDestroy.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (var d in Descendants(go).ToList())
                {
                    d.destroyed = true;
                    foreach (var c in d.components) { c.destroyed = true; if (c is MonoBehaviour m) m.StopAllCoroutines(); }
                    objects.Remove(d);
                }
                go.transform.Detach();
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                c.destroyed = true;
                if (c is MonoBehaviour m) m.StopAllCoroutines();
                c.gameObject?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) { var o = original.CloneShallow(); o.name = original.name + "(Clone)"; return o; }
            var map = new Dictionary<Object, Object>();
            building++;
            GameObject copy;
            try
            {
                copy = CloneTree(srcGo, map);
                if (parent != null) copy.transform.SetParent(parent, false);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
                copy.name = srcGo.name + "(Clone)";
                foreach (var pair in map) if (pair.Value is Component cc && !(cc is Transform)) Remap(cc, map);
                foreach (var pair in map) if (pair.Value is Component cc && !(cc is Transform)) cc.OnCloned(pair.Key);
            }
            finally { building--; }
            if (building == 0) FlushAwake();
            return original is GameObject ? copy : map[original];
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform) { layer = src.layer, tag = src.tag, active = src.active };
            map[src] = go; map[src.transform] = go.transform;
            go.transform.CopyLocal(src.transform);
            if (src.transform is RectTransform srt) ((RectTransform)go.transform).CopyRect(srt);
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)c.CloneShallow();
                cc.owner = go;
                go.components.Add(cc);
                map[c] = cc;
                ComponentAdded(cc);
            }
            foreach (var child in src.transform.children.ToList())
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            var t = c.GetType();
            if (!fieldCache.TryGetValue(t, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var ty = t; ty != null && ty != typeof(Component); ty = ty.BaseType)
                    list.AddRange(ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                fieldCache[t] = fields = list.ToArray();
            }
            foreach (var f in fields)
            {
                var v = f.GetValue(c);
                if (v is Object o) { if (map.TryGetValue(o, out var n)) f.SetValue(c, n); }
                else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                {
                    var na = (Array)a.Clone();
                    for (int i = 0; i < na.Length; i++) if (na.GetValue(i) is Object e && map.TryGetValue(e, out var n2)) na.SetValue(n2, i);
                    f.SetValue(c, na);
                }
                else if (v is IList l && v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
                {
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(e is Object eo && map.TryGetValue(eo, out var n3) ? n3 : e);
                    f.SetValue(c, nl);
                }
            }
        }
    }
}

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float waitUntil;
        internal bool done;
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public static class Time
    {
        static float scale = 1f;
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Always the fixed frame time here, whereas Unity measures the real time since the last
        /// frame.
        /// </summary>
        public static float unscaledDeltaTime { get { return StandIn.Engine.FrameTime; } }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Advances by the fixed frame time each Step rather than with the real clock as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time - levelStart; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float timeScale { get { return scale; } set { scale = Mathf.Max(0f, value); } }
        static float levelStart;
        internal static void Reset() { scale = 1f; deltaTime = 0f; time = 0f; unscaledTime = 0f; frameCount = 0; levelStart = 0f; }
        internal static void Advance()
        {
            frameCount++;
            deltaTime = StandIn.Engine.FrameTime * scale;
            time += deltaTime;
            unscaledTime += StandIn.Engine.FrameTime;
        }
        internal static void LevelLoaded() { levelStart = time; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get { return true; } }
    }
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { StandIn.Engine.LoadScene(sceneName); }
        /// <summary>
        /// The mode is ignored: an Additive load still replaces the current scene, where Unity
        /// would keep it loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { StandIn.Engine.LoadScene(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { sceneName = sceneName };
            StandIn.Engine.pendingAsync = op;
            return op;
        }
        public static Scene GetActiveScene() { return new Scene { name = StandIn.Engine.ActiveScene }; }
    }
}
