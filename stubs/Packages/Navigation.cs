// A stand-in for Unity's navigation (UnityEngine.AI, Unity.AI.Navigation): the walkable tops of the scene's static colliders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        // Each walkable area: the top of a collider, as its lowest and highest corner.
        internal static readonly List<(Vector3 min, Vector3 max)> areas = new List<(Vector3, Vector3)>();

        /// <summary>
        /// The area mask is ignored here, while Unity's NavMesh.SamplePosition only looks at the
        /// areas the mask includes.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            float best = maxDistance;
            bool found = false;
            foreach (var (min, max) in areas)
            {
                var p = new Vector3(Mathf.Clamp(sourcePosition.x, min.x, max.x), max.y, Mathf.Clamp(sourcePosition.z, min.z, max.z));
                float d = Vector3.Distance(p, sourcePosition);
                if (d <= best) { best = d; hit = new NavMeshHit { position = p }; found = true; }
            }
            return found;
        }
    }

    // Walks in a straight line toward its destination at its speed, over the walkable area only.
    public class NavMeshAgent : Behaviour, ITicked
    {
        bool hasDestination;
        Vector3 target;
        public float speed { get; set; } = 3.5f;
        public bool isStopped { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public Vector3 destination { get => target; set { target = value; hasDestination = true; } }
        public bool isOnNavMesh => enabled && NavMesh.SamplePosition(transform.position, out _, 1, NavMesh.AllAreas);
        public bool hasPath => hasDestination && isOnNavMesh && NavMesh.SamplePosition(destination, out _, 1, NavMesh.AllAreas);
        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return isOnNavMesh;
        }
        public bool Warp(Vector3 newPosition)
        {
            bool found = NavMesh.SamplePosition(newPosition, out NavMeshHit hit, 1, NavMesh.AllAreas);
            transform.position = found ? hit.position : newPosition;
            return found;
        }

        void ITicked.Tick(int phase)
        {
            if (phase != 0 || !isActiveAndEnabled || !updatePosition || isStopped || !hasDestination) return;
            Vector3 here = transform.position, to = destination - here;
            to.y = 0;
            // The agent moves at full speed from the first frame, while Unity's NavMeshAgent
            // builds up speed by its acceleration and plans a path around obstacles.
            float step = speed * Time.deltaTime;
            if (to.magnitude < 1e-4f) return;
            Vector3 next = to.magnitude <= step ? new Vector3(destination.x, here.y, destination.z) : here + to.normalized * step;
            if (!NavMesh.SamplePosition(next, out NavMeshHit hit, 1, NavMesh.AllAreas)) return;
            transform.position = hit.position;
            if (updateRotation) transform.rotation = Quaternion.LookRotation(to);
        }
    }
}

namespace Unity.AI.Navigation
{
    using UnityEngine;
    using UnityEngine.AI;

    public class NavMeshSurface : MonoBehaviour
    {
        // The tops of the solid colliders that nothing moves.
        public void BuildNavMesh()
        {
            NavMesh.areas.Clear();
            foreach (Collider c in FindObjectsOfType<Collider>().Where(c => !c.isTrigger && c.enabled && !c.GetComponentInParent<Rigidbody>()))
            {
                Vector3 centre = c.Centre;
                float top = c.ClosestPoint(centre + Vector3.up * 1000).y;
                float x0 = c.ClosestPoint(centre + Vector3.left * 1000).x, x1 = c.ClosestPoint(centre + Vector3.right * 1000).x;
                float z0 = c.ClosestPoint(centre + Vector3.back * 1000).z, z1 = c.ClosestPoint(centre + Vector3.forward * 1000).z;
                NavMesh.areas.Add((new Vector3(x0, top, z0), new Vector3(x1, top, z1)));
            }
        }
    }
}
