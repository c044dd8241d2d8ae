/*
 * A bullet that moves like its base class and, every parentAbility.spawnInterval seconds, fires a
 * fan of child bullets from the ability's first spawner prefab. Update counts the interval,
 * BulletFiring lays out the fan angles, and SpawnBullet creates, sets up and aims each child while
 * resetting the interval. When a nonzero child limit is reached, the bullet stops its use sound
 * and ends.
 */
using UnityEngine;

/// <summary>
/// Fires several bullets, overriding the normal update method 
/// </summary>
public class MultishotScript : BulletScript
{
    public int numberToSpawnAtOnce = 1;
    
    public float currentSpawnInterval;
    public bool randomAngle;

    private void Start()
    {
    }

    protected override void Update()
    {
        base.Update();

        // The limit is checked only before each volley, so with a limit of 4 and three children
        // per volley, a second volley still fires and the total becomes six.
        if (_numberChildrenToSpawn != 0 && _numberOfChildrenLeft >= _numberChildrenToSpawn) //only for puppeteer enemy
        {
            if(parentAbility._Ak_Event_OnUse_Stop.IsValid())
            {
                parentAbility._Ak_Event_OnUse_Stop.Post(this.gameObject);
            }
            StartCoroutine(DestroyBullet());
        }
        else
        {
            currentSpawnInterval += Time.deltaTime;
            if(currentSpawnInterval >= parentAbility.spawnInterval)
            {
                if (_numberChildrenToSpawn == 0 || _numberOfChildrenLeft < _numberChildrenToSpawn) //only for puppeteer enemy
                {
                    BulletFiring();
                }
            }
        }
    }

    /// <summary>
    /// Fires off a set of bullets with interval between each, looping until numberToSpawnAtOnce has been spawned
    /// </summary>
    private void BulletFiring()
    {
        float angleForEvenIteration = 0;
        int numberForBulletFiring = numberToSpawnAtOnce;
        // Odd counts fire one shot straight ahead; even counts shift every pair by half a spacing
        // so the fan stays centred.
        if (numberForBulletFiring % 2 == 1)
        {
            SpawnBullet(0);
            numberForBulletFiring--;
        }
        else
        {
            angleForEvenIteration = 0.5f;
        }

        for (int i = (numberToSpawnAtOnce-numberForBulletFiring); i < numberToSpawnAtOnce; i = i+2)
        {
            // Each pass fires a mirrored pair. Three shots give 0 and ±spawnAngle, four give ±0.5
            // and ±1.5 spawnAngle, and five give 0, ±1 and ±2 spawnAngle.
            SpawnBullet(parentAbility.spawnAngle * (i/2 + 1) - parentAbility.spawnAngle * angleForEvenIteration);
            SpawnBullet(-parentAbility.spawnAngle * (i/2 + 1) + parentAbility.spawnAngle * angleForEvenIteration);
        }
    }
    
    
    /// <summary>
    /// Instantiates a bullet with a specific angle
    /// </summary>
    /// <param name="angle"></param>
    private void SpawnBullet(float angle)
    {
        currentSpawnInterval = 0;
        var baseTransform = transform;
        Vector3 pos = baseTransform.position;
        var groundedRotation = Quaternion.Euler(baseTransform.rotation.eulerAngles.x, 0, baseTransform.rotation.eulerAngles.z);
        BulletScript bullet = Instantiate(parentAbility._spawnerPrefabs[0], pos, groundedRotation).GetComponent<BulletScript>();

        if (bullet)
        {
            _numberOfChildrenLeft += 1;
            bullet.Setup(parentAbility._spawnedObjParam, this.transform, _originatorEntity, this._healTags, this._hurtTags);
            bullet.transform.localScale *= parentAbility._spawnedObjParam._scale;
            bullet.transform.Rotate(baseTransform.eulerAngles, Space.Self);

            
            var forward = new Vector3(transform.forward.x, 0, transform.forward.z).normalized;
            // With randomAngle set, the fan layout is ignored and each child gets a yaw anywhere
            // within ±spawnAngle.
            var spawnAngle = Quaternion.Euler(0, Random.Range(-parentAbility.spawnAngle,parentAbility.spawnAngle), 0);
            if (!randomAngle)
                spawnAngle = Quaternion.Euler(0, angle, 0);
            Vector3 targetDirection = spawnAngle * forward;
            bullet._direction = targetDirection.normalized;
            bullet.transform.Rotate(spawnAngle.eulerAngles, Space.Self);
            
            // Children share this bullet's ignore and tag lists by reference, so an addition to
            // one list reaches the parent and every sibling.
            bullet.hurtIgnores = (this.hurtIgnores);
            bullet.healIgnores = (this.healIgnores);
 
            bullet._hurtTags = this._hurtTags;
            bullet._healTags = this._healTags;
            
            bullet.parentAbility = this.parentAbility;
            
            bullet._heldAbility = this._heldAbility;
        }
    }
}
