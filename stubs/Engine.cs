// Stand-in for the Unity engine: its object model and the frame loop that runs the scripts of src/.
// Engine is not a Unity type: it is the host's side of this stand-in (scenes, frames, clock, keys).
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
        internal bool destroyed;

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) => Engine.destroying.Add(obj);

        /// <summary>
        /// This stub keeps any object, child or not, in the one object list; Unity applies
        /// DontDestroyOnLoad only to root objects and moves them to a separate scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).kept = true;

        // As in the engine, a destroyed object equals null.
        public static bool operator ==(Object a, Object b) =>
            a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => this == other as Object;

        public override int GetHashCode() => base.GetHashCode();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this, name = name };
            components.Add(component);
            // Awake is only queued here and runs at the next scene load; Unity calls Awake inside
            // AddComponent when the object is active.
            if (component is MonoBehaviour behaviour) Engine.awaking.Add(behaviour);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
        /// scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        // The first active object of that name, in creation order.
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Transform parent { get; set; }
    }

    public class Behaviour : Component
    {
        public bool isActiveAndEnabled => gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);

        // Awake, Start and Update are found by name, as the engine finds them.
        internal void Call(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> awaking = new List<MonoBehaviour>();
        internal static readonly HashSet<Object> destroying = new HashSet<Object>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static int? loading;
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float at)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();

        public static IReadOnlyList<GameObject> Objects => objects;
        public static float time { get; private set; }
        public static int scene { get; private set; } = -1;
        public static bool quit { get; internal set; }
        public static bool waiting => routines.Count > 0;

        // A fresh world, with PlayerPrefs read from that file.
        public static void Reset(string prefsFile)
        {
            foreach (GameObject o in objects.ToList()) Kill(o);
            awaking.Clear();
            destroying.Clear();
            keys.Clear();
            routines.Clear();
            builders.Clear();
            loading = null;
            time = 0;
            scene = -1;
            quit = false;
            PlayerPrefs.Open(prefsFile);
        }

        public static void RegisterScene(int index, Action build) => builders[index] = build;

        // Delivers a key for the next frame only.
        public static void PressKey(KeyCode key) => keys.Add(key);

        // One frame: Start, the host's input, Update, coroutines, then destroys and a scene load.
        // Returns whether a scene was loaded at its end.
        public static bool Frame(float deltaTime, Action input = null)
        {
            time += deltaTime;
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started && b.isActiveAndEnabled))
            {
                b.started = true;
                b.Call("Start");
            }
            input?.Invoke();
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started && b.isActiveAndEnabled))
                b.Call("Update");
            foreach (var r in routines.ToList())
            {
                if (r.at > time) continue;
                routines.Remove(r);
                if (r.owner != null) Resume(r.owner, r.routine);
            }

            bool loaded = loading != null;
            if (loaded)
            {
                foreach (GameObject o in objects.Where(o => !o.kept).ToList()) Kill(o);
                scene = loading.Value;
                loading = null;
                if (builders.TryGetValue(scene, out Action build)) build();
                foreach (MonoBehaviour b in awaking.ToList()) b.Call("Awake");
                awaking.Clear();
            }
            foreach (Object o in destroying) Kill(o);
            destroying.Clear();
            routines.RemoveAll(r => r.owner == null);
            keys.Clear();
            return loaded;
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((owner, routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        static List<MonoBehaviour> Behaviours() => objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();

        static void Kill(Object o)
        {
            o.destroyed = true;
            if (o is GameObject g)
            {
                objects.Remove(g);
                g.components.ForEach(c => c.destroyed = true);
            }
        }
    }
}
