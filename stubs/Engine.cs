// Stand-in for Unity: a plain object model, frame loop, coroutines and scenes that let the game's
// scripts run outside the engine. It draws and plays nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661 // == follows Unity (a destroyed object equals null); Equals stays by reference
    public class Object
    {
        internal float destroyAt = float.PositiveInfinity;
        public virtual string name { get; set; }
        /// <summary>
        /// Destroy with t of 0 sets destroyAt to the current time, so the object reads as dead, and
        /// equal to null, at once. Unity keeps it alive until the end of the frame.
        /// </summary>
        internal virtual bool Dead => Time.time >= destroyAt;

        /// <summary>The object counts as destroyed once t game seconds have passed, at once for 0.</summary>
        public static void Destroy(Object obj, float t = 0f) => obj.destroyAt = Math.Min(obj.destroyAt, Time.time + t);
        /// <summary>
        /// Only a GameObject is accepted here; a component throws an InvalidCastException. Unity
        /// accepts a component and keeps its GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (Missing(a) && Missing(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Missing(o);
        static bool Missing(Object o) => ReferenceEquals(o, null) || o.Dead;
    }
#pragma warning restore CS0660, CS0661

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public int layer;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        /// <summary>
        /// Awake, OnEnable and Start of an added script wait for the next Frame call, whereas Unity
        /// runs Awake inside AddComponent.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour script) Engine.pending.Add(script);
            return component;
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeSelf && !o.Dead);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => components.OfType<T>().Where(c => !((Component)(object)c).Dead).ToArray();
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.Dead);
        /// <summary>
        /// Only the flag changes: OnEnable and OnDisable are not sent, unlike in Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string tag) => this.tag == tag;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool Dead => base.Dead || gameObject.Dead;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
    }

    public class MonoBehaviour : Component
    {
        /// <summary>Runs the routine to its first yield at once; the frame loop resumes it.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(new Engine.Routine { owner = this, body = routine });
    }

    /// <summary>Position only: no rotation, and scale is kept but not applied.</summary>
    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame { }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly 0.02 s, so time is the frame count times 0.02; Unity measures
        /// real frame time.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
        public static float time => Engine.frame * deltaTime;
    }

    public static class Debug
    {
        /// <summary>Stand-in only: where the console's lines go.</summary>
        public static Action<string> output = Console.WriteLine;
        internal static HashSet<string> lastFrame = new HashSet<string>(), thisFrame = new HashSet<string>();

        /// <summary>A message that was also logged the frame before is not shown again (the console's collapse).</summary>
        public static void Log(object message)
        {
            if (thisFrame.Add($"{message}") && !lastFrame.Contains($"{message}")) output($"{message}");
        }
    }

    public static class Application
    {
        /// <summary>Stand-in only: set by Quit, read by the host.</summary>
        public static bool quit;

        public static void Quit()
        {
            quit = true;
            Debug.output("Application.Quit");
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    /// <summary>Stand-in only: the frame loop that the host calls once per frame, and the engine's state.</summary>
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float until;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> pending = new List<MonoBehaviour>();
        static List<Routine> routines = new List<Routine>();
        internal static int frame;

        /// <summary>Forgets every object, routine and scene, and sets the clock back to 0.</summary>
        public static void Reset()
        {
            foreach (var o in objects) o.destroyAt = float.NegativeInfinity;
            objects.Clear();
            pending.Clear();
            routines.Clear();
            Physics2D.touching.Clear();
            Debug.lastFrame.Clear();
            Debug.thisFrame.Clear();
            SceneManagement.SceneManager.Reset();
            Application.quit = false;
            frame = 0;
        }

        public static void Frame()
        {
            var starting = pending.ToList();
            pending.Clear();
            foreach (var script in starting)
            {
                Send(script, "Awake");
                Send(script, "OnEnable");
            }
            foreach (var script in starting) Send(script, "Start");
            Broadcast("FixedUpdate");
            Physics2D.Step();
            Broadcast("Update");
            foreach (var routine in routines.ToList())
            {
                if (routine.frame == frame || Time.time < routine.until) continue;
                routines.Remove(routine);
                if (!routine.owner.Dead) Resume(routine);
            }
            Broadcast("LateUpdate");
            foreach (var script in objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(s => s.Dead && !pending.Contains(s)).ToList())
                Call(script, "OnDestroy");
            objects.RemoveAll(o => o.Dead);
            foreach (var o in objects) o.components.RemoveAll(c => c.Dead);
            if (!Application.quit) SceneManagement.SceneManager.LoadRequested();
            (Debug.lastFrame, Debug.thisFrame) = (Debug.thisFrame, Debug.lastFrame);
            Debug.thisFrame.Clear();
            frame++;
        }

        internal static void Resume(Routine routine)
        {
            if (!routine.body.MoveNext()) return;
            routine.frame = frame;
            // Any yield other than WaitForSeconds, WaitForEndOfFrame included, resumes after
            // Update in the next frame. Unity resumes WaitForEndOfFrame at the end of the same
            // frame.
            routine.until = routine.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
            routines.Add(routine);
        }

        internal static IEnumerable<T> All<T>() =>
            objects.Where(o => o.activeSelf && !o.Dead).SelectMany(o => o.components.OfType<T>()).ToList();

        static void Broadcast(string message)
        {
            foreach (var script in All<MonoBehaviour>()) Send(script, message);
        }

        /// <summary>Calls the message on every script of the object, found by name whatever its access.</summary>
        internal static void SendAll(GameObject target, string message, params object[] args)
        {
            foreach (var script in target.components.OfType<MonoBehaviour>().ToList()) Send(script, message, args);
        }

        static void Send(MonoBehaviour script, string message, params object[] args)
        {
            // Only the object's own active flag is checked, so a script on a child of an inactive
            // object still gets messages, unlike in Unity.
            if (!script.Dead && script.gameObject.activeSelf) Call(script, message, args);
        }

        static void Call(MonoBehaviour script, string message, params object[] args)
        {
            script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>Stand-in only: the build list, each scene with the code that builds it.</summary>
        public static List<(string name, Action build)> buildList = new List<(string, Action)>();
        static Scene active;
        static Scene? requested;

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => LoadScene(buildList.FindIndex(s => s.name == sceneName));

        /// <summary>Throws for a scene not in the build list; otherwise loads it at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            // An unknown name, which FindIndex turns into -1, throws here; Unity logs an error
            // instead.
            if (sceneBuildIndex < 0 || sceneBuildIndex >= buildList.Count)
                throw new ArgumentException($"Scene {sceneBuildIndex} is not in the build list.");
            requested = new Scene { buildIndex = sceneBuildIndex, name = buildList[sceneBuildIndex].name };
        }

        internal static void Reset()
        {
            active = default;
            requested = null;
        }

        internal static void LoadRequested()
        {
            if (requested is not Scene scene) return;
            requested = null;
            foreach (var o in Engine.objects.Where(o => !o.kept)) Object.Destroy(o);
            active = scene;
            Debug.output($"Loaded scene {scene.name}");
            buildList[scene.buildIndex].build();
        }
    }
}
