/*
 * Spawns one child bullet from the ability's first spawner prefab when this bullet ends, after
 * DestroyBullet's _endTime wait and before destruction. The child takes the ability's
 * spawned-object parameters, shares this bullet's ignore and tag lists, and heads along the
 * flattened forward turned by a random yaw.
 */
using UnityEngine;

/// <summary>
/// Bullet that spawns in other bullets on death.
/// </summary>
public class ShotOnDeath : BulletScript
{
    public float currentSpawnInterval;

    public override void BulletEnd()
    {
        base.BulletEnd();
        var baseTransform = transform;
        Vector3 pos = baseTransform.position;
        var groundedRotation = Quaternion.Euler(baseTransform.rotation.eulerAngles.x, 0, baseTransform.rotation.eulerAngles.z);
        BulletScript bullet = Instantiate(parentAbility._spawnerPrefabs[0], pos, groundedRotation).GetComponent<BulletScript>();

        if (bullet)
        {
            bullet.Setup(parentAbility._spawnedObjParam, this.transform, _originatorEntity, this._healTags, this._hurtTags);
            bullet.transform.localScale *= parentAbility._spawnedObjParam._scale;
            bullet.transform.Rotate(baseTransform.localRotation.eulerAngles, Space.Self);

            var forwardVec = new Vector3(transform.forward.x, 0, transform.forward.z).normalized;
            //grab a random angle between -45 and 45 degrees
            var spawnAngle = Quaternion.Euler(0,Random.Range(-45,45),0);
            // The integer overload of Random.Range excludes its maximum, so the yaw is a whole
            // number from -45 to 44 degrees.
            Vector3 newDir = spawnAngle * forwardVec;
            bullet._direction = newDir.normalized;

            bullet.hurtIgnores = (this.hurtIgnores);
            bullet.healIgnores = (this.healIgnores);
            bullet._hurtTags = this._hurtTags;
            bullet._healTags = this._healTags;
            
            bullet.parentAbility = this.parentAbility;
            
            bullet._heldAbility = this._heldAbility;
        }
    }
}
