using UnityEngine;
using UnityEngine.AI;

namespace NPC
{
    // The boss's stats: its phase advances as its health falls past the thresholds.
    public class BossStats : EnemyStats
    {
        /// <summary>
        /// Set by the last boss whose Start ran, and read by GetBossPhase. Unity's null check
        /// treats a destroyed boss as none, which gives phase 1.
        /// </summary>
        private static BossStats currentBoss;

        /// <summary>
        /// Phase 2 starts once GetHealthPercent() is at or below this value. Phase 3 uses the next
        /// field the same way.
        /// </summary>
        [SerializeField] private float secondPhaseHealthPercent = 0.66f;
        [SerializeField] private float thirdPhaseHealthPercent = 0.33f;
        [SerializeField] private Transform secondPhasePoint;
        [SerializeField] private Transform thirdPhasePoint;

        private int phase = 1;

        public override void Start()
        {
            base.Start();
            currentBoss = this;
            // The phase points are places in the arena, where the boss was spawned: they do not follow it.
            secondPhasePoint.SetParent(null);
            thirdPhasePoint.SetParent(null);

            // The boss room's bar stands for the boss's own.
            BossHealthbarData roomBar = FindObjectOfType<BossHealthbarData>();
            if (roomBar != null)
            {
                healthbar = roomBar.healthbarFill;
                healthbarSlow = roomBar.healthbarFillSlow;
            }
        }

        public override float TakeDamage(float damageAmount, bool ignoreInvulnerabilty, Vector3 knockback, float hitStun, Element elementType, GameObject damageSource)
        {
            // Base damage runs first, so the phase checks below see health after this hit.
            float damageDone = base.TakeDamage(damageAmount, ignoreInvulnerabilty, knockback, hitStun, elementType, damageSource);
            // One hit may take the boss past both thresholds; a dead boss has no phases left
            while (!isDead && phase < 3 && GetHealthPercent() <= (phase == 1 ? secondPhaseHealthPercent : thirdPhaseHealthPercent))
            {
                phase++;
                GetComponent<BossAnimationSetup>().SetNextPhase();
                // Phase 2 passes enum value 1 and phase 3 passes value 2.
                MusicController.Instance?.SetBossPhase((MusicController.BossPhases)(phase - 1));
            }
            return damageDone;
        }

        public int GetPhase()
        {
            return phase;
        }

        public static int GetBossPhase()
        {
            return currentBoss ? currentBoss.phase : 1;
        }

        public void WarpSecond()
        {
            WarpTo(secondPhasePoint);
        }

        public void WarpThird()
        {
            WarpTo(thirdPhasePoint);
        }

        // A warp lands the boss at rest on its phase point.
        private void WarpTo(Transform point)
        {
            GetComponent<NavMeshAgent>().Warp(point.position);
            GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
    }
}
