// Stands in for Unity's engine core: Resources.Load from src/Resources (data files) with blank placeholders for missing art and prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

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
            if (type == typeof(GameObject) || type == typeof(Object)) return Prefab(name);
            if (type == typeof(TextAsset) || type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        // A blank UI screen, kept out of the scene (an asset): RectTransform, Canvas and the game's class named like the path's last part.
        static GameObject Prefab(string name)
        {
            var go = new GameObject(name, true) { asset = true };
            go.AddComponent(typeof(Canvas));
            Type script = GameClass(name);
            if (script != null) go.AddComponent(script);
            return go;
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
