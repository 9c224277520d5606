// Stand-in for the Unity engine, not the engine: objects, scripts and their life cycle, coroutines,
// time, input, the console, saved preferences and scenes, run one frame at a time by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object equals null, as in the engine.
        public static bool operator ==(Object a, Object b) =>
            (!(a is null) && !a.destroyed) || (!(b is null) && !b.destroyed) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override string ToString() => $"{name} ({GetType().FullName})";

        /// <summary>
        /// Kills the object at once, whereas Unity destroys it after the current Update loop; here
        /// the object equals null straight after the call.
        /// </summary>
        public static void Destroy(Object obj) => obj.Kill();
        public static void Destroy(Object obj, float t) => Engine.destroyAt.Add((Time.time + t, obj));

        /// <summary>
        /// Only a GameObject can be passed here, and a component fails the cast; Unity accepts a
        /// component and keeps its GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).persistent = true;

        /// <summary>
        /// Copies only the object's own components, shallowly, with no children and ignoring the
        /// rotation; Unity clones the whole hierarchy and points the references inside it at the
        /// copies.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.position = position;
            foreach (Component part in original.components.Where(c => !(c is Transform)))
                copy.Attach(part.Copy());
            return copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Component =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        internal virtual void Kill() => destroyed = true;
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent;

        public string tag = "Untagged";
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            all.Add(this);
            transform = AddComponent<Transform>();
            foreach (Type type in components)
                AddComponent(type);
        }

        /// <summary>
        /// No OnEnable or OnDisable is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string tag) => this.tag == tag;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type));

        public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        public static GameObject FindGameObjectWithTag(string tag) => all.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        internal Component Attach(Component part)
        {
            part.gameObject = this;
            components.Add(part);
            // Awake is called even on an inactive object, while Unity waits until the object first
            // becomes active.
            if (part is MonoBehaviour script)
            {
                script.started = false;
                // A scene being built wakes its scripts once it is whole, so their fields are set.
                if (Engine.building) Engine.toWake.Add(script);
                else Engine.Call(script, "Awake");
            }
            return part;
        }

        internal override void Kill()
        {
            if (destroyed) return;
            destroyed = true;
            all.Remove(this);
            components.ForEach(c => c.destroyed = true);
            foreach (GameObject child in all.Where(g => ReferenceEquals(g.transform.parent, transform)).ToList())
                child.Kill();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        Vector3 local;

        /// <summary>
        /// A plain field: assigning it keeps the local offset, so the object moves with its new
        /// parent, while Unity's parent setter keeps the world position.
        /// </summary>
        public Transform parent;

        public Vector3 position
        {
            // Applies the parent's offset only, whereas Unity's Transform also applies the
            // parent's rotation and scale.
            get => parent == null ? local : parent.position + local;
            set => local = parent == null ? value : value - parent.position;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            Engine.Resume(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => Engine.coroutines.Remove(routine);

        public void Invoke(string methodName, float time) => Engine.invokeAt.Add((Time.time + time, this, methodName));
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float until;
        internal bool realtime;
        internal int frame;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) => this.seconds = seconds;
    }

    /// <summary>The host's side: opens a scene afresh and runs frames.</summary>
    public static class Engine
    {
        internal static bool building;
        internal static readonly List<MonoBehaviour> toWake = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(float at, MonoBehaviour owner, string method)> invokeAt = new List<(float, MonoBehaviour, string)>();
        internal static readonly List<(float at, Object target)> destroyAt = new List<(float, Object)>();
        static int frame;

        /// <summary>Starts the game on this scene, as opening it in the editor and pressing play would.</summary>
        public static void Open(string scene)
        {
            Time.timeScale = 1;
            coroutines.Clear();
            invokeAt.Clear();
            destroyAt.Clear();
            Physics2D.contacts.Clear();
            SceneManagement.SceneManager.Load(scene, true);
        }

        /// <summary>One frame: 0.02 s of unscaled time. The player's use of the UI, if any, comes after the
        /// scripts' Start, as the event system handles it.</summary>
        public static void RunFrame(Action uiInput = null)
        {
            frame++;
            Time.deltaTime = 0.02f * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += 0.02f;

            foreach (MonoBehaviour script in Scripts().Where(s => !s.started))
            {
                script.started = true;
                Call(script, "Start");
            }
            uiInput?.Invoke();
            // FixedUpdate runs once per frame at any positive timeScale, while Unity runs it as
            // often as fixedDeltaTime fits into the scaled time, so at timeScale 0.5 Unity would
            // run it every other frame.
            if (Time.timeScale > 0)
            {
                Tick("FixedUpdate");
                Physics2D.Step();
            }
            Tick("Update");
            foreach (var due in invokeAt.Where(i => i.at <= Time.time).ToList())
            {
                invokeAt.Remove(due);
                if (due.owner != null) Call(due.owner, due.method);
            }
            foreach (Coroutine c in coroutines.ToList())
                if (coroutines.Contains(c) && c.frame < frame && (c.realtime ? Time.unscaledTime : Time.time) >= c.until) Resume(c);
            Tick("LateUpdate");
            foreach (var due in destroyAt.Where(d => d.at <= Time.time).ToList())
            {
                destroyAt.Remove(due);
                due.target.Kill();
            }
            Input.down.Clear();
            Input.mouseDown = false;
            SceneManagement.SceneManager.LoadPending();
        }

        static List<MonoBehaviour> Scripts() =>
            GameObject.all.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(Runs).ToList();

        static bool Runs(MonoBehaviour script) => !script.destroyed && script.enabled && script.gameObject.activeInHierarchy;

        static void Tick(string method)
        {
            foreach (MonoBehaviour script in Scripts())
                if (script.started && Runs(script)) Call(script, method);
        }

        // Calls a script's message by its name; an exception is logged and the game goes on, as in the engine.
        internal static void Call(MonoBehaviour script, string method, params object[] args)
        {
            try
            {
                script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static void Resume(Coroutine c)
        {
            c.frame = frame;
            if (c.owner.destroyed || !c.routine.MoveNext())
            {
                coroutines.Remove(c);
                return;
            }
            c.realtime = c.routine.Current is WaitForSecondsRealtime;
            c.until = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds
                : c.routine.Current is WaitForSecondsRealtime real ? Time.unscaledTime + real.seconds : 0;
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get; internal set; }
        internal static float time, unscaledTime;
    }

    public enum KeyCode { A, D, E, F, Q, S, W, Escape, UpArrow, DownArrow, LeftArrow, RightArrow }

    /// <summary>The host holds keys in held, adds a key that goes down to down, and sets mouseDown for a click.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool mouseDown;

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        /// <summary>
        /// Any name other than Horizontal reads as the vertical axis, while Unity throws for an
        /// axis that isn't set up.
        /// </summary>
        public static float GetAxisRaw(string axisName) => axisName == "Horizontal"
            ? Held(KeyCode.D, KeyCode.RightArrow) - Held(KeyCode.A, KeyCode.LeftArrow)
            : Held(KeyCode.W, KeyCode.UpArrow) - Held(KeyCode.S, KeyCode.DownArrow);

        static float Held(KeyCode key, KeyCode arrow) => held.Contains(key) || held.Contains(arrow) ? 1 : 0;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine(message);
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class SerializeField : Attribute { }

    /// <summary>Kept as key=value lines in a file; path points it elsewhere.</summary>
    public static class PlayerPrefs
    {
        static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-stand-in", "PlayerPrefs.txt");
        /// <summary>
        /// Holds floats only, whereas Unity's PlayerPrefs also keeps ints and strings.
        /// </summary>
        static Dictionary<string, float> values;

        public static string path { get => file; set { file = value; values = null; } }

        static Dictionary<string, float> Values => values ??= !File.Exists(file) ? new Dictionary<string, float>()
            : File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => float.Parse(p[1], CultureInfo.InvariantCulture));

        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out float v) ? v : defaultValue;
        public static void SetFloat(string key, float value) => Values[key] = value;

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllLines(file, Values.Select(p => p.Key + "=" + p.Value.ToString("R", CultureInfo.InvariantCulture)));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    /// <summary>No scene files: the host adds, for each scene name, the code that builds its objects.</summary>
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string active = "", pending;

        public static void AddScene(string name, Action build) => scenes[name] = build;
        public static Scene GetActiveScene() => new Scene { name = active };

        // The objects are replaced at the end of the frame.
        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void LoadPending()
        {
            if (pending == null) return;
            string scene = pending;
            pending = null;
            Load(scene, false);
        }

        internal static void Load(string scene, bool everything)
        {
            if (!scenes.TryGetValue(scene, out Action build))
            {
                Debug.LogError($"Scene '{scene}' couldn't be loaded: no such scene");
                return;
            }
            foreach (GameObject g in GameObject.all.Where(g => everything || !g.persistent).ToList())
                g.Kill();
            active = scene;
            Engine.building = true;
            build();
            Engine.building = false;
            foreach (MonoBehaviour script in Engine.toWake.ToList())
                if (!script.destroyed) Engine.Call(script, "Awake");
            Engine.toWake.Clear();
        }
    }
}
