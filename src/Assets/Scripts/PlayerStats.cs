/*
 * Extends the shared entity stats with player-specific health reporting, a party-wide lives pool,
 * downed and respawn handling, and an off-screen "bubble" state. Each successful damage or heal
 * raises the static OnPlayerTakeDamage event with health as a 0–1 fraction, and UI listeners use
 * that event to redraw bars. When CheckForDeath confirms a death, one shared life is spent in both
 * PartyInfo and PlayerUIManager. With lives left, a multiplayer player stays downed until Respawn
 * is called, while a solo player revives at once. Every frame, Update bubbles a player who has
 * drifted to the screen edge while the camera is at maximum distance, and steers an already
 * bubbled player toward the nearest active teammate.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerStats : EntityStats
{
    /// <summary>
    /// Posted on this GameObject: respawn in RevivePlayer, bubble activate in BubblePlayer, bubble
    /// pop in PopBubble.
    /// </summary>
    public AK.Wwise.Event _Ak_Event_Player_Respawn_Play;
    public AK.Wwise.Event _Ak_Event_Player_Bubble_Activate_Play;
    public AK.Wwise.Event _Ak_Event_Player_Bubble_Pop_Play;

    // Delegates/Events
    public static event EventHandler<PlayerTakeDamageArgs> OnPlayerTakeDamage;

    // references
    protected GameObject playerManager;

    // Private Variables
    protected bool waitingForRespawn;

    /// <summary>
    /// Cached in Start; several methods also call GetComponent&lt;PlayerController&gt;() directly
    /// for the same component.
    /// </summary>
    protected PlayerController pController;

    /// <summary>
    /// True from BubblePlayer until PopBubble; while set, Update skips the death check, effects and
    /// timer countdowns.
    /// </summary>
    public bool bubbled;
    /// <summary>
    /// Set to player number 1 when bubbling, then retargeted every frame by MoveBubbledPlayer to
    /// the nearest active teammate.
    /// </summary>
    private GameObject playerToFollow;

    // Serialized Fields
    [SerializeField] protected GameObject respawn;
    /// <summary>
    /// Visual shown only while bubbled; BubblePlayer and PopBubble toggle it.
    /// </summary>
    [SerializeField] protected GameObject bubble;
    public PlayerHandler.Accessory acc1;
    public PlayerHandler.Accessory acc2;

    /// <summary>
    /// Bool denoting whether the player is currently waiting for respawn
    /// </summary>
    public bool WaitingForRespawn { get => waitingForRespawn; private set => waitingForRespawn = value; }

    #region Unity Methods
    /// <summary>
    /// Initializes variables and assigns references
    /// </summary>
    public override void Start()
    {
        // Every spawn of this component begins at full health.
        healthCurrent = healthMax;
        // Looked up by name; the ?. leaves UIManager and handler null instead of throwing when no
        // PlayerManager exists.
        playerManager = GameObject.Find("PlayerManager");
        UIManager = playerManager?.GetComponent<PlayerUIManager>();
        handler = playerManager?.GetComponent<PlayerHandler>();
        pController = GetComponent<PlayerController>();

        // Both indicators start hidden; Update shows respawn again whenever the player is downed
        // or bubbled.
        respawn.SetActive(false);
        bubble.SetActive(false);
    }

    /// <summary>
    /// Updates EntityStats Update and updates health UI
    /// </summary>
    protected override void Update()
    {
        // Clamps overheal before anything this frame reads health.
        if (healthCurrent > healthMax) healthCurrent = healthMax;

        // CheckToBubble only returns true when not yet bubbled, so BubblePlayer runs once per
        // transition; after that the else branch keeps steering.
        if (CheckToBubble() == true)
        {
            BubblePlayer();
        }
        else if (bubbled == true)
        {
            MoveBubbledPlayer();
        }
        // Early return: while downed or bubbled, the death check, HandleEffects, and the
        // invulnerability and heal-cooldown timers are all frozen.
        if(waitingForRespawn == true || bubbled == true)
        {
            respawn.SetActive(true);
            return;
        }

        // When an animation controller exists, isDying keeps the die sound and death animation
        // from restarting each frame while health stays at or below minDeathHealth.
        if (healthCurrent <= minDeathHealth && !isDead && !isDying)
        {
            _Ak_Event_Die_Play.Post(gameObject);

            if (animationcontroller != null)
            {
                isDying = true;
                animationcontroller.PlayDeathAnimation();
            }
        }

        HandleEffects();

        // Both timers count down by frame time and clamp at zero, e.g. 0.01 left with a 0.016
        // frame goes to -0.006 and is then reset to 0.
        if (invulnerabilityLeft >= 0f) invulnerabilityLeft -= Time.deltaTime;
        if (invulnerabilityLeft < 0f) invulnerabilityLeft = 0f;

        if (healCooldownLeft >= 0) healCooldownLeft -= Time.deltaTime;
        if (healCooldownLeft < 0f) healCooldownLeft = 0f;
    }
    #endregion
    #region Health Methods
    /// <summary>
    /// Calls EntityStats take damage then applys changes to UI.
    /// This part allows us to do additional stuff when the player takes damage
    /// </summary>
    /// <param name="damageAmount">Amount to decrease health</param>
    public override float TakeDamage(float damageAmount, bool ignoreInvulnerabilty, Vector3 knockback, float hitStun, Element elementType, GameObject damageSource)
    {
        // The base decides invulnerability and the final amount; a zero result means nothing
        // landed, so no event or party stats update follows.
        float damageTaken = base.TakeDamage(damageAmount, ignoreInvulnerabilty, knockback, hitStun, elementType, damageSource);
        if (damageTaken != 0)
        {
            // Health is sent as a fraction, e.g. 30 of 120 gives 0.25, which the UI writes
            // straight into bar fill amounts.
            PlayerTakeDamageArgs args = new()
            {
                PlayerName = name,
                Health = healthCurrent / healthMax
            };
            OnPlayerTakeDamage?.Invoke(this, args);
            UpdatePartyInfo(gameObject, 0, damageTaken);
        }
        return damageTaken;
    }

    /// <summary>
    /// Heals the player and notifies listeners of the new health.
    /// </summary>
    /// <param name="healingAmount"></param>
    /// <param name="ignoreHealCooldown"></param>
    /// <returns></returns>
    public override bool Heal(float healingAmount, bool ignoreHealCooldown)
    {
        // Snapshot taken so the healing credited is the actual change in health, not the requested
        // amount.
        float prevHealth = healthCurrent;

        bool healed = base.Heal(healingAmount, ignoreHealCooldown);

        if (healed == true)
        {
            PlayerTakeDamageArgs args = new()
            {
                PlayerName = name,
                Health = healthCurrent / healthMax
            };
            OnPlayerTakeDamage?.Invoke(this, args);

            //add healingReceived to this player
            PartyInfo.instance.UpdateHealingReceived(gameObject, healthCurrent - prevHealth);
        }
        // Runs whether or not the heal was accepted.
        UpdatePartyInfo(gameObject, 0, 0);
        return healed;
    }

    /// <summary>
    /// Knocks the player back if they are not dashing
    /// </summary>
    /// <param name="knockback">Direction of knockback</param>
    public override void ApplyKnockback(Vector3 knockback, float hitStun)
    {
        // Dashing players ignore knockback entirely.
        if (pController)
        {
            if (pController?.State == PlayerController.PlayerState.dashing)
            {
                return;
            }
        }

        Rigidbody rb = GetComponent<Rigidbody>();
        // Impulse mode applies the whole knockback at once, scaled by the body's mass.
        if (rb) rb.AddForce(knockback, ForceMode.Impulse);
    }
    #endregion

    #region Respawn Methods
    /// <summary>
    /// Starts getting ready for respawn
    /// </summary>
    public override void CheckForDeath()
    {
        // If isDying is still set after the base check, the death is finalised here: health is
        // forced to 0 and isDying cleared, so this branch runs once per death.
        base.CheckForDeath();

        if (isDying == true)
        {
            healthCurrent = 0;
            isDying = false;

            // Lives live in two counters, PartyInfo.livesLeft and UIManager.livesCurrent,
            // decremented together; only the UI count decides game over below.
            if (playerManager)
            {
                UIManager = playerManager.GetComponent<PlayerUIManager>();
                PartyInfo.instance.livesLeft -= 1;
                UIManager.livesCurrent -= 1;
                UIManager.SetLivesText();
                PartyInfo.instance.GetPlayerInfoByObject(gameObject).livesLost++;


                // The party is out of lives: every player is marked dead, frozen and sent OnDeath,
                // then processing stops.
                if (UIManager.livesCurrent <= 0)
                {
                    for (int i = 1; i <= PartyInfo.instance.numPlayers; i++)
                    {
                        PartyInfo.instance.GetPlayerInfoByNumber(i).obj.GetComponent<PlayerStats>().isDead = true;
                        PartyInfo.instance.GetPlayerInfoByNumber(i).obj.GetComponent<PlayerController>().State = PlayerController.PlayerState.dead;
                        PartyInfo.instance.GetPlayerInfoByNumber(i).obj.GetComponent<PlayerController>()?.ZeroMovement();
                        // SendMessage calls OnDeath on each component of that object that defines
                        // it.
                        PartyInfo.instance.GetPlayerInfoByNumber(i).obj.SendMessage("OnDeath");
                    }

                    return;
                }
                else
                {
                    // In multiplayer, the player is downed rather than revived and waits until
                    // Respawn is called.
                    if (PartyInfo.instance.numPlayers > 1)
                    {
                        waitingForRespawn = true;
                        pController.aimMarker.ToggleAim(false);
                        pController.holdingSlot = null;

                        pController.State = PlayerController.PlayerState.dead;
                        pController?.ZeroMovement();


                        // Counts downed or bubbled players, including this one; if that covers the
                        // whole party, everyone gets OnDeath even with lives left, e.g. two
                        // players, one bubbled and this one downed, gives 2 >= 2.
                        int counter = 0;
                        transform.Find("InfoMarker/PlayerNumber").gameObject.SetActive(false);
                        transform.Find("InfoMarker/DownIcon").gameObject.SetActive(true);
                        for (int i = 1; i <= PartyInfo.instance.numPlayers; i++)
                        {
                            if (PartyInfo.instance.GetPlayerInfoByNumber(i).obj.GetComponent<PlayerStats>().waitingForRespawn == true || PartyInfo.instance.GetPlayerInfoByNumber(i).obj.GetComponent<PlayerStats>().bubbled == true)
                            {
                                counter++;
                            }
                        }
                        if (counter >= PartyInfo.instance.numPlayers)
                        {
                            for (int i = 1; i <= PartyInfo.instance.numPlayers; i++)
                            {
                                GameObject obj = PartyInfo.instance.GetPlayerInfoByNumber(i).obj;
                                obj.GetComponent<PlayerController>().State = PlayerController.PlayerState.dead;
                                obj.GetComponent<PlayerController>()?.ZeroMovement();
                                obj.SendMessage("OnDeath");
                            }
                            return;
                        }
                    }
                    else
                    {
                        // A solo player with lives left revives immediately, passing Respawn's
                        // numPlayers == 1 check.
                        pController.State = PlayerController.PlayerState.dead;
                        pController?.ZeroMovement();
                        this.Respawn();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pops the bubble if needed and revives the player when they are waiting for respawn
    /// </summary>
    public void Respawn()
    {
        // Popping first restores gravity, input and solid colliders before any revive moves the
        // player.
        if (bubbled)
        {
            PopBubble();
        }

        // A bubbled but not downed player in multiplayer only has the bubble popped, with no heal
        // or teleport.
        if (waitingForRespawn == true || PartyInfo.instance.numPlayers == 1)
        {
            RevivePlayer();
        }
    }

    /// <summary>
    /// Undoes BubblePlayer: restores input, gravity and solid colliders and hides both indicators;
    /// the early return keeps the pop sound from playing when there is no bubble.
    /// </summary>
    public void PopBubble()
    {
        if (!bubbled)
        {
            return;
        }
        pController.State = PlayerController.PlayerState.canInput;
        respawn.transform.GetChild(1).gameObject.SetActive(false);
        respawn.SetActive(false);
        GetComponent<Rigidbody>().useGravity = true;
        foreach (CapsuleCollider col in GetComponents<CapsuleCollider>())
        {
            col.isTrigger = false;
        }
        bubbled = false;
        bubble.SetActive(false);
        // StoredPos becomes the current x/z at a fixed height of 38.7, and RevivePlayer teleports
        // to StoredPos, so a later revive places the player here.
        GetComponent<PlayerController>().StoredPos = new Vector3(transform.position.x, 38.7f, transform.position.z);
        GetComponent<PlayerController>().ZeroMovement();
        _Ak_Event_Player_Bubble_Pop_Play.Post(gameObject);
    }

    /// <summary>
    /// Heal with ignoreHealCooldown true refills health to max and raises the health event, so the
    /// bars refill too.
    /// </summary>
    public void RevivePlayer()
    {
        if (animationcontroller != null)
        {
            animationcontroller.PlayResetAnimation();
        }
        Heal(healthMax, true);
        waitingForRespawn = false;
        GetComponent<PlayerController>().State = PlayerController.PlayerState.canInput;
        respawn.transform.GetChild(1).gameObject.SetActive(false);
        respawn.SetActive(false);

        // Teleports to the stored position, then grants invulnerability for invulnerabilityTime
        // seconds.
        transform.position = GetComponent<PlayerController>().StoredPos;
        GiveTempInvulnerability();
        _Ak_Event_Player_Respawn_Play.Post(gameObject);
        // Restores the player number marker that CheckForDeath swapped for the down icon.
        transform.Find("InfoMarker/PlayerNumber").gameObject.SetActive(true);
        transform.Find("InfoMarker/DownIcon").gameObject.SetActive(false);
    }

    /// <summary>
    /// others becomes true only if some other player is not dead, downed or bubbled, so the last
    /// active player is never bubbled.
    /// </summary>
    public bool CheckToBubble()
    {
        bool others = false;
        foreach (PlayerInfo player in PartyInfo.instance.players)
        {
            if (player.obj.GetComponent<PlayerController>().State != PlayerController.PlayerState.dead && player.obj.GetComponent<PlayerStats>().waitingForRespawn == false && player.obj.GetComponent<PlayerStats>().bubbled == false && player.obj != gameObject)
            {
                others = true;
            }
        }

        // The camera is found by name on each call; if it is missing or has no framing transposer,
        // atMaxDistance stays false and no bubble happens.
        GameObject vcamObject = GameObject.Find("CMVCam");
        bool atMaxDistance = false;
        if (vcamObject != null)
        {
            var vcam = vcamObject.GetComponent<Cinemachine.CinemachineVirtualCamera>();

            var framingTransposer = vcam.GetCinemachineComponent<Cinemachine.CinemachineFramingTransposer>();

            if (framingTransposer != null)
            {
                var cameraPosition = vcam.transform.position;
                var targetPosition = framingTransposer.FollowTarget.transform.position;

                var distance = Vector3.Distance(cameraPosition, targetPosition);

                // Bubbling only happens once the camera cannot pull back any further to keep
                // everyone in frame.
                if (distance >= framingTransposer.m_MaximumDistance)
                {
                    atMaxDistance = true;
                }
            }
        }
        // Viewport coordinates run 0 to 1 across the screen; the edge bands are the top and left
        // and right 10% and the bottom 15%, e.g. y 0.12 qualifies.
        Vector3 screenPoint = Camera.main.WorldToViewportPoint(transform.position);

        if ((bubbled == false && (screenPoint.y >= .9f || screenPoint.y <= .15f || screenPoint.x >= .9f || screenPoint.x <= .1f) && atMaxDistance) && others == true)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The bubbled player floats: gravity is off, colliders become triggers so it passes through
    /// geometry, and the bubbled state blocks normal input.
    /// </summary>
    public void BubblePlayer()
    {
        bubbled = true;
        bubble.SetActive(true);
        // A player already in the dead state shows the bubble offset one unit to the left;
        // otherwise it is centred.
        if (pController.State == PlayerController.PlayerState.dead)
        {
            bubble.transform.localPosition = Vector3.left;
        }
        else
        {
            bubble.transform.localPosition = Vector3.zero;
        }
        GetComponent<PlayerController>().ZeroMovement();
        pController.State = PlayerController.PlayerState.bubbled;
        GetComponent<Rigidbody>().useGravity = false;
        foreach (CapsuleCollider col in GetComponents<CapsuleCollider>())
        {
            col.isTrigger = true;
        }

        // The initial push goes toward player 1, flattened by zeroing y, with force 500;
        // MoveBubbledPlayer retargets from the next frame on.
        playerToFollow = PartyInfo.instance.GetPlayerInfoByNumber(1).obj;
        Vector3 dir = (playerToFollow.transform.position - transform.position).normalized;
        dir.y = 0;
        GetComponent<Rigidbody>().AddForce(dir * 500);

        // Lifts the player to a fixed height of 41.5.
        transform.position = new Vector3(transform.position.x, 41.5f, transform.position.z);
        // Resets world rotation so the bubble stays upright whatever the player's rotation.
        bubble.transform.rotation = Quaternion.identity;
        _Ak_Event_Player_Bubble_Activate_Play.Post(gameObject);
    }

    /// <summary>
    /// Chooses the nearest teammate that is neither dead nor bubbled; if none qualifies,
    /// playerToFollow keeps its previous target.
    /// </summary>
    public void MoveBubbledPlayer()
    {
        float closestDist = float.MaxValue;
        foreach (PlayerInfo player in PartyInfo.instance.players)
        {
            if (player.obj.GetComponent<PlayerController>().State != PlayerController.PlayerState.dead && player.obj.GetComponent<PlayerStats>().bubbled == false && player.obj != gameObject)
            {
                float distance = Vector3.Distance(transform.position, player.obj.transform.position);
                if (distance < closestDist)
                {
                    playerToFollow = player.obj;
                    closestDist = distance;
                }
            }
        }
        if (playerToFollow == null) Debug.Log("Couldn't find player to follow");

        // A flat steering force of 10 is added each frame in the default force mode.
        Vector3 dir = (playerToFollow.transform.position - transform.position).normalized;
        dir.y = 0;
        Vector3 force = dir * 10;

        // At a camera height of 85 or more, the force is scaled by height / 3, e.g. at y = 90 it
        // grows by 30x to 300.
        if (Camera.main.transform.position.y >= 85)
        {
            force *= Camera.main.transform.position.y / 3;
        }

        GetComponent<Rigidbody>().AddForce(force);

        bubble.transform.rotation = Quaternion.identity;
    }
    #endregion

    #region Helper Methods
    /// <summary>
    /// Gives the player temporary invincibility (upon respawning)
    /// </summary>
    private void GiveTempInvulnerability()
    {
        invulnerabilityLeft = invulnerabilityTime;
    }

    /// <summary>
    /// False for bubbled, downed or dead players; true otherwise.
    /// </summary>
    public bool IsAliveAndPlaying()
    {
        if (bubbled == true) return false;
        if (waitingForRespawn == true) return false;
        if (isDead == true) return false;

        return true;
    }
    #endregion
}

/// <summary>
/// Args for OnPlayerTakeDamage event
/// </summary>
public class PlayerTakeDamageArgs : EventArgs
{
    /// <summary>
    /// The GameObject name, which PlayerUIManager matches against each panel's PlayerInput object
    /// name.
    /// </summary>
    public string PlayerName { get; set; }
    /// <summary>
    /// Current health divided by max health.
    /// </summary>
    public float Health { get; set; }
}
