// Stand-ins for UnityEngine's services: Time, Input (raised by the host), Debug (printed as "log: ..."),
// Application, PlayerPrefs (a key=value text file), Resources (what the host registered, else the files
// under Resources/ beside the build), SystemInfo, RemoteSettings (defaults), Social, Android calls, WWW
// and Handheld (logged).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static float s_DeltaTime, s_UnscaledDeltaTime;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime => Engine.s_InFixed ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float time { get; private set; }

        internal static void Advance()
        {
            // Each frame is exactly one sixtieth of a second here, unlike Unity, which measures
            // the real time between frames.
            s_UnscaledDeltaTime = 1f / 60f;
            s_DeltaTime = s_UnscaledDeltaTime * timeScale;
            time += s_DeltaTime;
        }
        internal static void Reset() { timeScale = 1; fixedDeltaTime = 0.02f; time = 0; s_DeltaTime = s_UnscaledDeltaTime = 0; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static bool s_Held, s_Down, s_Up, s_Key;
        static Vector2 s_Position;

        /// <summary>Set by the host before a frame: the one finger (and mouse button 0) at a screen point.</summary>
        public static void SetPointer(bool held, Vector2 position)
        {
            s_Down = held && !s_Held;
            s_Up = !held && s_Held;
            s_Held = held;
            s_Position = position;
            s_Key = s_Down;
        }
        /// <summary>Cleared by the host after the frame, so a press counts as "down" for one frame only.</summary>
        public static void EndFrame() { s_Down = s_Up = s_Key = false; }

        /// <summary>
        /// The mouse pointer counts as one touch here, so touchCount is 1 while it is held and on
        /// the frame it is let go; Unity counts only real touches.
        /// </summary>
        public static int touchCount => s_Held || s_Up ? 1 : 0;
        /// <summary>
        /// A held pointer is Stationary even when it moves, unlike Unity, which gives Moved when
        /// the position changes.
        /// </summary>
        public static Touch GetTouch(int index) => new Touch { position = s_Position, phase = s_Down ? TouchPhase.Began : s_Up ? TouchPhase.Ended : TouchPhase.Stationary };
        public static Vector3 mousePosition => s_Position;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;
        public static bool GetMouseButton(int button) => button == 0 && s_Held;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_Up;
        public static bool anyKeyDown => s_Key;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Output("log: " + message);
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static bool isPlaying => true;
        public static string persistentDataPath
        {
            get
            {
                // Unity builds this path from the company and product names; here it is the
                // PERSISTENT_DATA_PATH variable or .game-data in the home folder, made if it is
                // missing.
                var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
    }

    /// <summary>A plain text file, one key=value a line, at $PLAYERPREFS or PlayerPrefs.txt in persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;

        public static string FilePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PLAYERPREFS");
                return string.IsNullOrEmpty(path) ? Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt") : path;
            }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0) s_Values[line.Substring(0, eq)] = line.Substring(eq + 1).Replace("\\n", "\n");
                    }
                return s_Values;
            }
        }

        /// <summary>Forgets what is in memory; the next read loads the file again.</summary>
        public static void Reload() { s_Values = null; }

        public static void SetInt(string key, int value) => Values[key] = value.ToString();
        public static int GetInt(string key) => GetInt(key, 0);
        /// <summary>
        /// All values are stored as text, so a key set with SetString("k", "5") reads back as 5
        /// here, unlike Unity, which answers the default when the stored type differs.
        /// </summary>
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static void SetFloat(string key, float value) => Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static string GetString(string key) => GetString(key, "");
        /// <summary>
        /// A key set with SetInt or SetFloat reads back as its text here, where Unity answers the
        /// default for a value stored as another type.
        /// </summary>
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        /// <summary>
        /// The file is written only here, unlike Unity, which also saves the prefs when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllLines(FilePath, Values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value.Replace("\n", "\\n")));
        }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset(string text) { m_Text = text; }
        public string text => m_Text;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Func<Object>> s_Registered = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> s_FileCache = new Dictionary<string, Object>();

        /// <summary>The host registers prefabs and placeholder art under their Resources paths.</summary>
        public static void Register(string path, Func<Object> asset) { s_Registered[path] = asset; }
        public static void Clear() { s_Registered.Clear(); s_FileCache.Clear(); }

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            // A registered asset is made anew by its function on each load, so two loads can give
            // two objects, unlike Unity, which gives the same loaded asset.
            if (s_Registered.TryGetValue(path, out var make)) return make();
            if (s_FileCache.TryGetValue(path, out var cached)) return cached;
            Object asset = null;
            foreach (var ext in new[] { ".xml", ".txt", ".json" })
            {
                var file = Path.Combine(Root, path + ext);
                if (!File.Exists(file)) continue;
                asset = ext == ".json" ? Assets.FromJson(File.ReadAllText(file)) : new TextAsset(File.ReadAllText(file));
                asset.name = Path.GetFileName(path);
                break;
            }
            s_FileCache[path] = asset;
            return asset;
        }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        public static Object Load(string path, Type type) { var o = Load(path); return type.IsInstanceOfType(o) ? o : null; }

        public static Object[] LoadAll(string path)
        {
            var names = new SortedSet<string>(StringComparer.Ordinal);
            foreach (var key in s_Registered.Keys)
                if (key.StartsWith(path + "/") && key.IndexOf('/', path.Length + 1) < 0) names.Add(key);
            var dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir))
                    names.Add(path + "/" + Path.GetFileNameWithoutExtension(f));
            return names.Select(Load).Where(o => o != null).ToArray();
        }

        public static ResourceRequest LoadAsync(string path)
        {
            // The request is done before it is returned, unlike Unity, where an asynchronous load
            // finishes on a later frame.
            var request = new ResourceRequest { m_Asset = Load(path) };
            request.Complete();
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    /// <summary>Reads a data asset: {"class": "TypeName", "field": value, ...} into a ScriptableObject.</summary>
    public static class Assets
    {
        public static Object FromJson(string json)
        {
            using var doc = JsonDocument.Parse(json);
            var className = doc.RootElement.GetProperty("class").GetString();
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null)
                       ?? throw new InvalidOperationException("no class " + className);
            var obj = Activator.CreateInstance(type, true);
            Fill(obj, doc.RootElement);
            return (Object)obj;
        }

        static void Fill(object obj, JsonElement e)
        {
            foreach (var p in e.EnumerateObject())
            {
                var f = obj.GetType().GetField(p.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (f != null) f.SetValue(obj, Convert(p.Value, f.FieldType));
            }
        }

        static object Convert(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return e.GetString();
            if (t == typeof(int)) return e.GetInt32();
            if (t == typeof(float)) return e.GetSingle();
            if (t == typeof(double)) return e.GetDouble();
            if (t == typeof(long)) return e.GetInt64();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt32());
            if (typeof(Object).IsAssignableFrom(t))
            {
                // Art that no file or host holds is a blank placeholder under its path.
                var asset = Resources.Load(e.GetString(), t);
                if (asset == null && t == typeof(Sprite))
                    asset = Sprite.Create(new Texture2D(1, 1) { name = e.GetString() }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
                return asset;
            }
            if (t.IsArray)
            {
                var items = e.EnumerateArray().ToList();
                var a = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(Convert(items[i], t.GetElementType()), i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(t);
                foreach (var item in e.EnumerateArray()) list.Add(Convert(item, t.GetGenericArguments()[0]));
                return list;
            }
            var value = Activator.CreateInstance(t, true);
            Fill(value, e);
            return value;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "local-device-" + Environment.MachineName;
        public static bool supportsImageEffects => true;
    }

    /// <summary>Remote configuration: nothing is fetched, every key answers its default.</summary>
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;
        public static int GetInt(string key, int defaultValue = 0) => defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => defaultValue;
        internal static void Raise() => Updated?.Invoke();
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    /// <summary>The device: a movie is only logged.</summary>
    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode mode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie " + path);
            return true;
        }
    }

    /// <summary>The network: nothing is downloaded; an image request gives a blank texture.</summary>
    public class WWW : IDisposable
    {
        public readonly string url;
        public WWW(string url) { this.url = url; Debug.Log("WWW " + url); }
        public bool isDone => true;
        public string error => null;
        public string text => "";
        public Texture2D texture => new Texture2D(1, 1);
        public void LoadImageIntoTexture(Texture2D tex) { }
        public void Dispose() { }
    }

    /// <summary>Android's Java bridge: each call is logged and answers a blank value.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_Class;
        public AndroidJavaObject(string className, params object[] args)
        {
            m_Class = className;
            Debug.Log("AndroidJavaObject " + className + "(" + string.Join(", ", args.Select(Describe)) + ")");
        }
        static string Describe(object a) => a is AndroidJavaObject j ? j.m_Class : a?.ToString() ?? "null";
        public void Call(string method, params object[] args) => Debug.Log(m_Class + "." + method + "(" + string.Join(", ", args.Select(Describe)) + ")");
        public T Call<T>(string method, params object[] args) { Call(method, args); return Blank<T>(method); }
        public T CallStatic<T>(string method, params object[] args) { Call(method, args); return Blank<T>(method); }
        public T GetStatic<T>(string field) => Blank<T>(field);
        /// <summary>
        /// A string answer is the class and member name joined by a dot and an AndroidJavaObject
        /// answer is a new logged object of that name; Unity returns what Java returns.
        /// </summary>
        T Blank<T>(string what) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(m_Class + "." + what)
                                  : typeof(T) == typeof(string) ? (T)(object)(m_Class + "." + what) : default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
    }
}

namespace UnityEngine
{
    /// <summary>The platform's achievement service: a plain stand-in that logs each report and answers it.</summary>
    public static class Social
    {
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social.ReportProgress " + achievementID + " " + progress);
            callback?.Invoke(true);
        }
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social.ReportScore " + board + " " + score);
            callback?.Invoke(true);
        }
        public static void ShowAchievementsUI() => Debug.Log("Social.ShowAchievementsUI");
    }
}
