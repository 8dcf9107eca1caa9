// Stand-in for Unity's engine (UnityEngine): the static services the game calls (Time, Debug,
// Application, SystemInfo, Screen, Input, PlayerPrefs, Resources) and the plain assets and engine
// components (TextAsset, Sprite, AudioClip, Font, AudioSource, Animator, Camera, Canvas...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
    public static class Time {
        internal static float time { get; set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; } = 0.02f;
        internal static int frameCount { get; set; }
    }

    /// <summary>Writes to standard error.</summary>
    public static class Debug {
        public static void Log(object message) {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message) {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android }

    /// <summary>version, identifier and persistentDataPath are the start's settings (EngineHost.setup).</summary>
    public static class Application {
        public static string version { get; internal set; } = "1.0";
        public static string identifier { get; internal set; } = "com.example.game";
        public static string persistentDataPath { get; internal set; } = ".";
        public static int targetFrameRate { get; set; } = -1;

        public static RuntimePlatform platform {
            get { return RuntimePlatform.Android; }
        }

        /// <summary>Ends the frame loop after this frame.</summary>
        public static void Quit() {
            Engine.quitRequested = true;
        }

        /// <summary>Prints "open &lt;url&gt;" on the screen output.</summary>
        public static void OpenURL(string url) {
            EngineHost.print("open " + url);
        }
    }

    public static class SystemInfo {
        /// <summary>A GUID kept in the file "device-id" of the data folder.</summary>
        public static string deviceUniqueIdentifier {
            get {
                string path = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(path)) {
                    File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(path).Trim();
            }
        }
    }

    public static class SleepTimeout {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>The phone's screen: a change of its sleep setting is printed.</summary>
    public static class Screen {
        private static int sleep = SleepTimeout.SystemSetting;

        public static int sleepTimeout {
            get { return sleep; }
            set {
                if (sleep != value) {
                    sleep = value;
                    EngineHost.print("sleep timeout: " + (value == SleepTimeout.NeverSleep ? "never" : "as the system sets"));
                }
            }
        }
    }

    public enum KeyCode { Escape }

    public enum FontStyle { Normal, Bold }

    /// <summary>Keys, mouse button and position as the frame loop's commands set them; a press
    /// lasts one frame, a key the frames the command holds it down.</summary>
    public static class Input {
        /// <summary>The keys held down from the next frame on, each with the frames left to hold it.</summary>
        internal static readonly Dictionary<KeyCode, int> nextKeys = new Dictionary<KeyCode, int>();
        internal static bool nextMouse;
        /// <summary>The object the last press was on.</summary>
        internal static GameObject pointerTarget;
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static bool mouse;

        public static Vector3 mousePosition { get; internal set; }

        public static bool anyKey {
            get { return keys.Count > 0 || mouse; }
        }

        /// <summary>True only in the frame the key went down, not in the frames it is held.</summary>
        public static bool GetKeyDown(KeyCode key) {
            return keysDown.Contains(key);
        }

        public static bool GetMouseButton(int button) {
            return mouse && button == 0;
        }

        internal static void beginFrame() {
            foreach (KeyCode key in nextKeys.Keys.ToList()) {
                if (keys.Add(key)) {
                    keysDown.Add(key);
                }
                if (--nextKeys[key] <= 0) {
                    nextKeys.Remove(key);
                }
            }
            mouse = nextMouse;
            nextMouse = false;
        }

        internal static void endFrame() {
            keys.RemoveWhere(key => !nextKeys.ContainsKey(key));
            keysDown.Clear();
            mouse = false;
        }
    }

    /// <summary>Kept in "PlayerPrefs.json" in the data folder, written on every Set.</summary>
    public static class PlayerPrefs {
        private static Dictionary<string, string> values;

        private static string file {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, string> all {
            get {
                if (values == null) {
                    values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        /// <summary>Values are stored with a type letter first (i, f, s): a key read as another
        /// type gives the default.</summary>
        private static void set(string key, char type, string value) {
            all[key] = type + value;
            File.WriteAllText(file, JsonSerializer.Serialize(all));
        }

        private static string get(string key, char type) {
            return all.TryGetValue(key, out string v) && v[0] == type ? v.Substring(1) : null;
        }

        public static void SetString(string key, string value) {
            set(key, 's', value);
        }

        public static void SetInt(string key, int value) {
            set(key, 'i', value.ToString());
        }

        public static void SetFloat(string key, float value) {
            set(key, 'f', value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        }

        public static string GetString(string key, string defaultValue = "") {
            return get(key, 's') ?? defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) {
            string v = get(key, 'i');
            return v == null ? defaultValue : int.Parse(v);
        }

        public static float GetFloat(string key, float defaultValue = 0f) {
            string v = get(key, 'f');
            return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Forgets the values read, so the file is read again (a restart in the same process).</summary>
        internal static void reload() {
            values = null;
        }
    }

    /// <summary>Unity's Resources folder. Text assets come from files under the resources root
    /// (path plus .xml or .txt); "Prefabs/..." gives a prefab filled by its registered builder;
    /// sprites, sounds and fonts are blank placeholders.</summary>
    public static class Resources {
        internal static string root = ".";
        private static readonly Dictionary<(Type, string), Object> loaded = new Dictionary<(Type, string), Object>();
        private static readonly Font defaultFont = new Font { name = "Arial" };

        public static Object Load(string path) {
            return Load<GameObject>(path);
        }

        public static T Load<T>(string path) where T : Object {
            if (!loaded.TryGetValue((typeof(T), path), out Object asset)) {
                string name = path.Substring(path.LastIndexOf('/') + 1);
                if (typeof(T) == typeof(TextAsset)) {
                    string file = new[] { ".xml", ".txt" }.Select(e => Path.Combine(root, path + e)).FirstOrDefault(File.Exists);
                    if (file == null) {
                        return null;
                    }
                    asset = new TextAsset { name = name, text = File.ReadAllText(file) };
                } else if (typeof(T) == typeof(GameObject)) {
                    GameObject prefab = new GameObject(path) { isAsset = true, ownScene = null };
                    Engine.objects.Remove(prefab);
                    prefab.name = name;
                    prefab.prefabPath = path;
                    asset = prefab;
                } else {
                    asset = (Object)Activator.CreateInstance(typeof(T), true);
                    asset.name = name;
                }
                loaded[(typeof(T), path)] = asset;
            }
            return (T)asset;
        }

        /// <summary>The loaded assets of that type; for fonts there is always one.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object {
            return loaded.Values.Prepend(defaultFont).OfType<T>().ToArray();
        }
    }

    public class TextAsset : Object {
        public string text { get; internal set; }
    }

    public class Sprite : Object {
    }

    public class AudioClip : Object {
    }

    public class Font : Object {
    }

    public class AudioSource : Behaviour {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }

        /// <summary>The phone's speaker: the clip played is printed.</summary>
        public void Play() {
            EngineHost.print("sound " + name + ": " + (clip == null ? "" : clip.name));
        }

        public void Stop() {
        }
    }

    /// <summary>Holds the animation parameters the code reads back; no animation plays.</summary>
    public class Animator : Behaviour {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public bool GetBool(string name) {
            return bools.TryGetValue(name, out bool value) && value;
        }

        public void SetBool(string name, bool value) {
            bools[name] = value;
        }

        /// <summary>The parameters set true (what look shows).</summary>
        internal IEnumerable<string> trueBools {
            get { return bools.Where(b => b.Value).Select(b => b.Key); }
        }
    }

    public class Camera : Behaviour {
        public int cullingMask { get; set; } = -1;

        /// <summary>The active camera named "Main Camera", if any.</summary>
        public static Camera main {
            get {
                GameObject go = Engine.objects.LastOrDefault(o => o.name == "Main Camera" && o.activeInHierarchy);
                return go?.GetComponent<Camera>();
            }
        }
    }

    public class Canvas : Behaviour {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour {
        public bool interactable { get; set; } = true;
    }

    public static class LayerMask {
        public static int NameToLayer(string layerName) {
            return layerName == "MessageLayer" ? 8 : 0;
        }
    }

    public static class RectTransformUtility {
        /// <summary>No geometry here: the point is inside when the last press was on the rect's
        /// object or one inside it.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 point, Camera camera) {
            for (Transform t = Input.pointerTarget?.transform; t != null; t = t.parent) {
                if (t == rect) {
                    return true;
                }
            }
            return false;
        }
    }
}
