// Stands in for Unity's engine core: UnityEngine.Object (names, destroy, instantiate, lookups).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int lastId;
        int id = ++lastId;
        string m_Name = "";
        internal bool destroyed_;

        public virtual string name { get => m_Name; set => m_Name = value; }
        public HideFlags hideFlags { get; set; }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other is null && destroyed_);
        public override int GetHashCode() => id;

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed_, bn = b is null || b.destroyed_;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed_;

        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        /// <summary>
        /// Only components on active objects are searched, so a GameObject or any other
        /// non-component type gives null; Unity's FindObjectOfType also finds loaded objects of
        /// such types.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object =>
            Engine.AllObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();

        public static Object Instantiate(Object original) => Instantiate(original, null, false);
        public static Object Instantiate(Object original, Transform parent) => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Instantiate((Object)original, parent, worldPositionStays);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // MemberwiseClone is shallow, so reference fields such as lists stay shared
                // between original and copy; Unity's Instantiate gives the clone its own copies of
                // serialized values.
                var copy = (Object)original.MemberwiseClone();
                copy.id = ++lastId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = Copy(srcGo, null, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            foreach (var c in map.Values.OfType<Component>().ToArray()) Fill(c);
            clone.name = srcGo.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, false);
            if (parent == null || instantiateInWorldSpace)
            {
                clone.transform.position = srcGo.transform.position;
                clone.transform.rotation = srcGo.transform.rotation;
            }
            clone.asset = false;
            if (clone.activeInHierarchy) GameObject.Activate(clone);
            return map[original];
        }

        // A copy built out of the scene (asset flag on its root) so no message runs until it is whole.
        static GameObject Copy(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform);
            if (parent == null) go.asset = true; else go.transform.SetParent(parent, false);
            go.activeSelf_ = src.activeSelf;
            go.tag = src.tag; go.hideFlags = src.hideFlags;
            go.transform.CopyFrom(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components.Skip(1).Where(c => !c.destroyed_).ToArray())
            {
                var n = go.AddComponentRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).enabled_ = b.enabled;
                map[c] = n;
            }
            foreach (var child in src.transform.children.ToArray()) Copy(child.gameObject, go.transform, map);
            return go;
        }

        // Field values as Unity serializes them: plain values, strings, engine objects and lists of them (references inside the copy are remapped).
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            var stubs = typeof(Object).Assembly;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (t.Assembly != stubs && !Serialized(f, false))) continue;
                    object v = f.GetValue(from);
                    if (v is Object o) v = map.TryGetValue(o, out var m) ? m : o;
                    else if (v is System.Collections.IList list && f.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
                    {
                        var copy = (System.Collections.IList)Activator.CreateInstance(f.FieldType);
                        foreach (object item in list) copy.Add(item is Object io && map.TryGetValue(io, out var mi) ? mi : item);
                        v = copy;
                    }
                    else if (v != null && !(v is string) && !f.FieldType.IsValueType) continue;
                    f.SetValue(to, v);
                }
        }

        internal static bool Serialized(FieldInfo f, bool forFilling) =>
            !f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
            && !(forFilling && f.IsDefined(typeof(HideInInspector), true));

        // Null engine-object fields of a game class get the child named after the field, else a blank object named so, as a scene would hand them in.
        internal static void Fill(Component c)
        {
            var stubs = typeof(Object).Assembly;
            if (c.GetType().Assembly == stubs) return;
            for (Type t = c.GetType(); t != null && t.Assembly != stubs; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (!Serialized(f, true) || f.IsInitOnly || !typeof(Object).IsAssignableFrom(ft) || ft.Assembly != stubs
                        || ft.IsAbstract || ft == typeof(Object) || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)
                        || f.GetValue(c) != null) continue;
                    object v = null;
                    if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                    {
                        var child = c.transform.Find(f.Name)?.gameObject;
                        if (child == null)
                        {
                            child = new GameObject(f.Name, ft == typeof(RectTransform) || c.transform is RectTransform);
                            child.transform.SetParent(c.transform, false);
                        }
                        v = ft == typeof(GameObject) ? child : (object)(child.GetComponent(ft) ?? child.AddComponent(ft));
                    }
                    else
                    {
                        try { var o = (Object)Activator.CreateInstance(ft, true); o.name = f.Name; v = o; }
                        catch (MissingMethodException) { }
                    }
                    if (v != null) f.SetValue(c, v);
                }
        }
    }
}
