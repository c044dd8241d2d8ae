using TMPro;
using UnityEngine;
using UnityEngine.AI;

namespace NPC
{
    /// <summary>
    /// Hub that gives each NPC component a reference back to this object. It also runs the periodic
    /// replan timer and tracks this enemy's entry in the shared aggro count.
    /// </summary>
    public class NPCBase : MonoBehaviour, INPC
    {
        // Components of the NPC
        [SerializeField] private LocomotionBase locomotion;
        [SerializeField] private ExpressionBase expression;
        [SerializeField] private EnemyStats status;
        [SerializeField] private SenseBase sense;
        [SerializeField] private IntentBase intent;
        [SerializeField] private Canvas canvas;

        // Debug
        [HideInInspector] public TMP_Text debugText;
        public static bool debugTextOn = false;

        public AK.Wwise.Event _Ak_Event_Water_Splash_Play;
        public AK.Wwise.Event _Ak_Event_Enemy_Aggro_Play;
        
        [SerializeField] private float brainRefreshRate = 1.5f;
        /// <summary>
        /// The first replan happens 1.5 s after spawn whatever brainRefreshRate is set to.
        /// </summary>
        float brainTimer = 1.5f;

        bool _isAggroed;
        
        ///
        ///    NPC FUNCTIONS
        ///
        public void Destroy()
        {
            // Be sure to remove aggro!
            SetAggro(false);
            Destroy(gameObject);
        }

        // An enemy that goes with its scene drops its aggro too.
        private void OnDestroy()
        {
            // The _isAggroed check keeps the count from dropping twice. It also covers enemies
            // without a sense, whose SetAggro(false) returns early.
            if (_isAggroed)
            {
                EnemyInfo.ChangeAggroedEnemies(-1);
                EnemyInfo.RemoveAggroedEnemy(gameObject);
            }
        }

        public void StartSpawnAnimation() {

            if (status != null)
            {
                // Status is disabled while spawning so its Update and health bar logic do not run.
                // updatePosition is off so the animation can move the transform.
                status.enabled = false;
            }

            NavMeshAgent navMeshComponent = GetComponent<NavMeshAgent>();
            if (navMeshComponent != null)
            {
                // Make sure the nav mesh does not effect the spawning animation.
                navMeshComponent.updatePosition = false;
                navMeshComponent.updateRotation = false;
            }

            if (canvas != null)
            {
                canvas.enabled = false;
            }
        }

        public void StopSpawnAnimation() {
            if (status != null)
            {
                status.enabled = true;
            }

            NavMeshAgent navMeshComponent = GetComponent<NavMeshAgent>();
            if (navMeshComponent != null)
            {
                // Place the agent where the spawning animation left it.
                navMeshComponent.Warp(transform.position);

                navMeshComponent.updatePosition = true;
                // Locomotion turns the NPC itself, so the agent keeps its rotation off
                navMeshComponent.updateRotation = false;
            }

            if (canvas != null)
            {
                canvas.enabled = true;
            }
        }

        public void ChangeColliderLayersOnDeath() {
            CapsuleCollider capsuleCollider = GetComponent<CapsuleCollider>();
            Rigidbody rigidbody = GetComponent<Rigidbody>();
            // After death these layers pass through the body, so it no longer blocks or absorbs
            // them.
            LayerMask mask = LayerMask.GetMask("Player", "Bullet", "Consumables", "Shield");
            if (capsuleCollider != null)
            {
                capsuleCollider.excludeLayers = mask;
            }
            if (rigidbody != null)
            {
                rigidbody.excludeLayers = mask;
            }
        }

        private void Awake() {
            // Parent references are set in Awake so they exist before the components' Start, which
            // reads them.
            if (locomotion != null)
            {
                locomotion.SetParentNPC(this);
            }
            if (expression != null)
            {
                expression.SetParentNPC(this);
            }
            if (status != null)
            {
                status.SetParentNPC(this);
            }
            if (sense != null)
            {
                sense.SetParentNPC(this);
            }
            if (intent != null)
            {
                intent.SetParentNPC(this);
            }

            // IMPORTANT: THERE IS NO CANVAS ON THE ENEMIES AT THIS CODE STAGE
            // Canvas has layer mask DEBUGFONT,
            // So if this is not found, that may be why.
            // Current fix at prefab stage, each ENEMY gets a give debug text component
            debugText = GetComponentInChildren<TMP_Text>();
        }

        // The brain pulse of the NPC. At a refresh rate, unless battle. (Then maybe 2x rate?), Check for new goal!
        private void Update() {
            
            // Debugging information for AI system
            if (debugText != null)
            {
                debugText.text = GetIntent()?.GetDebugText();                    
            }

            // Timer for better breakdown of replanning
            brainTimer -= Time.deltaTime;
            if (GetIntent() && brainTimer < 0.0f)
            {
                // Adding instead of resetting keeps the overshoot. For example, a timer at -0.1
                // with a rate of 1.5 replans again after 1.4 s.
                brainTimer += brainRefreshRate;

                // Perform replanning if no movement action occuring (wander or chase are the only two nav mesh involved
                // Later when there is chasing replanning the script will want to have an override for this (probably an int)
                IntentBase intent = GetIntent();
                // Skips replanning while Wander runs so a wander move is not cut short.
                if (intent != null && intent.GetCurrentActionName() != "Wander")
                {
                    intent.Replan();
                }
            }
        }

        public void OnCollisionEnter(Collision other)
        {
            if (other.gameObject.tag == "DeathPlane")
            {
                // Kill fires the death event and OnDeath even if the enemy was already dead.
                _Ak_Event_Water_Splash_Play.Post(gameObject);
                // Kills on collision with the deathplane.
                GetStatus()?.Kill();
            }
        }

        public LocomotionBase GetLocomotion() { return locomotion; }
        public ExpressionBase GetExpression() { return expression; }
        public EnemyStats GetStatus() { return status; }
        public SenseBase GetSense() { return sense; }
        public IntentBase GetIntent() { return intent; }

        // This is to incriment the aggro level of the area currently for scripting.
        public void SetAggro(bool aggro)
        {
            // Ignore this if no sense.
            if(sense == null)
            {
                return;
            }

            // Adding aggro.
            if (aggro)
            {
                // The guard makes repeated calls count once, so the shared count and list cannot
                // hold duplicates from this NPC.
                if(!_isAggroed)
                {
                    _isAggroed = true;
                    EnemyInfo.ChangeAggroedEnemies(1);
                    EnemyInfo.AddAggroedEnemy(gameObject);

                    // Call for expression text.
                    if(expression != null)
                    {
                        expression.TelegraphAggroEnter();
                    }

                    _Ak_Event_Enemy_Aggro_Play.Post(gameObject);
                }               
            }
            // Removing aggro.
            else
            {
                if (_isAggroed)
                {
                    _isAggroed = false;
                    EnemyInfo.ChangeAggroedEnemies(-1);
                    EnemyInfo.RemoveAggroedEnemy(gameObject);

                    // Call for expression text.
                    if (expression != null)
                    {
                        expression.TelegraphAggroExit();
                    }
                }
            }
            
            
        }

        public bool GetAggro() { return _isAggroed; }
    }
}
