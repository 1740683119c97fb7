// Stands in for Unity's engine core: Resources.Load from src/Resources (data files, prefab layouts) with blank placeholders for missing art and prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textFiles = { ".xml", ".txt", ".json", ".bytes" };

        static string Root
        {
            get
            {
                // Unlike Unity, which loads from the built Resources folders, files are read from
                // disk: UNITY_RESOURCES_PATH if set, else src/Resources under the folder
                // Application.Up gives, or under the working directory.
                string set = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                if (!string.IsNullOrEmpty(set)) return set;
                string repo = Application.Up(Path.Combine("src", "Resources"));
                return Path.Combine(repo ?? Directory.GetCurrentDirectory(), "src", "Resources");
            }
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            if (cache.TryGetValue(key, out Object hit) && hit != null) return hit;
            Object o = Make(path, systemTypeInstance);
            if (o != null) cache[key] = o;
            return o;
        }

        static Object Make(string path, Type type)
        {
            string name = Path.GetFileName(path);
            string file = textFiles.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
            if (file != null && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(File.ReadAllBytes(file)) { name = name };
            // Unity gives null for a missing asset; here a GameObject or Object load always
            // returns a built prefab, with no children when there is no layout file.
            if (type == typeof(GameObject) || type == typeof(Object)) return Prefab(path);
            if (type == typeof(TextAsset) || type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
            // Any other missing type that is not a component, abstract or TextAsset gives a blank
            // instance named after the path's last part, where Unity would give null.
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        // A UI screen, kept out of the scene (an asset): RectTransform, Canvas, the children of its layout <path>.prefab.xml if there
        // is one (else none), and the game's class named like the path's last part.
        static GameObject Prefab(string path)
        {
            string name = Path.GetFileName(path), file = Path.Combine(Root, path + ".prefab.xml");
            var go = new GameObject(name, true) { asset = true };
            go.AddComponent(typeof(Canvas));
            var members = new List<KeyValuePair<Component, XElement>>();
            XElement layout = File.Exists(file) ? XDocument.Load(file).Root : null;
            if (layout != null) Build(go, layout, members);
            Type script = GameClass(name);
            if (script != null && go.GetComponent(script) == null) go.AddComponent(script);
            foreach (var m in members)
                foreach (var a in m.Value.Attributes()) Set(m.Key, a.Name.LocalName, a.Value, go.transform);
            return go;
        }

        // A layout element: <GameObject name=".." active="false"> elements are its children (made before its components, so a
        // field named like a child gets that child), any other element is a component named by its class.
        static void Build(GameObject go, XElement e, List<KeyValuePair<Component, XElement>> members)
        {
            foreach (var c in e.Elements("GameObject"))
            {
                var child = new GameObject((string)c.Attribute("name"), true);
                child.transform.SetParent(go.transform, false);
                Build(child, c, members);
                child.SetActive((string)c.Attribute("active") != "false");
            }
            foreach (var c in e.Elements().Where(x => x.Name != "GameObject"))
            {
                string type = c.Name.LocalName;
                Type t = typeof(Object).Assembly.GetTypes().FirstOrDefault(x => x.Name == type && typeof(Component).IsAssignableFrom(x)) ?? GameClass(type);
                members.Add(new KeyValuePair<Component, XElement>(go.GetComponent(t) ?? go.AddComponent(t), c));
            }
        }

        // A component's field or property from a layout attribute: a list of engine objects is their paths from the prefab's root,
        // split by ','; anything else is a plain value.
        static void Set(Component c, string member, string value, Transform root)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo f = c.GetType().GetField(member, all);
            PropertyInfo p = f == null ? c.GetType().GetProperty(member, all) : null;
            Type t = f != null ? f.FieldType : p.PropertyType;
            object v;
            if (typeof(IList).IsAssignableFrom(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                Type item = t.GetGenericArguments()[0];
                foreach (string part in value.Split(','))
                {
                    Transform found = root.Find(part.Trim());
                    list.Add(item == typeof(GameObject) ? found.gameObject : (object)found.GetComponent(item));
                }
                v = list;
            }
            else v = Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
            if (f != null) f.SetValue(c, v); else p.SetValue(c, v);
        }

        static string Plain(string s) => s.Replace("-", "").Replace("_", "").ToLowerInvariant();

        static Type GameClass(string name)
        {
            try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
            string want = Plain(name);
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm == typeof(Object).Assembly || asm.IsDynamic || !asm.GetReferencedAssemblies().Any(a => a.Name == "UnityEngine")) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var t = types.FirstOrDefault(x => !x.IsAbstract && !x.ContainsGenericParameters && typeof(MonoBehaviour).IsAssignableFrom(x) && Plain(x.Name) == want);
                if (t != null) return t;
            }
            return null;
        }
    }
}
