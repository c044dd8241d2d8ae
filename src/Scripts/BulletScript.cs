/*
 * Moves a spawned projectile along a fixed direction each frame. It ends the projectile when it
 * passes its distance limit, its lifetime or a hit limit, when it touches a non-entity collider
 * while destroyOnCollide is set, or when the deactivation event fires for a bullet with no
 * lifetime. One of the two Setup overloads is called right after spawning, and callers then assign
 * parentAbility, which supplies the Wwise sound events and element type read during movement and
 * hits. Entity contact goes through OnTriggerStay into HandleBullet, which hurts, heals and
 * applies the status effect. Every ending runs through the DestroyBullet coroutine, which waits
 * _endTime, calls the BulletEnd hook and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.VFX;

/// <summary>
/// Script for bullets that were spawned in by an ability or enemy that the player fires.
/// </summary>
public class BulletScript : MonoBehaviour
{
    /// <summary>
    /// Supplies the knockback type and hit stun used in HandleBullet; GrowingBulletScript also
    /// reads its _scale.
    /// </summary>
    public Ability _heldAbility;
    public Ability parentAbility;
    
    /// <summary>
    /// Zero or less turns off the time limit in Update and lets OnDeactivateAbility end the bullet
    /// instead.
    /// </summary>
    [SerializeField] private float _lifeTime = 5.0f;
    [SerializeField] private float _moveSpeed = 100.0f;
    /// <summary>
    /// Not serialized and overwritten by both Setup overloads; zero or less turns off the distance
    /// limit.
    /// </summary>
    private float _maxDistance = 1;
    [SerializeField] private float _damageOnContact = 0.1f;
    [SerializeField] private float _healOnContact = 0.1f;
    /// <summary>
    /// HandleBullet skips objects in these lists even when their tag matches; MultishotScript and
    /// ShotOnDeath hand their own lists to children, so an addition to one list reaches every
    /// bullet sharing it.
    /// </summary>
    public List<GameObject> hurtIgnores = new List<GameObject>();
    public List<GameObject> healIgnores = new List<GameObject>();
    public List<string> _hurtTags = new List<string>();
    public List<string> _healTags = new List<string>();
    
    private UnityEvent deactivationEvent;
    public Vector3 _direction;
    [SerializeField] public bool destroyOnCollide;
    private float _knockbackScale;
    /// <summary>
    /// Seconds DestroyBullet waits, with the collider off and speed at zero, before stopping
    /// effects and destroying the object.
    /// </summary>
    public float _endTime;
    private StatusEffect _statusEffect;
    /// <summary>
    /// Set once an ending is under way, so Update posts its ending sound only once and HandleBullet
    /// stops applying hits.
    /// </summary>
    private bool markedForDestruction = false;

    /// <summary>
    /// Zero or less means no hit limit; otherwise each hurt contact that gets past the ignore list
    /// counts toward it.
    /// </summary>
    public int _maxNumberOfCollisions;
    /// <summary>
    /// Read by MultishotScript, where zero means unlimited children and _numberOfChildrenLeft
    /// counts the children spawned so far.
    /// </summary>
    public int _numberChildrenToSpawn;
    protected int _numberOfChildrenLeft = 0;
    public GameObject _originatorEntity;

    public float timePassed;
    protected float _totalDistance;
    public int collisionsSoFar;

    private void OnDisable()
    {
        // Unhooks from the ability's event so the event no longer calls into a disabled or
        // destroyed bullet.
        deactivationEvent?.RemoveListener(OnDeactivateAbility);
    }

    /// <summary>
    /// Copies every setting from the arguments and keeps the tag lists by reference rather than
    /// copying them. parentAbility is not set here, so the caller must assign it before the first
    /// Update or hit, because both read it.
    /// </summary>
    public virtual void Setup(Vector3 direction, float lifeTime, float moveSpeed, float maxDistance,
        float damageOnContact, float healOnContact, float knockbackScale, List<string> hurtTags, List<string> healTags, 
        StatusEffect statusEffect, Ability heldAbility, UnityEvent deactivateEvent, int maxNumberOfCollisions,
        float endTime, int numberToSpawn, GameObject originator)
    {
        this._direction = direction;
        this._lifeTime = lifeTime;
        this._moveSpeed = moveSpeed;
        this._maxDistance = maxDistance;
        this._damageOnContact = damageOnContact;
        this._healOnContact = healOnContact;
        this._knockbackScale = knockbackScale;
        this._healTags = healTags;
        this._hurtTags = hurtTags;
        this._statusEffect = statusEffect;
        this._heldAbility = heldAbility;
        this._maxNumberOfCollisions = maxNumberOfCollisions;
        this.deactivationEvent = deactivateEvent;
        // Listening lets a bullet with no lifetime be ended when the ability's event is invoked;
        // OnDisable removes the listener.
        this.deactivationEvent?.AddListener(OnDeactivateAbility);
        this._endTime = endTime;
        this._numberChildrenToSpawn = numberToSpawn;
        this._originatorEntity = originator;
    }
    
    
    /// <summary>
    /// Reads its settings from a BulletParameters bundle. Unlike the other overload it leaves
    /// _numberChildrenToSpawn unchanged, and it parents the bullet to transf when the parameters
    /// ask for it.
    /// </summary>
    public virtual void Setup(BulletParameters bulletParameters, Transform transf, GameObject originator, List<string> healTags, List<string> hurtTags) 
    {
        _direction = bulletParameters._direction;
        _lifeTime = bulletParameters._lifeTime;
        _moveSpeed = bulletParameters._moveSpeed;
        _maxDistance = bulletParameters._maxDistance;
        _damageOnContact = bulletParameters._damageOnContact;
        _healOnContact = bulletParameters._healOnContact;
        _knockbackScale = bulletParameters._knockbackScale;
        _healTags = healTags;
        _hurtTags = hurtTags;
        _statusEffect = bulletParameters._statusEffect;
        _heldAbility = bulletParameters._heldAbility;
        _maxNumberOfCollisions = bulletParameters._maxNumberOfCollisions;
        deactivationEvent = bulletParameters.deactivationEvent;
        deactivationEvent?.AddListener(OnDeactivateAbility);
        _endTime = bulletParameters._endTime;

        if (transf != null && bulletParameters._followTransfParent)
        {
            transform.parent = transf;
        }

        _originatorEntity = originator;
    }

    protected virtual void Update()
    {
        // Step length is the length of _direction times _moveSpeed times deltaTime. For example, a
        // unit direction at speed 100 with 0.02 s per frame moves 2 units, so a _maxDistance of 1
        // is passed on the first frame.
        var newPos = _direction * (_moveSpeed * Time.deltaTime);
        transform.position += newPos;

        _totalDistance += Mathf.Abs(newPos.magnitude);
        // Time only counts when a lifetime is set, so timePassed stays zero for bullets that the
        // deactivation event ends.
        if (_lifeTime>0) timePassed += Time.deltaTime;
        if ((_totalDistance > _maxDistance && _maxDistance>0) || (timePassed > _lifeTime && _lifeTime>0)) {
            if(!markedForDestruction){
                markedForDestruction = true;
                // When the distance limit is passed, only the despawn sound is posted, even if the
                // lifetime also ran out that frame; a lifetime ending posts the use-stop event
                // instead.
                if(_totalDistance>_maxDistance && _maxDistance>0){
                    if(parentAbility._Ak_Event_Despawn_Play.IsValid())
                    {
                        parentAbility._Ak_Event_Despawn_Play.Post(this.gameObject);
                    }
                }
                else if(parentAbility._Ak_Event_OnUse_Stop.IsValid())
                {
                    parentAbility._Ak_Event_OnUse_Stop.Post(this.gameObject);
                }
                StartCoroutine(DestroyBullet());
            }
        }
    }

    /// <summary>
    /// Destroys the bullet object after enough time has passed
    /// </summary>
    /// <returns></returns>
    public IEnumerator DestroyBullet()
    {
        // Disabling the collider first stops further trigger contacts during the _endTime wait,
        // and zero speed holds the bullet where it ended.
        GetComponent<Collider>().enabled = false;
        _moveSpeed = 0;
        markedForDestruction = true;
        yield return new WaitForSeconds(_endTime);
        VisualEffect vfx = GetComponentInChildren<VisualEffect>();
        if (vfx != null)
        {
            vfx.Stop();
        }
        // Hook for subclasses that runs after the wait and before destruction; ShotOnDeath spawns
        // its child bullet here.
        BulletEnd();
        Destroy(gameObject);
    }

    public virtual void BulletEnd()
    {

    }


    
    /// <summary>
    /// Only bullets flagged destroyOnCollide react here, and only to colliders whose tag is none of
    /// the five listed, such as level geometry; entities are handled through OnTriggerStay.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider other)
    {
        if (destroyOnCollide)
        {
            if (other.tag != "Enemy" && other.tag != "Destructible" && other.tag != "Player" && other.tag != "Shield" && other.tag != "Bullet")
            {
                if(parentAbility._Ak_Event_OnHit_Play.IsValid())
                {
                    parentAbility._Ak_Event_OnHit_Play.Post(this.gameObject);
                }
                StartCoroutine(DestroyBullet());
            }
        }
    }
    
    public void CollisionHandler(Collision collision)
    {
        if(parentAbility._Ak_Event_OnHit_Play.IsValid())
        {
            parentAbility._Ak_Event_OnHit_Play.Post(this.gameObject);
        }
        StartCoroutine(DestroyBullet());
    }

    /// <summary>
    /// Unity calls this on every physics step while the colliders overlap, so contact damage and
    /// healing repeat each step until the bullet is marked for destruction.
    /// </summary>
    protected virtual void OnTriggerStay(Collider other)
    {
        HandleBullet(other);
    }

    /// <summary>
    /// Determines what to do if a bullet has collided with specific entities.
    /// </summary>
    /// <param name="other"></param>
    protected virtual void HandleBullet(Collider other)
    {
        // Once the bullet is marked, no further damage, healing or hit counting happens.
        if (markedForDestruction) return;
        
        if (_hurtTags.Contains(other.gameObject.tag))
        {
            if (!hurtIgnores.Contains(other.gameObject))
            {
                Vector3 newDir = _direction;
                // By default, knockback follows the bullet's travel; centre-based knockback
                // instead points from the target toward the bullet.
                if (_heldAbility._knockbackType == KnockbackType.centerBased)
                {
                    newDir = Vector3.Normalize(transform.position -
                                     other.transform.position);
                }
                other.gameObject?.GetComponent<EntityStats>()?.TakeDamage(_damageOnContact, false,
                     newDir * _knockbackScale, _heldAbility.hitStun, parentAbility.elementType, _originatorEntity);
     
                {
                    if (_statusEffect != null)
                    {
                        // The effect is applied only if it deals damage or changes speed, and a
                        // zero speedMultiplier counts as no change.
                        if (_statusEffect.damageAmount > 0 || _statusEffect.speedMultiplier != 0)
                        {
                            other.GetComponent<IStatusEffectable>()
                                .ApplyEffect(_statusEffect, _originatorEntity);
                        }
                    }
                }
                // Example: with a limit of 3, the third counted contact posts the hit sound and
                // starts destruction.
                if (_maxNumberOfCollisions > 0)
                {
                    collisionsSoFar += 1;
                    if (collisionsSoFar >= _maxNumberOfCollisions)
                    {
                        markedForDestruction = true;
                        if(parentAbility._Ak_Event_OnHit_Play.IsValid())
                        {
                            parentAbility._Ak_Event_OnHit_Play.Post(this.gameObject);
                        }
                        StartCoroutine(DestroyBullet());
                    }
                }
            }
        }

        if (_healTags.Contains(other.gameObject.tag))
        {
            if (!healIgnores.Contains(other.gameObject))
            {
                other.gameObject.GetComponent<EntityStats>().Heal(_healOnContact, false);
                if (_statusEffect != null)
                {
                    if (_statusEffect.healAmount > 0 || _statusEffect.speedMultiplier != 0)
                    {
                        other.GetComponent<IStatusEffectable>()
                            .ApplyEffect(_statusEffect, _originatorEntity);
                    }
                }
                // Healing contacts count against the limit stored on parentAbility, not the
                // bullet's own _maxNumberOfCollisions, and no sound is posted when that limit is
                // reached.
                if (parentAbility._maxNumberOfCollisions>0)
                {
                    collisionsSoFar += 1;
                    if (collisionsSoFar >= parentAbility._maxNumberOfCollisions)
                    {
                        markedForDestruction = true;
                        StartCoroutine(DestroyBullet());
                    }
                }
            }
        }
    }

    public virtual void OnDeactivateAbility()
    {
        // Only bullets without a lifetime end on deactivation; timed bullets run out on their own.
        if (this._lifeTime <= 0)
            StartCoroutine(DestroyBullet());
    }
}
