// Stand-in for the Unity engine: no engine can be had here, so this holds only the members that
// src/ calls, plus the engine's own part (Engine): it calls the scripts' Awake, OnEnable, Start,
// Update, LateUpdate and OnDisable, runs frames of 1/30 s, and builds the scenes that the host
// registers by build index.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public static class Mathf
    {
        public const float Rad2Deg = (float)(180.0 / Math.PI);

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        /// <summary>
        /// Unity's float Range can return max; this one cannot, because NextDouble is always below
        /// 1.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class Time
    {
        /// <summary>
        /// Time advances a fixed 1/30 s per frame, unlike Unity's measured time.
        /// </summary>
        public static float time { get { return Engine.frameCount / 30f; } }
    }

    public class MissingComponentException : Exception
    {
        public MissingComponentException(string message) : base(message) { }
    }

    public class MissingReferenceException : Exception { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    public class Transform : Component
    {
        private Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
        public Vector3 localEulerAngles { get; set; }

        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (_parent != null) { _parent.children.Remove(this); }
                _parent = value;
                if (_parent != null) { _parent.children.Add(this); }
            }
        }

        // World position: the local offsets of this transform and its parents added up.
        public Vector3 position
        {
            get
            {
                // Unlike Unity, this ignores the parents' rotation and scale and only adds their
                // offsets.
                if (parent == null) { return localPosition; }
                Vector3 p = parent.position;
                return new Vector3(p.x + localPosition.x, p.y + localPosition.y, p.z + localPosition.z);
            }
            set
            {
                Vector3 p = parent == null ? new Vector3() : parent.position;
                localPosition = new Vector3(value.x - p.x, value.y - p.y, value.z - p.z);
            }
        }

        /// <summary>
        /// Unity's Transform.Find also takes paths such as "a/b"; this one matches only a direct
        /// child's exact name.
        /// </summary>
        public Transform Find(string name) { return children.Find(c => c.gameObject.name == name); }
    }

    public class GameObject
    {
        public string name;
        internal List<Component> components = new List<Component>();

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            // Awake is called even on an inactive object; Unity defers it until the object becomes
            // active.
            Engine.Call(component, "Awake");
            if (activeInHierarchy) { Engine.Call(component, "OnEnable"); }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found) { return found; }
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) { return; }
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (wasActive != activeInHierarchy) { Notify(value ? "OnEnable" : "OnDisable"); }
        }

        // Sends OnEnable or OnDisable to this object's components and to those of each child that
        // follows it in and out of the hierarchy.
        private void Notify(string message)
        {
            foreach (Component component in components.ToArray()) { Engine.Call(component, message); }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) { child.gameObject.Notify(message); }
            }
        }

        public static GameObject Find(string name) { return Engine.objects.Find(o => o.name == name && o.activeInHierarchy); }
    }

    /// <summary>
    /// The engine's own part, which the host drives: scene registration and the frame loop.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        private static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        public static int frameCount;
        public static int sceneIndex = -1;

        /// <summary>
        /// Raised in each frame after the Start calls and before Update, for what the engine
        /// keeps across scenes (the Kinect plugin's frame pump).
        /// </summary>
        public static event Action FrameStarted;

        public static void RegisterScene(int buildIndex, Action build) { scenes[buildIndex] = build; }

        internal static void LoadScene(int buildIndex)
        {
            if (!scenes.ContainsKey(buildIndex))
            {
                throw new ArgumentException("Scene with build index " + buildIndex + " is not in the build.");
            }
            foreach (GameObject o in objects.ToArray())
            {
                if (o.transform.parent == null) { o.SetActive(false); }
            }
            objects.Clear();
            sceneIndex = buildIndex;
            scenes[buildIndex]();
        }

        public static void Frame()
        {
            List<Component> live = new List<Component>();
            foreach (GameObject o in objects.ToArray())
            {
                if (o.activeInHierarchy) { live.AddRange(o.components); }
            }
            foreach (Component component in live)
            {
                if (component is MonoBehaviour behaviour && !behaviour.started)
                {
                    behaviour.started = true;
                    Call(component, "Start");
                }
            }
            FrameStarted?.Invoke();
            foreach (Component component in live) { Call(component, "Update"); }
            foreach (Component component in live) { Call(component, "LateUpdate"); }
            frameCount++;
        }

        // Calls the script's own method of that name, private or not, as the engine does. Each
        // type's method is looked up once.
        internal static void Call(Component component, string name)
        {
            MethodInfo method;
            if (!methods.TryGetValue((component.GetType(), name), out method))
            {
                for (Type type = component.GetType(); method == null && type != typeof(Component); type = type.BaseType)
                {
                    method = type.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                }
                methods[(component.GetType(), name)] = method;
            }
            method?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        /// <summary>
        /// A plain field, with no clamping and no change event, unlike Unity's Slider and its
        /// onValueChanged.
        /// </summary>
        public float value;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene is built at once, and the old objects are only deactivated; Unity finishes the
        /// load in the next frame and destroys the old scene's objects.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }
    }
}
