using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

namespace NPC
{
    /// <summary>
    /// Enemy side of the stats. It drives the on-model health bars, knockback that works with a
    /// NavMeshAgent, and death notification.
    /// </summary>
    public class EnemyStats : EntityStats, IStatus
    {
        // Keep track of the parent NPCBase 
        protected NPCBase parentNPC;

        // Health bar fill image on the enemy model.
        [SerializeField] protected Image healthbar;
        [SerializeField] protected Image healthbarSlow; // Used to hold the old fill and slowly lower to target fill amount.
        private float slowHealthTimer = 0;
        private float oldHealthSnapshot;

        protected override float currentMoveSpeed { 
            get {
                return _currentMoveSpeed;
            } 
            // Also pushes the speed into the NavMeshAgent so stat changes affect pathing. navAgent
            // is null until Start, and the null check covers that.
            set {
                _currentMoveSpeed = value;
                if (navAgent != null)
                {
                    navAgent.speed = value;
                }
            } 
        }
        protected override float currentMaxVelocity {
            get {
                return _currentMaxVelocity;
            }
            set {
                _currentMaxVelocity = value;
            }
        }

        public delegate void EnemyNotifyDeath(GameObject gameObject);
        private event EnemyNotifyDeath deathEvent;

        private Rigidbody rigidBody;
        private Collider rbCollider;
        protected NavMeshAgent navAgent;

        private static readonly string[] deathTexts = {
            ":(",
            "T.T",
            ":c",
            "D:",
            ";^;",
            "r.i.p.",
			"ouch!",
        };

        public override void Start()
        {
            rigidBody = GetComponent<Rigidbody>();
            rbCollider = GetComponent<Collider>();
            navAgent = GetComponent<NavMeshAgent>();

            // The child is found by path. If it is absent, stunParticles stays null and every use
            // checks for that.
            stunParticles = transform.Find("Expression/StunStatusEffect")?.gameObject;
            if (stunParticles != null)
            {
                stunParticles.SetActive(false);
            }
        }

        protected virtual void Update() {
            base.Update();

            // Health Slow Update
            if (healthbarSlow && (healthbarSlow.fillAmount != healthbar.fillAmount))
            {
                // Lerps from the fill before the hit toward the current fill. The timer gains 0.75
                // per second and Lerp clamps at 1, so the trailing bar catches up in about 1.33 s.
                // Once both fills match, this stops running.
                healthbarSlow.fillAmount = Mathf.Lerp(oldHealthSnapshot, healthbar.fillAmount, slowHealthTimer);
                slowHealthTimer += 0.75f * Time.deltaTime;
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
        
        private GameObject stunParticles;
        public override float TakeDamage(float damageAmount, bool ignoreInvulnerabilty, Vector3 knockback, float hitStun, Element elementType, GameObject damageSource)
        {
            float damageDone = base.TakeDamage(damageAmount, ignoreInvulnerabilty, knockback, hitStun, elementType,damageSource);

            // Being hit by the player makes the enemy remember them and move its home towards them.
            if (damageSource != null && damageSource.CompareTag("Player"))
            {
                SenseBase sense = GetComponentInChildren<SenseBase>();
                LocomotionBase locomotion = GetComponent<LocomotionBase>();
                if (sense != null)
                {
                    sense.RememberPlayer(damageSource, sense.secondsRememberPlayer);
                }
                if (locomotion != null)
                {
                    // Moves home to the attacker and narrows the leash to 10, so wandering stays
                    // near where the player hit it.
                    locomotion.SetTetherPosition(damageSource.transform.position);
                    locomotion.tetherMaxDistance = 10.0f;
                }
            }

            // Only need if damage is applied.
            if (damageDone != 0)
            {
                // This can call Kill, so kill credit is given here at most once per death
                // transition.
                if (CheckIfDead())
                {
                    PartyInfo.instance.UpdateEnemieskilled(damageSource);
                }

                // Update healthbar
                if (healthbar)
                {
                    // The snapshot is taken before the fill is overwritten, so the slow bar
                    // animates from the old value. Resetting the timer restarts the catch-up.
                    oldHealthSnapshot = healthbar.fillAmount;
                    healthbar.fillAmount = GetHealthPercent();

                    slowHealthTimer = 0;
                }

                UpdatePartyInfo(damageSource, damageDone,0);
            }

            return damageDone;
        }
        public override void ApplyKnockback(Vector3 knockback, float hitStun)
        {
            if (rigidBody == null || knockback.magnitude == 0)
            {
                return;
            }

            // make it so velocity does not effect Y.
            knockback.y = 0.0f;

            // Reaches this if, Nav Mesh doesn't exists still going to base knock back
            if (navAgent == null)
            {
                base.ApplyKnockback(knockback, hitStun);
            }
            // If nav mesh exists, remove agent, add force, then start coroutine to toggle it back.
            else if (hitStun!=0)
            {
                // The agent would override rigidbody motion, so physics takes over for hitStun
                // seconds. One coroutine applies a decaying force, and the other restores the
                // components when the stun ends.
                rigidBody.isKinematic = false;
                navAgent.enabled = false;
                rigidBody.constraints = RigidbodyConstraints.FreezePositionY;
                if (stunParticles != null)
                {
                    stunParticles.SetActive(true);
                }
                
                StartCoroutine(_ApplyKnockbackOverTime(knockback, hitStun));
                StartCoroutine(_EnableComponentsAfterKnockback(hitStun));
            }
            else
            {
                // With zero hitStun the agent stays enabled and only a single impulse is added.
                rigidBody.AddForce(knockback, ForceMode.Impulse);
            }
        }

        // Message sent by damageable to trigger visual or audio effects on death.
        public void OnDeath()
        {
            // Sets the dead state before the bar update, so the bar reads empty.
            isDead = true;
            healthCurrent = 0.0f;

            // Update the health bar to reflect the death.
            if (healthbar)
            {
                healthbar.fillAmount = GetHealthPercent();
            }

            _Ak_Event_Die_Play.Post(gameObject);

            if (parentNPC)
            {
                // If telegraphing is on
                if(parentNPC.GetLocomotion() != null && parentNPC.GetExpression() != null) {
                   
                    parentNPC.GetExpression().TelegraphDeath();
                }
                // For now just a quick tween then it dies
                parentNPC.GetExpression()?.PlayDeathAnimation();
            }
        }

        public bool CheckIfDead()
        {
            // XOR: kill when the dead flag and the health threshold disagree.
            if (isDead ^ healthCurrent <= minDeathHealth)
            {
                Kill();
                return true;
            }

            return isDead;
        }

        public bool GetIsDead()
        {
            return isDead;
        }

        // Add a callback method for the event to execute
        public void AddDeathListener(EnemyNotifyDeath callback)
        {
            deathEvent += callback;
        }

        // This method can be called externally to trigger the event
        public virtual void Kill()
        {
            // Kill has no guard of its own, so each call notifies listeners again. SendMessage
            // reaches every component on the object that has OnDeath.
            if (deathEvent != null)
            {
                deathEvent(gameObject); // Execute all subscribed callback methods
            }
            gameObject.SendMessage("OnDeath");
        }

        private string GetRandomDeathText()
        {
            int randomIndex = Random.Range(0, deathTexts.Length);
            return deathTexts[randomIndex];
        }

        private IEnumerator _EnableComponentsAfterKnockback(float hitStun)
        {
            yield return new WaitForSeconds(hitStun);

            if (rigidBody)
            {
                // Restores the state from before the knockback. The agent comes back through
                // locomotion, which can kill the enemy if it landed off the NavMesh.
                rigidBody.isKinematic = true;
                rigidBody.constraints = RigidbodyConstraints.None;
            }

            if (navAgent)
            {
                LocomotionBase locomotion = parentNPC?.GetLocomotion();
                locomotion?.EnableNavMeshAgentSafely();
            }

            if (stunParticles != null)
            {
                stunParticles.SetActive(false);
            }
        }

        private IEnumerator _ApplyKnockbackOverTime(Vector3 knockback, float hitStun)
        {
            float elapsedTime = 0.0f;

            // make it so velocity does not effect Y.
            knockback.y = 0.0f;

            while (elapsedTime < hitStun)
            {
                // t falls from 1 to 0 over hitStun. Force is scaled by sqrt(t), so halfway through
                // about 0.71 of the full push is still applied each frame.
                float t = 1 - (elapsedTime / hitStun);
                rigidBody.AddForce(knockback * Mathf.Sqrt(t));
                elapsedTime += Time.deltaTime;
                yield return null;
            }
        }
    }
}
