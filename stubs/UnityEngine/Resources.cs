// A stand-in for UnityEngine.Resources: assets by path from the JSON placeholders under Assets/Resources.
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
        /// <summary>
        /// Only this one folder is searched here, unlike Unity, which looks through every folder
        /// named Resources under Assets and treats them as one.
        /// </summary>
        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type) => Assets.OfType(Assets.Load(path), type);

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Path.GetRelativePath(Root, f)[..^5].Replace('\\', '/'))
                .Select(p => Assets.OfType(Assets.Load(p), type)).Where(a => a != null).ToArray();
        }
    }

    // Reads asset placeholders: a prefab (name, tag, layer, active, transform, components, children) or any
    // other asset (its type and members). A reference is an asset path, or {"ref": "Child/Path"} inside the prefab
    // (with "component" naming the component's type where the field's type does not).
    internal static class Assets
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly Assembly[] assemblies = { typeof(Object).Assembly, Assembly.Load("Game") };

        internal static Object OfType(Object asset, Type type)
        {
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        internal static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object found)) return found;
            string file = Path.Combine(Resources.Root, path + ".json");
            if (!File.Exists(file)) return null;
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
            JsonElement root = doc.RootElement;
            Object asset;
            if (root.TryGetProperty("type", out JsonElement type))
            {
                asset = (Object)Activator.CreateInstance(FindType(type.GetString()), true);
                Serializer.ApplyDefaults(asset);
                loaded[path] = asset;
                SetMembers(asset, root, null);
            }
            else
            {
                bool building = Engine.BuildingAssets;
                Engine.BuildingAssets = true;
                var pending = new List<(object, JsonElement)>();
                GameObject prefab = Build(root, null, pending);
                loaded[path] = asset = prefab;
                foreach (var (target, json) in pending) SetMembers(target, json, prefab);
                Engine.BuildingAssets = building;
            }
            asset.name = Path.GetFileName(path);
            return asset;
        }

        internal static Type FindType(string name) =>
            assemblies.SelectMany(a => a.GetTypes()).Where(t => t.FullName == name || t.Name == name)
                .OrderBy(t => t.FullName == name ? 0 : 1).FirstOrDefault() ?? throw new TypeLoadException("No type " + name);

        static GameObject Build(JsonElement e, Transform parent, List<(object, JsonElement)> pending)
        {
            GameObject go;
            if (e.TryGetProperty("prefab", out JsonElement copy))
            {
                go = Object.Instantiate((GameObject)Load(copy.GetString()));
                go.name = Path.GetFileName(copy.GetString());
            }
            else go = new GameObject();
            if (e.TryGetProperty("name", out JsonElement name)) go.name = name.GetString();
            if (e.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
            if (e.TryGetProperty("active", out JsonElement active)) go.activeSelfFlag = active.GetBoolean();
            if (parent != null) go.transform.SetParent(parent, false);
            if (e.TryGetProperty("position", out JsonElement p)) go.transform.localPosition = (Vector3)Value(p, typeof(Vector3), null);
            if (e.TryGetProperty("rotation", out JsonElement r)) go.transform.localRotation = (Quaternion)Value(r, typeof(Quaternion), null);
            if (e.TryGetProperty("scale", out JsonElement s)) go.transform.localScale = (Vector3)Value(s, typeof(Vector3), null);
            if (e.TryGetProperty("components", out JsonElement components))
                foreach (JsonElement c in components.EnumerateArray())
                {
                    Type type = FindType(c.GetProperty("type").GetString());
                    Component component = type == typeof(RectTransform) || type == typeof(Transform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
                    pending.Add((component, c));
                }
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray()) Build(child, go.transform, pending);
            return go;
        }

        static readonly string[] reserved = { "type", "name", "tag", "layer", "active", "position", "rotation", "scale", "components", "children", "prefab" };

        static void SetMembers(object target, JsonElement e, GameObject prefab)
        {
            foreach (JsonProperty p in e.EnumerateObject())
            {
                if (target is Component && reserved.Contains(p.Name) || target is Object && p.Name == "type") continue;
                SetMember(target, p.Name, p.Value, prefab);
            }
        }

        static void SetMember(object target, string member, JsonElement json, GameObject prefab)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(member, flags);
                if (f != null) { f.SetValue(target, Value(json, f.FieldType, prefab, f.GetValue(target))); return; }
                PropertyInfo p = t.GetProperty(member, flags);
                if (p != null && p.CanWrite) { p.SetValue(target, Value(json, p.PropertyType, prefab, p.GetValue(target))); return; }
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        static float[] Floats(JsonElement e) => e.EnumerateArray().Select(x => x.GetSingle()).ToArray();

        internal static object Value(JsonElement e, Type t, GameObject prefab, object existing = null)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return e.GetString();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt32());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t);
            if (t == typeof(object))
                return e.ValueKind switch
                {
                    JsonValueKind.String => e.GetString(),
                    JsonValueKind.True => true,
                    JsonValueKind.False => false,
                    _ => e.TryGetInt32(out int i) ? i : (object)e.GetSingle(),
                };
            if (t == typeof(Vector3)) { float[] v = Floats(e); return new Vector3(v[0], v[1], v[2]); }
            if (t == typeof(Vector2)) { float[] v = Floats(e); return new Vector2(v[0], v[1]); }
            if (t == typeof(Vector2Int)) { float[] v = Floats(e); return new Vector2Int((int)v[0], (int)v[1]); }
            if (t == typeof(Vector4)) { float[] v = Floats(e); return new Vector4(v[0], v[1], v[2], v[3]); }
            if (t == typeof(Color)) { float[] v = Floats(e); return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1); }
            if (t == typeof(Quaternion)) { float[] v = Floats(e); return Quaternion.Euler(v[0], v[1], v[2]); }
            if (t == typeof(LayerMask))
                return (LayerMask)(e.ValueKind == JsonValueKind.Array ? LayerMask.GetMask(e.EnumerateArray().Select(x => x.GetString()).ToArray()) : e.GetInt32());
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (e.ValueKind == JsonValueKind.String) return Resources.Load(e.GetString(), t);
                Transform at = prefab.transform.Find(e.GetProperty("ref").GetString());
                if (e.GetProperty("ref").GetString() == "") at = prefab.transform;
                if (at == null) throw new InvalidDataException("No object " + e.GetProperty("ref").GetString() + " in " + prefab.name);
                if (e.TryGetProperty("component", out JsonElement component)) t = FindType(component.GetString());
                return t == typeof(GameObject) || t == typeof(Object) ? at.gameObject : (object)at.gameObject.GetComponent(t);
            }
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = e.EnumerateArray().Select(x => Value(x, item, prefab)).ToList();
                if (t.IsArray)
                {
                    Array a = Array.CreateInstance(item, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (object x in items) list.Add(x);
                return list;
            }
            // A serializable class or struct: its members by name.
            object obj = existing ?? Serializer.New(t);
            if (existing == null && !t.IsValueType) Serializer.ApplyDefaults(obj);
            foreach (JsonProperty p in e.EnumerateObject()) SetMember(obj, p.Name, p.Value, prefab);
            return obj;
        }
    }
}
