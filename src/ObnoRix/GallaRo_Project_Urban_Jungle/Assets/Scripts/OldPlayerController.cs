/*
 * Reads Input System callbacks for a player character and turns them into rigidbody movement,
 * facing, dashes, ability use, interaction and pausing. The handlers mostly store state
 * (movementX/Y, look, looking, holdingSlot, playerState), and FixedUpdate applies it each physics
 * step through HandleRotation and HandleMovement, with speed limits read from EntityStats. The
 * Inspector aim mode decides how look input and ability presses combine: in TwinTick, and in
 * HoldToAim for abilities marked holdToAim, a press starts aiming and locks the slot, and release
 * fires. Start caches the rigidbody, stats, the three child ability slots and the ground detector
 * by child name, which the handlers rely on. Falling onto a death plane returns the player to the
 * last grounded position, recorded every couple of seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using AK.Wwise;

public class OldPlayerController : MonoBehaviour
{
    [SerializeField]
    [Tooltip("If true twinstick is enabled")]
    private AimModes aimMode;

    /// <summary>
    /// True while aiming; in TwinTick it stops move input from overwriting the right-stick facing,
    /// and in HoldToAim and AimKey it scales max velocity by holdToAimScaler.
    /// </summary>
    private bool looking = false;
    [Range(0f, 1f)]
    [SerializeField]
    private float holdToAimScaler;
    [SerializeField]
    private float twinStick_Slow;

    /// <summary>
    /// Stick magnitude from which the walk animation plays; movement itself starts earlier, at
    /// stickDeadzoneThreshold.
    /// </summary>
    [SerializeField]
    private float walkAnimationThreshold = 0.95f;
    [SerializeField]
    private float stickDeadzoneThreshold = 0.1f;
    [SerializeField]
    private float deceleration = 1f;


    [SerializeField]
    private float resetYOffset = 0.5f;

    private Rigidbody rb;
    private Transform transf;
    private CapsuleCollider capsuleCollider;
    private EntityStats eStats;
    private AbilitySlot aSlot1;
    private AbilitySlot aSlot2;
    private AbilitySlot aSlot3;
    /// <summary>
    /// Slot whose aimed ability is held; presses on other slots are dropped until it is released.
    /// </summary>
    private AbilitySlot holdingSlot;
    private float movementX;
    private float movementY;
    private float dashX;
    private float dashY;
    [SerializeField]
    private float dashLength = 1f;
    private AnimationBase animationcontroller;
    private bool canMove = true;
    private bool moving = true;

    /// <summary>
    /// While dashing, FixedUpdate drives movement from dashX/dashY instead of stick input.
    /// </summary>
    private PlayerState playerState = PlayerState.canInput;
    public PlayerState State
    {
        get
        {
            return playerState;
        }
    }
    /// <summary>
    /// Respawn point for death planes, refreshed only while grounded.
    /// </summary>
    public Vector3 StoredPos = new Vector3(0, 0, 0);
    private PlayerGroundDetector groundDetector;
    private Vector2 look;
    /// <summary>
    /// Seconds between attempts to refresh StoredPos.
    /// </summary>
    private float groundPositionResetTime = 2;
    private float groundPositionTimer = 0;

    [SerializeField]
    public GameObject pauseMenu;

    [SerializeField]
    public GameObject LoseScreen;
    [SerializeField]
    private AudioClip loseJingle;

    [SerializeField]
    private PlayerUIManager playerUIManager;

    /// <summary>
    /// A HashSet, so an object reported in range twice is stored once and removed by a single call.
    /// </summary>
    private HashSet<GameObject> interactableObjectsInRange = new HashSet<GameObject>();

    private PlayerAimMarker aimMarker;

    private Camera mainCamera;

    private enum AimModes { Move, TwinTick, HoldToAim, AimKey };

    public enum PlayerState { canInput, dashing, noInput };

    private void Awake()
    {
    }
    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        transf = GetComponent<Transform>();
        eStats = GetComponent<EntityStats>();
        aimMarker = GetComponentInChildren<PlayerAimMarker>();

        eStats.SetUIManager(playerUIManager);

        aSlot1 = transform.Find("AbilitySlot1").GetComponent<AbilitySlot>();
        aSlot2 = transform.Find("AbilitySlot2").GetComponent<AbilitySlot>();
        aSlot3 = transform.Find("AbilitySlot3").GetComponent<AbilitySlot>();

        aSlot1.SlotName = "slot1";
        aSlot2.SlotName = "slot2";
        aSlot3.SlotName = "slot3";
        aSlot1.SetupUIAbility(playerUIManager);
        aSlot2.SetupUIAbility(playerUIManager);
        aSlot3.SetupUIAbility(playerUIManager);

        groundDetector = transform.Find("GroundDetector").GetComponent<PlayerGroundDetector>();

        animationcontroller = GetComponentInChildren<AnimationBase>();

        if (mainCamera == null) { mainCamera = Camera.main; }
    }

    /// <summary>
    /// Ignored while canMove is false or the game is paused. Input inside the deadzone zeroes
    /// movement, e.g. magnitude 0.08 against a 0.1 threshold stops the player, though look still
    /// takes the small vector.
    /// </summary>
    public void OnMove(InputAction.CallbackContext movementValue)
    {
        if (canMove)
        {
            if (PauseManager.isPaused)
            {
                return;
            }

            Vector2 movementVector = movementValue.ReadValue<Vector2>();
            if (!(aimMode == AimModes.TwinTick && looking))
            {
                look = movementVector;
            }

            if (movementVector.magnitude > stickDeadzoneThreshold)
            {
                movementX = movementVector.x;
                movementY = movementVector.y;
                moving = true;
            }

            else
            {
                movementX = 0;
                movementY = 0;
                moving = false;
            }

            if (movementVector.magnitude >= walkAnimationThreshold)
            {
                animationcontroller?.PlayWalkingAnimation(true);
            }
            else
            {
                animationcontroller?.PlayWalkingAnimation(false);
            }
        }


    }
    public void OnLook(InputAction.CallbackContext lookValue)
    {
        if (PauseManager.isPaused)
        {
            return;
        }

        if (aimMode == AimModes.TwinTick)
        {
            Vector2 lookVector = lookValue.ReadValue<Vector2>();
            // A small deflection counts as released; look keeps the last direction, so the
            // character keeps facing it.
            if (lookVector.magnitude > 0.05f)
            {
                look = lookVector;
                looking = true;
            }
            else
            {
                looking = false;
            }
        }
    }

    public void OnAimKey(InputAction.CallbackContext inputValue)
    {
        if (PauseManager.isPaused)
        {
            return;
        }

        if (aimMode == AimModes.AimKey)
        {
            // Aiming lasts while the action is in its performed phase; any other phase, including
            // release, ends it.
            looking = inputValue.performed;
        }
    }

    /// <summary>
    /// In HoldToAim, abilities marked holdToAim aim on performed and fire on canceled, while others
    /// fire on performed. TwinTick always aims then fires on release. Other modes fire on every
    /// phase except canceled.
    /// </summary>
    private void UseAbility(AbilitySlot slot, InputAction.CallbackContext inputValue)
    {
        if (holdingSlot != null && holdingSlot != slot)
        {
            return;
        }

        if (aimMode == AimModes.HoldToAim)
        {
            if (slot._heldAbility.holdToAim)
            {
                if (inputValue.performed)
                {
                    looking = true;
                    holdingSlot = slot;
                }
                else if (inputValue.canceled)
                {
                    slot.UseAbility();
                    slot.SetUIActive(true);
                    looking = false;
                    holdingSlot = null;
                }
            }
            else
            {
                if (inputValue.performed)
                {
                    slot.UseAbility();
                    slot.SetUIActive(true);
                }
            }

        }
        else if (aimMode == AimModes.TwinTick)
        {
            if (inputValue.performed)
            {
                looking = true;
                holdingSlot = slot;
            }
            else if (inputValue.canceled)
            {
                slot.UseAbility();
                slot.SetUIActive(true);
                looking = false;
                holdingSlot = null;
            }
        }
        else
        {
            if (!inputValue.canceled)
            {
                slot.UseAbility();
                slot.SetUIActive(true);
            }
        }
    }


    /// <summary>
    /// Acts only on the performed phase. Dash distance is dashLength minus the object's world x
    /// scale, shortened to the first NPC or Default layer hit ahead: dashLength 3 and scale 1 give
    /// 2 units, or 1.2 if a wall is 1.2 units away. Both paths enter the dashing state and start a
    /// half-second coroutine.
    /// </summary>
    public void OnDash(InputAction.CallbackContext inputValue)
    {
        if (!inputValue.performed)
        {
            return;
        }

        if (PauseManager.isPaused || !canMove)
        {
            return;
        }


        Transform positionData = GetComponent<Transform>();

        LayerMask mask = LayerMask.GetMask("NPC", "Default");


        if (!Physics.Raycast(positionData.position, positionData.forward, out RaycastHit hitData, dashLength - positionData.lossyScale.x, mask))
        {
            playerState = PlayerState.dashing;
            StartCoroutine(_DashOverTime(positionData.position, positionData.forward * (dashLength - positionData.lossyScale.x), 0.5f));
        }
        else
        {
            playerState = PlayerState.dashing;
            StartCoroutine(_DashOverTime(positionData.position, positionData.forward * hitData.distance, 0.5f));
        }

    }

    public void OnUseAbility_Basic(InputAction.CallbackContext pressValue)
    {
        if (PauseManager.isPaused || !canMove)
        {
            return;
        }

        UseAbility(aSlot1, pressValue);
    }

    public void OnUseAbility_Special1(InputAction.CallbackContext pressValue)
    {
        if (PauseManager.isPaused || !canMove)
        {
            return;
        }

        UseAbility(aSlot2, pressValue);
    }

    public void OnUseAbility_Special2(InputAction.CallbackContext pressValue)
    {
        if (PauseManager.isPaused || !canMove)
        {
            return;
        }

        UseAbility(aSlot3, pressValue);
    }

    public void OnUseInteract(InputAction.CallbackContext input)
    {
        if (!input.performed)
        {
            return;
        }

        if (PauseManager.isPaused)
        {
            return;
        }

        Interact();
    }

    public void AddInteractableInRange(GameObject interactableObj)
    {
        interactableObjectsInRange.Add(interactableObj);
    }
    
    public void RemoveInteractableInRange(GameObject interactableObj)
    {
        interactableObjectsInRange.Remove(interactableObj);
    }

    private void Interact()
    {
        // Every interactable in range is triggered by one press, not just the nearest.
        foreach (GameObject obj in interactableObjectsInRange)
        {
            InteractableObjectBase interactable = obj.gameObject.GetComponent<InteractableObjectBase>();
            
            if (interactable != null)
            {
                interactable.OnObjectInteracted(this.gameObject);
            }
        }
        if (interactableObjectsInRange.Count <= 0)
        {
            // Play input denied audio.
            GetComponent<AudioSource>().clip = pauseMenu.GetComponent<PauseManager>().buttonHover;
            GetComponent<AudioSource>().Play();
        }
    }

    public void OnReset()
    {
        // Reloads the active scene by name, resetting all of its state.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    
    public void OnPause(InputAction.CallbackContext input)
    {
        if (input.performed)
        {
            // The PauseManager receives this player object as the one that toggled pause.
            pauseMenu?.GetComponent<PauseManager>().TogglePause(this.gameObject);
        }
    }

    /// <summary>
    /// A zero look vector keeps the current rotation. With no held slot the aim marker is hidden;
    /// while a slot is held, looking is forced back on so the aiming slowdown continues.
    /// </summary>
    private void HandleRotation(Vector3 lookAtTarget)
    {
        if (lookAtTarget.magnitude > 0)
        {
            Quaternion toRotation = Quaternion.LookRotation(lookAtTarget);
            transform.rotation = toRotation;
        }

        // Toggling the marker off
        if (!holdingSlot)
        {
            aimMarker.ToggleAim(false);
        }

        else
        {
            looking = true;
        }

    }

    /// <summary>
    /// With no input, braking applies a horizontal velocity change of up to deceleration per step,
    /// clamped to the current speed so it never reverses: speed 0.5 with deceleration 1 is
    /// cancelled in one step. Under 0.1 the body is snapped still. With input, acceleration is
    /// added only below max velocity, then velocity is clamped while moving, and any speed under
    /// 0.05 is zeroed.
    /// </summary>
    private void HandleMovement(Vector3 movement)
    {
        float speed = eStats.GetMoveSpeed();
        float maxVelocity = eStats.GetMaxVelocity();

        if (aimMode == AimModes.HoldToAim || aimMode == AimModes.AimKey)
        {
            if (looking)
            {
                maxVelocity *= holdToAimScaler;
            }
        }

        if (movement == Vector3.zero)
        {
            if (rb.velocity.magnitude > 0.1)
            {
                Vector3 oppositeMovement = rb.velocity.normalized;
                oppositeMovement = new Vector3(oppositeMovement.x, 0, oppositeMovement.z) * deceleration;
                oppositeMovement = Vector3.ClampMagnitude(oppositeMovement, rb.velocity.magnitude) * -1;
                rb.AddForce(oppositeMovement, ForceMode.VelocityChange);
            }

            else
            {
                rb.velocity = Vector3.zero;
            }

        }

        else if (rb.velocity.magnitude < maxVelocity)
        {
            rb.AddForce(movement * speed, ForceMode.Acceleration);
        }

        if (moving)
        {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }

        if (rb.velocity.magnitude < 0.05)
        {
            rb.velocity = Vector3.zero;
        }

        ClampPlayerMovement();
    }

    /// <summary>
    /// Converts to viewport space, clamps to a 5% margin and converts back; the viewport z depth is
    /// kept, so the player stays at the same distance from the camera.
    /// </summary>
    private void ClampPlayerMovement()
    {
        Vector3 viewport = Camera.main.WorldToViewportPoint(transform.position);

        float offset = 0.05f;
        viewport.x = Mathf.Clamp(viewport.x, offset, 1 - offset);
        viewport.y = Mathf.Clamp(viewport.y, offset, 1 - offset);

        viewport = Camera.main.ViewportToWorldPoint(viewport);

        transform.position = viewport;
    }

    /// <summary>
    /// When canMove is false the body is held still every step. Time.deltaTime inside FixedUpdate
    /// is the fixed step, so the timer counts physics time.
    /// </summary>
    private void FixedUpdate()
    {
        if (canMove)
        {
            Vector3 inputMovement = new Vector3(movementX, 0, movementY);

            if (State == PlayerState.dashing)
            {
                inputMovement = new Vector3(dashX, 0, dashY);
            }

            HandleRotation(new Vector3(look.x, 0, look.y));
            HandleMovement(inputMovement);

            if (groundPositionTimer > groundPositionResetTime)
            {
                StoreGroundCollision();
                groundPositionTimer = 0;
            }

            else
            {
                groundPositionTimer += Time.deltaTime;
            }
        }

        else
        {
            rb.velocity = Vector3.zero;
        }
    }


    private void Update()
    {
        
    }

    /// <summary>
    /// Death plane: teleport to StoredPos, then take 20% of max health while ignoring
    /// invulnerability, capped to leave about 0.01 health. With max 10 and health 1.5, the 2 damage
    /// would reach zero, so it becomes 1.49.
    /// </summary>
    private void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.tag == "DeathPlane")
        {
            transform.position = StoredPos;
            HandleRotation(new Vector3(movementX, 0, movementY));
            EntityStats stats = GetComponent<EntityStats>();
            float fallDamage = stats.GetMaxHealth() * 0.20f;

            if(stats.GetHealth() - fallDamage <= 0)
            {
                fallDamage = stats.GetHealth() - 0.01f;
            }

            stats.TakeDamage(fallDamage, true, new Vector3(0, 0, 0), 0, Element.none, other.gameObject);
        }
    }

    /// <summary>
    /// Records only grounded positions, raised by resetYOffset.
    /// </summary>
    private void StoreGroundCollision()
    {
        if (groundDetector.IsGrounded())
        {
            StoredPos = transform.position + new Vector3(0, resetYOffset, 0);
        }
    }

    /// <summary>
    /// Acts only while the lose screen is hidden: swaps the background music for the non-looping
    /// jingle, sets timeScale to 0 to freeze scaled time and shows the lose screen.
    /// </summary>
    public void OnDeath()
    {
        AudioSource backgroundMusic = GameObject.Find("BackgroundMusic").GetComponent<AudioSource>();
        if (!LoseScreen.activeSelf)
        {
            backgroundMusic.Pause();
            backgroundMusic.clip = loseJingle;
            backgroundMusic.loop = false;
            backgroundMusic.Play();
            Time.timeScale = 0.0f;
            LoseScreen.SetActive(true);
        }
    }

    public void SetCanMove(bool move)
    {
        canMove = move;
    }

    /// <summary>
    /// Each frame until DashTime passes or the start distance reaches DashLength's magnitude minus
    /// 0.01, writes dashX/dashY for FixedUpdate to use as movement. Example: DashLength.x 2,
    /// DashTime 0.5 and a 0.02 s fixed step give dashX = 2 × 25 = 50. The state returns to canInput
    /// at the end.
    /// </summary>
    private IEnumerator _DashOverTime(Vector3 StartPosition, Vector3 DashLength, float DashTime)
    {
        float elapsedTime = 0;
        Transform transf = GetComponent<Transform>();
        while (elapsedTime < DashTime)
        {
            if (Vector3.Distance(StartPosition, transf.position) > DashLength.magnitude - .01)
            {
                break;
            }
            elapsedTime += Time.deltaTime;
            dashX = DashLength.x * (DashTime / Time.fixedDeltaTime);
            dashY = DashLength.z * (DashTime / Time.fixedDeltaTime);
            yield return null;
        }
        playerState = PlayerState.canInput;
    }

    /// <summary>
    /// Waits SetAtTime seconds of scaled time, then sets playerState.
    /// </summary>
    private IEnumerator _SetStateAfterTime(PlayerState StateToSet, float SetAtTime)
    {
        float elapsedTime = 0;
        while (elapsedTime < SetAtTime)
        {
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        playerState = StateToSet;
    }
}
