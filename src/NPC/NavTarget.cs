/*
 * Defines the target strategies that LocomotionBase polls every frame. When UpdateTarget returns
 * true, FollowTarget becomes the nav agent destination and LookTarget becomes the facing point.
 * When it returns false, the target is skipped for that frame. There are three subclasses: a fixed
 * point, a moving object, and a point held at a given range from an object.
 */
using AI;
using UnityEngine;
using UnityEngine.AI;

namespace NPC
{
    public abstract class NavTarget
    {
        /// <summary>
        /// The base class returns false, so a plain NavTarget neither moves nor turns the NPC.
        /// </summary>
        public virtual bool UpdateTarget(NPCBase npc, NavMeshAgent agent)
        {
            return false;
        }   
        public virtual bool IsNavTargetSameAsActionTarget()
        {
            return true;
        } 
        public virtual Vector3 FollowTarget()
        {
            return Vector3.zero;
        }
        public virtual Vector3 LookTarget()
        {
            return Vector3.zero;
        } 
    }

    public class GoToPosition : NavTarget
    {
        public Vector3 Position = Vector3.zero;

        public GoToPosition(Vector3 position)
        {
            Position = position;
        }

        public override bool IsNavTargetSameAsActionTarget()
        {
            return false;
        }

        /// <summary>
        /// A fixed point never goes stale, so this always returns true.
        /// </summary>
        public override bool UpdateTarget(NPCBase npc, NavMeshAgent agent)
        {
            return true;
        }

        public override Vector3 FollowTarget()
        {
            return Position;
        }

        public override Vector3 LookTarget()
        {
            return Position;
        }
    }

    public class GoToObject : NavTarget
    {
        public GameObject ObjectRef;

        public GoToObject(GameObject objectRef)
        {
            ObjectRef = objectRef;
        }

        public override bool UpdateTarget(NPCBase npc, NavMeshAgent agent)
        {
            // Returns false once the object is destroyed, because Unity's null check covers that
            // case. LocomotionBase then skips FollowTarget and LookTarget, which would otherwise
            // dereference the missing object.
            return ObjectRef != null;
        } 

        public override Vector3 FollowTarget()
        {
            return ObjectRef.transform.position;
        }
        public override Vector3 LookTarget()
        {
            return ObjectRef.transform.position;
        }
    }

    public class GoToRangeFromObject : NavTarget
    {
        public GameObject ObjectRef;
        private float _range;
        public Vector3 targetPosition = Vector3.zero;

        public GoToRangeFromObject(GameObject objectRef, float range)
        {
            ObjectRef = objectRef;
            _range = range;
        }

        public override bool UpdateTarget(NPCBase npc, NavMeshAgent agent)
        {
            if (ObjectRef == null || agent == null)
            {
                return false;
            }

            // Closer than _range, a point on the ring around the object is chosen. Otherwise the
            // NPC heads straight for the object. With a range of 8, a distance of 5 triggers the
            // ring search and a distance of 12 targets the object itself. This is recomputed on
            // every call.
            if ((ObjectRef.transform.position - agent.transform.position).magnitude < _range)
            {
                targetPosition = FindOptimalPosition(agent);
            }
            else
            {
                targetPosition = ObjectRef.transform.position;
            }

            return true;
        }

        private Vector3 FindOptimalPosition(NavMeshAgent agent)
        {
            Vector3 bestPosition = ObjectRef.transform.position; // e.g. a position under the player?
            float bestScore = float.MaxValue;

            // The ring starts from the object's forward direction: 12 candidates at 30° steps,
            // each _range away. Strict less-than means a tie keeps the earlier angle.
            Vector3 forward = ObjectRef.transform.forward;

            // Check different angles around the player
            for (int angle = 0; angle < 360; angle += 30)
            {
                Quaternion rotation = Quaternion.Euler(0, angle, 0);
                Vector3 rotatedDirection = rotation * forward;
                Vector3 checkPosition = ObjectRef.transform.position + rotatedDirection.normalized * _range;
                float score = CalculatePositionScore(agent, checkPosition);
                
                if (score < bestScore)
                {
                    bestScore = score;
                    bestPosition = checkPosition;
                }
            }

            return bestPosition;
        }

        private float CalculatePositionScore(NavMeshAgent agent, Vector3 point)
        {
            float score = 0f;
            
            // Penalty for not being on a NavMesh
            NavMeshHit hit;
            // The sample radius equals _range. A miss adds 1000, which outweighs any on-mesh
            // candidate. The distance from the agent is added next. For example, a point 0.2 from
            // the mesh and 6 from the agent scores 6.2.
            if (NavMesh.SamplePosition(point, out hit, _range, NavMesh.AllAreas))
            {
                // Calculate distance from surface
                float distanceToSurface = Vector3.Distance(point, hit.position);
                score += distanceToSurface;
            }
            else
            {
                score += 1000;
            }

            // Penalty for choosing position away from current position
            score += Vector3.Distance(point, agent.gameObject.transform.position);

            return score;
        }

        public override Vector3 FollowTarget()
        {
            return targetPosition;
        }
        public override Vector3 LookTarget()
        {
            // The NPC faces the object itself, not the ring point it walks to.
            return ObjectRef.transform.position;
        }
        public override bool IsNavTargetSameAsActionTarget()
        {
            // False signals that the movement destination differs from the object the action
            // targets.
            return false;
        }
    }
}
