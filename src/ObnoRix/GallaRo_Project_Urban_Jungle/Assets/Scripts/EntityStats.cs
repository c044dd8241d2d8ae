/*
 * Tracks an entity's health, movement speed and timed status effects, and turns incoming damage
 * and healing into health changes, sounds, particles, knockback and animation. Each frame Update
 * clamps health, starts the death sequence once health drops to minDeathHealth, ticks status
 * effects through HandleEffects and counts the invulnerability and heal cooldown timers down to
 * zero. TakeDamage and Heal are the entry points for outside callers, and status effect ticks call
 * them too with their timers bypassed. The death sequence either plays the child AnimationBase's
 * death animation or, without one, calls CheckForDeath at once. Movement speed and max velocity
 * are rebuilt every frame from the base values times the summed effect multipliers, and are read
 * through GetMoveSpeed and GetMaxVelocity.
 */
using AK.Wwise;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class EntityStats : MonoBehaviour, IStatusEffectable
{
    public AudioSource audioSource; // assign in Inspector or get via GetComponent
    public AudioClip damageClip;    // assign the sound here
    public AudioClip deathClip;

    protected PlayerUIManager UIManager;
    protected PlayerHandler handler;

    protected AnimationBase animationcontroller;
    /// <summary>
    /// Health at or below this counts as dead, so a hit that leaves a tiny positive remainder still
    /// triggers the death sequence.
    /// </summary>
    protected float minDeathHealth = 0.01f;

    [SerializeField]
    protected float healthMax = 1f;
    [SerializeField]
    protected float healthCurrent = 1f;

    // Time it takes for invulnerability to end after getting hurt.
    [SerializeField]
    protected float invulnerabilityTime = 1f;
    /// <summary>
    /// Seconds of invulnerability remaining; TakeDamage sets it to invulnerabilityTime on an
    /// ordinary hit and Update counts it down to zero.
    /// </summary>
    protected float invulnerabilityLeft = 0f;

    [SerializeField]
    protected float healCooldownTime = 1f;
    /// <summary>
    /// Seconds until Heal accepts another non-forced heal; set to healCooldownTime on each
    /// successful heal.
    /// </summary>
    protected float healCooldownLeft = 0f;

    [SerializeField]
    protected float baseMoveSpeed = 1f;
    [SerializeField]
    protected float _currentMoveSpeed = 1f;
    /// <summary>
    /// HandleEffects writes this every frame, so a subclass override of the setter sees every
    /// recalculation.
    /// </summary>
    protected virtual float currentMoveSpeed
    {
        get
        {
            return _currentMoveSpeed;
        }
        set
        {
            _currentMoveSpeed = value;
        }
    }
    [SerializeField]
    protected float baseMaxVelocity = 1f;
    protected float _currentMaxVelocity = 1f;
    protected virtual float currentMaxVelocity
    {
        get
        {
            return _currentMaxVelocity;
        }
        set
        {
            _currentMaxVelocity = value;
        }
    }


    [SerializeField]
    protected ParticleSystem hurtPS;

    /// <summary>
    /// One resistance or weakness entry; TakeDamage multiplies together every entry whose element
    /// matches the hit, so two entries of 0.5 for one element give 0.25.
    /// </summary>
    [System.Serializable]
    public struct ElementMultipliers
    {
        public Element element;
        public float multiplier;
    }
    public List<ElementMultipliers> multipliers = new List<ElementMultipliers>();

    /// <summary>
    /// isDying keeps Update from starting the death sequence twice; isDead, set in CheckForDeath,
    /// makes TakeDamage ignore further hits.
    /// </summary>
    protected bool isDead = false;
    protected bool isDying = false;

    public AK.Wwise.Event _Ak_Event_Damage_Play;
    public AK.Wwise.Event _Ak_Event_Die_Play;

    /// <summary>
    /// Holds at most one slot per StatusEffect name, because ApplyEffect skips names already
    /// present.
    /// </summary>
    protected List<StatusEffectSlot> _statusEffects = new List<StatusEffectSlot>();

    private void Awake()
    {
        animationcontroller = GetComponentInChildren<AnimationBase>();
        // Replaces whatever audioSource was assigned in the Inspector with this object's own
        // AudioSource.
        audioSource = GetComponent<AudioSource>();
    }
    public virtual void Start()
    {
        // Every entity begins at full health, whatever healthCurrent was serialized with.
        healthCurrent = healthMax;
    }


    protected virtual void Update()
    {
        // Keeps health within the maximum even if something raised it above healthMax without
        // going through Heal.
        if (healthCurrent > healthMax)
        {
            healthCurrent = healthMax;
        }

        if (healthCurrent <= minDeathHealth && !isDead && !isDying)
        {
            _Ak_Event_Die_Play.Post(this.gameObject);
            // Without an AnimationBase child there is no death animation, so CheckForDeath runs
            // immediately; both branches set isDying so this block runs once.
            if (animationcontroller)
            {
                isDying = true;
                animationcontroller.PlayDeathAnimation();
            }
            else
            {
                isDying = true;
                CheckForDeath();
            }
        }

        HandleEffects();

        // Each timer is decremented and then floored at zero, e.g. 0.01 left with a 0.016 s frame
        // becomes -0.006 and then 0.
        if (invulnerabilityLeft >= 0)
        {
            invulnerabilityLeft -= Time.deltaTime;
        }
        if (invulnerabilityLeft < 0)
        {
            invulnerabilityLeft = 0;
        }

        if (healCooldownLeft >= 0)
        {
            healCooldownLeft -= Time.deltaTime;
        }
        if (healCooldownLeft < 0)
        {
            healCooldownLeft = 0;
        }
    }

    /// <summary>
    /// Returns the damage actually applied, which is 0 while invulnerable, after death, or when the
    /// scaled amount is not positive. Example: 10 damage of an element with matching multipliers 2
    /// and 0.5 removes 10 health. Passing ignoreInvulnerabilty both skips the timer check and
    /// leaves the timer untouched, so status effect ticks never grant invulnerability.
    /// </summary>
    public virtual float TakeDamage(float damageAmount, bool ignoreInvulnerabilty, Vector3 knockback, float hitStun, Element elementType, GameObject damageSource)
    {
        float damageDone = 0;
        if (ignoreInvulnerabilty || invulnerabilityLeft <= 0)
        {
            if (!isDead)
            {
                float elementDamageMultiplier = 1;
                foreach (ElementMultipliers elementMultiplier in multipliers)
                {
                    if (elementMultiplier.element == elementType)
                    {
                        elementDamageMultiplier *= elementMultiplier.multiplier;
                    }
                }

                // A zero or negative scaled amount, such as a multiplier of 0, changes no health
                // and leaves damageDone at 0, which skips all hit feedback below.
                if (damageAmount * elementDamageMultiplier > 0)
                {
                    damageDone = damageAmount * elementDamageMultiplier;
                    healthCurrent -= damageDone;
                }

                if (!ignoreInvulnerabilty)
                {
                    invulnerabilityLeft = invulnerabilityTime;
                }
            }
        }

        bool knockbackOnDamage = true;


        // All feedback below runs only when health actually dropped.
        if (damageDone != 0)
        {
            // Objects with a PlayerController skip this health bar update; the bar receives a
            // fraction, e.g. 3 of 10 health sends 0.3.
            if (UIManager && !GetComponent<PlayerController>())
            {
                UIManager.SendMessage("UpdateHealthBar", healthCurrent / healthMax);
            }

            // A hit that leaves health at or below minDeathHealth gets no knockback, no damaged
            // animation and no OnDamageTaken message; only the hurt particles still play.
            if (healthCurrent <= minDeathHealth)
            {
                knockbackOnDamage = false;
            }

            if (healthCurrent > minDeathHealth)
            {
                ApplyKnockback(knockback, hitStun);
            }

            if (hurtPS)
            {
                hurtPS.Play();
            }

            if (animationcontroller && knockbackOnDamage)
            {
                // SendMessage reaches every component on this object, including OnDamageTaken
                // below, which posts the damage sound.
                gameObject.SendMessage("OnDamageTaken");
                animationcontroller.PlayDamagedAnimation();
            }
        }
     
        return damageDone;
    }

    /// <summary>
    /// Only an upward y component is dropped, so (3, 2, 0) is applied as (3, 0, 0) while (3, -2, 0)
    /// is applied unchanged; nothing happens without a Rigidbody.
    /// </summary>
    public virtual void ApplyKnockback(Vector3 knockback, float hitStun)
    {
        Vector3 adjustedKnockback = knockback;
        if (knockback.y > 0)
        {
            adjustedKnockback = new Vector3(knockback.x, 0, knockback.z);
        }
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb)
        {
            rb.AddForce(adjustedKnockback, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// Returns true only when the entity is alive, not dying and below max health; overshoot is
    /// clamped, so 9 of 10 healed by 5 ends at 10. A successful heal restarts the cooldown even
    /// when ignoreHealCooldown was passed.
    /// </summary>
    public virtual bool Heal(float healingAmount, bool ignoreHealCooldown)
    {
        bool healed = false;
        if (ignoreHealCooldown || healCooldownLeft <= 0)
        {
            if (!isDying && !isDead)
            {
                if (healthCurrent < healthMax)
                {
                    healed = true;
                    healthCurrent += healingAmount;
                    healCooldownLeft = healCooldownTime;

                    if (healthCurrent >= healthMax)
                    {
                        healthCurrent = healthMax;
                    }
                }
            }

        }

        return healed;
    }

    #region StatusEffect Methods
    /// <summary>
    /// Effects are matched by name, so reapplying a running effect neither refreshes its timer nor
    /// changes its source. Any particle prefab is spawned as a child so it follows the entity, and
    /// RemoveEffect destroys it.
    /// </summary>
    public void ApplyEffect(StatusEffect statusEffect, GameObject source)
    {
        StatusEffectSlot findResult = _statusEffects.Find(x => x._statusEffect.name == statusEffect.name);
        if (findResult == null)
        {
            StatusEffectSlot newStatusEffectSlot = new StatusEffectSlot(statusEffect);
            _statusEffects.Add(newStatusEffectSlot);

            if (newStatusEffectSlot._statusEffect.particleEffects != null)
            {
                GameObject newParticleChild = Instantiate(newStatusEffectSlot._statusEffect.particleEffects, transform.position,
                    Quaternion.identity, transform);
                newParticleChild.transform.localScale = Vector3.one;
                newStatusEffectSlot.particleChild = newParticleChild;
            }

            if (source)
            {
                newStatusEffectSlot.sourceObject = source;
            }
        }
    }

    public void RemoveEffect(StatusEffect statusEffect)
    {
        // Unknown names are ignored; the slot's particle child is destroyed before the slot is
        // dropped.
        StatusEffectSlot findResult = _statusEffects.Find(x => x._statusEffect.name == statusEffect.name);
        if (findResult != null)
        {
            if (findResult.particleChild != null)
            {
                Destroy(findResult.particleChild);
            }

            _statusEffects.Remove(findResult);
        }
    }

    /// <summary>
    /// Each slot adds the frame time to its elapsed time; while within lifetime, damage and healing
    /// fire on frames where elapsed reaches nextTickTime, which then advances by tickSpeed. With
    /// nextTickTime 1 and tickSpeed 0.5, ticks land on the first frames at or after 1, 1.5, 2 and
    /// so on.
    /// </summary>
    public void HandleEffects()
    {
        float moveSpeedMultiplier = 1;
        foreach (StatusEffectSlot statusEffect in _statusEffects)
        {
            statusEffect.currentEffectTime += Time.deltaTime;
            if (statusEffect.currentEffectTime <= statusEffect._statusEffect.lifetime)
            {
                StatusEffect effect = statusEffect._statusEffect;
                if (effect.damageAmount > 0 && statusEffect.currentEffectTime >= statusEffect.nextTickTime)
                {
                    // Effect damage ignores invulnerability, applies no knockback and credits the
                    // slot's source object.
                    TakeDamage(effect.damageAmount, true, new Vector3(0, 0, 0), 0, effect.elementType, statusEffect.sourceObject);
                }

                if (effect.healAmount > 0 && statusEffect.currentEffectTime >= statusEffect.nextTickTime)
                {
                    Heal(effect.healAmount, true);
                }

                // Multipliers add rather than multiply: two effects of -0.3 give 1 - 0.6 = 0.4
                // times base speed.
                if (effect.speedMultiplier != 0)
                {
                    moveSpeedMultiplier += effect.speedMultiplier;
                }

                if (statusEffect.currentEffectTime >= statusEffect.nextTickTime)
                {
                    statusEffect.nextTickTime += effect.tickSpeed;
                    effect._Ak_Event_StatusEffect_Play.Post(this.gameObject);
                }

            }
        }

        // Rewritten every frame, so speed returns to base once the last slowing effect expires.
        currentMoveSpeed = baseMoveSpeed * moveSpeedMultiplier;
        currentMaxVelocity = baseMaxVelocity * moveSpeedMultiplier;

        // Iterates a copy because RemoveEffect changes _statusEffects, and changing a List during
        // foreach over it throws.
        foreach (StatusEffectSlot statusEffect in _statusEffects.ToList())
        {
            if (statusEffect.currentEffectTime > statusEffect._statusEffect.lifetime)
            {
                RemoveEffect(statusEffect._statusEffect);
            }
        }
    }
    #endregion

    public float GetHealth()
    {
        return healthCurrent;
    }

    public float GetMoveSpeed()
    {
        return currentMoveSpeed;
    }

    public float GetMaxVelocity()
    {
        return currentMaxVelocity;
    }

    public float GetMaxHealth()
    {
        return healthMax;
    }

    public virtual float GetHealthPercent()
    {
        return healthCurrent / healthMax;
    }

    public virtual void CheckForDeath()
    {
        // Objects with a PlayerController get neither isDead nor the OnDeath message here; objects
        // tagged Destructible are destroyed either way.
        if (!GetComponent<PlayerController>())
        {
            isDead = true;
            gameObject.SendMessage("OnDeath");
        }

        if (tag == "Destructible")
        {

            Destroy(gameObject);
        }
    }
    /// <summary>
    /// Reached through the OnDamageTaken message sent from TakeDamage.
    /// </summary>
    private void OnDamageTaken()
    {
        _Ak_Event_Damage_Play.Post(this.gameObject);
    }

    public void SetUIManager(PlayerUIManager manager)
    {
        UIManager = manager;
    }

    /// <summary>
    /// Party-wide totals grow even when playerObj has no PlayerInfo; per-player stats and health
    /// percent, read from the object's PlayerStats, update only when one is found, and the average
    /// health is recalculated last.
    /// </summary>
    protected void UpdatePartyInfo(GameObject playerObj, float dmgDealt, float dmgReceived)
    {
        PlayerInfo info = PartyInfo.instance.GetPlayerInfoByObject(playerObj);

        PartyInfo.instance.totalDmgDealt += dmgDealt;
        PartyInfo.instance.totalDmgReceived += dmgReceived;

        if (info != null)
        {
            info.UpdateDamageDealt(dmgDealt);
            info.UpdateDamageReceived(dmgReceived);
            info.healthPercent = playerObj.GetComponent<PlayerStats>().GetHealthPercent();
        }

        PartyInfo.instance.UpdateAvgHealth();
    }

    public ParticleSystem _GetHurtParticleSystem()
    {
        return hurtPS;
    }
}
