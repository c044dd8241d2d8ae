// A stand-in for Unity's serializer: field defaults on creation and the copy that Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType)));
            return cache[type] = list.ToArray();
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && (t.IsValueType || !t.IsGenericType || t.Namespace == "UnityEngine.Events");
        }

        // A new object as the serializer makes one: through its parameterless constructor, or without any.
        internal static object New(Type t) =>
            t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        static bool IsPlainClass(Type t) => t.IsClass && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t)
            && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        // What the serializer gives a null field: an empty string, list or array, or a new serializable object.
        internal static void ApplyDefaults(object obj, int depth = 0)
        {
            // Nested plain objects are filled only to depth 7 here, below Unity's serialization
            // depth limit of 10.
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                Type t = f.FieldType;
                object v = f.GetValue(obj);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (!IsPlainClass(t) && !typeof(Object).IsAssignableFrom(t)) v = Activator.CreateInstance(t);
                    else if (IsPlainClass(t)) v = New(t);
                    if (v != null) f.SetValue(obj, v);
                }
                if (v != null && IsPlainClass(t) && depth < 7) ApplyDefaults(v, depth + 1);
            }
        }

        // Copies a serialized value, pointing references inside the copied hierarchy at their copies.
        internal static object Copy(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l) nl.Add(Copy(e, map));
                    return nl;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            object copy = t.IsValueType ? v : New(t);
            CopyFields(v, copy, map);
            return copy;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()).Concat(NativeFields(from.GetType()))) f.SetValue(to, Copy(f.GetValue(from), map));
        }

        // What Unity keeps natively for its own components: the stand-in's own fields below the object model.
        static IEnumerable<FieldInfo> NativeFields(Type type)
        {
            Type[] model = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };
            for (Type t = type; t != null && !model.Contains(t); t = t.BaseType)
                if (t.Assembly == typeof(Object).Assembly)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsDefined(typeof(SerializeField), false)) yield return f;
        }
    }

    internal static class Cloner
    {
        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var so = (Object)Activator.CreateInstance(original.GetType(), true);
                Serializer.CopyFields(original, so, new Dictionary<Object, Object>());
                so.name = original.name + "(Clone)";
                return (T)so;
            }
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool wasBuilding = Engine.BuildingAssets;
            Engine.BuildingAssets = true;
            GameObject copy = CopyTree(source, map);
            Engine.BuildingAssets = wasBuilding;
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                Serializer.CopyFields(pair.Key, pair.Value, map);
            copy.name = source.name + "(Clone)";
            Transform t = copy.transform;
            if (parent != null)
            {
                var stays = worldPositionStays ? (t.localPosition, t.localRotation) : default;
                SetParentQuiet(t, parent);
                if (worldPositionStays && position == null) { t.position = stays.localPosition; t.rotation = stays.localRotation; }
            }
            if (position != null) { t.position = position.Value; t.rotation = rotation.Value; }
            // The copy becomes live at once: registered, then awoken where active.
            var all = new List<GameObject>();
            Collect(copy, all);
            foreach (GameObject go in all) { go.isAsset = wasBuilding; if (!wasBuilding) Engine.Register(go); }
            if (!wasBuilding)
            {
                foreach (GameObject go in all)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
                foreach (GameObject go in all)
                    if (!go.destroyed && go.activeInHierarchy)
                        foreach (Component c in go.components.ToList()) Engine.Awaken(c);
            }
            return original is GameObject ? (T)(Object)copy : (T)map[original];
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, all);
        }

        static void SetParentQuiet(Transform t, Transform parent)
        {
            bool asset = t.gameObject.isAsset;
            t.gameObject.isAsset = true;
            t.SetParent(parent, false);
            t.gameObject.isAsset = asset;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0])
            {
                tag = source.tag, layer = source.layer, activeSelfFlag = source.activeSelf
            };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.Attach(go);
                go.components.Add(nc);
                if (c is Behaviour b) ((Behaviour)nc).SetEnabledQuiet(b.enabled);
                map[c] = nc;
            }
            foreach (Transform child in source.transform.children)
                SetParentQuiet(CopyTree(child.gameObject, map).transform, go.transform);
            return go;
        }
    }
}
