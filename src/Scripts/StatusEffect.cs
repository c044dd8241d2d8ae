using UnityEngine;

/// <summary>
/// Statuses such as burning, freezing, slow movement, increase damage, etc.
/// </summary>
[CreateAssetMenu(fileName = "New Status Effect", menuName = "StatusEffect")]
public class StatusEffect : ScriptableObject
{
    /// <summary>
    /// BulletScript applies an effect only if damageAmount &gt; 0 or speedMultiplier ≠ 0 on hurt,
    /// or healAmount &gt; 0 or speedMultiplier ≠ 0 on heal.
    /// </summary>
    [SerializeField] public string effectName;
    [SerializeField] public float damageAmount;
    [SerializeField] public float healAmount;
    [SerializeField] public float tickSpeed;
    [SerializeField] public float speedMultiplier;
    [SerializeField] public float lifetime;
    public Element elementType;
    public GameObject particleEffects;
    public AK.Wwise.Event _Ak_Event_StatusEffect_Play;
}

/// <summary>
/// Slot that used to hold the different effects.
/// </summary>
public class StatusEffectSlot
{
    public StatusEffect _statusEffect;
    public float nextTickTime;
    public float currentEffectTime;
    [HideInInspector]
    public GameObject particleChild;

    public GameObject sourceObject;

    /// <summary>
    /// Both timers start at zero for every new slot.
    /// </summary>
    public StatusEffectSlot(StatusEffect statusEffect)
    {
        _statusEffect = statusEffect;
        nextTickTime = 0;
        currentEffectTime = 0;
    }
}
