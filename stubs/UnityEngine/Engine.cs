// Stand-in for the Unity engine: game objects, components and the frame loop that the host runs.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject
    {
        public string name;
        public readonly Transform transform;
        readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;

        /// <summary>Active itself and under no inactive parent.</summary>
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == active) return;
            active = value;
            Engine.Show(this, value ? "shown" : "hidden");
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // The stub calls no Awake or OnEnable here, unlike Unity, which runs Awake at once on
            // an added MonoBehaviour.
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (var component in components)
                if (component is T found) return found;
            return null;
        }

        internal IEnumerable<Component> Components => components;

        public override string ToString() => name;
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        /// <summary>Moves what plays by itself (audio, animation) on by a frame's time.</summary>
        internal virtual void Advance(float deltaTime) { }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion localRotation;
        public Transform parent { get; private set; }

        public void SetParent(Transform newParent) => parent = newParent;
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    /// <summary>
    /// The host's side of the engine: every frame calls Start once, then Update, OnAnimatorIK and
    /// LateUpdate, by name as Unity sends its messages, on the components of active objects.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Empties the world, for a new scene.</summary>
        public static void Clear()
        {
            objects.Clear();
            Input.Release();
            Time.deltaTime = 0;
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Send("Start");
            Send("Update");
            // The stub sends OnAnimatorIK to every active MonoBehaviour, unlike Unity, which sends
            // it only to scripts on an Animator's object during its IK pass.
            Send("OnAnimatorIK");
            Send("LateUpdate");
            foreach (var component in Active()) component.Advance(deltaTime);
            Input.FrameEnded();
        }

        internal static List<Component> Active()
        {
            var list = new List<Component>();
            foreach (var o in objects.ToArray())
                if (o.activeInHierarchy) list.AddRange(o.Components);
            return list;
        }

        static void Send(string message)
        {
            foreach (var component in Active())
            {
                if (!(component is MonoBehaviour behaviour) || !behaviour.gameObject.activeInHierarchy) continue;
                if (message == "Start")
                {
                    if (behaviour.started) continue;
                    behaviour.started = true;
                }
                var type = behaviour.GetType();
                if (!messages.TryGetValue((type, message), out var method))
                    messages[(type, message)] = method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                // A script's exception leaves Frame and skips the rest of that frame, unlike
                // Unity, which logs it and calls the next script.
                method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }

        /// <summary>What a person would see or hear, one line as it happens.</summary>
        internal static void Show(GameObject o, string what) => Console.WriteLine(o.name + ": " + what);
    }
}
