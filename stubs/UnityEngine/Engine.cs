// Stand-in for the Unity engine, which can't run here: the scene objects and components that the scripts use,
// and the host's part (Host): loading the scene, the frame loop and the coroutines.
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Unlike Unity, which copies the original's components and children, this stub's
            // Instantiate gives a bare object that has only the name, position and rotation.
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.transform.localPosition = position;
            copy.transform.rotation = rotation;
            return copy;
        }
    }

    public class Component : Object
    {
    }

    public class Transform
    {
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
    }

    public class GameObject : Object
    {
        public string name;
        public Transform transform = new Transform();
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            Host.objects.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            components.Add(component);
            return component;
        }

        public static GameObject Find(string name) => Host.objects.Find(o => o.activeSelf && o.name == name);
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                Host.coroutines.Add(routine);
        }
    }

    public class Light : Component
    {
        public Color color;
    }

    public class SerializeField : Attribute
    {
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Random
    {
        public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    // What Unity does as the host of the scripts: the scene's objects, their serialized fields, Awake and Start on loading,
    // then each frame Update on every MonoBehaviour and a step of the coroutines.
    public static class Host
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<IEnumerator> coroutines = new List<IEnumerator>();
        static readonly Stopwatch clock = new Stopwatch();

        public static void SetField(object target, string name, object value) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

        public static void Clear()
        {
            objects.Clear();
            coroutines.Clear();
        }

        public static void Load()
        {
            Call("Awake");
            Call("Start");
            clock.Restart();
        }

        public static void Frame()
        {
            Time.deltaTime = (float)clock.Elapsed.TotalSeconds;
            clock.Restart();
            Call("Update");
            foreach (IEnumerator routine in coroutines.ToArray())
            {
                if (routine.Current is AsyncOperation operation && !operation.isDone)
                    continue;
                if (!routine.MoveNext())
                    coroutines.Remove(routine);
            }
        }

        static void Call(string method)
        {
            // Unlike Unity, which skips inactive objects, this stub calls the method on every
            // MonoBehaviour, even one whose GameObject has SetActive(false).
            foreach (MonoBehaviour behaviour in objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList())
                behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }
    }
}
