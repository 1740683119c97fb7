// Stands in for Unity's JsonUtility: public and [SerializeField] fields, nested [Serializable] types, lists/arrays, enums as ints.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly JsonSerializerOptions Pretty = new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return Write(obj, obj.GetType(), 0).ToJsonString(prettyPrint ? Pretty : Plain);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // A MonoBehaviour or ScriptableObject type is still built here, through its
            // parameterless constructor or uninitialized; Unity's FromJson throws an
            // ArgumentException for those types.
            return Read(Parse(json), type, null);
        }

        static JsonNode Parse(string json)
        {
            try { return JsonNode.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        // Fields as Unity serializes them, base class first; the engine's own base classes hold none.
        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new Stack<Type>();
            for (Type c = t; c != null && c != typeof(object) && !(typeof(Object).IsAssignableFrom(c) && c.Assembly == typeof(Object).Assembly); c = c.BaseType)
                chain.Push(c);
            foreach (Type c in chain)
                foreach (FieldInfo f in c.GetFields(Declared))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType, true))
                        yield return f;
        }

        static Type Element(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool Serializable(Type t, bool allowList)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return true;
            Type e = Element(t);
            if (e != null) return allowList && Serializable(e, false);
            if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericType) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            return c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static JsonNode Write(object v, Type t, int depth)
        {
            if (t == typeof(string)) return JsonValue.Create((string)v ?? "");
            if (t.IsEnum) return JsonValue.Create(Convert.ToInt64(v));
            if (t.IsPrimitive) return JsonSerializer.SerializeToNode(v, t);
            Type e = Element(t);
            if (e != null)
            {
                var a = new JsonArray();
                if (v != null) foreach (object item in (IEnumerable)v) a.Add(Write(item, e, depth + 1));
                return a;
            }
            var o = new JsonObject();
            if (depth > 10) return o;
            if (v == null) v = New(t);
            foreach (FieldInfo f in Fields(t))
                o[f.Name] = Write(f.GetValue(v), f.FieldType, depth + 1);
            return o;
        }

        static object Read(JsonNode n, Type t, object existing)
        {
            if (n == null) return existing;
            if (t == typeof(string)) return n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
            if (t.IsEnum) return Enum.ToObject(t, JsonSerializer.Deserialize<long>(n));
            if (t.IsPrimitive) return JsonSerializer.Deserialize(n, t);
            Type e = Element(t);
            if (e != null)
            {
                var items = new List<object>();
                if (n is JsonArray arr) foreach (JsonNode item in arr) items.Add(Read(item, e, null) ?? (e.IsValueType ? New(e) : null));
                if (t.IsArray)
                {
                    Array array = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (!(n is JsonObject obj)) return existing;
            object target = existing ?? New(t);
            foreach (FieldInfo f in Fields(t))
                if (obj.TryGetPropertyValue(f.Name, out JsonNode fn))
                    f.SetValue(target, Read(fn, f.FieldType, Element(f.FieldType) != null ? null : f.GetValue(target)));
            return target;
        }
    }
}
