// Stand-in for the Unity engine, which can't run here: the parts of its API that the game's scripts call,
// enough for them to run outside the engine. It draws nothing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            return ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = Copy((original as Component).gameObject, copies);
            foreach (Object copy in copies.Values)
            {
                for (Type type = copy.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(copy) is Object target && copies.TryGetValue(target, out Object targetCopy))
                            field.SetValue(copy, targetCopy);
                    }
                }
            }
            root.transform.parent = parent;
            foreach (Object copy in copies.Values)
                Run(copy, "Awake");
            return (T)copies[original];
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
        {
            // MemberwiseClone copies every field, public or private, whereas Unity copies only
            // serialized ones; references into the copied hierarchy are redirected afterwards.
            GameObject copy = (GameObject)original.MemberwiseClone();
            copies[original] = copy;
            copy.components = new List<Component>();
            foreach (Component component in original.components)
            {
                Component componentCopy = (Component)component.MemberwiseClone();
                componentCopy.gameObject = copy;
                copy.components.Add(componentCopy);
                copies[component] = componentCopy;
            }
            copy.transform.children = new List<Transform>();
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, copies).transform.parent = copy.transform;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // The object compares equal to null at once, whereas Unity waits until the end of the
            // frame.
            obj.destroyed = true;
            if (obj is GameObject gameObject)
            {
                gameObject.components.ForEach(Destroy);
                gameObject.transform.children.ForEach(child => Destroy(child.gameObject));
            }
        }

        /// <summary>
        /// Empty here, and Scene.Unload destroys these objects anyway, unlike Unity, where they
        /// survive scene changes.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        internal static void Run(object target, string method)
        {
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
                found ??= child.GetComponentInChildren<T>();
            return found;
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class SpriteRenderer : Component
    {
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 position;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Quaternion rotation;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Transform FindChild(string childName)
        {
            return children.Find(child => child.gameObject.name == childName);
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value)
        {
            // Only records the flag; no component or child is disabled.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Run(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)components.Find(component => component is T);
        }

        /// <summary>
        /// Skips components without the method silently, whereas Unity by default logs an error
        /// when nothing receives the message.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToArray())
                Run(component, methodName);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { eulerAngles = new Vector3(x, y, z) };
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return (float)(min + (max - min) * (generator.Next(int.MaxValue) / (double)(int.MaxValue - 1)));
        }
    }

    public static class Time
    {
        static double shift;

        static double SinceStart => (DateTime.Now - Process.GetCurrentProcess().StartTime).TotalSeconds;

        public static float realtimeSinceStartup
        {
            get { return (float)(SinceStart + shift); }
            // Settable here, unlike Unity's read-only property: later readings continue from the
            // value set.
            set { shift = value - SinceStart; }
        }
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            // Settable here, unlike Unity's read-only path; the getter creates the folder on each
            // read.
            set { dataPath = value; }
        }
    }

    public static class Social
    {
        public static readonly Dictionary<string, double> reportedProgress = new Dictionary<string, double>();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            // Records the progress and reports success at once, with no platform behind it.
            reportedProgress[achievementID] = progress;
            callback(true);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call)
        {
            calls += call;
        }

        public void Invoke(T0 arg0)
        {
            calls?.Invoke(arg0);
        }
    }
}

namespace UnityEngine.UI
{
}
