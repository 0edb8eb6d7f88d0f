// Stand-in for the Unity engine's runtime services: Time, Application, Screen, Input, PlayerPrefs,
// Resources, quality and system info, yield instructions and attributes. Own code, written from the
// game's calls; the host sets the paths and feeds the input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Stands in for Unity's runtime services with fixed or host-set values: time moves only when
    /// the host calls Advance, and pressed input lasts until Clear.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            timeSinceLevelLoad += dt;
        }

        internal static void Reset()
        {
            deltaTime = 0.0f;
            time = 0.0f;
            timeSinceLevelLoad = 0.0f;
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        tvOS
    }

    public static class Application
    {
        public static string persistentDataPath = "";
        public static string streamingAssetsPath = "";
        public static int targetFrameRate = -1;
        public static string lastOpenedURL;

        public static RuntimePlatform platform
        {
            // Always LinuxPlayer here, whereas Unity reports the platform the player actually runs
            // on.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static void Quit()
        {
            Player.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only records the URL here; Unity opens it in the browser.
            lastOpenedURL = url;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
        public static float dpi = 96.0f;
        public static bool fullScreen = true;

        public static Resolution[] resolutions
        {
            // A fixed pair of resolutions here; Unity lists the resolutions the monitor supports.
            get { return new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } }; }
        }

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>Input for one frame: the host presses keys, buttons or the mouse before a frame.</summary>
    public static class Input
    {
        private static readonly HashSet<string> released = new HashSet<string>();
        private static bool mouseReleased;

        public static Vector3 mousePosition { get; private set; }

        public static Touch[] touches
        {
            // Always empty here, unlike Unity, which returns the touches of the current frame.
            get { return new Touch[0]; }
        }

        public static bool anyKey
        {
            // True when a key, button or click was released for this frame, while Unity's anyKey
            // reports keys or mouse buttons held down.
            get { return released.Count > 0 || mouseReleased; }
        }

        /// <summary>Presses a key (KeyCode name) or an input button for the next frame.</summary>
        public static void Press(string keyOrButton)
        {
            released.Add(keyOrButton);
        }

        /// <summary>Clicks the mouse at the middle of the screen on the next frame.</summary>
        public static void Click()
        {
            mouseReleased = true;
            mousePosition = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f, 0.0f);
        }

        internal static void Clear()
        {
            released.Clear();
            mouseReleased = false;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return released.Contains(key.ToString());
        }

        public static bool GetButtonUp(string buttonName)
        {
            return released.Contains(buttonName);
        }

        public static bool GetMouseButtonUp(int button)
        {
            // Only the left button (0) can report a release here; Unity also reports buttons 1 and
            // 2.
            return mouseReleased && button == 0;
        }

        /// <summary>The names of the connected controllers; the host connects one when asked to.</summary>
        public static string[] GetJoystickNames()
        {
            return controllers;
        }

        public static string[] controllers = new string[0];
    }

    /// <summary>Keeps its values in PlayerPrefs.json under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        internal static void Reload()
        {
            values = null;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out string v) ? v : "";
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Writes the file on every set here, whereas Unity keeps changes in memory until Save
            // or quit.
            Save();
        }

        public static void Save()
        {
            if (Application.persistentDataPath.Length > 0)
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
            }
        }
    }

    /// <summary>Finds placeholder files by name under Resources/ (Root): any extension serves.
    /// A sheet for LoadAll names its sprites one a line.</summary>
    public static class Resources
    {
        public static string Root = "Resources";

        private static string Find(string path)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            string file = Path.GetFileName(path);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == file || Path.GetFileName(f) == file);
        }

        private static Object Make(Type type, string name)
        {
            if (type == typeof(Object))
            {
                type = typeof(Sprite);
            }
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Find(path) == null ? null : (T)Make(typeof(T), Path.GetFileName(path));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string file = Find(path);
            if (file == null)
            {
                return new T[0];
            }
            string[] names = File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
            if (names.Length == 0)
            {
                names = new[] { Path.GetFileName(path) };
            }
            return names.Select(n => (T)Make(typeof(T), n)).ToArray();
        }

        public static ResourceRequest LoadAsync(string path)
        {
            ResourceRequest r = new ResourceRequest();
            r.asset = Load<Object>(path);
            // Done at once here; Unity loads in the background over several frames.
            r.Finish();
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool allow = true;
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public int priority;
        internal string sceneName;

        public bool allowSceneActivation
        {
            get { return allow; }
            set
            {
                allow = value;
                if (sceneName != null && !isDone)
                {
                    Player.pendingScene = value ? sceneName : null;
                    Player.pendingSceneOperation = value ? this : null;
                }
            }
        }

        internal void Finish()
        {
            progress = 1.0f;
            isDone = true;
        }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public enum ThreadPriority
    {
        Low,
        BelowNormal,
        Normal,
        High
    }

    public static class QualitySettings
    {
        private static int level = 3;
        public static int vSyncCount;
        public static int masterTextureLimit;

        public static string[] names
        {
            get { return new[] { "Minimal", "Safe", "Low", "Mid", "Standard", "High", "Ultra" }; }
        }

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            // applyExpensiveChanges is ignored here.
            level = index;
        }
    }

    /// <summary>
    /// Fixed values here, unlike Unity, which reports the actual device.
    /// </summary>
    public static class SystemInfo
    {
        public static Rendering.GraphicsDeviceType graphicsDeviceType
        {
            get { return Rendering.GraphicsDeviceType.OpenGLCore; }
        }

        public static int systemMemorySize
        {
            get { return 8192; }
        }
    }

    public static class Graphics
    {
        public static Rendering.GraphicsTier activeTier = Rendering.GraphicsTier.Tier3;
    }

    /// <summary>Immediate-mode lines: nothing is drawn.</summary>
    public static class GL
    {
        public const int LINES = 1;
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
    }

    public struct LayerMask
    {
        public int value;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
