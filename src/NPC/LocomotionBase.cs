using AI;
using UnityEngine;
using UnityEngine.AI;

namespace NPC
{
    /// <summary>
    /// Moves and turns the NPC toward the current NavTarget. It also picks wander points near a
    /// tether (home) position and puts the agent back on the NavMesh.
    /// </summary>
    public class LocomotionBase : MonoBehaviour, ILocomotion
    {
        // World Wander: Scalars for distance into wander position, this is in value of the collider size (or should be).
        public float rangedAttackPositionalMargin = 3.4f;

        [SerializeField] private float destroyOffMapDelay = 4.0f;
        [SerializeField] private float onMeshThreshold = 1.3f;  // If the nav Mesh Agent is NOT within this value, throw an error. Will resolve or error out.

        public float wanderCheckRadius = 5.0f;
        public float tetherMaxDistance = 15.0f;
        public float tetherExceededPenaltyScalar = 3.0f;
        public float wanderDurationMin = .5f;
        public float wanderDurationMax = 1.9f;

        // Keep track of the parent NPCBase 
        private NPCBase parentNPC;

        private NavMeshAgent navAgent;
        private NavTarget currentTarget;
        private Rigidbody rigidBody;
        private Vector3 tetherPosition;

        void Start()
        {
            // Home starts at the spawn position until SetTetherPosition moves it.
            tetherPosition = transform.position;
            rigidBody = GetComponent<Rigidbody>();
            navAgent = GetComponent<NavMeshAgent>();

            if (navAgent == null)
            {
                Debug.Log("LocomotionBase.cs - Start - NPC has no NavMeshAgent component or it is not connected to Locomotion module in editor.");
            }
            else
            {
                // LateUpdate turns the NPC itself, yaw only, so the agent must not rotate it.
                navAgent.updateRotation = false;
            }
            
        }

        // Update is called once per frame
        void Update()
        {
            if (currentTarget != null)
            {
                if (currentTarget.UpdateTarget(parentNPC, navAgent))
                {
                    // SetDestination is called only while the target is valid and the agent is on
                    // the NavMesh.
                    if(navAgent != null && navAgent.isOnNavMesh)
                    {
                        navAgent.SetDestination(currentTarget.FollowTarget());
                    }
                }
            }
        }

        // Rotate towards target 
        private void LateUpdate()
        {
            if (currentTarget != null)
            {
                if (currentTarget.UpdateTarget(parentNPC, navAgent))
                {
                    // rotate towards
                    Vector3 towards = currentTarget.LookTarget() - transform.position;
                    // Skips near-zero directions, which give no usable look rotation.
                    if (towards.magnitude <= 0.01f)
                    {
                        return;
                    }

                    Vector3 lookRot = Quaternion.LookRotation(towards).eulerAngles;
                    // Keeps only yaw so the NPC never tilts toward targets above or below it.
                    lookRot.x = 0;
                    lookRot.z = 0;

                    transform.rotation = Quaternion.Euler(lookRot);
                }
            }
        }

        // Message sent by damageable to trigger visual or audio effects on death.
        public void OnDeath()
        {
            // Stop working
            if (navAgent!=null)
            {
                navAgent.enabled = false;
            }            
        }

        public void SetTetherPosition(Vector3 position)
        {
            tetherPosition = position;
        }

        public bool IsNavTargetSameAsActionTarget()
        {
            if (currentTarget == null)
            {
                // Having no target counts as matching the action target.
                return true;
            }
            return currentTarget.IsNavTargetSameAsActionTarget();
        }

        public void SetParentNPC(NPCBase parent)
        {
            parentNPC = parent;
        }
        public NPCBase GetParentNPC()
        {
            return parentNPC;
        }

        public void SetTarget(NavTarget target)
        {
            currentTarget = target;
            if (navAgent != null && navAgent.isOnNavMesh) 
            {
                // Setting a target resumes an agent halted by StopInPlace.
                navAgent.isStopped = false;
            }
        }

        public void StopInPlace()
        {
            if (navAgent == null || navAgent.isOnNavMesh == false) 
            {
                return;
            }
            navAgent.isStopped = true;
        }

        public void SetRigidBodyActive()
        {
        }

        public bool HasPath() 
        {
            return navAgent != null && navAgent.hasPath;
        }

        public float GetRemainingDistance()
        {
            if (currentTarget != null)
            {
                return Vector3.Distance(gameObject.transform.position, currentTarget.FollowTarget());
            }

            // With no target the distance is infinite, so range checks read as not arrived.
            return float.PositiveInfinity;
        }

        public Vector3 GetWanderPosition() 
        {
            // Scores 12 points, one every 30 degrees, on a circle of wanderCheckRadius times the x
            // scale. For example, 5 at scale 2 gives a radius of 10 and a wall check radius of 5.
            // Any finite score replaces this start value.
            Vector3 bestPosition = gameObject.transform.position; // e.g. a position under itself?
            float bestScore = float.MaxValue;

            // Set the candidate area.
            float radius = wanderCheckRadius * transform.localScale.x;
            float checkWallRadius = radius/2.0f;

            // Check different angles around the Unit.
            for (int angle = 0; angle < 360; angle += 30)
            {
                // Get rotated position
                Quaternion rotation = Quaternion.Euler(0, angle, 0);
                Vector3 localFacing = rotation * transform.forward;

                // Get check position in world space.
                Vector3 checkPosition = transform.position + (localFacing * radius);

                // Calculate score
                float score = CalculateWanderPenalty(checkPosition, checkWallRadius, tetherPosition);

                // Slightly favor positions close to the forward direction.
                if (angle <= 30 || angle >= 330)
                {
                    // Covers the 0, 30 and 330 degree samples, which get 20% off their penalty.
                    score *= 0.8f;
                }

                // Check score, lower is better
                if (score < bestScore)
                {
                    bestScore = score;
                    bestPosition = checkPosition;
                }
            }

            // Return the best scoring position found.
            return bestPosition;
        }

        private float CalculateWanderPenalty(Vector3 point, float overlapRadius, Vector3 tetherPosition)
        {
            // The random base breaks ties so equal spots are not always picked in the same order.
            float value = Random.Range(0.1f, 0.9f); // Slightly different between checks

            // Check walls!
            Collider[] colls = Physics.OverlapSphere(point, overlapRadius);

            // If we see walls, bad.
            value += colls.Length * 10;

            // No colliders at all is penalized as well.
            if (colls.Length == 0)
            {
                value += 20;
            }

            // Check navmesh.
            if (NavMesh.SamplePosition(point, out NavMeshHit hit, 1f, NavMesh.AllAreas))
            {
                // Calculate distance from surface
                float distanceToSurface = Vector3.Distance(point, hit.position);
                value +=  distanceToSurface;
            }
            else
            {
                // Off-mesh points get 1000, which outweighs any wall count a sample is likely to
                // reach.
                value += 1000;
            }

            float distanceFromHome = Vector3.Distance(point, tetherPosition);
            if (distanceFromHome > tetherMaxDistance)
            {
                // For example, a point 18 from home with a max of 15 and a scalar of 3 adds 9.
                value += (distanceFromHome - tetherMaxDistance) * tetherExceededPenaltyScalar;
            }           

            return value;
        }

        // Calling this off the bat to refresh the nav mesh agent mechanic.
        public void TurnOffAndBackOnAgainNavAgent()
        {
            if (navAgent == null)
            {
                return;
            }

            // Disabling first makes EnableNavMeshAgentSafely warp and check the agent again.
            navAgent.enabled = false;
            EnableNavMeshAgentSafely();

            // Do a quick pause with navAgent enabled to set destination.
            if (currentTarget != null && navAgent.isOnNavMesh)
            {
                navAgent.SetDestination(currentTarget.FollowTarget());
            }
        }

        /// <summary>
        /// Enables the agent, snaps it to its position, and checks it is on the NavMesh. On any
        /// failure the agent stays disabled. If handleByKilling is true and the enemy is not
        /// already dead, it is killed and destroyed after destroyOffMapDelay. Requires parentNPC to
        /// be set.
        /// </summary>
        public void EnableNavMeshAgentSafely(bool handleByKilling = true)
        {
            if (navAgent == null)
            {
                return;
            }

            try {
                navAgent.enabled = true;
                // Drops NPC to NavMesh (Else it throws a bunch of JELLY and wiggles around because it doesn't recognize gravity)
                navAgent.Warp(transform.position);

                // After warp, check NavMesh for position.
                if (!IsAgentOnNavMesh())
                {
                    navAgent.enabled = false;
                    // Thrown so this case runs the same catch handling as failures from enabling
                    // or warping.
                    throw new System.Exception("Agent is not close enough to NavMesh.");
                }
            } 
            catch 
            {
                navAgent.enabled = false;

                EnemyStats status = parentNPC.GetStatus();

                // Lets just kill the enemy, attempt to put him out of game? delete.
                if (handleByKilling && (status == null || !status.GetIsDead()))
                {
                    // Enable falling from the sky to hit floor.
                    if(rigidBody)
                    {
                        // Lets the body fall under physics now that no agent holds it.
                        rigidBody.useGravity = true;
                        rigidBody.isKinematic = false;                      
                    }

                    // Notifying of status.
                    if (status != null)
                    {
                        // Force the death.
                        status.Kill();
                    }
                    
                    Destroy(gameObject, destroyOffMapDelay);
                }
                
            }
        }

        // Returns if the agent is positioned on a NavMesh.
        public bool IsAgentOnNavMesh()
        {
            // Okay, not the cleanert but I need it, because the 0 positions no matter the pivot, moves the agent upwards a bit.
            // Noticing the agent because over the navmesh.
            Vector3 adjustedPos = transform.position;
            // Probes below the pivot by the x scale. For example, at y 5 with scale 1.5 it samples
            // y 3.5 within onMeshThreshold.
            adjustedPos.y = adjustedPos.y - transform.localScale.x;

            // Checks the surface for if it is near a navmesh.
            if (NavMesh.SamplePosition(adjustedPos, out NavMeshHit hit, onMeshThreshold, NavMesh.AllAreas))
            {
                return true;
            }
            return false;
        }
    }
}
