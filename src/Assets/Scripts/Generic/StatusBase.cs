/*
 * NPC stats built on EntityStats. Each frame it runs HandleEffects and keeps a child health bar
 * slider turned toward world +z. After damage is applied, it checks for death and updates the
 * slider to the current health percent.
 */
using GraphViz;
using UnityEngine;
using UnityEngine.UI;
using NPC;
using System.Collections.Generic;

namespace NPC
{
    public class StatusBase : EntityStats, IStatus
    {
        NPCBase parentNPC;
        Dictionary<System.Enum, float> statusEffects = new Dictionary<System.Enum, float>();
        private Slider healthbar;

        public override void Start()
        {
            // The first Slider on this object or its children; with none, the bar code below is
            // skipped.
            healthbar = GetComponentInChildren<Slider>();
        }
        void Update()
        {
            HandleEffects();

            if (healthbar) {
                // GetComponentInParent checks the slider's own object first, so this targets the
                // bar's position plus 10 on z, facing it along world +z whatever the NPC's
                // rotation.
                Vector3 lookAt = new Vector3(healthbar.GetComponentInParent<Transform>().position.x, healthbar.GetComponentInParent<Transform>().position.y, healthbar.GetComponentInParent<Transform>().position.z + 10);
                healthbar.transform.LookAt(lookAt);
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
        /// Plays the death animation on every call while dead, so each further nonzero hit replays
        /// it.
        /// </summary>
        public bool CheckIfDead()
        {
            if (isDead || healthCurrent <= 0)
            {
                parentNPC.GetExpression().PlayDeathAnimation();
                return true;
            }
            return false;
        }

       public override float TakeDamage(float damageAmount, bool ignoreInvulnerabilty, Vector3 knockback, float hitStun, Element elementType, GameObject damageSource)
        {
            float result = base.TakeDamage(damageAmount, ignoreInvulnerabilty, knockback, hitStun, elementType, damageSource);
            // A base result of exactly 0 skips the death check and the bar update.
            if(result != 0f)
            {
                CheckIfDead();
                if (healthbar)
                {
                   healthbar.value = GetHealthPercent();
                }
            }

            return result;
        }
    }
}
