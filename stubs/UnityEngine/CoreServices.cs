// Stand-in for the Unity engine: PlayerPrefs, Resources, Application, Input, Debug, Screen, Cursor, SystemInfo, QualitySettings.
// Written from the callers in src and Unity's documented behaviour.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    // Kept in a file under Application.persistentDataPath, written at each change.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Load()
        {
            values.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var p = line.Split('\t');
                if (p.Length < 3) continue;
                string key = Unescape(p[1]), v = Unescape(p[2]);
                values[key] = p[0] == "int" ? int.Parse(v, CultureInfo.InvariantCulture)
                    : p[0] == "float" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
            }
        }
        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in values)
            {
                string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t')
                  .Append(Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length) { char c = s[++i]; sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c); }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }
        static void Set(string key, object v) { values[key] = v; Save(); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (values.Remove(key)) Save(); }
        public static void DeleteAll() { values.Clear(); Save(); }
    }

    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; internal set; }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(text ?? ""); } }
    }

    // Reads the files under the build output's Resources folder; art and sound are blank placeholders,
    // prefabs are the ones the player registers.
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExt = { ".xml", ".txt", ".json", ".bytes", ".csv" };
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg", ".tga", ".psd" };
        static readonly string[] soundExt = { ".wav", ".mp3", ".ogg", ".aif" };
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static void Reset() { cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            var prefab = Engine.LoadPrefab(path);
            if (prefab != null && type.IsInstanceOfType(prefab)) return prefab;
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            foreach (var file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path))
                {
                    var asset = FromFile(file, type);
                    if (asset != null) return asset;
                }
            return null;
        }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                // An image imported as a sprite holds two assets: an untyped load gets its texture, then its sprite.
                .SelectMany(f => type == typeof(Object) && imageExt.Contains(Path.GetExtension(f).ToLowerInvariant())
                    ? new[] { FromFile(f, typeof(Texture2D)), FromFile(f, typeof(Sprite)) } : new[] { FromFile(f, type) })
                .Where(a => a != null).ToArray();
        }

        static Object FromFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Type made = textExt.Contains(ext) ? typeof(TextAsset)
                : imageExt.Contains(ext) ? (type == typeof(Texture2D) || type == typeof(Texture) ? typeof(Texture2D) : typeof(Sprite))
                : soundExt.Contains(ext) ? typeof(AudioClip) : null;
            if (made == null || !type.IsAssignableFrom(made)) return null;
            string key = file + "|" + made.Name;
            if (cache.TryGetValue(key, out var o)) return o;
            string name = Path.GetFileNameWithoutExtension(file);
            if (made == typeof(TextAsset)) o = new TextAsset(File.ReadAllText(file));
            else if (made == typeof(Sprite)) o = new Sprite();
            else if (made == typeof(Texture2D)) o = new Texture2D(1, 1);
            else o = AudioClip.CreateBlank(name);
            o.name = name;
            return cache[key] = o;
        }
        /// <summary>
        /// Does nothing here and returns nothing, whereas Unity's call returns an AsyncOperation
        /// and frees assets that nothing references any longer.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = ".";
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Always true here, whatever the host, whereas Unity reports whether the running platform
        /// is a handheld one.
        /// </summary>
        public static bool isMobilePlatform { get { return true; } }
        /// <summary>
        /// Always Android here, whereas Unity returns the platform the player is actually running
        /// on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// A fixed string here, whereas Unity returns the version set in the project's player
        /// settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName { get { return Engine.ActiveScene; } }
        /// <summary>
        /// Only prints a line and sets Engine.QuitRequested, which stops Engine.Run before its next
        /// frame; Unity closes the running player.
        /// </summary>
        public static void Quit() { Engine.Out("[app] quit"); Engine.QuitRequested = true; }
        /// <summary>
        /// Prints the address instead of opening it in a browser as Unity does.
        /// </summary>
        public static void OpenURL(string url) { Engine.Out("[url] " + url); }
        public static void LoadLevel(string name) { Engine.LoadScene(name); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Out("[log] " + message); }
        public static void LogWarning(object message) { Engine.Out("[warning] " + message); }
        public static void LogError(object message) { Engine.Out("[error] " + message); }
        public static void LogException(Exception e) { Engine.Out("[exception] " + e); }
        /// <summary>
        /// The draw calls do nothing here, whereas in Unity they draw debug lines in the editor.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi { get { return 320f; } }
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }
        /// <summary>
        /// Always 1920 by 1080 at 60 Hz, even after SetResolution has changed width and height,
        /// whereas Unity reports the display's current mode.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080, refreshRate = 60 }; } }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public enum GraphicsDeviceType { OpenGLES2 = 8, OpenGLES3 = 11, Null = 4, Vulkan = 21, OpenGLCore = 17 }
    public static class SystemInfo
    {
        /// <summary>
        /// Hashes the machine name with the full data path, so each new directory given to
        /// Engine.Reset yields a different identifier; Unity's value does not depend on any data
        /// directory.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var hash = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Path.GetFullPath(Application.persistentDataPath)));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string processorType { get { return "x86_64"; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return 4096; } }
        public static string graphicsDeviceName { get { return "Null graphics device"; } }
        public static GraphicsDeviceType graphicsDeviceType { get { return GraphicsDeviceType.Null; } }
        public static int graphicsMemorySize { get { return 1024; } }
    }

    public static class QualitySettings
    {
        static int level = 5;
        public static float lodBias { get; set; } = 1f;
        /// <summary>
        /// Always the nine names "0" to "8", whereas Unity lists the quality levels set up in the
        /// project; SetQualityLevel stores any index as given.
        /// </summary>
        public static string[] names { get { return new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8" }; } }
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = index; }
        /// <summary>
        /// applyExpensiveChanges is ignored here.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        LeftShift = 304, RightShift = 303, LeftControl = 306, RightControl = 305,
        Mouse0 = 323, Mouse1, Mouse2
    }

    // Fed by the player: keys are down for one frame, axes hold their value until changed, a touch lasts its phases.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly bool[] mouse = new bool[3], mouseUp = new bool[3], mouseDown = new bool[3];
        internal static readonly Queue<Touch[]> touchFrames = new Queue<Touch[]>();
        static Touch[] current = new Touch[0];

        internal static void Reset() { down.Clear(); axes.Clear(); touchFrames.Clear(); current = new Touch[0]; }
        internal static void EndFrame()
        {
            down.Clear();
            for (int i = 0; i < 3; i++) { mouseUp[i] = mouseDown[i] = false; }
            current = touchFrames.Count > 0 ? touchFrames.Dequeue() : new Touch[0];
            if (current.Length > 0) mousePosition = current[0].position;
        }

        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out var v) ? v : 0f; }
        /// <summary>
        /// Same as GetAxis here, so an axis fed through PlayerInput.SetAxis comes back exactly as
        /// set, without the smoothing Unity applies to GetAxis.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        public static bool GetButton(string buttonName) { return GetAxis(buttonName) != 0f; }
        /// <summary>
        /// Always false here, whereas Unity returns true in the frame the named button goes down.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// Same as GetKeyDown here, so a key counts only in the frame PlayerInput.KeyDown fed it;
        /// Unity's GetKey stays true for as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButton(int button) { return mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }
        /// <summary>
        /// Changed here only by EndFrame, to the first touch's position; PlayerInput.Mouse never
        /// moves it, unlike Unity's pointer tracking.
        /// </summary>
        public static Vector3 mousePosition { get; internal set; }
        public static bool anyKeyDown { get { return down.Count > 0; } }
        public static int touchCount { get { return current.Length; } }
        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static Touch GetTouch(int index) { return current[index]; }
        public static bool multiTouchEnabled { get; set; }
    }
}

namespace UnityEngine.StandIn
{
    // What the player feeds to Input.
    public static class PlayerInput
    {
        public static void KeyDown(KeyCode key) { Input.down.Add(key); }
        public static void SetAxis(string name, float value) { Input.axes[name] = value; }
        public static void Mouse(int button, bool pressed)
        {
            if (pressed && !Input.mouse[button]) Input.mouseDown[button] = true;
            if (!pressed && Input.mouse[button]) Input.mouseUp[button] = true;
            Input.mouse[button] = pressed;
        }
        // A finger from one point to another: Began, Moved frames, Ended.
        public static void Touch(Vector2 from, Vector2 to, int moveFrames)
        {
            Input.touchFrames.Enqueue(new[] { new Touch { position = from, phase = TouchPhase.Began, tapCount = 1 } });
            for (int i = 1; i <= moveFrames; i++)
            {
                Vector2 prev = Vector2.Lerp(from, to, (i - 1f) / moveFrames), p = Vector2.Lerp(from, to, (float)i / moveFrames);
                Input.touchFrames.Enqueue(new[] { new Touch { position = p, deltaPosition = p - prev, phase = TouchPhase.Moved, tapCount = 1 } });
            }
            Input.touchFrames.Enqueue(new[] { new Touch { position = to, phase = TouchPhase.Ended, tapCount = 1 } });
        }
    }
}
