// Stand-in for the Unity engine (a plain replacement, not Unity): only the members the game's
// scripts call, and EngineHost, the player's part that starts the game and runs its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            return Gone(a) ? Gone(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        static bool Gone(Object obj)
        {
            return obj is null || obj.destroyed;
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Marks the object destroyed at once, so it compares equal to null straight away; Unity
        /// puts the destruction off until the current Update loop ends.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                foreach (Component component in gameObject.components)
                {
                    component.destroyed = true;
                }
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }

        // The player here loads no other scene, so nothing is ever unloaded.
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            EngineHost.Add(component);
            return component;
        }

        /// <summary>
        /// Unlike Unity, no OnEnable or OnDisable is called here; deactivating drops the object's
        /// coroutines, as Unity stops them.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (!value)
            {
                foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>())
                {
                    behaviour.routines.Clear();
                }
            }
        }
    }

    public class Component : Object
    {
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Routine> routines = new List<Routine>();

        // Runs the routine up to its first yield at once, as Unity does.
        public void StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeSelf)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + gameObject.name + "' is inactive!");
                return;
            }
            Routine started = new Routine { body = routine };
            routines.Add(started);
            EngineHost.Step(this, started);
        }
    }

    class Routine
    {
        public IEnumerator body;
        public int frame;
        public double resumeAt;
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    // Missing art: a sprite that has only a name.
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    // Missing sound: a silent clip that has a name and a length.
    public class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom,
    }

    public class AudioSource : Behaviour
    {
        float played;

        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public AudioRolloffMode rolloffMode;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            played = 0;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        void Update()
        {
            played += Time.deltaTime;
            if (!loop && isPlaying && played >= clip.length)
            {
                isPlaying = false;
            }
        }
    }

    // Plays no animation: there is no renderer here.
    public class Animator : Behaviour
    {
        public void SetTrigger(string name)
        {
        }
    }

    // Kept in PlayerPrefs.json in the data folder, as Unity keeps them per user on disk.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs = new Dictionary<string, object>();

        static string FilePath => Path.Combine(EngineHost.dataFolder, "PlayerPrefs.json");

        internal static void Load()
        {
            prefs = new Dictionary<string, object>();
            if (!File.Exists(FilePath))
            {
                return;
            }
            foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
            {
                prefs[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number ? pair.Value.GetInt32() : pair.Value.GetString();
            }
        }

        public static bool HasKey(string key)
        {
            return prefs.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return prefs.TryGetValue(key, out object value) && value is int number ? number : 0;
        }

        public static string GetString(string key)
        {
            return prefs.TryGetValue(key, out object value) && value is string text ? text : string.Empty;
        }

        public static void SetInt(string key, int value)
        {
            prefs[key] = value;
        }

        public static void SetString(string key, string value)
        {
            prefs[key] = value;
        }

        /// <summary>
        /// Writes only when Save is called; Unity also writes the prefs when the application quits,
        /// which this player never does.
        /// </summary>
        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // The upper bound is excluded.
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Mathf
    {
        public static float Pow(float f, float p)
        {
            return (float)Math.Pow(f, p);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public enum SystemLanguage
    {
        ChineseSimplified,
        English,
        Japanese,
        ChineseTraditional,
        Unknown,
    }

    public static class Application
    {
        // Taken from the process's UI culture.
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                if (culture.Name == "zh-TW" || culture.Name.StartsWith("zh-Hant"))
                {
                    return SystemLanguage.ChineseTraditional;
                }
                // Languages other than these give Unknown here; Unity reports many more, such as
                // French.
                switch (culture.TwoLetterISOLanguageName)
                {
                    case "zh": return SystemLanguage.ChineseSimplified;
                    case "ja": return SystemLanguage.Japanese;
                    case "en": return SystemLanguage.English;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        // There is no browser here: the address is printed.
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL " + url);
        }
    }

    public static class SystemInfo
    {
        // Stable on one machine: a hash of its machine id.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string machine = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(machine)));
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }

        internal static double time;

        internal static int frameCount;

        internal static void Advance(float seconds)
        {
            // Unity caps deltaTime at Time.maximumDeltaTime, a third of a second by default; here
            // a frame takes the whole gap it is given, however long.
            deltaTime = seconds;
            time += seconds;
            frameCount++;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    /// <summary>
    /// The player's part: starts the game afresh on a data folder (PlayerPrefs and the Kii store
    /// live there) and runs its frames.
    /// </summary>
    public static class EngineHost
    {
        static readonly List<Component> components = new List<Component>();
        static List<Action> answers = new List<Action>();

        internal static string dataFolder;

        /// <summary>
        /// A new launch: every object of the last one is gone and the outside services start
        /// anew; only the data folder is kept.
        /// </summary>
        public static void StartAfresh(string folder)
        {
            foreach (Component component in components)
            {
                Object.Destroy(component.gameObject);
            }
            components.Clear();
            answers.Clear();
            Time.time = 0;
            Time.frameCount = 0;
            dataFolder = folder;
            Directory.CreateDirectory(folder);
            PlayerPrefs.Load();
            KiiCorp.Cloud.Storage.KiiUser.CurrentUser = null;
            Advertisements.Advertisement.gameId = null;
        }

        /// <summary>
        /// One frame: Start for behaviours not yet started, Update, the services' answers, then the
        /// coroutines due.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            Time.Advance(seconds);
            foreach (Component component in Running())
            {
                if (!component.started)
                {
                    component.started = true;
                    Call(component, "Start");
                }
            }
            foreach (Component component in Running())
            {
                Call(component, "Update");
            }
            List<Action> due = answers;
            answers = new List<Action>();
            foreach (Action answer in due)
            {
                try
                {
                    answer();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
            foreach (MonoBehaviour behaviour in Running().OfType<MonoBehaviour>())
            {
                foreach (Routine routine in behaviour.routines.ToArray())
                {
                    if (behaviour.routines.Contains(routine) && routine.frame < Time.frameCount && Time.time >= routine.resumeAt)
                    {
                        Step(behaviour, routine);
                    }
                }
            }
        }

        // An outside service's answer, handed to the game on the next frame.
        internal static void Later(Action answer)
        {
            answers.Add(answer);
        }

        internal static void Add(Component component)
        {
            components.Add(component);
            // Awake runs at once only for an active object; a component added while its object is
            // inactive never gets Awake here, whereas Unity runs it when the object is first
            // activated.
            Call(component, "Awake");
        }

        internal static void Step(MonoBehaviour behaviour, Routine routine)
        {
            try
            {
                if (!routine.body.MoveNext())
                {
                    behaviour.routines.Remove(routine);
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                behaviour.routines.Remove(routine);
                return;
            }
            routine.frame = Time.frameCount;
            // Any yield other than WaitForSeconds, a nested IEnumerator included, resumes on the
            // next frame; Unity would wait for a nested coroutine to finish.
            routine.resumeAt = routine.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : Time.time;
        }

        // Active, enabled and not destroyed, in the order they were added.
        static List<Component> Running()
        {
            components.RemoveAll(c => c.destroyed);
            return components.Where(c => !c.destroyed && c.gameObject.activeSelf && (!(c is Behaviour b) || b.enabled)).ToList();
        }

        // An exception is logged and the frame goes on, as in Unity.
        static void Call(Component component, string method)
        {
            if (component.destroyed || !component.gameObject.activeSelf)
            {
                return;
            }
            MethodInfo found = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                found?.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}
