/*
 * Serializable bundle of settings for a spawned projectile. It holds the aim direction, life time,
 * speed, range, contact damage and healing, knockback, the tags it may hurt or heal, the objects
 * it must skip, a status effect, and the ability and deactivation event it belongs to. The
 * constructor fills only the commonly varied values. Fields it leaves out (_aimScale, _scale,
 * _endTime, _maxNumberOfCollisions, knockbackType, _followTransfParent, parentAbility, and the two
 * ignore lists) keep their field initializers or type defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class BulletParameters
{
    [HideInInspector]
    public Ability _heldAbility;
    [HideInInspector]
    public Ability parentAbility;
    [HideInInspector]
    public UnityEvent deactivationEvent;
    [HideInInspector]
    public Vector3 _direction;
    [HideInInspector]
    public List<GameObject> hurtIgnores = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> healIgnores = new List<GameObject>();
    [HideInInspector]
    public List<string> _hurtTags = new List<string>();
    [HideInInspector]
    public List<string> _healTags = new List<string>();
    public float _lifeTime = 5f;
    public float _moveSpeed = 100f;
    public float _maxDistance = 1f;
    public float _damageOnContact = 0.1f;
    public float _healOnContact = 0.1f;
    public float _aimScale = 1f;
    public float _knockbackScale;
    public StatusEffect _statusEffect;
    public bool _followTransfParent;
    public float _scale = 1f;
    public float _endTime = 1f;
    public int _maxNumberOfCollisions;
    public KnockbackType knockbackType;
    public int _numberToSpawn;
    /// <summary>
    /// The constructor stores the caller's hurtTags and healTags list references as they are, so
    /// later changes to those lists show up here too. The parameter order differs from the
    /// assignment order, so pass arguments by position with care.
    /// </summary>
    public BulletParameters(
        Vector3 direction,
        float lifeTime,
        float moveSpeed,
        float maxDistance,
        float damageOnContact,
        float healOnContact,
        float knockbackScale,
        List<string> hurtTags,
        List<string> healTags,
        StatusEffect statusEffect,
        Ability heldAbility,
        UnityEvent deactivateEvent,
        int numberToSpawn
    )
    {
        _direction = direction;
        _lifeTime = lifeTime;
        _moveSpeed = moveSpeed;
        _maxDistance = maxDistance;
        _damageOnContact = damageOnContact;
        _hurtTags = hurtTags;
        _healTags = healTags;
        _statusEffect = statusEffect;
        _heldAbility = heldAbility;
        deactivationEvent = deactivateEvent;
        _numberToSpawn = numberToSpawn;
        _healOnContact = healOnContact;
        _knockbackScale = knockbackScale;
    }

}
