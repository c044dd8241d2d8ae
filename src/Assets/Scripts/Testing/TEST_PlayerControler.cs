/*
 * Drives a single test player from Input System messages. Input callbacks store stick values, and
 * FixedUpdate turns them into rotation and rigidbody movement. Ability buttons fire the three
 * AbilitySlot children found in Start, interact calls nearby tagged objects, and pause or death
 * freeze time and show a menu. Roughly every two seconds the last grounded position is saved, and
 * touching a death plane returns the player there with capped damage.
 */
using UnityEngine;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TEST_PlayerControler : MonoBehaviour


{
    /// <summary>
    /// When true, aim comes from OnLook; otherwise the movement stick also sets the facing
    /// direction.
    /// </summary>
    public bool TwinStick = false;

    Rigidbody rb;
    Transform transf;
    EntityStats eStats;
    AbilitySlot aSlot1;
    AbilitySlot aSlot2;
    AbilitySlot aSlot3;

    float movementX;
    float movementY;
    Vector3 StoredPos;
    PlayerGroundDetector groundDetector;
    Vector2 look;
    float groundPositionResetTime = 2f;
    float groundPositionTimer;

    [SerializeField]
    GameObject pauseMenu;

    [SerializeField]
    GameObject LoseScreen;

    [SerializeField]
    PlayerUIManager playerUIManager;

    [SerializeField]
    float interactRadius;
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        transf = GetComponent<Transform>();
        eStats = GetComponent<EntityStats>();
        eStats.SetUIManager(playerUIManager);
        // The slots are found by child name, so the children must be named exactly AbilitySlot1 to
        // AbilitySlot3.
        aSlot1 = transform.Find("AbilitySlot1").GetComponent<AbilitySlot>();
        aSlot2 = transform.Find("AbilitySlot2").GetComponent<AbilitySlot>();
        aSlot3 = transform.Find("AbilitySlot3").GetComponent<AbilitySlot>();
        aSlot1.SlotName = "slot1";
        aSlot2.SlotName = "slot2";
        aSlot3.SlotName = "slot3";
        aSlot1.SetupUIAbility(playerUIManager);
        aSlot2.SetupUIAbility(playerUIManager);
        aSlot3.SetupUIAbility(playerUIManager);

        // Searches the whole scene by object name rather than this player's children.
        groundDetector = GameObject.Find("GroundDetector").GetComponent<PlayerGroundDetector>();
    }

    void OnMove(InputValue movementValue)
    {
        Vector2 movementVector = movementValue.Get<Vector2>();
        if (!TwinStick)
        {
            look = movementVector;
        }
        // Movement counts only near full stick deflection. For example, (0.6,0.6) has a magnitude
        // of about 0.85, so the player stops, though the stick still sets the facing direction in
        // single-stick mode.
        if (movementVector.magnitude >= 0.95f)
        {
            movementX = movementVector.x;
            movementY = movementVector.y;
        }
        else
        {
            movementX = 0;
            movementY = 0;
        }
    }

    void OnLook(InputValue lookValue)
    {
        Vector2 lookVector = lookValue.Get<Vector2>();
        if (TwinStick)
        {
            look = lookVector;
        }
    }

    void OnUseAbility_Basic()
    {
        aSlot1.UseAbility();
        aSlot1.SetUIActive(true);
    }

    void OnUseAbility_Special1()
    {
        aSlot2.UseAbility();
        aSlot2.SetUIActive(true);

    }

    void OnUseAbility_Special2()
    {
        aSlot3.UseAbility();
        aSlot3.SetUIActive(true);
    }

    void OnUseInteract()
    {
        Interact();
    }

    void Interact()
    {
        // Only colliders tagged Interactable that also carry InteractableObjectBase are triggered,
        // and each is passed this player.
        Collider[] nearbyColliders = Physics.OverlapSphere(transform.position, interactRadius);
        foreach (Collider col in nearbyColliders)
        {
            if (col.gameObject.tag == "Interactable")
            {
                InteractableObjectBase interactableObject = col.gameObject.GetComponent<InteractableObjectBase>();
                if (interactableObject != null)
                {
                    interactableObject.OnObjectInteracted(gameObject);
                }
            }
        }
    }

    void OnReset()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    void OnPause()
    {
        Time.timeScale = 0.0f;
        pauseMenu.SetActive(true);
        pauseMenu.GetComponent<AudioSource>().Play();
    }

    void HandleRotation(Vector3 lookAtTarget)
    {
        transf.LookAt(transform.position + lookAtTarget);
    }
    void HandleMovement(Vector3 movement)
    {
        float movementSpeed = eStats.GetMoveSpeed();
        float maxSpeed = eStats.GetMaxVelocity();
        // Acceleration mode ignores mass. Speed is then clamped to the maximum, and anything under
        // 0.1 is snapped to rest.
        rb.AddForce(movement * movementSpeed, ForceMode.Acceleration);
        rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxSpeed);

        if (rb.velocity.magnitude < 0.1)
        {
            rb.velocity = Vector3.zero;
        }

    }

    private void FixedUpdate()
    {
        Vector3 movement = new Vector3(movementX, 0, movementY);


        HandleRotation(new Vector3(look.x, 0, look.y));
        HandleMovement(movement);

        // Inside FixedUpdate, deltaTime is the fixed step, so the timer counts physics time and
        // saves about every two seconds.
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

    void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.tag == "DeathPlane")
        {
            // StoredPos starts as the zero vector, so a fall before the first save lands at the
            // world origin.
            transform.position = StoredPos;
            HandleRotation(new Vector3(movementX, 0, movementY));
            EntityStats stats = GetComponent<EntityStats>();
            // Damage is 20% of maximum health but can never kill. For example, with a maximum of
            // 100 and health at 15, the 20 damage would kill, so 14.99 is dealt instead, leaving
            // 0.01.
            float damage = stats.GetMaxHealth()*0.2f;
            if (stats.GetHealth() - damage <= 0)
            {
                damage = stats.GetHealth() - 0.01f;
            }
            stats.TakeDamage(damage, true, Vector3.zero, 0, Element.none, other.gameObject);
            Debug.Log(stats.GetHealth());
        }
    }

    void StoreGroundCollision()
    {
        if (!groundDetector.IsGrounded())
        {
            return;
        }

        // The position is saved one unit above the grounded point.
        StoredPos = transform.position + new Vector3(0, 1, 0);
    }

    public void OnDeath()
    {
        Time.timeScale = 0;
        LoseScreen.SetActive(true);
    }
}
