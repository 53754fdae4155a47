// Stand-in for the Unity engine, which is the host and does not run here. It holds only what the
// project's code and the Seldalia.AppCommon replacement call, plus the host-side calls (marked
// "(host)") that let example/ and tests/ play the engine's part: build scenes, set serialized fields,
// raise input, step frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>Only objects active in the hierarchy are found, unless includeInactive.</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            return GameObject.World.Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.Components.Prepend<Object>(g)).OfType<T>().ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>The object (and its children) outlives scene loads.</summary>
        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).kept = true;

        /// <summary>Removes a GameObject and its children from the world.</summary>
        public static void Destroy(Object target)
        {
            // Objects are removed at once in this stub, where Unity delays destruction until after
            // the current frame's updates; a Component fails the GameObject cast here instead of
            // being removed from its object as in Unity.
            foreach (var gameObject in GameObject.World.Where(g => g.IsUnder((GameObject)target)).ToList())
            {
                gameObject.destroyed = true;
                GameObject.World.Remove(gameObject);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Transform parent { get; private set; }
        public void SetParent(Transform newParent) => parent = newParent;
    }

    /// <summary>Pivot fixed at the centre; world positions are not modelled.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }

        public Vector2 offsetMin
        {
            get => anchoredPosition - sizeDelta * 0.5f;
            set => SetEdges(value, offsetMax);
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + sizeDelta * 0.5f;
            set => SetEdges(offsetMin, value);
        }

        private void SetEdges(Vector2 min, Vector2 max)
        {
            sizeDelta = max - min;
            anchoredPosition = min + sizeDelta * 0.5f;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> World = new();
        internal readonly List<Component> Components = new();
        private readonly List<MonoBehaviour> notAwoken = new();
        internal bool kept;
        internal bool destroyed;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform in this stub, where a new GameObject in Unity gets
            // a plain Transform.
            transform = AddComponent<RectTransform>();
            World.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsKept => kept || (transform.parent != null && transform.parent.gameObject.IsKept);
        internal bool IsUnder(GameObject other) => this == other || (transform.parent != null && transform.parent.gameObject.IsUnder(other));

        /// <summary>Awake runs now if the object is active in the hierarchy, else when it first is.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            Components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                notAwoken.Add(behaviour);
                AwakeIfActive();
            }
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            activeSelf = value;
            // Only pending Awake calls run in this stub; Unity also raises OnEnable and OnDisable
            // when activity changes.
            foreach (var gameObject in World.ToList())
            {
                gameObject.AwakeIfActive();
            }
        }

        private void AwakeIfActive()
        {
            if (!activeInHierarchy) return;
            var awaking = notAwoken.ToList();
            notAwoken.Clear();
            awaking.ForEach(behaviour => behaviour.Call("Awake"));
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>Runs the coroutine through at once, nested iterators in place.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.Log($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return;
            }
            Run(routine);
        }

        private static void Run(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                if (routine.Current is IEnumerator nested) Run(nested);
            }
        }

        /// <summary>Calls a message method (Awake, Update) the way the engine does, by name.</summary>
        internal void Call(string message)
        {
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (method == null) continue;
                method.CreateDelegate<Action>(this).Invoke();
                return;
            }
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new(0, 0);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public override string ToString() => $"({x:0.0}, {y:0.0})";
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString() => $"RGBA({r:0.00}, {g:0.00}, {b:0.00}, {a:0.00})";
    }

    public class Sprite : Object { }

    public class ScriptableObject : Object { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public enum RuntimePlatform { WindowsPlayer, WindowsEditor, OSXPlayer, LinuxPlayer, XboxOne, GameCoreXboxOne, GameCoreXboxSeries, PS5, Switch }

    public static class Application
    {
        /// <summary>(host) sets the platform the player runs on.</summary>
        public static RuntimePlatform platform { get; set; }

        /// <summary>(host) whether Quit was called.</summary>
        public static bool isQuitRequested { get; private set; }

        /// <summary>Raised when play ends.</summary>
        public static event Action quitting;

        /// <summary>
        /// Quit only records the request in this stub; in a built Unity player it closes the
        /// application.
        /// </summary>
        public static void Quit() => isQuitRequested = true;

        internal static void EndPlay()
        {
            quitting?.Invoke();
            quitting = null;
            isQuitRequested = false;
            platform = default;
        }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class Screen
    {
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static bool fullScreen => fullScreenMode is FullScreenMode.ExclusiveFullScreen or FullScreenMode.FullScreenWindow;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Assets = new();

        /// <summary>(host) puts an asset at a Resources path.</summary>
        public static void Add(string path, Object asset) => Assets[path] = asset;

        public static T Load<T>(string path) where T : Object => Assets.GetValueOrDefault(path) as T;
    }

    public class Canvas : Component
    {
        public Camera worldCamera { get; set; }
    }

    public class Camera : Component
    {
        /// <summary>
        /// Any Camera counts in this stub, where Unity's Camera.main returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; }
    }

    /// <summary>(host) the engine's own loop.</summary>
    public static class EngineHost
    {
        /// <summary>One frame: Update on every behaviour active in the hierarchy.</summary>
        public static void Step(float deltaTime)
        {
            // Only Update is called in this stub; Unity also calls Start before a behaviour's
            // first Update, and LateUpdate after the frame's Updates.
            Time.deltaTime = deltaTime;
            foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (!behaviour.gameObject.destroyed && behaviour.gameObject.activeInHierarchy) behaviour.Call("Update");
            }
        }

        /// <summary>Ends play: raises Application.quitting and empties the world for a new start.</summary>
        public static void EndPlay()
        {
            Application.EndPlay();
            GameObject.World.Clear();
            SceneManagement.SceneManager.Builders.Clear();
            Resources.Assets.Clear();
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        private readonly Sprite[] sprites;

        /// <summary>(host) an atlas packed from these sprites.</summary>
        public SpriteAtlas(string name, params Sprite[] sprites)
        {
            this.name = name;
            this.sprites = sprites;
        }

        public int spriteCount => sprites.Length;

        public int GetSprites(Sprite[] result)
        {
            var count = Math.Min(result.Length, sprites.Length);
            Array.Copy(sprites, result, count);
            return count;
        }

        /// <summary>
        /// The packed sprite itself is returned in this stub, where Unity's GetSprite returns a
        /// clone of it.
        /// </summary>
        public Sprite GetSprite(string name) => sprites.FirstOrDefault(sprite => sprite.name == name);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly Dictionary<int, Action> Builders = new();

        /// <summary>(host) what the scene file of this build index holds.</summary>
        public static void Register(int sceneBuildIndex, Action build) => Builders[sceneBuildIndex] = build;

        /// <summary>Destroys what was not kept, then builds the scene.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            // The old scene is destroyed and the new one built within this call, where Unity's
            // LoadScene finishes loading in the next frame.
            var build = Builders[sceneBuildIndex];
            foreach (var gameObject in GameObject.World.Where(g => !g.IsKept).ToList())
            {
                Object.Destroy(gameObject);
            }
            build();
        }
    }
}
