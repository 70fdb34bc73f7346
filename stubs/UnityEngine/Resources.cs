// Stand-in for Unity's engine: Resources, loading ScriptableObject assets from JSON files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new();
        static readonly Dictionary<Type, FieldInfo[]> serialized = new();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => LoadPath(path) as T;

        public static T[] LoadAll<T>(string folder) where T : Object
        {
            string dir = Path.Combine(Root, folder.Trim('/'));
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories)
                .Select(f => Path.ChangeExtension(Path.GetRelativePath(Root, f), null).Replace('\\', '/'))
                .OrderBy(p => p, StringComparer.Ordinal)
                .Select(LoadPath).OfType<T>().ToArray();
        }

        static Object LoadPath(string path)
        {
            path = path.Trim('/');
            if (cache.TryGetValue(path, out var cached)) return cached;
            string file = Path.Combine(Root, path + ".json");
            if (!File.Exists(file)) return null;
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            var json = doc.RootElement;
            string script = json.TryGetProperty("script", out var s) ? s.GetString() : null;
            // The class is the first loaded non-abstract ScriptableObject type whose short name
            // equals the "script" string, whereas Unity resolves an asset's class from its script
            // reference.
            Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(SafeTypes)
                .FirstOrDefault(t => t.Name == script && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
                ?? throw new InvalidDataException("Resources/" + path + ".json: no ScriptableObject class named '" + script + "'.");
            var asset = ScriptableObject.CreateInstance(type);
            asset.name = Path.GetFileName(path);
            cache[path] = asset; // cached before filling, so circular references resolve
            Fill(asset, json);
            FillDefaults(asset, 0);
            return asset;
        }

        static Type[] SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t is not null).ToArray(); }
        }

        // Fields Unity serializes: public or [SerializeField], declared on the class or its bases.
        static FieldInfo[] SerializedFields(Type type)
        {
            if (serialized.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            // Public readonly fields are collected here as well, while Unity's serializer skips
            // readonly fields.
            for (var t = type; t is not null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))));
            return serialized[type] = list.ToArray();
        }

        static void Fill(object target, JsonElement json)
        {
            var fields = SerializedFields(target.GetType());
            foreach (var prop in json.EnumerateObject())
            {
                var f = fields.FirstOrDefault(x => x.Name == prop.Name);
                if (f is not null) f.SetValue(target, Convert(prop.Value, f.FieldType));
            }
        }

        static object Convert(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t == typeof(int) || t == typeof(float) || t == typeof(double) || t == typeof(long))
                return System.Convert.ChangeType(e.GetDouble(), t);
            if (t.IsEnum) return e.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, e.GetInt32()) : Enum.Parse(t, e.GetString());
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                var o = LoadPath(e.GetString());
                return t.IsInstanceOfType(o) ? o : null;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                // A reference to any other engine object, such as a Sprite or AudioClip, becomes a
                // new empty object whose only content is the JSON string as its name, whereas
                // Unity would load the referenced asset itself.
                var placeholder = (Object)Activator.CreateInstance(t, true);
                placeholder.name = e.GetString();
                return placeholder;
            }
            if (t.IsArray)
            {
                var items = e.EnumerateArray().ToArray();
                var arr = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(Convert(items[i], t.GetElementType()), i);
                return arr;
            }
            if (IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in e.EnumerateArray()) list.Add(Convert(item, t.GetGenericArguments()[0]));
                return list;
            }
            object obj = Activator.CreateInstance(t); // boxed for structs, so Fill changes the box
            Fill(obj, e);
            return obj;
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool IsSerializableClass(Type t) =>
            t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);

        /// <summary>Like Unity's serializer: null lists, arrays and [Serializable] class fields become empty ones.</summary>
        internal static void FillDefaults(object target, int depth)
        {
            if (depth > 10) return; // Unity's serialization depth limit
            foreach (var f in SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                object v = f.GetValue(target);
                if (v is null)
                {
                    if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t) || IsSerializableClass(t)) v = Activator.CreateInstance(t);
                    else continue;
                    f.SetValue(target, v);
                }
                if (IsSerializableClass(t)) FillDefaults(v, depth + 1);
                else if (v is IList items)
                    foreach (var item in items)
                        if (item is not null && IsSerializableClass(item.GetType())) FillDefaults(item, depth + 1);
            }
        }
    }
}
