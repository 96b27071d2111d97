// Stand-in for Unity's assets and their runtime: Resources, TextAsset, Sprite, AudioClip, Animator and its controller, PlayerPrefs (engine not available outside Unity).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;

        public string text { get; internal set; }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AnimationClip : Object
    {
        public AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController(params AnimationClip[] clips) => animationClips = clips;

        public AnimationClip[] animationClips { get; }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public class Animator : Behaviour
    {
        [SerializeField]
        RuntimeAnimatorController m_Controller;
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        float m_Time;
        bool m_Playback;

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }
        public float speed { get; set; } = 1f;
        public string CurrentState { get; private set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (!float.IsNegativeInfinity(normalizedTime) || stateName != CurrentState)
            {
                m_Time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            }
            CurrentState = stateName;
        }

        /// <summary>
        /// A state's length comes from the controller clip whose name equals the state name; with
        /// no such clip the state never advances and reads as finished. Unity does not match states
        /// to clips by name.
        /// </summary>
        float Length => m_Controller?.animationClips?.FirstOrDefault(c => c != null && c.name == CurrentState)?.length ?? 0f;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { normalizedTime = Length > 0 ? m_Time : Math.Max(m_Time, 1f) };

        // Comes alive in its default state, the first clip of its controller.
        void OnEnable()
        {
            // Takes the first clip's name as the default state, where a Unity controller names its
            // own default state.
            if (CurrentState == null && m_Controller?.animationClips?.Length > 0)
            {
                CurrentState = m_Controller.animationClips[0].name;
            }
        }

        void Update()
        {
            float len = Length;
            if (!m_Playback && CurrentState != null && len > 0)
            {
                m_Time += speed * Time.deltaTime / len;
            }
        }

        public void StartPlayback() => m_Playback = true;
        public void StopPlayback() => m_Playback = false;
        /// <summary>
        /// Parameters are only stored; no transition reads them, so states change only through
        /// Play, unlike a Unity controller.
        /// </summary>
        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            // Sprites and audio clips are empty objects made once per type and path, so a load
            // here never gives null, unlike Unity, which gives null when no asset is at the path.
            if (typeof(T) == typeof(Sprite) || typeof(T) == typeof(AudioClip))
            {
                string key = typeof(T).Name + ":" + path;
                if (!cache.TryGetValue(key, out Object o))
                {
                    cache[key] = o = (Object)Activator.CreateInstance(typeof(T));
                    o.name = path;
                }
                return (T)o;
            }
            if (typeof(T) == typeof(TextAsset))
            {
                return (T)(Object)Text(path);
            }
            return Load(path) as T;
        }

        public static Object Load(string path) => (Object)Host.Prefab(path) ?? Text(path);

        /// <summary>
        /// Text is read once from a file on disk under Host.ResourcesPath, with any extension
        /// except .meta, and then cached.
        /// </summary>
        static TextAsset Text(string path)
        {
            string key = "TextAsset:" + path;
            if (cache.TryGetValue(key, out Object o))
            {
                return (TextAsset)o;
            }
            string dir = Host.ResourcesPath;
            string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length - 1 && dir != null; i++)
            {
                dir = Directory.Exists(dir) ? Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) : null;
            }
            if (dir == null || parts.Length == 0 || !Directory.Exists(dir))
            {
                return null;
            }
            string file = Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta") && string.Equals(Path.GetFileNameWithoutExtension(f), parts[^1], StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            if (file == null)
            {
                return null;
            }
            var t = new TextAsset(File.ReadAllText(file)) { name = parts[^1] };
            cache[key] = t;
            return t;
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> data = new Dictionary<string, object>();
        static string filePath;

        /// <summary>
        /// Setting the path drops every unsaved value and reloads from the file's tab-separated
        /// lines.
        /// </summary>
        public static string FilePath
        {
            get => filePath;
            set
            {
                filePath = value;
                data.Clear();
                if (value != null && File.Exists(value))
                {
                    foreach (string line in File.ReadAllLines(value))
                    {
                        string[] f = line.Split('\t');
                        if (f.Length == 3)
                        {
                            string k = Unescape(f[0]), v = Unescape(f[2]);
                            data[k] = f[1] == "int" ? int.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                        }
                    }
                }
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => data.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => data.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => data[key] = value;
        public static void SetString(string key, string value) => data[key] = value ?? "";

        /// <summary>
        /// Values reach disk only here; Unity also writes the preferences when the application
        /// quits.
        /// </summary>
        public static void Save()
        {
            if (filePath == null)
            {
                return;
            }
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in data)
            {
                string type = kv.Value is int ? "int" : "string";
                string v = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(v)).Append('\n');
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(filePath, sb.ToString());
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }
    }
}
