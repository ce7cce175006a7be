// Stand-in for the Unity engine, not the engine: the members the game's scripts call, prefabs read
// from plain text files, and a frame loop (Engine) that a host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public static readonly Vector3 zero = new Vector3(0, 0, 0);
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public class Object
    {
        public string name;
        bool destroyed;

        // a destroyed object compares equal to null, as in Unity
        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return Dead(a) ? Dead(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        internal virtual void Kill() { destroyed = true; }
        public static void Destroy(Object obj) { Engine.doomed.Add(obj); }
        public static void DestroyImmediate(Object obj) { obj.Kill(); }
        /// <summary>
        /// Unlike Unity, which finds any loaded object of the type, this searches only
        /// MonoBehaviours, so a Transform or other plain component is never found.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object { return Engine.behaviours.OfType<T>().FirstOrDefault(o => o != null); }

        // builds a live copy of a prefab: the root component named on the recipe's first line, and a
        // child object for each further line "field Class", set into the root component's field
        public static Object Instantiate(Object original)
        {
            var prefab = (GameObject)original;
            var copy = new GameObject(prefab.name + "(Clone)");
            var root = copy.AddComponent(Engine.FindType(prefab.recipe[0]));
            foreach (var line in prefab.recipe.Skip(1))
            {
                var part = line.Split(' ');
                var child = new GameObject(part[0]);
                child.transform.parent = copy.transform;
                root.GetType().GetField(part[0]).SetValue(root, child.AddComponent(Engine.FindType(part[1])));
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        public readonly Transform transform = new Transform();
        internal string[] recipe;
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform.gameObject = this;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                // Unity runs Awake inside AddComponent; here Awake and Start both wait for the
                // next Engine.Step, so whatever a new component's Awake sets is not ready until
                // then.
                Engine.added.Add(behaviour);
                Engine.behaviours.Add(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        internal void Remove(Component component) { components.Remove(component); }

        internal override void Kill()
        {
            base.Kill();
            foreach (var component in components.ToList()) component.Kill();
            foreach (var child in transform.children.ToList()) child.gameObject.Kill();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }

        internal override void Kill()
        {
            base.Kill();
            gameObject.Remove(this);
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
            }
        }
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(this, routine); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // counts unscaled time; a subclass here only to share the frame loop's wait
    public class WaitForSecondsRealtime : WaitForSeconds { public WaitForSecondsRealtime(float seconds) : base(seconds) { } }

    public static class Resources
    {
        // reads Resources/NAME.prefab beside the program; the loaded prefab is not in the scene
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".prefab");
            return File.Exists(file) ? new GameObject(path) { recipe = File.ReadAllLines(file) } : null;
        }
    }

    public static class Time { public static float timeScale = 1; }

    public enum ScreenOrientation { Portrait, LandscapeLeft }

    /// <summary>
    /// Plain writable fields here, where Unity's width, height and dpi are read-only and come from
    /// the device.
    /// </summary>
    public static class Screen
    {
        public static int width = 1024, height = 768;
        public static float dpi = 132;
        public static ScreenOrientation orientation;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier = "", graphicsDeviceVersion = "", operatingSystem = "";
    }

    public enum RuntimePlatform { LinuxPlayer, OSXEditor, OSXPlayer, IPhonePlayer, Android }

    public static class Application
    {
        public static RuntimePlatform platform;
        /// <summary>
        /// Unity hands the URL to the system to open; this only prints it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory for this run only, where Unity's PlayerPrefs persist between runs.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue) { return ints.TryGetValue(key, out var value) ? value : defaultValue; }
        public static void SetInt(string key, int value) { ints[key] = value; }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value)); }
    }

    // posts the form when it is made; error is null when that worked
    public class WWW
    {
        public readonly string error, text;

        /// <summary>
        /// Unity's WWW returns at once and finishes later, to be waited on; this blocks until the
        /// response or the error has arrived.
        /// </summary>
        public WWW(string url, WWWForm form)
        {
            try
            {
                var response = new HttpClient().PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
                text = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }
    }

    // the frame loop, the host's part
    public static class Engine
    {
        class Routine { public MonoBehaviour owner; public IEnumerator body; public double until; public bool real; }

        internal static readonly List<MonoBehaviour> added = new List<MonoBehaviour>(), behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> doomed = new List<Object>();
        static readonly List<Routine> routines = new List<Routine>();
        static double scaledTime, realTime;

        internal static Type FindType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).First(t => t != null);
        }

        static object Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return method == null ? null : method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        // runs the routine to its first yield, as Unity does
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            if (Resume(routine)) routines.Add(routine);
        }

        // the clock the routine waits on
        static double Now(Routine routine) { return routine.real ? realTime : scaledTime; }

        static bool Resume(Routine routine)
        {
            if (!routine.body.MoveNext()) return false;
            var wait = routine.body.Current as WaitForSeconds;
            routine.real = wait is WaitForSecondsRealtime;
            routine.until = Now(routine) + (wait == null ? 0 : wait.seconds);
            return true;
        }

        // one frame of 1/60 s: Awake and Start of what was added, the coroutines from earlier frames that are due, then the frame's Destroy calls
        public static void Step()
        {
            scaledTime += Time.timeScale / 60.0;
            realTime += 1 / 60.0;
            var due = routines.ToList();
            var fresh = added.ToList();
            added.Clear();
            foreach (var behaviour in fresh) if (behaviour != null) Send(behaviour, "Awake");
            foreach (var behaviour in fresh) if (behaviour != null) Send(behaviour, "Start");
            behaviours.RemoveAll(b => b == null);
            foreach (var routine in due)
            {
                if (routine.owner == null || (routine.until <= Now(routine) && !Resume(routine))) routines.Remove(routine);
            }
            var dying = doomed.ToList();
            doomed.Clear();
            foreach (var obj in dying) obj.Kill();
        }

        public static void Run(float seconds)
        {
            for (int frame = 0; frame < seconds * 60; frame++) Step();
        }

        public static void Focus(bool focus)
        {
            foreach (var behaviour in behaviours.ToList())
            {
                if (behaviour != null && Send(behaviour, "OnApplicationFocus", focus) is IEnumerator routine) StartCoroutine(behaviour, routine);
            }
        }
    }
}
