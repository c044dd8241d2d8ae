// A stand-in for Unity's player loop: object registry, lifecycle messages, frames, coroutines, Invoke and Destroy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal sealed class Invocation
        {
            public readonly MonoBehaviour target; public readonly string method; public readonly float due;
            public Invocation(MonoBehaviour target, string method, float due) { this.target = target; this.method = method; this.due = due; }
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static List<GameObject> deferred;
        internal static bool BuildingAssets;
        internal static int phase; // 0 update, 1 end of frame

        static GameObject[] live;
        static Collider[] colliders;
        // The live objects and their colliders, as snapshots that are taken again after any object or component comes or goes.
        internal static IEnumerable<GameObject> Live => live ?? (live = objects.Where(g => !g.destroyed).ToArray());
        internal static Collider[] Colliders => colliders ?? (colliders = Live.SelectMany(g => g.components.OfType<Collider>()).ToArray());
        internal static void Changed() { live = null; colliders = null; }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            Changed();
            deferred?.Add(go);
        }

        // Scene loading defers Awake/OnEnable until the whole scene is built, as deserialization does.
        internal static void BeginDeferred() => deferred = new List<GameObject>();
        internal static void EndDeferred()
        {
            List<GameObject> list = deferred;
            deferred = null;
            foreach (GameObject go in list)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToList()) Awaken(c);
        }

        internal static void Awaken(Component c)
        {
            if (deferred != null && deferred.Contains(c.gameObject)) return;
            if (!(c is MonoBehaviour mb) || c.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Call(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnEnable");
        }

        // Applies a change that may (de)activate a hierarchy and sends the matching messages.
        internal static void ChangeActivation(GameObject root, Action change)
        {
            if (root.isAsset) { change(); return; }
            var before = root.SelfAndDescendants(true).ToDictionary(g => g, g => g.activeInHierarchy);
            change();
            foreach (var pair in before)
            {
                GameObject go = pair.Key;
                bool now = go.activeInHierarchy;
                if (now == pair.Value || go.destroyed) continue;
                foreach (Component c in go.components.ToList())
                {
                    if (now) Awaken(c);
                    else if (c is MonoBehaviour mb && mb.awoken && mb.enabled)
                    {
                        Messages.Call(mb, "OnDisable");
                        foreach (Coroutine co in coroutines.Where(co => co.owner == mb)) co.done = true;
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.T.children.ToList()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (Component c in go.components.ToList()) DestroyComponent(c, active);
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
                Changed();
            }
            else if (obj is Component c && !(c is Transform)) DestroyComponent(c, c.gameObject.activeInHierarchy);
            else if (!(obj is Component)) obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb && mb.awoken)
            {
                if (active && mb.enabled) Messages.Call(mb, "OnDisable");
                Messages.Call(mb, "OnDestroy");
            }
            c.destroyed = true;
            c.Owner.components.Remove(c);
            Changed();
            if (c is MonoBehaviour m) behaviours.Remove(m);
            coroutines.RemoveAll(co => co.owner == c);
            invokes.RemoveAll(i => i.target == c);
        }

        // A fresh player: every object, queue and coroutine is gone.
        internal static void Reset()
        {
            foreach (GameObject go in Live.Where(g => g.T.parent == null).ToList()) DestroyNow(go);
            destroyQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            Time.timeScale = 1;
            AkSoundEngine.Reset();
        }

        // Tears down everything but what survives scene loads, and the scene's nav mesh.
        internal static void Unload()
        {
            UnityEngine.AI.NavMesh.areas.Clear();
            foreach (GameObject go in Live.Where(g => g.T.parent == null && !g.dontDestroy).ToList()) DestroyNow(go);
            destroyQueue.RemoveAll(d => d.obj.destroyed);
        }

        static IEnumerable<MonoBehaviour> Running() =>
            behaviours.ToList().Where(b => !b.destroyed && b.enabled && b.awoken && b.Owner.activeInHierarchy);

        // Only what has started gets the per-frame messages.
        static IEnumerable<MonoBehaviour> Updating() => Running().Where(b => b.started);

        internal static void StartPending()
        {
            foreach (MonoBehaviour b in Running().Where(b => !b.started))
            {
                if (b.destroyed || !b.isActiveAndEnabled) continue;
                b.started = true;
                Messages.Call(b, "Start");
            }
        }

        // The player's window gains or loses focus: the active scripts hear of it.
        internal static void Focus(bool hasFocus)
        {
            foreach (MonoBehaviour b in Running()) if (!b.destroyed && b.isActiveAndEnabled) Messages.Call(b, "OnApplicationFocus", hasFocus);
        }

        // The stand-in's own parts that run each frame: animators after Update (0), cameras after LateUpdate (1).
        static void Tick(int phase)
        {
            foreach (ITicked t in Live.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<ITicked>()).ToList()) t.Tick(phase);
        }

        // One frame of dt seconds of unscaled time.
        internal static void Frame(float dt)
        {
            Time.Advance(dt);
            StartPending();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f && Time.timeScale > 0)
            {
                Time.BeginFixed();
                foreach (MonoBehaviour b in Updating()) if (!b.destroyed && b.isActiveAndEnabled) Messages.Call(b, "FixedUpdate");
                Physics.Step();
                Time.EndFixed();
            }
            StartPending();
            foreach (MonoBehaviour b in Updating()) if (!b.destroyed && b.isActiveAndEnabled) Messages.Call(b, "Update");
            foreach (Invocation i in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(i);
                // An invoke whose method is missing is skipped silently here, because
                // Messages.Call just returns false; Unity logs an error that the method couldn't
                // be called.
                if (!i.target.destroyed) Messages.Call(i.target, i.method);
            }
            phase = 0;
            foreach (Coroutine co in coroutines.ToList()) if (!co.done && co.Ready()) co.Step();
            Tick(0);
            foreach (MonoBehaviour b in Updating()) if (!b.destroyed && b.isActiveAndEnabled) Messages.Call(b, "LateUpdate");
            Tick(1);
            phase = 1;
            foreach (Coroutine co in coroutines.ToList()) if (!co.done && co.Ready()) co.Step();
            phase = 0;
            coroutines.RemoveAll(co => co.done);
            SceneManager.LoadPending();
            foreach (var d in destroyQueue.Where(d => d.due <= Time.time + 1e-6f).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
        }
    }

    // Finds and calls message methods by name at any visibility on the runtime type; the most derived one wins.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return cache[(type, name)] = m;
        }

        internal static bool Call(object target, string name, object arg = null)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            // A number is passed to a parameter of another numeric type as converted.
            if (ps.Length == 1 && arg is IConvertible && ps[0].ParameterType.IsPrimitive && !ps[0].ParameterType.IsInstanceOfType(arg))
                arg = Convert.ChangeType(arg, ps[0].ParameterType);
            if (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) return false;
            Invoke(target, m, ps.Length == 0 ? null : new[] { arg ?? Default(ps[0].ParameterType) });
            return true;
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException;
                Debug.LogError(inner.GetType().Name + ": " + inner.Message + " in " + m.DeclaringType.Name + "." + m.Name + "\n" + inner.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
                return null;
            }
        }

        static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;

        internal static bool SendTo(IEnumerable<GameObject> targets, string name, object arg)
        {
            bool any = false;
            foreach (GameObject go in targets)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
                        any |= !b.destroyed && Call(b, name, arg);
            return any;
        }
    }
}
