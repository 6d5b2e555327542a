// A stand-in for the Unity engine, not the engine: only the types and members that the game's
// scripts and the console start use, doing what the engine does for them, in a console.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Copies a prefab (an object the start leaves inactive) with its components' serialized
        /// fields, under the parent; the copy is active.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var copy = new GameObject(source.name) { tag = source.tag };
            copy.SetActive(false);
            copy.transform.parent = parent;
            copy.transform.position = source.transform.position;
            foreach (Component part in source.components.Skip(1))
            {
                Component clone = copy.Add(part.GetType());
                for (Type type = part.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        {
                            field.SetValue(clone, field.GetValue(part));
                        }
                    }
                }
            }
            // Unlike Unity, this copy is always active and gets no children, and its array fields
            // are the original's arrays rather than copies.
            copy.SetActive(true);
            return original is GameObject ? copy as T : copy.components[source.components.IndexOf(original as Component)] as T;
        }

        /// <summary>Disables the object and its children and takes them out of the scene.</summary>
        public static void Destroy(Object obj)
        {
            // Here destruction happens at once and only for a GameObject, so passing a component
            // throws; Unity destroys at the end of the frame and also accepts components.
            var target = (GameObject)obj;
            foreach (GameObject child in GameObject.scene.Where(o => o.transform.parent == target.transform).ToList())
            {
                Destroy(child);
            }
            target.SetActive(false);
            GameObject.scene.Remove(target);
        }

        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        /// <summary>
        /// Only the object's own active flag is checked; Unity also leaves out objects under an
        /// inactive parent.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.scene.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        private bool active = true;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            Add(typeof(Transform));
            scene.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;

        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => scene.FirstOrDefault(o => o.active && o.tag == tag);

        public T AddComponent<T>() where T : Component => (T)Add(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Awake (once) and OnEnable when activated, OnDisable when deactivated.</summary>
        public void SetActive(bool value)
        {
            // Only this object's scripts are notified; in Unity a parent's change also reaches the
            // scripts of its children.
            if (active == value)
            {
                return;
            }
            active = value;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                if (value)
                {
                    behaviour.Enable();
                }
                else
                {
                    behaviour.routines.Clear();
                    behaviour.Send("OnDisable");
                }
            }
        }

        /// <summary>Calls the named method on each script of the object, as a click sends OnMouseDown.</summary>
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Send(methodName);
            }
        }

        internal Component Add(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (active && component is MonoBehaviour behaviour)
            {
                behaviour.Enable();
            }
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Transform parent;
    }

    public class MonoBehaviour : Component
    {
        internal class Routine
        {
            public IEnumerator body;
            public int frame;
            public float until;
        }

        private bool awake;
        internal bool started;
        internal readonly List<Routine> routines = new List<Routine>();

        internal void Enable()
        {
            if (!awake)
            {
                awake = true;
                Send("Awake");
            }
            Send("OnEnable");
        }

        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);

        /// <summary>Runs the routine to its first yield now; the rest runs after the frames' Updates.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var running = new Routine { body = routine };
            routines.Add(running);
            Step(running);
        }

        public void StopCoroutine(IEnumerator routine) => routines.RemoveAll(running => running.body == routine);

        internal void Resume()
        {
            foreach (Routine running in routines.ToList())
            {
                if (routines.Contains(running) && Time.frameCount > running.frame && Time.time >= running.until)
                {
                    Step(running);
                }
            }
        }

        /// <summary>null waits a frame; WaitForSeconds waits scaled time.</summary>
        private void Step(Routine running)
        {
            if (!running.body.MoveNext())
            {
                routines.Remove(running);
                return;
            }
            running.frame = Time.frameCount;
            running.until = running.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>The frame loop, for the start to call.</summary>
    public static class Engine
    {
        /// <summary>What the player hears or the engine keeps: sounds played, animations, prefs saved.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>Start for new scripts, then Update, then the coroutines that are due, then a scene load.</summary>
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started && b.gameObject.activeSelf))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.gameObject.activeSelf))
            {
                behaviour.Send("Update");
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                behaviour.Resume();
            }
            SceneManagement.SceneManager.EndFrame();
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime;
        internal static float time;
        internal static int frameCount;
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    /// <summary>Kept in PlayerPrefs.txt in the working folder, one key=value a line.</summary>
    public static class PlayerPrefs
    {
        private const string File = "PlayerPrefs.txt";
        private static Dictionary<string, int> values;

        private static Dictionary<string, int> Values => values ??= System.IO.File.Exists(File)
            ? System.IO.File.ReadAllLines(File).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new Dictionary<string, int>();

        private static IEnumerable<string> Lines => Values.Select(pair => pair.Key + "=" + pair.Value);

        public static int GetInt(string key) => Values.TryGetValue(key, out int value) ? value : 0;

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void Save()
        {
            System.IO.File.WriteAllLines(File, Lines);
            Engine.Log.Add("prefs saved: " + string.Join(", ", Lines));
        }
    }

    public static class Application
    {
        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
    }

    public class ScriptableObject : Object { }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Animator : Component
    {
        public void SetTrigger(string name) => Engine.Log.Add(gameObject.name + " animation: " + name);
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public void Play() => Engine.Log.Add(gameObject.name + " plays " + clip?.name);
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SerializeField : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Builds the scene of a build index; the start sets it.</summary>
        public static Action<int> loader;
        private static int? next;

        /// <summary>The scene changes at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => next = sceneBuildIndex;

        internal static void EndFrame()
        {
            if (next is not int index)
            {
                return;
            }
            next = null;
            foreach (GameObject root in GameObject.scene.Where(o => o.transform.parent == null && !o.kept).ToList())
            {
                Object.Destroy(root);
            }
            loader(index);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
