/*
 * Links chain bullets from the caster to one target ahead, and from that target to others near it.
 * CreateListOfChainObjects gathers every object carrying a hurt tag and keeps those within twice
 * _range and inside the field of view. It then picks the one nearest a point _range ahead of the
 * caster and gives up unless that target is within _range of the caster. CreateChainBetween spawns
 * one BulletChainScript per link, placed on the link's end target and given its start and end
 * transforms.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// Chain ability - links a bullet from the caster to the closest target in front, and from that target on to
/// every other target within range.
/// </summary>
[CreateAssetMenu(fileName = "New Ability", menuName = "Ability/ChainAbility")]
public class ChainAbility : Ability
{
    /// <summary>
    /// Full cone width in degrees; a target counts as ahead when it lies within half this angle of
    /// the caster's forward, for example 30 degrees either side for the default of 60.
    /// </summary>
    public float fieldOfView = 60f;
    /// <summary>
    /// Returns false when no target qualifies, in which case nothing is spawned.
    /// </summary>
    public override bool Activate(Transform transf, UnityEngine.Events.UnityEvent deactivateEvent)
    {
        return CreateListOfChainObjects(transf);
    }

    /// <summary>
    /// Instantiates chain objects in a line
    /// </summary>
    /// <param name="baseTransf"></param>
    /// <returns></returns>
    public bool CreateListOfChainObjects(Transform baseTransf)
    {
        List<string> hurtTags = MakeHurtTagsList(baseTransf);
        List<string> healTags = MakeHealTagsList(baseTransf);
        
        
        float halfFov = fieldOfView / 2.0f;
        GameObject[] gameObjectsWeCanJumpTo = new GameObject[0];
        foreach (string tag in hurtTags)
        {
            gameObjectsWeCanJumpTo =
                gameObjectsWeCanJumpTo.Concat<GameObject>(GameObject.FindGameObjectsWithTag(tag)).ToArray();
        }

        float searchRadius = _range;
        List<GameObject> sortedObjs = new List<GameObject>();
        foreach (GameObject go in gameObjectsWeCanJumpTo)
        {
            // Loose pre-filter at twice the range, so targets between _range and 2 * _range still
            // take part in the sort before the tighter check below.
            if (Vector3.Distance(baseTransf.position, go.transform.position) <= searchRadius * 2.0f
                && Vector3.Angle(baseTransf.forward, go.transform.position - baseTransf.position) <= halfFov)
            {
                sortedObjs.Add(go);
            }
        }

        // Sorting by distance to a point _range ahead favours targets near that point, not the
        // nearest one. With _range 5 and targets 2 and 5 units straight ahead, their distances to
        // the point are 3 and 0, so the target at 5 is chosen.
        sortedObjs.Sort(delegate(GameObject obj1, GameObject obj2)
        {
            float a = Vector3.Distance(baseTransf.position + baseTransf.forward * searchRadius,
                obj1.transform.position);
            float b = Vector3.Distance(baseTransf.position + baseTransf.forward * searchRadius,
                obj2.transform.position);
            return a.CompareTo(b);
        });

        if (sortedObjs.Count == 0) return false;
        GameObject closestObject = sortedObjs.First();
        // The winner of the sort must still lie within _range of the caster; if it fails, no other
        // candidate is tried.
        if (Vector3.Distance(baseTransf.position, closestObject.transform.position) > searchRadius) return false;


        CreateChainBetween(baseTransf, baseTransf, closestObject.transform);
        // Second hops search the full tag-matched set rather than the cone, so a target beside or
        // behind the caster is linked when it lies within _range of the first target.
        foreach (GameObject go2 in gameObjectsWeCanJumpTo)
        {
            if (go2 != closestObject)
            {
                if (Vector3.Distance(closestObject.transform.position, go2.transform.position) <= searchRadius)
                {
                    CreateChainBetween(baseTransf, closestObject.transform, go2.transform);
                }
            }
        }

        return true;
    }


    /// <summary>
    /// Instantiates the bullet to create a line of bullets that will spin and go towards a target point
    /// </summary>
    /// <param name="startTrans"></param>
    /// <param name="endTrans"></param>
    public void CreateChainBetween(Transform sourceTransf, Transform startTrans, Transform endTrans)
    {
        Vector3 pos = sourceTransf.position;
        // Keeps the caster's x and z rotation but zeroes its yaw.
        var groundedRotation = Quaternion.Euler(sourceTransf.rotation.eulerAngles.x, 0, sourceTransf.rotation.eulerAngles.z);
        Vector3 adjustedPos = pos + groundedRotation * (sourceTransf.forward * _offsetFromPlayer);
        GameObject newObj = Instantiate(_prefabToSpawn, adjustedPos, groundedRotation);

        // The spawn point computed above is replaced, so every chain bullet sits on its end
        // target.
        newObj.transform.position = endTrans.position;

        List<string> hurtTags = MakeHurtTagsList(sourceTransf);
        List<string> healTags = MakeHealTagsList(sourceTransf);
        
        
        newObj.transform.localScale *= _scale;
        Vector3 newScale = newObj.transform.localScale;
        newObj.transform.Rotate(sourceTransf.localRotation.eulerAngles, Space.Self);
        var bulletChainScript = newObj.GetComponent<BulletChainScript>();
        
        // The bullet travels along the caster's forward, and with a null deactivation event it
        // ends only through its own limits.
        bulletChainScript.Setup(sourceTransf.forward, durationTime, _moveSpeed, _range, _damageDone, _healingDone, _knockbackScale, 
                hurtTags, healTags, _statusEffect, this,
                null, _maxNumberOfCollisions, endTime, numberToSpawn, sourceTransf.gameObject);

        bulletChainScript.parentAbility = this;
        
        

        bulletChainScript.startPos = startTrans;
        bulletChainScript.endPos = endTrans;

        if(_Ak_Event_Bullet_Play.IsValid())
        {
            _Ak_Event_Bullet_Play.Post(bulletChainScript.gameObject);
        }

        // These ignore entries keep the caster from being hurt or healed by its own chain unless
        // the ability allows it.
        if (!_hurtSelf)
        {
            bulletChainScript
                .hurtIgnores.Add(sourceTransf.gameObject);
        }

        if (!_healSelf)
        {
            bulletChainScript
                .healIgnores.Add(sourceTransf.gameObject);
        }

        // Setting the parent keeps the world transform and so changes localScale; restoring
        // newScale keeps the prefab's scaled size relative to the caster.
        if (_trackPlayer)
        {
            newObj.transform.parent = sourceTransf;
            newObj.transform.localScale = newScale;
        }
    }
}
