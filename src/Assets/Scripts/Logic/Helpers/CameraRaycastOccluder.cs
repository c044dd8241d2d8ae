/*
 * Fades scenery that sits between this object's position and the characters. Each frame Update
 * gathers the Player-tagged objects and the aggroed enemies, sets current to each one in turn, and
 * calls CastRayFromCurrent, which records masked hits in objectsThisFrame (cleared each frame) and
 * occludedObjects (kept across frames). After each character's rays, the kept list is reconciled
 * against this frame's hits. Objects that are no longer hit get doFade false and are dropped, and
 * the rest get doFade true.
 */
using System.Collections.Generic;
using System.Linq;
using NPC;
using UnityEngine;
using UnityEngine.InputSystem.LowLevel;

public class CameraRaycastOccluder : MonoBehaviour {

    /// <summary>
    /// Only colliders on these layers can be picked up by the rays and faded.
    /// </summary>
    public LayerMask OcclusionMask;

    private GameObject[] players;
    private List<GameObject> enemies;
    
    private float horizontalOffsetDistance = .5f;
    private float verticalOffsetDistance = .5f;

    /// <summary>
    /// Objects currently marked for fading; it persists so that objects no longer hit can be found
    /// and given back their look.
    /// </summary>
    private List<GameObject> occludedObjects = new List<GameObject>();
    /// <summary>
    /// Everything any ray has hit so far this frame, summed over all players and enemies processed
    /// before the reconcile step.
    /// </summary>
    private List<GameObject> objectsThisFrame = new List<GameObject>();

    /// <summary>
    /// The character CastRayFromCurrent casts from; Update sets it before each call.
    /// </summary>
    private GameObject current;
    
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    private void Start() {
        players = GameObject.FindGameObjectsWithTag("Player");
    }

    // Update is called once per frame
    private void Update() {
        players = GameObject.FindGameObjectsWithTag("Player");
        enemies = EnemyInfo.GetAggroedEnemiesObjs();
        // With no tagged players nothing is cleared or reconciled, so every fader keeps its last
        // doFade value.
        if (players.Count() > 0) {
            objectsThisFrame.Clear();
            foreach (GameObject player in players) {
                current = player;
                //Cast rays in an X around the player
                CastRayFromCurrent();
                // Example: with offsets of .5, a player at (4, 1, 0) casts from (4, 1, 0), (4.5,
                // 1, 0), (3.5, 1, 0), (4, 1.5, 0) and (4, 0.5, 0), so a thin object covering only
                // part of the body is still caught.
                CastRayFromCurrent(horizontalOffsetDistance);
                CastRayFromCurrent(-horizontalOffsetDistance);
                CastRayFromCurrent(0, verticalOffsetDistance);
                CastRayFromCurrent(0, -verticalOffsetDistance);
                //Handle fading
                for (int j = 0; j < occludedObjects.Count; j++) {
                    if (!objectsThisFrame.Contains(occludedObjects[j])) {
                        ObjectOcclusionFade fader = occludedObjects[j].GetComponent<ObjectOcclusionFade>();

                        if (fader) {
                            fader.doFade = false;
                        }

                        occludedObjects.Remove(occludedObjects[j]);
                        // Stepping j back keeps the element that shifted into slot j from being
                        // skipped.
                        j--;
                    }
                    else {
                        ObjectOcclusionFade fader = occludedObjects[j].GetComponent<ObjectOcclusionFade>();
                        if (fader) {
                            fader.doFade = true;
                        }
                    }
                }
            }

            if (enemies.Count > 0) {
                foreach (var enemy in enemies) {
                    current = enemy;
                    // Enemies get a single centred ray instead of the player's five.
                    CastRayFromCurrent();
                    for (int j = 0; j < occludedObjects.Count; j++) {
                        if (!objectsThisFrame.Contains(occludedObjects[j])) {
                            ObjectOcclusionFade fader = occludedObjects[j].GetComponent<ObjectOcclusionFade>();

                            if (fader) {
                                fader.doFade = false;
                            }

                            occludedObjects.Remove(occludedObjects[j]);
                            j--;
                        }
                        else {
                            ObjectOcclusionFade fader = occludedObjects[j].GetComponent<ObjectOcclusionFade>();
                            if (fader) {
                                fader.doFade = true;
                            }
                        }
                    }
                }
            }

        }
    }

    //Cast a ray from the player position + a horizontal and/or vertical offset
    void CastRayFromCurrent(float horizontalOffset = 0f, float verticalOffset = 0f) {
        // The offsets are in world x and y, not relative to the character's facing.
        Vector3 origin = current.transform.position + new Vector3(horizontalOffset, verticalOffset, 0f);
        Vector3 toCamera = transform.position;
        Vector3 direction = toCamera - origin;

        //Draw debug ray
        Debug.DrawRay(origin, direction, Color.red);

        //Cast ray
        foreach (RaycastHit hit in Physics.RaycastAll(origin, direction, Vector3.Distance(toCamera, origin), OcclusionMask, QueryTriggerInteraction.Ignore)) {
            // The cast length stops at this object's position, so only things in between count,
            // and triggers are ignored. These Contains checks keep an object that several rays hit
            // listed once.
            if (!objectsThisFrame.Contains(hit.transform.gameObject)) {
                objectsThisFrame.Add(hit.transform.gameObject);
            }
            if (!occludedObjects.Contains(hit.transform.gameObject)) {
                occludedObjects.Add(hit.transform.gameObject);
            }
        }
    }
}
