/*
 * Gives an NPC a forward sight cone and a timed memory of players. Each frame Update counts down
 * every remembered player's time and drops expired ones, then, only while some player is within
 * activeSenseMaxPlayerRange, runs Scan on a fixed interval. Scan collects Player-layer colliders
 * within distance, keeps those that pass IsInSight in inSight, and subscribes or unsubscribes the
 * parent agent from each smart object's while-seen pool. A player newly added to memory, by sight
 * or trigger contact, makes the parent NPC replan; the first one widens the sphere trigger until
 * ResetSense shrinks it again. SetParentNPC must run before Scan, since IsInSight reads parentNPC.
 */
using NPC;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NPC
{
    public class SenseBase : MonoBehaviour, ISense
    {
        /// <summary>
        /// distance is both the scan radius and the cone's reach; angle is the half-width in
        /// degrees allowed on each side of forward; height sets the sight-line height in IsInSight,
        /// while yPos only offsets the gizmo cone.
        /// </summary>
        [SerializeField] private float distance = 20, angle = 20, height = 0.5f, yPos = 0.5f;
        [SerializeField] private Color meshColor = Color.magenta;
        /// <summary>
        /// Serialized so the current sightings show in the inspector; Scan clears and refills it
        /// every scan.
        /// </summary>
        [SerializeField] private List<GameObject> inSight = new List<GameObject>();
        /// <summary>
        /// Gives scanInterval = 1/30 ≈ 0.033 s. Update runs at most one Scan per frame, so at 60
        /// fps (deltaTime ≈ 0.0167) a scan happens about every second frame.
        /// </summary>
        private int scanFrequency = 30;
        /// <summary>
        /// Fixed buffer for OverlapSphereNonAlloc: at most 50 colliders are reported per scan, and
        /// any beyond that are ignored for that scan.
        /// </summary>
        Collider[] colliders = new Collider[50];
        /// <summary>
        /// Number of valid entries written into colliders by the last scan; entries past it are
        /// stale.
        /// </summary>
        private int count;
        private float scanInterval;
        /// <summary>
        /// Starts at 0, so the first Update with a player in range scans at once.
        /// </summary>
        private float scanTimer;
        [SerializeField]
        private LayerMask layers;
        [SerializeField]
        private LayerMask occlusionLayers;
        private Mesh mesh;
        /// <summary>
        /// Beyond this distance from the nearest player, scanning pauses, but memory still counts
        /// down.
        /// </summary>
        public float activeSenseMaxPlayerRange = 50;
        /// <summary>
        /// Seconds a player stays remembered after being seen or touching the trigger; each new
        /// sighting raises the timer back to this value.
        /// </summary>
        public float secondsRememberPlayer = 12f;
        /// <summary>
        /// Factor applied to the SphereCollider radius on first aggro and removed by ResetSense;
        /// e.g. radius 4 becomes 14 and is later divided back to 4.
        /// </summary>
        public float senseAwarenessMultiplier = 3.5f;
        /// <summary>
        /// True while the radius is widened, so the multiply in RememberPlayer and the divide in
        /// ResetSense each happen once per pair.
        /// </summary>
        private bool _firstAggro = false;
        NPCBase parentNPC;

        /// <summary>
        /// Remembered player object mapped to the seconds left before it is forgotten.
        /// </summary>
        Dictionary<GameObject, float> playersInMemory = new Dictionary<GameObject, float>();

        void Start()
        {
            layers = LayerMask.GetMask("Player");
            // Recomputed in OnValidate so editor changes agree with runtime.
            scanInterval = 1.0f / scanFrequency;
        }

        /// <summary>
        /// Turns the collider off for one frame and back on. Unity then reports players still
        /// overlapping the trigger through OnTriggerEnter again, so a forgotten player who never
        /// left can be remembered anew.
        /// </summary>
        private IEnumerator ResetTriggerCoroutine(Collider objectCollider)
        {
            objectCollider.enabled = false;
            yield return null; // Wait for one frame
            objectCollider.enabled = true;
        }

        /// <summary>
        /// Returns float.MaxValue when no player has a live object, and then Update skips scanning
        /// because MaxValue exceeds activeSenseMaxPlayerRange.
        /// </summary>
        public float GetClosestPlayerDistance()
        {
            float closest = float.MaxValue;
            foreach (PlayerInfo info in PartyInfo.instance.players)
            {
                if (info.obj == null)
                    continue;
                float distance = Vector3.Distance(transform.position, info.obj.transform.position);
                if(distance < closest)
                {
                    closest = distance;
                }
            }
            return closest;
        }

        void Update()
        {
            // GetKnownPlayers returns a copy, so removing or reassigning dictionary entries inside
            // this loop does not break the enumeration.
            foreach (GameObject playerObj in GetKnownPlayers())
            {
                float duration = playersInMemory[playerObj];
                duration -= Time.deltaTime;
                // Example: 0.01 s left and deltaTime 0.016 gives -0.006, so the player is
                // forgotten this frame; exactly 0 is kept one more frame.
                if (duration < 0)
                {
                    playersInMemory.Remove(playerObj);
                    // Only the first Collider on this object is reset; expiry of several players
                    // in one frame starts one coroutine per player.
                    Collider coll = GetComponent<Collider>();
                    if (coll != null)
                    {
                        StartCoroutine(ResetTriggerCoroutine(coll));
                    }
                }
                else
                {
                    playersInMemory[playerObj] = duration;
                }
            }

            // The memory countdown above has already run, so forgetting goes on even while
            // scanning is paused.
            if (GetClosestPlayerDistance() > activeSenseMaxPlayerRange) return;

            scanTimer -= Time.deltaTime;
            if (scanTimer < 0)
            {
                // Adding the interval instead of resetting to it carries leftover time forward;
                // e.g. timer -0.01 becomes 0.023 rather than 0.033.
                scanTimer += scanInterval;
                Scan();
            }
        }

        public void SetParentNPC(NPCBase parent)
        {
            parentNPC = parent;
        }

        public NPCBase GetParentNPC()
        {
            return parentNPC;
        }

        /// <summary>
        /// Checks against the list from the most recent scan only, so the result can be up to one
        /// scan interval old.
        /// </summary>
        public bool IsObjectInSight(GameObject obj)
        {
            for (int i = 0; i < inSight.Count; i++)
            {
                if (inSight[i] == obj) return true;
            }
            return false;
        }

        public void IsObjectKnown()
        {

        }

        public void SetBlind()
        {

        }

        /// <summary>
        /// Divides the radius only when it was widened, undoing the single multiply from
        /// RememberPlayer. It then forgets all players and sightings without calling Replan.
        /// </summary>
        public void ResetSense()
        {
            if (_firstAggro)
            {
                SphereCollider coll = GetComponent<SphereCollider>();
                if (coll != null)
                {
                    coll.radius /= senseAwarenessMultiplier;
                }
                _firstAggro = false;
            }

            playersInMemory.Clear();
            inSight.Clear();
        }

        /// <summary>
        /// Builds a new list on each call, a snapshot that later memory changes do not affect.
        /// </summary>
        public List<GameObject> GetKnownPlayers()
        {
            List<GameObject> players = new List<GameObject>();
            foreach (var kvp in playersInMemory)
            {
                players.Add(kvp.Key);
            }
            return players;
        }

        public List<GameObject> GetObjectsInSight()
        {
            // Returns the live list itself; Scan clears and refills it, so a caller holding it
            // sees it change.
            return inSight;
        }

        private void Scan()
        {
            // QueryTriggerInteraction.Collide makes trigger colliders on the Player layer count
            // too.
            count = Physics.OverlapSphereNonAlloc(transform.position, distance, colliders, layers, QueryTriggerInteraction.Collide);
            // Copy of the previous sightings, needed afterwards to unsubscribe objects that
            // dropped out of the overlap entirely.
            List<GameObject> seenBefore = new List<GameObject>(inSight);
            inSight.Clear();

            // Looked up once per scan from this object upward; with no agent, sightings are still
            // recorded but no pools change.
            AI.Agent agent = GetComponentInParent<AI.Agent>();
            for (int i = 0; i < count; i++)
            {
                GameObject obj = colliders[i].gameObject;
                AI.SmartObject sobj = obj.GetComponent<AI.SmartObject>();

                if (IsInSight(obj))
                {
                    inSight.Add(obj);
                    if (obj.CompareTag("Player"))
                    {
                        // RememberPlayer returns false only for a player not yet remembered, so a
                        // replan happens once per fresh sighting, while repeat sightings just
                        // refresh the timer.
                        if(!RememberPlayer(obj, secondsRememberPlayer)){
                            parentNPC.GetIntent()?.Replan();
                        }
                    }
                    if (sobj != null && agent != null)
                    {
                        // Runs on every scan the object stays in sight, not only when it first
                        // appears.
                        AI.ActionManager.instance.SubscribeSmartObjectPool(agent, sobj, AI.ActionPoolTypes.AP_WHILE_SEEN);
                    }
                }
                else
                {
                    if (sobj != null && agent != null)
                    {
                        AI.ActionManager.instance.UnsubscribeSmartObjectPool(agent, sobj, AI.ActionPoolTypes.AP_WHILE_SEEN);
                    }
                }
            }

            // What was seen and is now out of the scan's reach is no longer seen either
            foreach (GameObject obj in seenBefore)
            {
                // Objects destroyed since the last scan compare equal to null under Unity's rules
                // and are skipped.
                AI.SmartObject sobj = obj != null ? obj.GetComponent<AI.SmartObject>() : null;
                // Catches objects that left the overlap sphere, which the loop above never saw
                // this time and so never unsubscribed.
                if (sobj != null && agent != null && !inSight.Contains(obj))
                {
                    AI.ActionManager.instance.UnsubscribeSmartObjectPool(agent, sobj, AI.ActionPoolTypes.AP_WHILE_SEEN);
                }
            }
        }

        /// <summary>
        /// Raises a remembered player's timer but never lowers it: 5 s left with minDuration 12
        /// becomes 12, while 15 s stays 15. Returns true if the player was already known and false
        /// if newly added. The first new player since the last ResetSense also widens the sphere
        /// trigger.
        /// </summary>
        public bool RememberPlayer(GameObject player, float minDuration)
        {
            if (playersInMemory.ContainsKey(player))
            {
                // If the player is already in memory, update the duration if needed
                if (playersInMemory[player] < minDuration)
                {
                    playersInMemory[player] = minDuration;
                }
                return true;
            }
            else
            {
                // If the player is not in memory, add them with the specified minimum duration
                playersInMemory[player] = minDuration;

                // Later new players do not widen the radius again until ResetSense clears the
                // flag.
                if (!_firstAggro)
                {
                    _firstAggro = true;
                    SphereCollider coll = GetComponent<SphereCollider>();
                    if (coll != null)
                    {
                        coll.radius *= senseAwarenessMultiplier;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Rejects this object, the parent NPC, the parent NPC's direct children and any object
        /// named "FaceCube". Anything within 0.3 units counts as seen without the angle and
        /// occlusion tests. Otherwise the target must lie within angle of forward and have no
        /// occlusionLayers hit along a level line between the two.
        /// </summary>
        private bool IsInSight(GameObject obj)
        {
            if (obj == gameObject || obj == GetParentNPC().gameObject || obj.transform.parent == GetParentNPC().transform || obj.name == "FaceCube")
                return false;

            Vector3 origin = transform.position;
            Vector3 dest = obj.transform.position;
            Vector3 direction = dest - origin;
            if (direction.magnitude < 0.3f)
            {
                return true; // If very close, consider the player in sight if within detection radius
            }
            // Flattening keeps a height difference from adding to the angle; with angle 20, a
            // target 30° off forward is rejected.
            direction.y = 0;
            float deltaAngle = Vector3.Angle(direction, transform.forward);
            if (Mathf.Abs(deltaAngle) > angle)
                return false;

            origin.y += height / 2;
            // The destination is lifted to the origin's height, so the Linecast runs level at this
            // object's height plus height/2.
            dest.y = origin.y;
            if (Physics.Linecast(origin, dest, occlusionLayers))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the gizmo wedge from unshared vertices, each triangle holding its own three. 132
        /// slots are filled exactly: 12 for the two flat sides plus 12 per segment for the far, top
        /// and bottom faces, 10 × 12 = 120.
        /// </summary>
        private Mesh CreateVisionCone()
        {
            Mesh mesh = new Mesh();
            int segmentCount = 10;
            int numTriangles = (segmentCount + 1) * 4 * 3;
            Vector3[] vertices = new Vector3[numTriangles];
            int[] triangles = new int[numTriangles];

            Vector3 bottomCenter = Vector3.zero + Vector3.up * yPos;
            Vector3 bottomLeft = Quaternion.Euler(0, -angle, 0) * Vector3.forward * distance + Vector3.up * yPos;
            Vector3 bottomRight = Quaternion.Euler(0, angle, 0) * Vector3.forward * distance + Vector3.up * yPos;

            // Top vertices sit height + yPos above the bottom ones; with the defaults, the bottom
            // is at y 0.5 and the top at 1.5.
            Vector3 topCenter = bottomCenter + Vector3.up * (height + yPos);
            Vector3 topRight = bottomRight + Vector3.up * (height + yPos);
            Vector3 topLeft = bottomLeft + Vector3.up * (height + yPos);

            int vert = 0;
            // left side
            vertices[vert++] = bottomCenter;
            vertices[vert++] = bottomLeft;
            vertices[vert++] = topLeft;

            vertices[vert++] = topLeft;
            vertices[vert++] = topCenter;
            vertices[vert++] = bottomCenter;

            // right side
            vertices[vert++] = bottomCenter;
            vertices[vert++] = topCenter;
            vertices[vert++] = topRight;

            vertices[vert++] = topRight;
            vertices[vert++] = bottomRight;
            vertices[vert++] = bottomCenter;

            // Sweeps from -angle to +angle in equal steps; with angle 20 and 10 segments each step
            // is 4°.
            float currentAngle = -angle;
            float deltaAngle = (angle * 2) / segmentCount;
            for (int i = 0; i < segmentCount; ++i)
            {
                bottomLeft = Quaternion.Euler(0, currentAngle, 0) * Vector3.forward * distance + Vector3.up * yPos;
                bottomRight = Quaternion.Euler(0, currentAngle + deltaAngle, 0) * Vector3.forward * distance + Vector3.up * yPos;

                topRight = bottomRight + Vector3.up * (height + yPos);
                topLeft = bottomLeft + Vector3.up * (height + yPos);

                // far side
                vertices[vert++] = bottomLeft;
                vertices[vert++] = bottomRight;
                vertices[vert++] = topRight;
                vertices[vert++] = topRight;
                vertices[vert++] = topLeft;
                vertices[vert++] = bottomLeft;

                // top
                vertices[vert++] = topCenter;
                vertices[vert++] = topLeft;
                vertices[vert++] = topRight;

                // bottom
                vertices[vert++] = bottomCenter;
                vertices[vert++] = bottomLeft;
                vertices[vert++] = bottomRight;

                currentAngle += deltaAngle;
            }

            // Identity indices, since each triangle already owns its three vertices in order.
            for (int i = 0; i < numTriangles; i++)
            {
                triangles[i] = i;
            }

            mesh.vertices = vertices;
            mesh.triangles = triangles;
            // Needed so the gizmo mesh is shaded; normals come from the unshared triangles, giving
            // flat faces.
            mesh.RecalculateNormals();

            return mesh;
        }

        /// <summary>
        /// Runs in the editor when inspector values change, rebuilding the cone so the gizmo
        /// follows distance, angle, height and yPos.
        /// </summary>
        private void OnValidate()
        {
            scanInterval = 1.0f / scanFrequency;
            mesh = CreateVisionCone();
        }

        private void OnDrawGizmos()
        {
            // The mesh exists only after OnValidate has run, so nothing is drawn before that.
            if (mesh)
            {
                Gizmos.color = meshColor;
                // The cone is built in local space, so the transform's position and rotation place
                // it to match the sight test.
                Gizmos.DrawMesh(mesh, transform.position, transform.rotation);
            }
        }

        /// <summary>
        /// A player entering the trigger is remembered as if seen. Another NPC tagged "Enemy" with
        /// an enabled sense receives every player this NPC remembers, with the time left. Because
        /// RememberPlayer only raises timers, the other NPC replans once if any player was new to
        /// it.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.CompareTag("Player"))
            {
                if (!RememberPlayer(other.gameObject, secondsRememberPlayer))
                {
                    parentNPC.GetIntent()?.Replan();
                }
            }
            else if (other.gameObject.CompareTag("Enemy"))
            {
                NPCBase enemy = other.gameObject.GetComponent<NPCBase>();
                SenseBase enemySense = enemy?.GetSense();
                if (enemySense != null && enemySense.enabled)
                {
                    bool shouldReplan = false;
                    foreach (var remembered in playersInMemory)
                    {
                        // A player new to the other NPC may also widen that NPC's trigger, through
                        // its own first-aggro path.
                        bool alreadyKnew = enemySense.RememberPlayer(remembered.Key, remembered.Value);
                        if (!alreadyKnew)
                        {
                            shouldReplan = true;
                        }
                    }
                    if (shouldReplan)
                    {
                        enemy.GetIntent()?.Replan();
                    }
                }
            }
        }
    }
}
