// A stand-in for UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        readonly int id = nextId++;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // Destroyed objects compare equal to null, as in Unity.
        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && IsNull(this);
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) Engine.ScheduleDestroy(obj, t);
        }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null, null, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Instantiate(original, parent, null, null, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Cloner.Instantiate(original, parent, null, null, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Instantiate(original, null, position, rotation, true);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Cloner.Instantiate(original, parent, position, rotation, true);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            if (typeof(GameObject).IsAssignableFrom(typeof(T)))
                return Engine.Live.Where(g => g.activeInHierarchy).OfType<T>().ToArray();
            return Engine.Live.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>()
                .Where(c => !(c is Behaviour b) || b.enabled).ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool dontDestroy;
        internal bool isAsset;
        Transform t;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            isAsset = Engine.BuildingAssets;
            t = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.Attach(this);
            components.Add(t);
            if (!isAsset) Engine.Register(this);
            foreach (Type type in types)
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        public Transform transform => destroyed ? throw new MissingReferenceException(this) : t;
        internal Transform T => t;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here; Unity logs an error when the tag is not defined in
        /// the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is accepted as a layer here; Unity logs an error for a value outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (t.parent == null || t.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Every object outside assets reports the active scene here, including objects marked with
        /// DontDestroyOnLoad, which Unity places in its own DontDestroyOnLoad scene.
        /// </summary>
        public Scene scene => isAsset ? default : SceneManager.GetActiveScene();

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag) return;
            Engine.ChangeActivation(this, () => activeSelfFlag = value);
        }
        /// <summary>
        /// A plain string comparison; Unity also logs an error when the tag given is not defined.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Serializer.ApplyDefaults(c);
            c.Attach(this);
            components.Add(c);
            Engine.Changed();
            if (c is MonoBehaviour mb && !isAsset) Engine.behaviours.Add(mb);
            if (!isAsset && activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in t.children.ToList())
                foreach (GameObject g in child.gameObject.SelfAndDescendants(includeInactive)) yield return g;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            SelfAndDescendants(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform p = t; p != null; p = p.parent)
                if (includeInactive || p.gameObject.activeInHierarchy)
                {
                    T c = p.gameObject.GetComponent<T>();
                    if (c != null) return c;
                }
            return default;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Messages.SendTo(new[] { this }, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            var chain = new List<GameObject>();
            for (Transform p = t; p != null; p = p.parent) chain.Add(p.gameObject);
            if (!Messages.SendTo(chain, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Messages.SendTo(SelfAndDescendants(false).ToList(), methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split('/', 2);
                return Engine.Live.Where(g => g.activeInHierarchy && g.transform.parent == null && g.name == parts[0])
                    .Select(g => g.transform.Find(parts[1])).FirstOrDefault(x => x != null && x.gameObject.activeInHierarchy)?.gameObject;
            }
            return Engine.Live.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            Tags.Check(tag);
            return Engine.Live.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }

    // What Unity throws when a destroyed object is used.
    internal sealed class MissingReferenceException : Exception
    {
        internal MissingReferenceException(Object o) : base("The object of type '" + o.GetType().Name + "' has been destroyed but you are still trying to access it.") { }
    }

    public class Component : Object
    {
        GameObject owner;
        internal virtual void Attach(GameObject go) { owner = go; }
        internal GameObject Owner => owner;
        public GameObject gameObject => destroyed ? throw new MissingReferenceException(this) : owner;
        public Transform transform => gameObject.transform;
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public bool CompareTag(string tag) => owner.CompareTag(tag);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => owner.GetComponentInParent<T>(includeInactive);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => owner.SendMessage(methodName, value, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => owner.SendMessageUpwards(methodName, value, options);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => owner.BroadcastMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (value == enabledFlag) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb && !gameObject.isAsset && gameObject.activeInHierarchy && mb.awoken)
                    Messages.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        internal bool isActiveAndEnabled => enabledFlag && gameObject.activeInHierarchy;
        internal void SetEnabledQuiet(bool value) { enabledFlag = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>
        /// The coroutine starts even on an inactive GameObject here; Unity logs an error that the
        /// coroutine couldn't be started because the GameObject is inactive, and does not run it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopAllCoroutines() { foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == this)) c.done = true; }

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation(this, methodName, Time.time + time));

    }

    public class ScriptableObject : Object
    {
        internal static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        internal static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.ApplyDefaults(so);
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
            return so;
        }
    }
}
