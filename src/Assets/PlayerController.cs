using AK.Wwise;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;
using Unity.AI.Navigation;
using UnityEngine.VFX;
using TMPro;
using UnityEngine.SceneManagement;

// Required Components or Locations:
// PlayerController -> Player
// EntityStats -> Player
// CapsuleCollider -> Player
// GroundDetector -> Child of Player named "GroundDetector"
// AbilitySlot1 -> Child of Player named "AbilitySlot1"
// AbilitySlot2 -> Child of Player named "AbilitySlot2"
// AbilitySlot3-> Child of Player named "AbilitySlot3"

public class PlayerController : MonoBehaviour
{
    [SerializeField]
    private PlayerState playerState;

    [SerializeField]
    private SwapTest swapTest;

    [SerializeField]
    PlayerState lastState = PlayerState.noInput;
    /// <summary>
    /// Cleared by pause, by a sub-deadzone stick and by ZeroMovement. While false, Update zeroes
    /// movementX/Y every frame.
    /// </summary>
    private bool moving = true;
    /// <summary>
    /// True only while the interact button is held in ltFirst mode, where it makes an ability
    /// release swap instead of use.
    /// </summary>
    private bool ltSwapping = false;

    public PlayerInfo PlayerInfoRef;
    public class PlayerDashed: UnityEvent { };

    private bool looking = false; // Toggle for looking
    public AbilitySlot holdingSlot = null; // Stores the active slot

    private PlayerGroundDetector groundDetector;
    private Rigidbody rb;
    private CapsuleCollider capsuleCollider;

    private EntityStats eStats;

    [SerializeField]
    public GameObject pauseMenu;

    [SerializeField]
    public GameObject LoseScreen;
    [SerializeField]
    AudioClip loseJingle;

    [SerializeField]
    PlayerUIManager playerUIManager;

    private AnimationBase animationcontroller;

    // Max smoothing for Lerp
    public float maxSmoothing = 0.99f;

    // Limit change in speed so that movement is smoother
    private float currentMovementSmoothing = 0.1f;
    // Limit change in look so that rotation is smoother
    private float currentLookSmoothing = 0.1f;

    // Stores a ref of the players aim marker
    public PlayerAimMarker aimMarker;

    [SerializeField]
    private float dashMeshRefreshRate = 0.05f;

    [SerializeField]
    private float meshDestroyDelay = 0.1f;

    [SerializeField]
    private float dashShaderAlphaVarRate = 0.1f;

    [SerializeField]
    private float dashShaderAlphaVarRefreshRate = 0.05f;

    [SerializeField]
    private float walkAnimationThreshold = 0.95f;

    [SerializeField]
    private float stickDeadzoneThreshold = 0.1f;

    [SerializeField]
    private float deceleration = 1f;

    [SerializeField]
    private float resetYOffset = 0.5f;

    // Rate that the position is reset
    [SerializeField]
    private float groundPositionResetTime = 1f;

    // ref to main camera
    Camera mainCamera;

    Vector2 movementVector;
    Vector2 lookVector;

    // Ability Slots
    public AbilitySlot aSlot1;
    public AbilitySlot aSlot2;
    public AbilitySlot aSlot3;

    // Direction the player looks at
    private Vector2 look;

    private float movementX;
    private float movementY;
    private float dashX;
    private float dashY;

    // Dash

    [SerializeField]
    private float dashLength = 1f;

    [SerializeField]
    private float dashSpeedScale = 3f;

    [SerializeField]
    private float dashCooldownLength = 1f;

    // Auto Aim

    [SerializeField]
    private float autoAimAngle = 15f;

    [SerializeField]
    private bool autoAim = true;

    // Color

    [SerializeField]
    [ColorUsage(false, true)]
    public Color playerColor;

    // Dash Visuals

    [SerializeField]
    private VisualEffect dashEffect; // the dash visual effect

    // Splash Visual
    [SerializeField]
    public GameObject waterSplashVFX;

    // Dash Trail Visuals

    bool trailActive;

    [SerializeField]
    MeshFilter catMeshFilter;

    [SerializeField]
    Material dashMaterial;

    [SerializeField]
    string dashShaderAlphaVarName;

    [SerializeField]
    string dashShaderColorVarName;

    /// <summary>
    /// A set, so an object reported in range twice is stored once. Destroyed or inactive entries
    /// are pruned each Update by CullInteractables.
    /// </summary>
    HashSet<UnityEngine.GameObject> interactableObjectsInRange = new HashSet<UnityEngine.GameObject>();

    // Cooldown Timers

    private float dashCooldownLeft = 0f;

    // Stored ground position
    public Vector3 StoredPos;
    /// <summary>
    /// Advanced only in FixedUpdate while canInput or dashing; Time.deltaTime there equals the
    /// fixed step.
    /// </summary>
    private float groundPositionTimer = 0f;

    void Awake()
    {
        
    }

    public PlayerState State { 
        get{ return playerState; } 
        set {  playerState = value; } 
    }

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        eStats = GetComponent<EntityStats>();
        aimMarker = GetComponentInChildren<PlayerAimMarker>();

        playerUIManager = PlayerUIManager.instance;
        eStats.SetUIManager(playerUIManager);

        aSlot1 = transform.Find("AbilitySlot1").GetComponent<AbilitySlot>();
        aSlot2 = transform.Find("AbilitySlot2").GetComponent<AbilitySlot>();
        aSlot3 = transform.Find("AbilitySlot3").GetComponent<AbilitySlot>();

        // Set slot names
        aSlot1.SlotName = "slot1";
        aSlot2.SlotName = "slot2";
        aSlot3.SlotName = "slot3";

        aSlot1.SetupUIAbility(playerUIManager);
        aSlot2.SetupUIAbility(playerUIManager);
        aSlot3.SetupUIAbility(playerUIManager);

        groundDetector = transform.Find("GroundDetector").GetComponent<PlayerGroundDetector>();

        animationcontroller = GetComponentInChildren<AnimationBase>();

        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }

        aimMarker.SetColor(playerColor);
    }

    // Update is called once per frame
    void Update()
    {
        CullInteractables();

        if (PlayerInfoRef.dmgDealtRecent != 0)
        {
            // Linear decay per second, floored at 0. At 60 fps each frame removes a sixtieth of
            // the per-second rate.
            PlayerInfoRef.dmgDealtRecent = Mathf.Max(0, PlayerInfoRef.dmgDealtRecent - PlayerInfo.dmgDealtRecentDecayPerSecond * Time.deltaTime);
        }

        if (PlayerInfoRef.dmgReceivedRecent != 0)
        {
            PlayerInfoRef.dmgReceivedRecent = Mathf.Max(0, PlayerInfoRef.dmgReceivedRecent - PlayerInfo.dmgReceivedRecentDecayPerSecond * Time.deltaTime);
        }

        if (PlayerInfoRef.timesDashedRecent != 0)
        {
            PlayerInfoRef.timesDashedRecent = Mathf.Max(0, PlayerInfoRef.timesDashedRecent - PlayerInfo.timesDashedRecentDecayPerSecond * Time.deltaTime);
        }

        // While paused, the current state is saved in lastState and forced to noInput once, and
        // moving and looking are dropped.
        if (PauseManager.isPaused && State != PlayerState.noInput)
        {
            lastState = State;
            playerState = PlayerState.noInput;
            moving = false;
            looking = false;
        }
        if (!PauseManager.isPaused && State == PlayerState.noInput)
        {
            // The first unpaused frame restores the saved state, and resetting lastState makes
            // this happen only once.
            playerState = lastState;
            lastState = PlayerState.noInput;
        }
        
        // Handle cooldown timers
        if (dashCooldownLeft > 0f)
        {
            // Counts down in frame time, so it can overshoot below zero, which the branch below
            // clamps on the next frame. For example 0.01 left and a 0.016 frame gives -0.006, then
            // 0. OnDash only checks > 0, so a negative value already allows a dash.
            dashCooldownLeft -= Time.deltaTime;
        }
        else if (dashCooldownLeft < 0f) // If below zero (not just zero), just clamp time to zero
        {
            dashCooldownLeft = 0f;
        }

        // Zero stick if it is within threshold so that it doesnt control the body
        if (movementVector != Vector2.zero && movementVector.magnitude <= stickDeadzoneThreshold)
        {
            // For example, with a threshold of 0.1, a stick at (0.05, 0.05) has magnitude about
            // 0.07 and is zeroed.
            movementVector = Vector2.zero;
        }

        // The body faces the movement direction only when the right stick is not aiming and no
        // ability is held.
        if (looking == false && holdingSlot == null && movementVector.magnitude > stickDeadzoneThreshold)
        {
            look = movementVector;
        }

        // Zero movement when given input to stop player from moving
        if (moving == false)
        {
            movementX = 0;
            movementY = 0;
        }

    }


    void FixedUpdate()
    {

        
        // Only canInput and dashing drive the rigidbody. In every other state physics is left
        // alone, and the ground position is not refreshed.
        if (State == PlayerState.canInput || State == PlayerState.dashing)
        {
            // Create movement vector based on player movement
            Vector3 movement = new Vector3(movementX, 0, movementY);
            if(State == PlayerState.dashing)
            {
                movement = new Vector3(dashX, 0, dashY);
            }

            // AutoAim runs before HandleRotation, so its target direction overrides the stick look
            // for this step.
            if (autoAim)
            {
                AutoAim();
            }

            // AIM at an object if one near
            HandleRotation(new Vector3(look.x, 0, look.y));

            HandleMovement(movement);

            // On the timer, check if grounded and store pos then reset timer
            if (groundPositionTimer > groundPositionResetTime)
            {
                // Roughly once per groundPositionResetTime seconds of active movement.
                // StoreGroundCollision may still decline to store.
                StoreGroundCollision();
                groundPositionTimer = 0;
            }
            else
            {
                groundPositionTimer += Time.deltaTime;
            }

        }
    }

    private void LateUpdate()
    {
        // If velocity too high, set to 0
        if(rb.velocity.y > 0.0001f)
        {
            // Upward velocity is cancelled every frame, while falling speed is kept.
            rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
        }

    }

    #region INPUT

    public void OnMove(InputAction.CallbackContext movementValue)
    {
        // Cant move without input (except for dash)
        if(State != PlayerState.canInput && State != PlayerState.dashing || State == PlayerState.bubbled)
        {
            return;
        }

        // Grab movement vector from player input
        var direction = movementValue.ReadValue<Vector2>();
        // Stored raw, even inside the deadzone, and Update zeroes it there. movementX/Y below only
        // take values past the deadzone.
        movementVector = direction;

        // Zero stick if it is within threshold so that it doesnt control the body
        if (direction.magnitude > stickDeadzoneThreshold)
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

        // Play animation if stick is moving enough
        if (movementVector.magnitude >= walkAnimationThreshold) { animationcontroller?.PlayWalkingAnimation(true);} 
        else { animationcontroller?.PlayWalkingAnimation(false);}

        // Reported on every move callback, using the position at the time of the input event.
        PartyInfo.instance.UpdateZDistanceProgress(transform.position.z);
    }

    public void OnLook(InputAction.CallbackContext lookValue)
    {   
        // Grab look vector from player input
        var direction = lookValue.ReadValue<Vector2>();

        // Cant look without input
        if (State != PlayerState.canInput)
        {
            return;
        }

        // Zero stick if it is within threshold so that it doesnt control the body
        if (direction.magnitude > stickDeadzoneThreshold)
        {
            // Releasing the stick keeps look at its last value and only clears looking, so the
            // body keeps its last aim until movement takes over.
            look = direction;
            looking = true;
        }
        else
        {
            looking = false;
        }

    }

    // Start using ability (Button Down)
    private void UseAbility(AbilitySlot slot, InputAction.CallbackContext inputValue)
    {
        // Cannot use ability if player cannot input
        if (State != PlayerState.canInput && State != PlayerState.dashing) // Dash counted here for input purposes
        {
            return;
        }



        // swapTest picks what a release does. faceButton uses the ability, with swaps coming from
        // the separate swap buttons; oldMethod calls UseOrSwap; ltFirst swaps while interact is
        // held and uses otherwise. A press only arms the slot and shows its aim line.
        if(swapTest == SwapTest.faceButton)
        {
            // Button pressed, check if ability present
            if (inputValue.performed)
            {
                // Skip if no uses. Otherwise, set the active slot
                if (!slot.HasUses())
                    return;

                // A held slot stops the movement stick from turning the body and enables AutoAim.
                holdingSlot = slot;
                aimMarker.SetAimLine(slot);
            }
            else if (inputValue.canceled)
            {
                // Button depressed, use ability if stored
                if (holdingSlot != null || !slot.HasUses())
                {
                    // Release fires when any slot is held, or when this slot has no uses.
                    // Afterwards the held slot and aim line are cleared.
                    slot.UseAbility();
                    slot.SetUIActive(true);
                    holdingSlot = null;
                    aimMarker.SetAimLine(null);
                }
            }
        }
        if (swapTest == SwapTest.oldMethod)
        {
            // Button pressed, check if ability present
            if (inputValue.performed)
            {
                // Skip if no uses. Otherwise, set the active slot
                if (!slot.HasUses())
                    return;

                holdingSlot = slot;
                aimMarker.SetAimLine(slot);
            }
            else if (inputValue.canceled)
            {
                // Button depressed, use ability if stored
                if (holdingSlot != null || !slot.HasUses())
                {
                    slot.UseOrSwap();
                    slot.SetUIActive(true);
                    holdingSlot = null;
                    aimMarker.SetAimLine(null);
                }
            }
        }
        else if(swapTest == SwapTest.ltFirst)
        {
            // Button pressed, check if ability present
            if (inputValue.performed)
            {
                // Skip if no uses. Otherwise, set the active slot
                if (!slot.HasUses())
                    return;

                holdingSlot = slot;
                aimMarker.SetAimLine(slot);
            }
            else if (inputValue.canceled)
            {
                // Button depressed, use ability if stored
                if (holdingSlot != null || !slot.HasUses())
                {
                    // ltSwapping is set by OnUseInteract while interact is held.
                    if(ltSwapping)
                        slot.TryToSwap();
                    else
                        slot.UseAbility();

                    slot.SetUIActive(true);
                    holdingSlot = null;
                    aimMarker.SetAimLine(null);
                }
            }
        }
    }

    /// <summary>
    /// Swaps only on release; a press does nothing. This also drops any held slot and its aim line.
    /// </summary>
    private void SwapAbility(AbilitySlot slot, InputAction.CallbackContext inputValue)
    {
        // Cannot use ability if player cannot input
        if (State != PlayerState.canInput && State != PlayerState.dashing) // Dash counted here for input purposes
        {
            return;
        }

        // Button released, swap ability
        if (inputValue.canceled)
        {
            slot.TryToSwap();
            slot.SetUIActive(true);
            holdingSlot = null;
            aimMarker.SetAimLine(null);
        }
    }

    public void OnUseAbility_Basic(InputAction.CallbackContext pressValue)
    {
        UseAbility(aSlot1, pressValue);
    }

    public void OnUseAbility_Special1(InputAction.CallbackContext pressValue)
    {
        UseAbility(aSlot2, pressValue);
    }

    public void OnUseAbility_Special2(InputAction.CallbackContext pressValue)
    {
        UseAbility(aSlot3, pressValue);
    }

    public void OnSwapAbility_Basic(InputAction.CallbackContext pressValue)
    {
        // Swap buttons act only in faceButton mode.
        if(swapTest == SwapTest.faceButton)
        {
            SwapAbility(aSlot1, pressValue);
        }
    }

    public void OnSwapAbility_Special1(InputAction.CallbackContext pressValue)
    {
        if(swapTest == SwapTest.faceButton)
        {
            SwapAbility(aSlot2, pressValue);
        }
    }

    public void OnSwapAbility_Special2(InputAction.CallbackContext pressValue)
    {


        if(swapTest == SwapTest.faceButton)
        {
            SwapAbility(aSlot3, pressValue);
        }
    }

    public void OnDash(InputAction.CallbackContext inputValue)
    {
        // Dont dash if not grounded
        if (!inputValue.performed || State != PlayerState.canInput || !groundDetector.IsUnsafeGrounded())
        {
            // canInput excludes dashing, so a new dash cannot start mid-dash. Unsafe ground counts
            // as ground here.
            return;
        }

        // Dash on cooldown check
        if (dashCooldownLeft > 0f)
        {
            // The fail sound plays only when state and ground already allowed the dash.
            _Ak_Event_Dash_Fail_Play.Post(this.gameObject);
            return;
        }

        // Ignore enemies to not get stuck while dashing
        LayerMask mask = LayerMask.GetMask("NPCs", "Default");

        // Dashes along the stick when it is past the deadzone, otherwise along the current facing.
        Vector3 dashDir = transform.forward;
        if (movementX != 0f || movementY != 0f)
        {
            dashDir = new Vector3(movementX, 0f, movementY).normalized;
        }


        // The ray is shortened by lossyScale.x so the dash stops short of a wall. For example,
        // dashLength 1 and scale 0.3 cast 0.7 units.
        bool hit = Physics.Raycast(transform.position, dashDir, out RaycastHit wallHit, dashLength-transform.lossyScale.x, mask);


        if (!hit)
        {
            playerState = PlayerState.dashing;
            StartCoroutine(_DashOverTime(transform.position, dashDir * (dashLength - transform.lossyScale.x), 0.5f));
        }
        else
        {
            playerState = PlayerState.dashing;
            // On a hit the dash is cut to the wall distance. Both branches last at most 0.5 s.
            StartCoroutine(_DashOverTime(transform.position, dashDir * wallHit.distance, 0.5f));
        }
        
        // Keeps a second trail coroutine from starting while one is still spawning ghosts.
        if (!trailActive)
        {
            trailActive = true;
            StartCoroutine(_ActivateDashTrail(0.1f));
        }
        _Ak_Event_Dash_Play.Post(this.gameObject);
        // Track Dash
        PartyInfo.instance.UpdateTimesDashed(this.gameObject);
    }

    /// <summary>
    /// Drives the dash through dashX/dashY, which FixedUpdate passes to HandleMovement while
    /// dashing. It ends after DashTime, or once the horizontal distance from the start reaches the
    /// dash length minus 0.1.
    /// </summary>
    private IEnumerator _DashOverTime(Vector3 StartPosition, Vector3 DashLength, float DashTime)
    {
        float elapsedTime = 0.0f;

        Vector2 startPositionVect2 = new Vector2(StartPosition.x, StartPosition.z);

        dashEffect.Play();

        while (
            elapsedTime < DashTime && 
            Vector2.Distance(startPositionVect2, new Vector2(gameObject.transform.position.x, gameObject.transform.position.z)) <= DashLength.magnitude-0.1
            )
        {
            // Time.deltaTime is 0 while time is stopped, so a pause freezes the dash timer.
            if (Time.deltaTime > 0f)
            {
                elapsedTime += Time.deltaTime;
                // For example, DashLength.x 0.7, DashTime 0.5 and a 0.02 fixed step give 17.5.
                // HandleMovement multiplies this by move speed and caps velocity at max velocity
                // times dashSpeedScale, so that cap mostly sets dash speed.
                dashX = (DashLength.x) * (DashTime / Time.fixedDeltaTime);
                dashY = (DashLength.z) * (DashTime / Time.fixedDeltaTime);

                // Clamp dash if approaching dash distance
                Vector2 currentPos = startPositionVect2 - new Vector2(gameObject.transform.position.x + dashX, gameObject.transform.position.z + dashY);
                if(currentPos.magnitude <= DashLength.magnitude - 0.1)
                {
                    dashX = currentPos.x - DashLength.x;
                    dashY = currentPos.y - DashLength.z;
                }


            }

            yield return null;
        }

        // A bubbled state set during the dash is kept; anything else returns to canInput.
        if (playerState != PlayerState.bubbled)
            playerState = PlayerState.canInput;

        // The cooldown starts when the dash ends, not when it starts.
        dashCooldownLeft = dashCooldownLength;

        dashEffect.Stop();
    }

    // Coroutine for Dash mesh trail 
    private IEnumerator _ActivateDashTrail(float dashTime)
    {
        // Spawns one ghost per dashMeshRefreshRate until dashTime is used up. For example, 0.1
        // with 0.05 gives two ghosts 0.05 s apart.
        while (dashTime > 0f)
        {

            dashTime -= dashMeshRefreshRate;

            GameObject gObj = new GameObject();
            gObj.transform.SetPositionAndRotation(catMeshFilter.transform.position, catMeshFilter.transform.rotation);
            MeshRenderer mr = gObj.AddComponent<MeshRenderer>();
            MeshFilter mf = gObj.AddComponent<MeshFilter>();

            mf.mesh = catMeshFilter.mesh;
            // Reading mr.material creates an instance for this renderer, so the color applies only
            // to this ghost. That instance is not freed with the GameObject, hence its own Destroy
            // below.
            mr.material = dashMaterial;
            mr.material.SetColor(dashShaderColorVarName, playerColor);
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            StartCoroutine(_AnimateDashMaterial(mr.material, 0, dashShaderAlphaVarRate, dashShaderAlphaVarRefreshRate));

            Destroy(gObj, meshDestroyDelay);
            Destroy(mr.material, meshDestroyDelay);

            yield return new WaitForSeconds(dashMeshRefreshRate);

        }

        trailActive = false;
    }

    // Plays and animation on the material passed in based on passed in coroutine
    private IEnumerator _AnimateDashMaterial(Material mat, float goal, float rate, float refreshRate)
    {
        
        float valToAnimate = mat.GetFloat(dashShaderAlphaVarName);

        // Steps down by rate every refreshRate until at or below goal. For example, from 1 with
        // rate 0.1 every 0.05 s it takes about ten steps, roughly half a second. The last step can
        // land below goal.
        while(valToAnimate > goal)
        {
            valToAnimate -= rate;
            mat.SetFloat(dashShaderAlphaVarName, valToAnimate);
            yield return new WaitForSeconds(refreshRate);
        }
    }

    public AK.Wwise.Event _Ak_Event_Dash_Play;
    public AK.Wwise.Event _Ak_Event_Dash_Fail_Play;
    public AK.Wwise.Event _Ak_Event_Interact_Fail_Play;
    public AK.Wwise.Event _Ak_Event_Water_Splash_Play;


    public void OnUseInteract(InputAction.CallbackContext input)
    {
        // In ltFirst mode the button interacts on press and acts as the swap modifier while held.
        // ltSwapping is set on press even when the state blocks interaction.
        if (swapTest == SwapTest.ltFirst)
        {
            if (input.performed && State == PlayerState.canInput)
            {
                Interact();
            }
            if (input.performed)
            {
                if(swapTest == SwapTest.ltFirst)
                    ltSwapping = true;
            }
            if (input.canceled || swapTest != SwapTest.ltFirst)
            {
                ltSwapping = false;
            }
        }
        else
        {
            if (!input.performed || State != PlayerState.canInput)
            {
                return;
            }

            Interact();
        }

    }

    public void AddInteractableInRange(GameObject interactableObj)
    {
        interactableObjectsInRange.Add(interactableObj);
    }

    /// <summary>
    /// Returns false when the object was not in range.
    /// </summary>
    public bool RemoveInteractableInRange(GameObject interactableObj)
    {
        return interactableObjectsInRange.Remove(interactableObj);
    }

    // Good method to go through all interactables in range
    private void Interact()
    {
        // Analyze every single object in threshold and call their OnObjectInteracted method.
        List<GameObject> removeFromHashSet = new List<GameObject>();
        // Removal waits for a second pass because a HashSet cannot be modified while it is
        // enumerated. Every live interactable in range is triggered, not just the nearest.
        foreach (var interactableObj in interactableObjectsInRange)
        {
            if (interactableObj == null || !interactableObj.activeInHierarchy)
            {
                removeFromHashSet.Add(interactableObj);
                continue;
            }

            InteractableObjectBase objectBase = interactableObj.gameObject.GetComponent<InteractableObjectBase>();

            if (objectBase != null)
            {
                objectBase.OnObjectInteracted(gameObject);
            }
        }

        foreach (var interactableObj in removeFromHashSet)
        {
            interactableObjectsInRange.Remove(interactableObj);
        }

        // The fail sound plays only when the set is empty after pruning.
        if(interactableObjectsInRange.Count <= 0)
        {
            _Ak_Event_Interact_Fail_Play.Post(gameObject);
        }
    }

    public void OnPause(InputAction.CallbackContext input)
    {
        if(input.performed && pauseMenu.GetComponent<PauseManager>().canEscape)
        {
            pauseMenu?.GetComponent<PauseManager>().TogglePause(gameObject);
        }
    }

    #endregion

    #region MOVEMENT_ROTATION_CALCULATIONS

    private void HandleRotation(Vector3 lookAtTarget)
    {
        // Set rotation of body to look at the object and rotate only along the Y axis
        if (lookAtTarget.magnitude > 0.0f)
        {
            // Callers pass y = 0, so the body only turns about Y. A zero vector is skipped because
            // LookRotation needs a non-zero direction.
            Quaternion newDirection = Quaternion.LookRotation(lookAtTarget);
            transform.rotation = newDirection;
        }

        // If no ability is held, hide aim marker
        if (holdingSlot == null)
        {
            // The marker is hidden on every physics step while no slot is held.
            aimMarker.ToggleAim(false);
        }
            
    }
    
    private void HandleMovement(Vector3 movement)
    {
        // Get speed of the player from entity stats
        float playerSpeed = eStats.GetMoveSpeed();

        // Get the max velocity of the rb from entity stats
        float playerMaxVelocity = eStats.GetMaxVelocity();

        // Decelerate if no input is given but player is moving
        if (movement == Vector3.zero)
        {
            if(rb.velocity.magnitude > 0.1)
            {
                Vector3 pushVector = rb.velocity.normalized;

                // Push opposite of player velocity
                pushVector = new Vector3(pushVector.x, 0, pushVector.z) * deceleration;
                // Clamped to the current speed so the push can stop the player but never reverse
                // it. For example, speed 3 with deceleration 1 drops by 1 per step, while speed
                // 0.5 loses only 0.5.
                pushVector = Vector3.ClampMagnitude(pushVector, rb.velocity.magnitude) * -1;

                // Add push vector to rb
                rb.AddForce(pushVector, ForceMode.VelocityChange);
            }
            else
            {
                rb.velocity = Vector3.zero;
            }
           
        }

        // Only move if below max velocity
        else if (rb.velocity.magnitude < playerMaxVelocity)
        {
            // Force is added only below max velocity, and the clamp below trims any overshoot.
            rb.AddForce(movement * playerSpeed, ForceMode.Acceleration);

        }
        if (State != PlayerState.dashing)
        {
            // Cap velocity at exactly max velocity
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, playerMaxVelocity);
        }
        // For example, max velocity 5 and dashSpeedScale 3 let a dash reach 15.
        if (State == PlayerState.dashing)
        {
            // Cap velocity at max velocity times a multiplier
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, playerMaxVelocity * dashSpeedScale);
        }

        // If velocity low enough, set to 0 so the player doesnt keep creeping
        if(rb.velocity.magnitude < 0.05)
        {
            rb.velocity = Vector3.zero;
        }
    }

    #endregion

    #region OTHER_FUNCTIONS

    /// <summary>
    /// Ensures player does not leave the camera view
    /// </summary>
    private void ClampPlayerMovement()
    {
        // Set boundaries for the camera
        Vector3 pos = Camera.main.WorldToViewportPoint(transform.position);

        // Keeps the player 7% of the view inside each screen edge. Viewport z is kept, so the
        // round trip lands at the same depth.
        float widthOfBounds = 0.07f;

        pos.x = Mathf.Clamp(pos.x, widthOfBounds, 1-widthOfBounds);
        pos.y = Mathf.Clamp(pos.y, widthOfBounds, 1-widthOfBounds);

        // Set new world pos to clamped viewport point
        pos = Camera.main.ViewportToWorldPoint(pos);
        transform.position = pos;
    }

    /// <summary>
    /// Auto aim that turns the look direction towards the closest enemy in the aim cone
    /// </summary>
    private void AutoAim()
    {
        // Only whilst an ability is held
        if (holdingSlot != null)
        {
            // Define parameters
            float angle = autoAimAngle;
            // Player controlled enemies primarily make up the enemy tag
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            // For storing the closest enemy
            Transform closestEnemy = null;
            // Lowest distance so far, unrealistic immediately
            float minDiff = float.MaxValue;

            // Get the current holding slots specific range
            float range = holdingSlot._heldAbility._range;

            // The current look, flattened. The angles and rays below are measured from it.
            Vector3 direction = new Vector3(look.x, 0, look.y);


            foreach (GameObject enemy in enemies)
            {
                // Check if within threshold, if not forget it
                float checkdistance = Vector3.Distance(transform.position, enemy.transform.position);

                if (checkdistance > range)
                {
                    continue;
                }

                Vector3 diff = (enemy.transform.position - transform.position);
                float angleToEnemy = Vector3.Angle(direction, diff);


                // PER RAY
                {
                    // Check if an enemy is within the cones

                    LayerMask mask = LayerMask.GetMask("NPCs");
                    RaycastHit hitInfo1;
                    RaycastHit hitInfo2;

                    Quaternion pLeft = Quaternion.AngleAxis(angle * 0.5f, Vector3.up);
                    Quaternion pRight = Quaternion.AngleAxis(-angle * 0.5f, Vector3.up);

                    // Within half the cone (7.5° at an angle of 15) an enemy always counts. Out to
                    // three quarters (11.25°) it counts only if either edge ray hits something on
                    // the NPC layer, not necessarily this enemy.
                    Vector3 rayDirection = direction;
                    Vector3 lDir = pLeft * rayDirection;
                    Vector3 rDir = pRight * rayDirection;

                    // Check left first then right
                    bool inCones = Mathf.Abs(angleToEnemy) <= angle * 0.5f
                        || (Mathf.Abs(angleToEnemy) <= angle * 0.75f // Increased range for strict NPC aim per ability def
                        && (Physics.Raycast(transform.position, lDir, out hitInfo1, range, mask)
                        || Physics.Raycast(transform.position, rDir, out hitInfo2, range, mask)));

                    // Check raycast to center
                    if (inCones)
                    {
                        // Make sure nothing is in the way

                        LayerMask maskMoreRange = LayerMask.GetMask("Default");

                        // The line-of-sight ray follows the aim direction, not the line to the
                        // enemy. Anything on Default within range along it rejects the enemy.
                        if (!Physics.Raycast(transform.position, rayDirection, out hitInfo1, range, maskMoreRange))
                        {
                            // Update closest enemy if overriden
                            if (checkdistance < minDiff)
                            {
                                minDiff = checkdistance;
                                closestEnemy = enemy.transform;
                            }
                        }
                    }
                }

            }

            if (closestEnemy != null)
            {
                Vector3 newDir = closestEnemy.position - transform.position;
                newDir = newDir.normalized;

                // look snaps to the closest qualifying enemy. With none, the stick look is kept.
                look = new Vector2(newDir.x, newDir.z);
            }
                

        }
    }

    #endregion

    public void StoreGroundCollision()
    {
        // Check for grounded first to avoid edge spam
        if (!groundDetector.IsGrounded() || transform.position.y < 37f) { return; }

        // Only safe ground counts here, and heights below 37 are never stored. resetYOffset lifts
        // the respawn point above the surface.
        StoredPos = transform.position + new Vector3(0f, resetYOffset, 0f);
    }

    private void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.tag == "DeathPlane")
        {
            _Ak_Event_Water_Splash_Play.Post(gameObject);
            // The Vfx
            GameObject water = Instantiate(waterSplashVFX, transform.position, Quaternion.identity);
            // The splash is destroyed after one run of its particle system.
            Destroy(water, water.GetComponent<ParticleSystem>().main.duration);

            // Set back
            transform.position = StoredPos;




            float maxHP = eStats.GetMaxHealth();
            // 20% of max health, e.g. 20 for a max of 100.
            float percentDmgtoPlayer = maxHP * 0.2f;


            // Damage is capped to leave 0.1 health. With 15 of 100, 20 would go negative, so 14.9
            // is dealt; with 30, the full 20 is dealt.
            if (eStats.GetHealth() - percentDmgtoPlayer >= 0.1f)
            {
                eStats.TakeDamage(percentDmgtoPlayer, true, Vector3.zero, 0f, Element.none, other.gameObject); // 20% of max hp on hit
            }
            else
            {
                percentDmgtoPlayer = eStats.GetHealth() - 0.1f;
                eStats.TakeDamage(percentDmgtoPlayer, true, Vector3.zero, 0.0f, Element.none, other.gameObject);
            }
        }
    }

    /// <summary>
    /// Stores the position before the lose screen. OnLose is skipped while the lose screen is
    /// already active.
    /// </summary>
    public void OnDeath()
    {
        // Store position
        StoreGroundCollision();

        // Player lost
        if(!LoseScreen.activeSelf)
            pauseMenu.GetComponent<PauseManager>().OnLose();


    }

    /// <summary>
    /// moving stays false, so Update keeps the axes at zero until OnMove sees a tilt past the
    /// deadzone. A zero look makes HandleRotation keep the current facing.
    /// </summary>
    public void ZeroMovement()
    {
        // Disable input & movement
        moving = false;
        looking = false;
        
        // Zero movement
        movementX = 0;
        movementY = 0;
        look = Vector2.zero;
        
        GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    /// <summary>
    /// Runs at the start of every Update, so between frames the set holds only live, active
    /// objects. It prunes in two passes for the same reason as Interact.
    /// </summary>
    public void CullInteractables()
    {
        List<GameObject> removeFromHashSet = new List<GameObject>();
        foreach (var interactableObj in interactableObjectsInRange)
        {
            if (interactableObj == null || !interactableObj.activeInHierarchy)
            {
                removeFromHashSet.Add(interactableObj);
                continue;
            }
        }

        foreach (var interactableObj in removeFromHashSet)
        {
            interactableObjectsInRange.Remove(interactableObj);
        }
    }


    /// <summary>
    /// noInput doubles as the pause marker in Update: while not paused, a noInput state is swapped
    /// for lastState. error is -1, and the rest count up from 0.
    /// </summary>
    public enum PlayerState
    {
        error = -1,
        canInput,
        dashing,
        dead,
        animating,
        noInput,
        bubbled // When player is caged
    }

    /// <summary>
    /// Read by UseAbility, the OnSwapAbility handlers and OnUseInteract to decide how ability, swap
    /// and interact buttons combine.
    /// </summary>
    public enum SwapTest
    {
        oldMethod,
        faceButton,
        ltFirst
    }

}

public class PlayerDeathReset : StateMachineBehaviour
{
    //OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Expects the Animator one level below the PlayerController. animating blocks input and
        // FixedUpdate movement until something changes the state.
        animator.transform.parent.gameObject.GetComponent<PlayerController>().State = PlayerController.PlayerState.animating;
    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
       // Calls CheckForDeath on this object and each of its parents.
       animator.gameObject.SendMessageUpwards("CheckForDeath");
    }
}
