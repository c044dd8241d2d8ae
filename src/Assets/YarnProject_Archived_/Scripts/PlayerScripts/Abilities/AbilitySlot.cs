/*
 * Holds one ability for an owner (the slot's parent transform) and runs a ready → active →
 * cooldown → ready cycle for it. UseOrSwap first tries to trade the held ability, timers,
 * durability and state with a nearby pickup slot of the same type, and otherwise uses the ability.
 * UseAbility calls Ability.Activate, and Update counts the timers down, firing the deactivation
 * event when the active time ends. Sounds play through SendMessage/BroadcastMessage handlers on
 * the same object. UI progress goes out through the static OnAbilityUpdate event once
 * SetupUIAbility has supplied a manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AbilitySlot : MonoBehaviour
{
    public Ability _heldAbility;
    public AbilityType slotType;
    public bool canSwap = true;

    enum AbilityState
    {
        ready,
        active,
        cooldown
    }
    [SerializeField]
    private AbilityState _state;
    [SerializeField]
    private float _cooldownTimer;
    [SerializeField]
    private float _activeTimer;
    /// <summary>
    /// Remaining uses, which only matter when the held ability's totalDurability is above zero.
    /// </summary>
    [SerializeField]
    private int _durability;
	[SerializeField]
	private string _slotName = "blank";	
	/// <summary>
	/// When false, a limited-use ability can be used without spending durability.
	/// </summary>
	[SerializeField]
	private bool _removesDurability = true;

    //Ability Sfx
    public AudioClip failedUseSound;
    public AudioClip swapSound;

    //Wwise
    public AK.Wwise.Event _Ak_Event_FailedUse_Play;
    public AK.Wwise.Event _Ak_Event_Swap_Play;
	private AudioSource _audio;

    //Events
    public static event System.EventHandler<AbilitySwapArgs> OnAbilityUpdate;

	public float CooldownTimer{
		get{return _cooldownTimer;}
		set{_cooldownTimer = value;}
	}

	public float ActiveTimer{
		get{return _activeTimer;}
		set{_activeTimer = value;}
	}

	public int Durability{
		get{return _durability;}
		set{_durability = value;}
	}
	
	public string SlotName{
		get{return _slotName;}
		set{_slotName = value;}
	}
	public bool RemovesDurability{
		get{return _removesDurability;}
		set{_removesDurability = value;}
	}


    /// <summary>
    /// Passed into every Activate call. SetStateCooldown invokes it and then clears its listeners.
    /// </summary>
    UnityEvent e_OnAbilityDeactivate;

    ParticleSystem _swapPs;
    /// <summary>
    /// Only SetUIActive changes this, and it does so only once a UIManager is set.
    /// </summary>
    [SerializeField]
    bool uiActive;//Is UI active
    PlayerUIManager UIManager;
    void Start()
    {
        if(e_OnAbilityDeactivate == null)
            e_OnAbilityDeactivate = new UnityEvent();
        _audio = GetComponent<AudioSource>();
        _state = AbilityState.ready;
        _swapPs = GetComponent<ParticleSystem>();

        //UI Stuff
        CooldownTimer = 0;
        ActiveTimer = 0;
        Durability = 0;
        if (_heldAbility != null)
        {
            Durability = _heldAbility.totalDurability;
            slotType = _heldAbility.abilityType;
        }

        // The initial 0% cooldown message only goes out if a UIManager was set before Start,
        // because SetUIActive ignores calls without one. uiActive is reset to false afterwards.
        if (SlotName != "blank")
        {
            SetUIActive(true);
            SendUIMessage(0, 1);
            SetUIActive(false);
        }
    }

    void Update()
    {
        switch(_state)
        {
            // While active, the UI bar shows full (1 of 1). StopAbility must run before
            // SetStateCooldown, because it only posts the stop sound while the state is still
            // active.
            case AbilityState.active:
                ActiveTimer -= Time.deltaTime;
                SendUIMessage(1, 1);
                if (ActiveTimer < 0)
                {
                    StopAbility();
                    SetStateCooldown();
                }
                break;
            case AbilityState.cooldown:
                CooldownTimer -= Time.deltaTime;
                // Example: 0.5 s left of a 2 s cooldown reports 0.25.
                SendUIMessage(CooldownTimer, _heldAbility.cooldownTime);
                if (CooldownTimer < 0) {
                    SetStateReady();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// This overwrites every piece of slot state with the given values, but only when canSwap is
    /// true. The particle burst is tinted from white to the player color and needs a
    /// PlayerController on the parent. BroadcastMessage reaches OnAbilitySwap here and on children
    /// to play the swap sound.
    /// </summary>
    void ReplaceAbility(Ability abilityOther, float cooldownTimer, float activeTimer, int durability, AbilityState state)
    {
        if (canSwap)
        {
            _heldAbility = abilityOther;
            CooldownTimer = cooldownTimer;
            ActiveTimer = activeTimer;
            _state = state;
            _durability = durability;

            if (_swapPs)
            {
                var main = _swapPs.main;
                main.startColor = new ParticleSystem.MinMaxGradient(Color.white,transform.parent.GetComponent<PlayerController>().playerColor);
                _swapPs.Play();
            }

            SetUIActive(true);
            SendUIMessage(CooldownTimer, _heldAbility.cooldownTime);

            BroadcastMessage("OnAbilitySwap", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    public bool IsReady()
    {
        if (_state == AbilityState.ready)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Scans colliders within 1 unit and swaps with the first one tagged "Ability" that has an
    /// AbilitySlot of the same type and canSwap set; others are skipped. It returns false when
    /// nothing qualifies.
    /// </summary>
    public bool TryToSwap()
    {
        if (!canSwap)
        {
            return false;
        }
        //Distance check for available ability pick ups
        List<Collider> nearbyColliders = new List<Collider>(Physics.OverlapSphere(transform.position, 1));
        foreach (var hitCollider in nearbyColliders)
        {
            if (hitCollider.gameObject.tag == "Ability")
            {
                AbilitySlot slotToGetAbility = hitCollider.GetComponent<AbilitySlot>();
                if (slotToGetAbility == null)
                {
                    continue;
                }
                if (slotToGetAbility._heldAbility.abilityType != slotType)
                {
                    continue;
                }
                if (!slotToGetAbility.canSwap)
                {
                    continue;
                }

                //Take abilities to hold while swapping
                float otherCooldownTimer = slotToGetAbility.CooldownTimer;
                float otherActiveTimer = slotToGetAbility.ActiveTimer;
                int otherDurability = slotToGetAbility.Durability;
                Ability otherAbility = slotToGetAbility._heldAbility;
                AbilityState otherState = slotToGetAbility._state;

				//Involves stopping ability on use
			    if (_state == AbilityState.active)
				{
					// StartCoroutine runs the coroutine up to its first yield immediately. This
					// captures the current ability's stop event and remaining ActiveTimer before
					// the swap replaces them.
					StartCoroutine(StopAbilityOnSwap());
				}

                // With nothing held, the pickup is destroyed instead of receiving this slot's
                // values.
                if (_heldAbility != null)
                {
                    slotToGetAbility.ReplaceAbility(_heldAbility, CooldownTimer, ActiveTimer, Durability, _state);
                }
                else
                {
                    Destroy(slotToGetAbility.gameObject);
                }

                // The other slot has already received this slot's active state. Here
                // SetStateCooldown fires Deactivate and the deactivation event for the outgoing
                // ability; its timer and state changes are then overwritten by ReplaceAbility
                // below.
                if (_state == AbilityState.active)
                {
                    SetStateCooldown();
                }

                ReplaceAbility(otherAbility, otherCooldownTimer, otherActiveTimer, otherDurability, otherState);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A successful swap consumes the press, so the ability is used only when no swap happened.
    /// </summary>
    public void UseOrSwap()
    {
        bool swapped = false;
        if (canSwap)
        {
            swapped = TryToSwap();
        }
        if (!swapped)
        {
            UseAbility();
        }
    }

    /// <summary>
    /// The ability can be used when it is unlimited (totalDurability 0) or when durability remains.
    /// A press while active is ignored.
    /// </summary>
    public void UseAbility()
    {
        if (_heldAbility.totalDurability == 0 || Durability > 0)
        {
            // The parent transform is the owner passed to Activate, so the slot must sit under its
            // owner.
            Transform ownerTransform = transform.parent;
            switch (_state)
            {
            case AbilityState.active:
                break;
            case AbilityState.ready:

                if (_heldAbility.Activate(ownerTransform, e_OnAbilityDeactivate))
                {
                    if (_heldAbility.totalDurability > 0 && (_removesDurability))
                    {
                        Durability = (Durability - 1);
                    }
                    ActiveTimer = _heldAbility.activeTime;
                    _state = AbilityState.active;
                    // SendMessage calls OnAbilityUsed on this object's components, including this
                    // one, which posts the ability's use sound.
                    gameObject.SendMessage("OnAbilityUsed");
                }
                else
                {
                    gameObject.SendMessage("OnAbilityFailed");
                }

                break;
            case AbilityState.cooldown:

                // In the last 0.2 s of cooldown a press activates at once instead of being
                // dropped, e.g. with 0.15 s left. Earlier presses are ignored with no failed
                // sound.
                if (CooldownTimer < 0.2f)
                {
                if (_heldAbility.Activate(ownerTransform, e_OnAbilityDeactivate))
                {
                    if (_heldAbility.totalDurability > 0 && (_removesDurability))
                    {
                        Durability = (Durability - 1);
                    }
                    
                    ActiveTimer = _heldAbility.activeTime;
                    _state = AbilityState.active;
                    gameObject.SendMessage("OnAbilityUsed");
                }
                }
                break;
            default:
                break;
            }
        }
        else
        {
            gameObject.SendMessage("OnAbilityFailed");
        }
    }

	public IEnumerator StopAbilityOnSwap()
	{
        AK.Wwise.Event stopAbility = _heldAbility._Ak_Event_OnUse_Stop;

        // This waits out the active time the outgoing ability had left, then posts its stop event
        // on this slot's object.
        yield return new WaitForSeconds(ActiveTimer);
        stopAbility.Post(gameObject);
	}

    /// <summary>
    /// The stop sound is posted only while the state is still active.
    /// </summary>
    public void StopAbility()
    {
        if (_state == AbilityState.active)
        {
            _heldAbility._Ak_Event_OnUse_Stop.Post(gameObject);
        }
    }

    public void RemoveAbility()
    {
    }

    /// <summary>
    /// Uses the same rule as UseAbility: unlimited, or at least one use left.
    /// </summary>
    public bool HasUses()
    {
        if (_heldAbility.totalDurability == 0 || _durability > 0)
        {
            return true;
        }
        return false;
    }

    public void SetStateReady()
    {
        CooldownTimer = 0;
        _state = AbilityState.ready;
        SetUIActive(false);
    }

    public void SetStateActive()
    {
    }

    /// <summary>
    /// The cooldown starts at cooldownTime plus the leftover active time. From Update the leftover
    /// is the small negative overshoot: cooldownTime 1 with ActiveTimer -0.02 gives 0.98.
    /// </summary>
    public void SetStateCooldown()
    {
        CooldownTimer = _heldAbility.cooldownTime;
        _state = AbilityState.cooldown;
        CooldownTimer += ActiveTimer;
        ActiveTimer = 0;
        _heldAbility.Deactivate();
        e_OnAbilityDeactivate?.Invoke();
        // Listeners are removed after the invoke, so each activation's listeners fire only once.
        e_OnAbilityDeactivate?.RemoveAllListeners();
        SendUIMessage(CooldownTimer, _heldAbility.cooldownTime);
    }
    public void SetUIActive(bool state)
    {
        if(UIManager != null)
            uiActive = state;
    }
    /// <summary>
    /// The percentage is clamped to 0–1, e.g. 3 of 2 becomes 1. This needs a parent transform and a
    /// held ability.
    /// </summary>
    public void SendUIMessage(float currentCooldownTime, float totalCooldownTime)
    {
        if (uiActive)
        {
            float cooldownPercent = currentCooldownTime / totalCooldownTime;
            if (cooldownPercent > 1)
            {
                cooldownPercent = 1;
            }
            if (cooldownPercent < 0)
            {
                cooldownPercent = 0;
            }
            uiInfo info = new uiInfo(SlotName, transform.parent.name, cooldownPercent, Durability, _heldAbility._Sprite);
            AbilitySwapArgs args = new AbilitySwapArgs();
            args.uiInfo = info;
            OnAbilityUpdate?.Invoke(this, args);
        }
    }
    /// <summary>
    /// Sends an initial 0% entry even while uiActive is false; a null manager sends nothing.
    /// </summary>
    public void SetupUIAbility(PlayerUIManager manager)
    {
        UIManager = manager;
        //Send UI info to set UI
        if (UIManager != null)
        {
            uiInfo info = new uiInfo(SlotName, transform.parent.name, 0, Durability, _heldAbility._Sprite);
            AbilitySwapArgs args = new AbilitySwapArgs();
            args.uiInfo = info;
            OnAbilityUpdate?.Invoke(this, args);
        }
    }
    public void OnAbilitySwap()
    {
        //Play sound of swapping
        _Ak_Event_Swap_Play.Post(gameObject);
    }
    public void OnAbilityUsed()
    {
        //Play sound of using
        _heldAbility._Ak_Event_OnUse_Play.Post(gameObject);
    }
    public void OnAbilityFailed()
    {
        //Play sound of failed uses
        _Ak_Event_FailedUse_Play.Post(gameObject);
    }

    /// <summary>
    /// A snapshot of one slot's display data: the slot name, owner name, cooldown fraction, uses
    /// left and sprite.
    /// </summary>
    public class uiInfo
    {
        public string name;
        public string parentName;
        public float cooldownPercent;
        public int usesLeft;
        public Sprite abilitysprite;
        public uiInfo(string name, string parentName, float cooldownPercent, int usesLeft,Sprite abilitysprite)
        {
            this.name = name;
            this.parentName = parentName;
            this.cooldownPercent = cooldownPercent;
            this.usesLeft = usesLeft;
            this.abilitysprite = abilitysprite;
        }
    }
}
