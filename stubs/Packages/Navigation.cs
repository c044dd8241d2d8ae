// A stand-in for Unity's navigation (UnityEngine.AI, Unity.AI.Navigation).
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            return false;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public bool isStopped { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public Vector3 destination { get; set; }
        public bool isOnNavMesh => false;
        public bool hasPath => false;
        public float remainingDistance => 0;
        public bool SetDestination(Vector3 target) { destination = target; return false; }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; return true; }
    }
}

namespace Unity.AI.Navigation
{
    public class NavMeshSurface : UnityEngine.MonoBehaviour
    {
        public void BuildNavMesh() { }
    }
}
