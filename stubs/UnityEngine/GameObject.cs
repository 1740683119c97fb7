// Stands in for Unity's engine core: GameObject (components, active state, lookups).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf_ = true, asset, dontDestroy;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, components.Any(t => t == typeof(RectTransform)))
        {
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            components.Add(rect ? new RectTransform { gameObject_ = this } : new Transform { gameObject_ = this });
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag only compares strings; Unity throws
        /// a UnityException when tag is set to a tag that is not defined in its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) => this.tag == tag;
        public bool activeSelf => activeSelf_;
        public bool activeInHierarchy => activeSelf_ && !asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool inScene => !asset && (transform.parent == null || transform.parent.gameObject.inScene);

        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            bool was = activeInHierarchy;
            activeSelf_ = value;
            if (!was && activeInHierarchy) Activate(this);
            else if (was && !activeInHierarchy) Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return type.IsInstanceOfType(transform) ? transform : transform.BecomeRect();
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            var c = AddComponentRaw(type);
            // Unity's AddComponent leaves a new component's object reference fields unassigned;
            // here Fill first gives them children and blank objects named after the fields.
            Fill(c);
            if (activeInHierarchy) Activate(c);
            return c;
        }

        internal Component AddComponentRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject_ = this;
            components.Add(c);
            Engine.components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (var t in go.transform.children) Collect(t.gameObject, includeInactive, found);
        }

        // Active objects by name; a name with '/' is a path (leading '/' = from a root).
        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            bool rootOnly = parts[0] == "";
            if (rootOnly) parts = parts.Skip(1).ToArray();
            foreach (var go in Engine.AllObjects)
            {
                if (go.name != parts[0] || !go.activeInHierarchy || (rootOnly && go.transform.parent != null)) continue;
                var t = parts.Length == 1 ? go.transform : go.transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        // Awake and OnEnable as an object becomes active in the hierarchy (parents first).
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.destroyed_) Activate(c);
            }
            foreach (var t in go.transform.children.ToArray()) if (t.gameObject.activeSelf_ && go.activeInHierarchy) Activate(t.gameObject);
        }

        static void Activate(Component c)
        {
            if (!c.awoken_) { c.awoken_ = true; Engine.Send(c, "Awake"); }
            if (c.enabledSelf && !c.on_ && !c.destroyed_ && c.gameObject_.activeInHierarchy) { c.on_ = true; Engine.Send(c, "OnEnable"); }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c.on_) { c.on_ = false; Engine.Send(c, "OnDisable"); }
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (var t in go.transform.children.ToArray()) if (t.gameObject.activeSelf_) Deactivate(t.gameObject);
        }
    }
}
