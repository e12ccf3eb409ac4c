// Stand-in for the Unity engine, which is not on these machines: a plain frame loop with
// components, coroutines, WWW over HttpClient and a build list of scenes. It renders nothing and
// holds only the members this project calls; Engine.Frame() runs one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// This stub tests only for null; Unity's operator also gives false for a destroyed object.
        /// </summary>
        public static implicit operator bool(Object o) => !(o is null);

        /// <summary>
        /// Unity clones the whole object with its components and children; this stub makes an empty
        /// object with only the name and the parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject clone = new GameObject(original.name + "(Clone)");
            clone.transform.parent = parent;
            return clone;
        }

        // Calls OnDestroy on the object's behaviours, which then leave the frame loop.
        public static void Destroy(Object obj)
        {
            // This stub destroys at once, and the GameObject stays parented; Unity delays
            // destruction to the end of the frame and removes the object.
            foreach (MonoBehaviour behaviour in Engine.behaviours.FindAll(b => b == obj || b.gameObject == obj))
            {
                Engine.behaviours.Remove(behaviour);
                behaviour.Call("OnDestroy");
            }
        }
    }

    public class GameObject : Object
    {
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
        }

        // Calls Awake at once and, as Unity's serializer does, creates each null public field whose
        // class is [Serializable].
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (field.GetValue(component) == null && field.FieldType.IsDefined(typeof(SerializableAttribute), false) && field.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
                behaviour.Call("Awake");
            }
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
    }

    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.Step(routine);

        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Call(methodName));

        public static void print(object message) => Debug.Log(message);

        internal object Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    /// <summary>
    /// The player loop: each call to Frame runs Start once for new behaviours, Update for all, then
    /// the coroutines whose yield is over; scene loads advance at the frame's start.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly List<IEnumerator> coroutines = new List<IEnumerator>();

        /// <returns>Whether a coroutine or a scene load is still running.</returns>
        public static bool Frame()
        {
            loads.RemoveAll(load => load.Advance());
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
                behaviour.Call("Update");
            foreach (IEnumerator routine in coroutines.ToArray())
                if (!(routine.Current is WWW www) || www.isDone)
                {
                    coroutines.Remove(routine);
                    Step(routine);
                }
            return coroutines.Count > 0 || loads.Count > 0;
        }

        internal static void Step(IEnumerator routine)
        {
            if (routine.MoveNext())
                coroutines.Add(routine);
        }
    }

    public class AsyncOperation
    {
        readonly string scenePath;
        public bool allowSceneActivation = true;
        public float progress { get; private set; }

        internal AsyncOperation(string scenePath) { this.scenePath = scenePath; }

        // Loading stops at exactly 0.9 until activation is allowed, as in Unity.
        internal bool Advance()
        {
            // This stub adds a fixed 0.1 each frame; in Unity, progress follows the actual load.
            if (progress < 0.9f)
                progress = Math.Min(progress + 0.1f, 0.9f);
            else if (allowSceneActivation)
            {
                SceneManager.Activate(scenePath);
                progress = 1f;
            }
            return progress == 1f;
        }
    }

    /// <summary>A GET request; error is null on a 2xx answer.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task request;
        public string text { get; private set; } = "";
        public string error { get; private set; }
        public bool isDone => request.IsCompleted;

        public WWW(string url) { request = Get(url); }

        async Task Get(string url)
        {
            try
            {
                using HttpResponseMessage response = await client.GetAsync(url);
                text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        /// <summary>
        /// This stub uses a settable folder under the working directory; Unity's persistentDataPath
        /// is a read-only, platform-given path.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
    }

    public class HideInInspector : Attribute { }

    public class SerializeField : Attribute { }

    public class Texture2D : Object { }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text; }

    public class Image : Component { public float fillAmount; }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        /// <summary>The build settings' scene list, set by the program that hosts the scripts.</summary>
        public static readonly List<string> buildScenes = new List<string>();
        static Scene active;

        /// <summary>
        /// Before any load, this stub returns a Scene with a null name; in Unity a scene is always
        /// active.
        /// </summary>
        public static Scene GetActiveScene() => active;

        public static AsyncOperation LoadSceneAsync(string sceneName) =>
            Load(buildScenes.Find(path => path == sceneName || Path.GetFileNameWithoutExtension(path) == sceneName),
                "Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) =>
            Load(SceneUtility.GetScenePathByBuildIndex(sceneBuildIndex),
                "Scene with build index: " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");

        static AsyncOperation Load(string path, string error)
        {
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogError(error);
                return null;
            }
            AsyncOperation load = new AsyncOperation(path);
            Engine.loads.Add(load);
            return load;
        }

        internal static void Activate(string path)
        {
            active = new Scene { name = Path.GetFileNameWithoutExtension(path) };
            Debug.Log("Scene '" + active.name + "' (" + path + ") is now active");
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) =>
            buildIndex >= 0 && buildIndex < SceneManager.buildScenes.Count ? SceneManager.buildScenes[buildIndex] : "";
    }
}
