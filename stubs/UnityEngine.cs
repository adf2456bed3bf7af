// Stand-in for the Unity engine (UnityEngine), which does not run here: only the members that the
// scripts, the example and the tests call. A scene holds every GameObject made; Engine.Run, which
// Unity has no need of, runs its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The scene and its loop: a frame is 0.02 s of unscaled time; each frame every active behaviour
    /// gets Start (once), FixedUpdate and Update, then due coroutines and Invokes run.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static double time, unscaledTime;
        internal static int frame;

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
            {
                frame++;
                unscaledTime += FrameTime;
                Time.deltaTime = FrameTime * Time.timeScale;
                time += Time.deltaTime;

                MonoBehaviour[] behaviours = scene.SelectMany(go => go.components).OfType<MonoBehaviour>().ToArray();
                foreach (MonoBehaviour b in behaviours.Where(b => b.gameObject.activeSelf && !b.started))
                {
                    b.started = true;
                    b.Message("Start");
                }
                foreach (string message in new[] { "FixedUpdate", "Update" })
                {
                    foreach (MonoBehaviour b in behaviours.Where(b => b.gameObject.activeSelf))
                        b.Message(message);
                }
                foreach (Coroutine c in coroutines.ToArray())
                {
                    if (c.owner.gameObject.activeSelf && c.ready() && !c.Step())
                        coroutines.Remove(c);
                }
            }
        }

        /// <summary>Empties the scene and sets the clock back to zero, for a new scene.</summary>
        public static void Reset()
        {
            scene.Clear();
            coroutines.Clear();
            time = unscaledTime = 0;
            frame = 0;
            Time.deltaTime = 0;
            Time.timeScale = 1;
        }
    }

    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>The first component of type T on an active GameObject, or null.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.scene.Where(go => go.activeSelf).SelectMany(go => go.components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public void SetActive(bool value)
        {
            if (value == activeSelf)
                return;
            activeSelf = value;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
            {
                if (value)
                    b.Activate();
                else
                    b.Message("OnDisable");
            }
            // As in Unity, deactivating a GameObject stops its behaviours' coroutines.
            if (!value)
                Engine.coroutines.RemoveAll(c => c.owner.gameObject == this);
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            if (activeSelf && component is MonoBehaviour b)
                b.Activate();
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// A message that no script answers does nothing here, while Unity's SendMessage by default
        /// logs an error when it finds no receiver.
        /// </summary>
        public void SendMessage(string methodName)
        {
            if (!activeSelf)
                return;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
                b.Message(methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        private bool awoken;
        internal bool started;

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Message("Awake");
            }
            Message("OnEnable");
        }

        /// <summary>Calls the parameterless method of that name, whatever its access, if the script has one.</summary>
        internal object Message(string methodName)
        {
            for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                    return method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            return null;
        }

        /// <summary>Runs the routine to its first yield at once; the loop runs the rest.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            if (coroutine.Step())
                Engine.coroutines.Add(coroutine);
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Message(methodName));
        }

        public void Invoke(string methodName, float time)
        {
            StartCoroutine(InvokeAfter(methodName, time));
        }

        private IEnumerator InvokeAfter(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Message(methodName);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Func<bool> ready;

        /// <summary>Runs to the next yield and sets when to go on; false once the routine ends.</summary>
        internal bool Step()
        {
            if (!routine.MoveNext())
                return false;
            if (routine.Current is WaitForSeconds seconds)
            {
                double until = Engine.time + seconds.seconds;
                ready = () => Engine.time >= until - 1e-6;
            }
            else if (routine.Current is WaitForSecondsRealtime realtime)
            {
                double until = Engine.unscaledTime + realtime.seconds;
                ready = () => Engine.unscaledTime >= until - 1e-6;
            }
            else
            {
                // Any other yield, including a nested IEnumerator or Coroutine, waits just one
                // frame here, whereas Unity waits for a yielded coroutine to finish.
                int next = Engine.frame + 1;
                ready = () => Engine.frame >= next;
            }
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame
    {
    }

    public class Transform : Component
    {
        public Vector3 localEulerAngles { get; private set; }

        public void Rotate(Vector3 axis, float angle)
        {
            // Angles add up here without wrapping, so 370 stays 370, where Unity's
            // localEulerAngles would read 10.
            localEulerAngles += axis * angle;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public class Light : Behaviour
    {
        public float intensity;
    }

    /// <summary>Plays by writing a line that names the source and the clip.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log(name + " plays " + clip.name);
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log(name + " plays " + clip.name);
        }
    }

    public class AudioClip : Object
    {
    }

    public class AnimationClip : Object
    {
    }

    public class Sprite : Object
    {
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        private readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>Linear between keys, clamped to the first and last key outside them.</summary>
        public float Evaluate(float time)
        {
            // Interpolates linearly between keys. Unity instead evaluates keys smoothly through
            // their tangents, so between keys its values can differ from these.
            if (time <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
            }
            return keys[keys.Length - 1].value;
        }
    }

    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>From min up to, not including, max.</summary>
        public static int Range(int min, int max) => random.Next(min, max);

        /// <summary>
        /// NextDouble never reaches 1, while Unity's Random.value can return 1.
        /// </summary>
        public static float value => (float)random.NextDouble();
    }

    public static class Mathf
    {
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Held in memory, read on first use from PlayerPrefs.txt in the working directory, written there by Save.</summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, int> prefs;

        private static Dictionary<string, int> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = new Dictionary<string, int>();
                    if (File.Exists(FileName))
                    {
                        foreach (string[] pair in File.ReadAllLines(FileName).Select(line => line.Split('=')))
                            prefs[pair[0]] = int.Parse(pair[1]);
                    }
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value) => Prefs[key] = value;

        public static void Save() => File.WriteAllLines(FileName, Prefs.Select(pair => pair.Key + "=" + pair.Value));

        public static void DeleteAll() => Prefs.Clear();
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}
