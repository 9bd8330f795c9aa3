// Stand-in for the Unity engine (UnityEngine): GameObjects, components and Unity's messages.
// Awake (and OnEnable) run when a component is added to an active object in the scene or such an
// object is instantiated or activated, Start right after; they are found by name, whatever their
// access, as Unity does. Prefabs and other assets are not in the scene and get no messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool asset;
        bool active = true;
        public int layer;

        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
        }

        internal GameObject(string name, bool asset) : this(name) => this.asset = asset;

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool InScene => !transform.root.gameObject.asset && !destroyed;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            // Turning an object off sends nothing here, while Unity calls OnDisable on its enabled
            // behaviours.
            if (value) Wake();
        }

        internal void SetActiveQuietly(bool value) => active = value;

        /// <summary>Runs Awake and OnEnable, then Start, over the active part of this tree.</summary>
        internal void Wake()
        {
            if (!InScene || !activeInHierarchy) return;
            var woken = new List<Component>();
            Collect(this, woken);
            foreach (Component c in woken) c.Awaken();
            foreach (Component c in woken) c.Begin();
        }

        static void Collect(GameObject go, List<Component> into)
        {
            if (!go.active) return;
            into.AddRange(go.components);
            foreach (Transform child in go.transform) Collect(child.gameObject, into);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            Component.Remember(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (InScene && activeInHierarchy)
            {
                c.Awaken();
                c.Begin();
            }
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !active) return Array.Empty<T>();
            return components.OfType<T>().Concat(transform.children.ToArray().SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        /// <summary>
        /// No active check is made here, while Unity's GetComponentInParent by default skips
        /// components on inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.TryGetComponent(out T found)) return found;
            }
            return default;
        }

        /// <summary>Calls the named method on every behaviour of this object, as the host does for
        /// physics contacts (OnTriggerEnter and the like).</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // Behaviours with no matching method are passed over silently here, while Unity's
            // SendMessage by default logs an error when no component receives the message.
            foreach (Component c in components.ToArray()) Send(c, methodName, value);
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new();

        internal static void Send(Component target, string message, object arg = null)
        {
            int count = arg == null ? 0 : 1;
            MethodInfo method;
            lock (methods)
            {
                if (!methods.TryGetValue((target.GetType(), message, count), out method))
                {
                    for (Type t = target.GetType(); t != null && method == null; t = t.BaseType)
                    {
                        method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == count);
                    }
                    methods[(target.GetType(), message, count)] = method;
                }
            }
            if (method == null) return;
            try
            {
                method.Invoke(target, count == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                // The exception reaches whoever triggered the message, while Unity logs an
                // exception thrown in Awake, Start and the like and carries on.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        bool started;

        static readonly List<Component> live = new();

        internal static void Remember(Component c) { lock (live) live.Add(c); }

        internal static void Forget(Component c) { lock (live) live.Remove(c); }

        /// <summary>Every component in the scene, for physics queries and frames.</summary>
        internal static Component[] InScene() { lock (live) return live.Where(c => c.go.InScene).ToArray(); }

        public GameObject gameObject => go;

        public Transform transform => go.transform;

        public override string name { get => go.name; set => go.name = value; }

        internal void Awaken()
        {
            if (!awoken)
            {
                awoken = true;
                GameObject.Send(this, "Awake");
            }
            GameObject.Send(this, "OnEnable");
        }

        internal void Begin()
        {
            if (started || !awoken) return;
            started = true;
            GameObject.Send(this, "Start");
        }

        public T GetComponent<T>() => go.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);

        public T[] GetComponents<T>() => go.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// enabled is a plain field here: changing it sends nothing, and Awaken and Begin ignore
        /// it. Unity gives a disabled behaviour no OnEnable or Start.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine) => Coroutine.Start(this, routine);

        public void StopAllCoroutines() => Coroutine.StopAll(this);
    }
}
