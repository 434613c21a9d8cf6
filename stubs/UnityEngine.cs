// Stand-in for the Unity engine (UnityEngine and UnityEngine.SceneManagement): only what src/ calls, plus the
// few members the host in example/ needs to build the scenes and run the frames. It is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public override string ToString() => name + " (" + GetType() + ")";

        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<object, object>();
            GameObject copy = Copy(original, map);
            // Fields of the copies that pointed into the original point into the copy.
            foreach (Component c in map.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = f.GetValue(c);
                        if (value != null && map.TryGetValue(value, out object mapped))
                            f.SetValue(c, mapped);
                    }
                }
            }
            copy.transform.parent = null;
            foreach (MonoBehaviour b in map.Values.OfType<MonoBehaviour>())
                b.Send("Awake");
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<object, object> map)
        {
            // The copy keeps the original's name, whereas Unity appends "(Clone)".
            var copy = new GameObject(original.name) { tag = original.tag, active = original.active };
            map[original] = copy;
            copy.components.Clear();
            foreach (Component c in original.components)
            {
                var k = (Component)c.MemberwiseClone();
                k.gameObject = copy;
                if (k is MonoBehaviour b)
                    b.started = false;
                copy.components.Add(k);
                map[c] = k;
            }
            foreach (GameObject child in GameObject.all.Where(o => o.transform.parent == original.transform).ToList())
                Copy(child, map);
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Only a GameObject can be destroyed here; a component fails the cast, while Unity's
            // Destroy also removes a single component.
            Engine.doomed.Add((GameObject)obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // A component fails the cast here, while Unity accepts one and keeps its whole
            // GameObject.
            Engine.kept.Add((GameObject)target);
        }

        public static T[] FindObjectsOfType<T>()
        {
            return GameObject.all.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            all.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            if (c is Transform t)
            {
                t.parent = transform.parent;
                components[0] = t;
            }
            else
            {
                components.Add(c);
            }
            (c as MonoBehaviour)?.Send("Awake");
            (c as MonoBehaviour)?.Send("OnEnable");
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        // Turning an object off stops the coroutines under it; turning it on sends OnEnable.
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (activeInHierarchy == was)
                return;
            foreach (MonoBehaviour b in all.Where(o => o.Under(this)).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList())
            {
                // Turning an object off sends no OnDisable here, although Unity sends one.
                if (was)
                    b.StopAllCoroutines();
                else
                    b.Send("OnEnable");
            }
        }
        public bool CompareTag(string tag) => this.tag == tag;
        public static GameObject Find(string name) => all.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
        public static GameObject FindWithTag(string tag) => all.FirstOrDefault(o => o.activeInHierarchy && o.tag == tag);

        internal bool Under(GameObject root)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject == root)
                    return true;
            }
            return false;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        Transform parentTransform;
        public Vector3 localPosition;

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                parentTransform = value;
                position = world;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class MonoBehaviour : Component
    {
        static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            Engine.routines.Add(c);
            Engine.Resume(c);
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.routines.Where(c => c.owner == this))
                c.stopped = true;
            Engine.routines.RemoveAll(c => c.owner == this);
        }

        public static void print(object message)
        {
            Console.WriteLine(message);
        }

        // Sends a message such as Start or Update by name, as the engine does, whatever its access.
        internal void Send(string message)
        {
            if (!gameObject.activeInHierarchy)
                return;
            if (!messages.TryGetValue((GetType(), message), out MethodInfo m))
            {
                for (Type t = GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(GetType(), message)] = m;
            }
            try
            {
                m?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                print(e.InnerException);
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float waited;
        internal bool stopped;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitUntil
    {
        internal Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    /// <summary>
    /// The engine's frame loop, which the host calls; not part of Unity's own surface.
    /// </summary>
    public static class Engine
    {
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<GameObject> doomed = new List<GameObject>();
        internal static List<GameObject> kept = new List<GameObject>();

        public static void Clear()
        {
            GameObject.all.Clear();
            routines.Clear();
            doomed.Clear();
            kept.Clear();
            SceneManager.next = null;
        }

        public static void Frame()
        {
            MonoBehaviour[] live = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour b in live.Where(b => !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (MonoBehaviour b in live)
                b.Send("FixedUpdate");
            foreach (MonoBehaviour b in live)
                b.Send("Update");
            foreach (Coroutine c in routines.ToArray())
            {
                if (!c.stopped && Ready(c))
                    Resume(c);
            }

            Scene? next = SceneManager.next;
            SceneManager.next = null;
            if (next != null)
                doomed.AddRange(GameObject.all.Where(o => !kept.Any(o.Under)));
            foreach (GameObject g in doomed)
                GameObject.all.RemoveAll(o => o.Under(g));
            doomed.Clear();
            routines.RemoveAll(c => !GameObject.all.Contains(c.owner.gameObject));
            if (next != null)
                SceneManager.Open(next.Value);
        }

        static bool Ready(Coroutine c)
        {
            switch (c.routine.Current)
            {
                case WaitForSeconds w:
                    c.waited += Time.deltaTime;
                    return c.waited >= w.seconds - 0.001f;
                case WaitUntil u:
                    return u.predicate();
                default:
                    return true;
            }
        }

        // Runs a coroutine to its next yield; one that ends, throws or was stopped meanwhile is dropped.
        internal static void Resume(Coroutine c)
        {
            c.waited = 0;
            try
            {
                if (c.routine.MoveNext() && !c.stopped)
                    return;
            }
            catch (Exception e)
            {
                MonoBehaviour.print(e);
            }
            c.stopped = true;
            routines.Remove(c);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static float Range(float minInclusive, float maxInclusive)
        {
            // Max itself is never returned here because NextDouble stays below 1, while Unity's
            // float Range includes max.
            return minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
        }
    }

    public static class Time
    {
        /// <summary>
        /// This is a fixed 0.02 every frame, whereas in Unity deltaTime is the measured length of
        /// the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    /// <summary>
    /// An orthographic camera over a 1920 by 1080 screen, 50 pixels a unit, centred on the camera.
    /// </summary>
    public class Camera : Component
    {
        public float nearClipPlane = 0.3f;
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            return transform.position + new Vector3((p.x - 960) / 50, (p.y - 540) / 50, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 d = p - transform.position;
            return new Vector3(960 + d.x * 50, 540 + d.y * 50, d.z);
        }
    }

    public enum CursorLockMode
    {
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible;
    }

    public class Collider2D : Component
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return Object.FindObjectsOfType<BoxCollider2D>().Where(b =>
            {
                Vector2 centre = b.transform.position;
                float dx = Math.Max(Math.Abs(point.x - centre.x) - b.size.x / 2, 0);
                float dy = Math.Max(Math.Abs(point.y - centre.y) - b.size.y / 2, 0);
                return dx * dx + dy * dy <= radius * radius;
            }).ToArray();
        }
    }

    public class AudioSource : Component
    {
        public float pitch = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop is called, since no clip runs out here; in Unity it
        /// turns false when a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Component
    {
        public Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetBool(string name, bool value) => values[name] = value;
        /// <summary>
        /// A trigger stays set in values here, while Unity's Animator clears a trigger once a
        /// transition consumes it.
        /// </summary>
        public void SetTrigger(string name) => values[name] = true;
    }

    public class SpriteRenderer : Component
    {
        public Vector2 size;
        public Color color;
    }

    public class ScriptableObject : Object
    {
    }

    public static class Application
    {
        public static Action quitting;

        public static void Quit()
        {
            quitting?.Invoke();
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class HideInInspector : Attribute
    {
    }

    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        static readonly string[] buildOrder = { "main menu", "Day1", "Day2", "Day3", "Lunge" };
        static Scene active;
        internal static Scene? next;
        // The host builds each scene's objects when it loads.
        public static Action<Scene> sceneLoaded;
        public static int sceneCount => 1;

        public static Scene GetActiveScene() => active;
        /// <summary>
        /// An unknown name gives index -1 and throws IndexOutOfRangeException, whereas Unity logs
        /// an error and loads nothing.
        /// </summary>
        public static void LoadScene(string sceneName) => LoadScene(Array.IndexOf(buildOrder, sceneName));
        public static void LoadScene(int sceneBuildIndex) => next = new Scene { name = buildOrder[sceneBuildIndex], buildIndex = sceneBuildIndex };

        internal static void Open(Scene scene)
        {
            active = scene;
            sceneLoaded?.Invoke(scene);
        }
    }
}

namespace UnityEngine.UI
{
}

namespace UnityEngine.EventSystems
{
}
