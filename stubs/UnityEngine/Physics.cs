// A stand-in for Unity's physics: colliders in world space from their transforms, rigidbodies, and scene queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Holds colliders, rigidbodies and scene queries worked out in world space from each
    /// collider's transform. Queries test each enabled, undestroyed collider on an active object
    /// that the layer mask allows. Step moves non-kinematic bodies, pushes them out of solid
    /// colliders, and then sends trigger and collision messages by comparing this step's touching
    /// pairs with the last step's.
    /// </summary>
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public LayerMask excludeLayers { get; set; }

        // The nearest point of the collider to p (p itself when inside).
        public virtual Vector3 ClosestPoint(Vector3 p) => transform.position;
        internal virtual Vector3 Centre => transform.position;

        internal float Distance(Vector3 p) => (p - ClosestPoint(p)).magnitude;

        // A sphere around the collider, for a quick test before the exact one.
        internal virtual float Reach => Vector3.Scale(transform.lossyScale, Vector3.one).magnitude;

        // The collider as a core and a radius around it: a sphere's centre, a capsule's segment, a box's centre and least half size.
        internal virtual Vector3 Core(Vector3 towards, out float radius) { radius = 0; return Centre; }

        // For a point inside the collider: the way out and how far the surface is.
        internal virtual Vector3 Escape(Vector3 inside, out float depth) { depth = 0; return Vector3.up; }

        // Whether the two touch, and the normal and depth to push this one out of the other.
        internal bool Touch(Collider other, out Vector3 normal, out float depth)
        {
            Vector3 c = Core(other.Centre, out float r), q = other.ClosestPoint(c);
            for (int i = 0; i < 2; i++) { c = Core(q, out r); q = other.ClosestPoint(c); }
            Vector3 d = c - q;
            float gap = d.magnitude;
            if (gap > 1e-4f) { normal = d / gap; depth = r - gap; }
            else { normal = other.Escape(c, out float inside); depth = r + inside; }
            return depth >= -0.01f;
        }

        // The distance to the collider is convex along a ray: find its least value, then the first point that touches.
        internal virtual bool Raycast(Vector3 origin, Vector3 dir, float max, out RaycastHit hit)
        {
            hit = default;
            const float eps = 1e-4f;
            Vector3 near = origin + dir * Mathf.Clamp(Vector3.Dot(Centre - origin, dir), 0, max);
            if ((near - Centre).magnitude > Reach || Distance(origin) <= eps) return false;
            float lo = 0, hi = max;
            for (int i = 0; i < 60; i++)
            {
                float a = lo + (hi - lo) / 3, b = hi - (hi - lo) / 3;
                if (Distance(origin + dir * a) <= Distance(origin + dir * b)) hi = b; else lo = a;
            }
            float tMin = (lo + hi) / 2;
            if (Distance(origin + dir * tMin) > eps) return false;
            lo = 0; hi = tMin;
            for (int i = 0; i < 40; i++)
            {
                float m = (lo + hi) / 2;
                if (Distance(origin + dir * m) <= eps) hi = m; else lo = m;
            }
            Vector3 before = origin + dir * lo;
            hit = new RaycastHit { collider = this, point = origin + dir * hi, distance = hi, normal = (before - ClosestPoint(before)).normalized };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 Centre => transform.TransformPoint(center);
        internal override float Reach => Vector3.Scale(transform.lossyScale, size).magnitude / 2;
        Vector3 Half { get { Vector3 h = Vector3.Scale(transform.lossyScale, size) / 2; return new Vector3(Mathf.Abs(h.x), Mathf.Abs(h.y), Mathf.Abs(h.z)); } }
        internal override Vector3 Core(Vector3 towards, out float radius) { Vector3 h = Half; radius = Mathf.Min(h.x, Mathf.Min(h.y, h.z)); return Centre; }
        internal override Vector3 Escape(Vector3 inside, out float depth)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (inside - Centre), h = Half;
            int axis = 0;
            for (int i = 1; i < 3; i++) if (h[i] - Mathf.Abs(l[i]) < h[axis] - Mathf.Abs(l[axis])) axis = i;
            depth = h[axis] - Mathf.Abs(l[axis]);
            Vector3 n = Vector3.zero;
            n[axis] = l[axis] < 0 ? -1 : 1;
            return transform.rotation * n;
        }
        // The slabs between each pair of faces; a ray that starts inside hits nothing, as in Unity.
        internal override bool Raycast(Vector3 origin, Vector3 dir, float max, out RaycastHit hit)
        {
            hit = default;
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 o = inv * (origin - Centre), d = inv * dir, h = Half;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f) { if (Mathf.Abs(o[i]) > h[i]) return false; continue; }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (Mathf.Min(t1, t2) > near) { near = Mathf.Min(t1, t2); axis = i; }
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || near < 0 || near > max) return false;
            Vector3 n = Vector3.zero;
            n[axis] = d[axis] > 0 ? -1 : 1;
            hit = new RaycastHit { collider = this, point = origin + dir * near, distance = near, normal = transform.rotation * n };
            return true;
        }

        public override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 h = Half, local = Quaternion.Inverse(transform.rotation) * (p - Centre);
            return Centre + transform.rotation * new Vector3(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y), Mathf.Clamp(local.z, -h.z, h.z));
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Vector3 Centre => transform.TransformPoint(center);
        internal override float Reach => WorldRadius;
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
        public override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 d = p - Centre;
            return d.magnitude <= WorldRadius ? p : Centre + d.normalized * WorldRadius;
        }
        internal override Vector3 Core(Vector3 towards, out float r) { r = WorldRadius; return Centre; }
        internal override bool Raycast(Vector3 origin, Vector3 dir, float max, out RaycastHit hit)
        {
            hit = default;
            Vector3 m = origin - Centre;
            float r = WorldRadius, b = Vector3.Dot(m, dir), c = m.sqrMagnitude - r * r, disc = b * b - c;
            if (c <= 0 || disc < 0) return false;
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0 || t > max) return false;
            Vector3 point = origin + dir * t;
            hit = new RaycastHit { collider = this, point = point, distance = t, normal = (point - Centre).normalized };
            return true;
        }
        internal override Vector3 Escape(Vector3 inside, out float depth)
        {
            Vector3 d = inside - Centre;
            depth = WorldRadius - d.magnitude;
            return d.magnitude > 1e-4f ? d.normalized : Vector3.up;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;
        public int direction { get; set; } = 1;
        internal override Vector3 Centre => transform.TransformPoint(center);
        internal override float Reach => Mathf.Max(height / 2, radius) * Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Max(Mathf.Abs(transform.lossyScale.y), Mathf.Abs(transform.lossyScale.z)));

        // The segment between the two half-sphere centres, nearest a point, and the radius, in world space.
        internal override Vector3 Core(Vector3 p, out float r)
        {
            Vector3 s = transform.lossyScale;
            r = radius * Mathf.Max(Mathf.Abs(s[(direction + 1) % 3]), Mathf.Abs(s[(direction + 2) % 3]));
            Vector3 axis = Vector3.zero;
            axis[direction] = 1;
            axis = transform.rotation * axis;
            float half = Mathf.Max(0, height * Mathf.Abs(s[direction]) / 2 - r);
            return Centre + axis * Mathf.Clamp(Vector3.Dot(p - Centre, axis), -half, half);
        }
        public override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 q = Core(p, out float r), d = p - q;
            return d.magnitude <= r ? p : q + d.normalized * r;
        }
        internal override Vector3 Escape(Vector3 inside, out float depth)
        {
            Vector3 d = inside - Core(inside, out float r);
            depth = r - d.magnitude;
            return d.magnitude > 1e-4f ? d.normalized : Vector3.up;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        bool kinematic;
        // A kinematic body is moved, not simulated: it keeps no velocity of its own.
        public bool isKinematic { get => kinematic; set { kinematic = value; if (value) velocity = Vector3.zero; } }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public LayerMask excludeLayers { get; set; }

        /// <summary>
        /// Mass is taken as 1 here, whereas Unity divides Force by the body's mass before
        /// multiplying by the step, and divides Impulse by the mass alone.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float dt = Time.fixedDeltaTime;
            velocity += mode switch
            {
                ForceMode.Force => force * dt,
                ForceMode.Acceleration => force * dt,
                ForceMode.Impulse => force,
                _ => force,
            };
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        internal Collider collider { get; set; }
        public GameObject gameObject => collider.gameObject;
        public ContactPoint[] contacts { get; internal set; }
    }

    public static class Physics
    {
        internal const int DefaultRaycastLayers = ~(1 << 2);
        internal static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => Tags.Ignored(layer1, layer2);

        static IEnumerable<Collider> Colliders(int mask, QueryTriggerInteraction q) =>
            Engine.Colliders.Where(c => !c.destroyed && c.enabled && (mask & 1 << c.Owner.layer) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore) && c.Owner.activeInHierarchy);

        /// <summary>
        /// Hits come sorted nearest first and rays stop at 10000 units, whereas Unity returns
        /// RaycastAll hits in no set order and leaves an infinite distance unbounded.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 dir = direction.normalized;
            float max = Mathf.Min(maxDistance, 10000);
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask, q))
                if (c.Raycast(origin, dir, max, out RaycastHit hit)) hits.Add(hit);
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = RaycastAll(origin, direction, maxDistance, layerMask, q).FirstOrDefault();
            return hitInfo.collider != null;
        }
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) =>
            Raycast(start, end - start, out _, (end - start).magnitude, layerMask);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Colliders(layerMask, q).Where(c => c.Distance(position) <= radius).ToArray();
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = ~0, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            Collider[] found = OverlapSphere(position, radius, layerMask, q);
            int n = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, n);
            return n;
        }
        /// <summary>
        /// A collider counts only when its point nearest the box centre lies inside the box,
        /// whereas Unity tests the whole shapes for overlap, so a collider crossing the far end of
        /// a long box can be left out here.
        /// </summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = ~0, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            bool Inside(Vector3 p)
            {
                Vector3 l = Quaternion.Inverse(orientation) * (p - center);
                return Mathf.Abs(l.x) <= halfExtents.x && Mathf.Abs(l.y) <= halfExtents.y && Mathf.Abs(l.z) <= halfExtents.z;
            }
            return Colliders(layerMask, q).Where(c => Inside(c.ClosestPoint(center))).ToArray();
        }

        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static bool Ignores(Collider a, Collider b)
        {
            Rigidbody ra = a.GetComponentInParent<Rigidbody>(true), rb = b.GetComponentInParent<Rigidbody>(true);
            if (ra != null && ra == rb) return true;
            bool Excludes(Collider c, Rigidbody r, int layer) => ((c.excludeLayers | (r != null ? (int)r.excludeLayers : 0)) & 1 << layer) != 0;
            return Excludes(a, ra, b.gameObject.layer) || Excludes(b, rb, a.gameObject.layer) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);
        }

        // One fixed step: bodies move, solid colliders push them out, then the trigger and collision messages.
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            List<Collider> all = Engine.Colliders.Where(c => !c.destroyed && c.enabled && c.Owner.activeInHierarchy).ToList();
            var bodyOf = all.ToDictionary(c => c, c => c.GetComponentInParent<Rigidbody>(true));
            foreach (Rigidbody body in all.Select(c => bodyOf[c]).Where(b => b != null && !b.isKinematic).Distinct().ToList())
            {
                Vector3 v = body.velocity + (body.useGravity ? gravity * dt : Vector3.zero);
                if ((body.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                if ((body.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                if ((body.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                body.transform.position += v * dt;
                foreach (Collider own in all.Where(c => bodyOf[c] == body && !c.isTrigger))
                    foreach (Collider other in all)
                    {
                        if (other.isTrigger || bodyOf[other] == body) continue;
                        if ((own.Centre - other.Centre).magnitude > own.Reach + other.Reach || Ignores(own, other)) continue;
                        if (!own.Touch(other, out Vector3 n, out float depth) || depth <= 0) continue;
                        // Two bodies part sideways, each by half.
                        if (bodyOf[other] is Rigidbody pushed && !pushed.isKinematic)
                        {
                            n = new Vector3(n.x, 0, n.z).sqrMagnitude > 1e-6f ? new Vector3(n.x, 0, n.z).normalized : Vector3.right;
                            depth /= 2;
                        }
                        body.transform.position += n * depth;
                        float into = Vector3.Dot(v, n);
                        if (into < 0) v -= n * into;
                        // Sliding along the contact loses speed to friction: Unity's default material, 0.6 on both sides, averaged.
                        if (into < 0) v -= Vector3.ClampMagnitude(v - n * Vector3.Dot(v, n), 0.6f * -into);
                        // A body moving into another one hands it its speed along the contact.
                        if (into < 0 && bodyOf[other] is Rigidbody moved && !moved.isKinematic) moved.velocity += n * into;
                    }
                body.velocity = v;
            }

            var now = new HashSet<(Collider, Collider)>();
            var centre = all.ToDictionary(c => c, c => (c.Centre, c.Reach));
            foreach (Collider a in all.Where(c => bodyOf[c] != null))
                foreach (Collider b in all)
                {
                    if (a == b || now.Contains((b, a))) continue;
                    if ((centre[a].Centre - centre[b].Centre).magnitude > centre[a].Reach + centre[b].Reach + 0.02f || Ignores(a, b)) continue;
                    if (a.Touch(b, out _, out _)) now.Add((a, b));
                }
            foreach (var pair in now) Send(pair.Item1, pair.Item2, touching.Contains(pair) || touching.Contains((pair.Item2, pair.Item1)) ? "Stay" : "Enter");
            foreach (var pair in touching.Where(p => !now.Contains(p) && !now.Contains((p.Item2, p.Item1))).ToList())
                if (pair.Item1 && pair.Item2) Send(pair.Item1, pair.Item2, "Exit");
            touching.Clear();
            touching.UnionWith(now);
        }

        // Trigger messages to both sides where either is a trigger; collision messages where a body is not kinematic.
        static void Send(Collider a, Collider b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            if (!trigger && !new[] { a, b }.Any(c => c.GetComponentInParent<Rigidbody>(true) is Rigidbody r && !r.isKinematic)) return;
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                // Each collision gets a single contact point, the other collider's point nearest
                // this collider's centre, whereas Unity reports every contact its solver finds.
                object arg = trigger ? (object)other : new Collision { collider = other, contacts = new[] { new ContactPoint { point = other.ClosestPoint(self.Centre), normal = (self.Centre - other.ClosestPoint(self.Centre)).normalized } } };
                var targets = new List<GameObject> { self.gameObject };
                Rigidbody body = self.GetComponentInParent<Rigidbody>(true);
                if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
                foreach (GameObject go in targets)
                    foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToList())
                        // As in Unity, disabled scripts get these messages too.
                        if (!m.destroyed && m.Owner.activeInHierarchy) Messages.Call(m, (trigger ? "OnTrigger" : "OnCollision") + phase, arg);
            }
        }
    }
}
