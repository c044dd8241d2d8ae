/*
 * Drives a telegraph billboard above an NPC, built from a main image and a fill image. Aggro and
 * death sprites are picked at random from their lists and shown at full colour. An ability sprite
 * is shown dimmed, and its fill image grows over the telegraph time that SetAbilitySprite gives.
 * Update runs two timers: a countdown that hides the billboard after the aggro sprite's time, and
 * a count-up that drives the ability fill. NPCBase links the parent through SetParentNPC when it
 * wakes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace NPC
{
    public class ExpressionBase : AnimationBase, IExpression
    {
        // Keep track of the parent NPCBase
        private NPCBase parentNPC;

        // Telegraphing
        [SerializeField] protected Image telegraphingBillboard;
        [SerializeField] protected Image telegraphingBillboardFill;
        public float aggroSpriteTime = 1.2f;
        protected float abilityTelegraphTimeMax = 0.0f;
        protected float abilityTelegraphTimer = 0.0f;
        public List<Sprite> aggroSprites;
        public List<Sprite> deathSprites;
        protected Sprite _abilitySprite = null; // Store this to re-add ability sprites after aggro wears off.
        protected float aggroSpriteTimer = 0.0f; // Disappears after a certain amount of seconds.

        private void Update()
        {
            if(aggroSpriteTimer > 0.0f)
            {
                aggroSpriteTimer -= Time.deltaTime;

                // Hides the billboard only on the frame the countdown crosses zero, and only when
                // no ability sprite is stored. A stored ability sprite keeps the billboard
                // showing.
                if(aggroSpriteTimer <= 0.0f && _abilitySprite == null)
                {
                    TelegraphNone();
                }
            }

            // Runs only while an ability telegraph is active. TelegraphNone sets the maximum back
            // to zero, which stops this count.
            if(abilityTelegraphTimeMax > 0.0f)
            {
                abilityTelegraphTimer += Time.deltaTime;
                // Fill is elapsed time divided by the telegraph time, capped at 1. For example,
                // with a maximum of 2s the fill is 0.25 after 0.5s and stays at 1 after 3s.
                if (telegraphingBillboardFill != null && telegraphingBillboardFill.enabled)
                {
                    // Update fillAmount, the ratio to maxSize.
                    telegraphingBillboardFill.fillAmount = Mathf.Min(abilityTelegraphTimer / abilityTelegraphTimeMax, 1.0f);
                }
                
            }
        }

        // Telegraphing Sprites
        public virtual void TelegraphAggroEnter()
        {
            // An empty list leaves the billboard unchanged. The integer Random.Range excludes its
            // upper bound, so the index always falls within the list.
            if(aggroSprites.Count > 0)
            {
                telegraphingBillboard.color = Color.white;
                telegraphingBillboard.sprite = aggroSprites[UnityEngine.Random.Range(0, aggroSprites.Count)];
                telegraphingBillboard.enabled = true;

                // Hides and empties the fill, so a leftover ability fill does not draw over the
                // aggro sprite.
                telegraphingBillboardFill.enabled = false;
                telegraphingBillboardFill.fillAmount = 0.0f;

                // Restarts the countdown that Update uses to hide this sprite.
                aggroSpriteTimer = aggroSpriteTime; // Don't worry about this is timers are already in place, as it is checked in Update
            }
        }

        // Telegraphing Sprites
        public virtual void TelegraphDeath()
        {
            // No timer is set here, so the death sprite stays up until something else disables the
            // billboard.
            if (deathSprites.Count > 0)
            {
                telegraphingBillboard.color = Color.white;
                telegraphingBillboard.sprite = deathSprites[UnityEngine.Random.Range(0, deathSprites.Count)];
                telegraphingBillboard.enabled = true;

                telegraphingBillboardFill.enabled = false;
                telegraphingBillboardFill.fillAmount = 0.0f;
                // We now just let death sprite last until the dissolve or whatever
            }
        }

        // Telegraphing Sprites
        public virtual void TelegraphAggroExit()
        {
            telegraphingBillboard.enabled = false;
            telegraphingBillboardFill.enabled = false;
            // Clearing the timer keeps Update from calling TelegraphNone later for an aggro sprite
            // that is already gone.
            aggroSpriteTimer = 0.0f;
        }

        /// <summary>
        /// Stores the sprite, shows it, and restarts the fill clock. A timer of zero or less leaves
        /// Update's fill step inactive.
        /// </summary>
        public virtual void SetAbilitySprite(Sprite abilitySprite, float timer)
        {
            _abilitySprite = abilitySprite;

            TelegraphAbilitySprite(abilitySprite);

            // set the max timer!
            abilityTelegraphTimeMax = timer;
            abilityTelegraphTimer = 0.0f;
        }

        public virtual void TelegraphNone()
        {
            telegraphingBillboard.enabled = false;
            telegraphingBillboardFill.enabled = false;
            telegraphingBillboardFill.fillAmount = 0.0f;
            abilityTelegraphTimeMax = 0.0f;
            abilityTelegraphTimer = 0.0f;
        }

        protected virtual void TelegraphAbilitySprite(Sprite sprite)
        {
            // Only this method checks for missing images. The other telegraph methods assume both
            // images are assigned.
            if (telegraphingBillboard != null && telegraphingBillboardFill != null)
            {
                telegraphingBillboard.color = new Color(.6f, .6f, .6f, 0.7f);

                // Sprites!
                telegraphingBillboard.sprite = sprite;
                telegraphingBillboardFill.sprite = sprite;

                telegraphingBillboard.enabled = true;
                telegraphingBillboardFill.enabled = true;
            }
        }

        public void SetParentNPC(NPCBase parent){
            parentNPC = parent;
        }
        public NPCBase GetParentNPC(){
            return parentNPC;
        }

        /// <summary>
        /// These IExpression members have empty bodies here and do nothing when called.
        /// </summary>
        public void SetVisible()
        {
        }

        public void SetSilent()
        {
        }

        public void PlaySound()
        {
        }

        public void PlaySoundRandom()
        {
        }

        public void ForcePlayAnimation()
        {
            
        }
    }
}
