/*
 * ScriptableObject asset that describes one ability and, when activated, spawns its prefab in
 * front of the owner and configures the spawned BulletScript. AbilitySlot calls Activate with the
 * owner's transform and the slot's deactivation event, and calls Deactivate once the active time
 * has run out. Activate derives target tags from the owner's tag and the hurt/heal flags through
 * the two virtual Make...TagsList methods. For two specific ability names it also recolors the
 * spawned visual effect with the owner's player color before the bullet is set up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.VFX;
using AK.Wwise;
using static System.TimeZoneInfo;

[CreateAssetMenu(fileName = "New Ability", menuName = "Ability")]
public class Ability : ScriptableObject
{
    //Audio
    public AudioClip _SoundEffect;

    //Wwise
    public AK.Wwise.Event _Ak_Event_OnUse_Play;
    public AK.Wwise.Event _Ak_Event_OnUse_Stop;
    public AK.Wwise.Event _Ak_Event_Bullet_Play;
    public AK.Wwise.Event _Ak_Event_OnHit_Play;
    public AK.Wwise.Event _Ak_Event_Activate_Play;
    public AK.Wwise.Event _Ak_Event_Despawn_Play;
    public Sprite _Sprite;
    
    [Header("Identifiers")]
    public string name = "Ability";
    public AbilityType abilityType;
    public Element elementType;
    public bool holdToAim = true;
    [Header("General")]
    public AimMarker aimMarker;
    /// <summary>
    /// AbilitySlot.SetStateCooldown starts the cooldown at this value plus any leftover active
    /// time, and the UI cooldown percentage divides by it.
    /// </summary>
    public float cooldownTime = 1f;
    /// <summary>
    /// AbilitySlot copies this into its active timer on each successful use, and the slot stays
    /// active until that timer drops below zero.
    /// </summary>
    public float activeTime = 1f;
    public float durationTime = 1f;
    public float endTime = 1f;
    [Header("Only applies to enemies (amount of time to turn off navmesh)")]
    //For enemires temporarily not use behavior tree
    public float hitStun = 1f; 
    public float aimScaleOveride;

    public float _moveSpeed = 1f;
    public float _range = 1f;
    public float _scale = 1f;
    /// <summary>
    /// In AbilitySlot, zero means unlimited uses, while a positive value is the slot's starting use
    /// count, reduced by one per use.
    /// </summary>
    public int totalDurability;
    /// <summary>
    /// Distance along the owner's forward direction (rotated by the spawn orientation) at which the
    /// prefab is placed.
    /// </summary>
    public float _offsetFromPlayer = 1f;

    [Header("SpawnedEntity")]
    public GameObject _prefabToSpawn;
    /// <summary>
    /// When set, Activate parents the spawned object to the owner so it moves with it.
    /// </summary>
    public bool _trackPlayer;
    /// <summary>
    /// Vertical world-space offset added to the owner's position before the forward offset is
    /// applied.
    /// </summary>
    public float _heightAdjustment;

    [Header("Targets")]
    [SerializeField]
    protected StatusEffect _statusEffect;
    [SerializeField]
    protected float _damageDone;
    [SerializeField]
    protected float _healingDone;
    [SerializeField]
    protected float _knockbackScale;
    /// <summary>
    /// _hurtSelf and _healSelf decide whether Activate puts the owner on the bullet's ignore lists.
    /// The ally and foe flags below decide which tags the Make...TagsList methods return.
    /// </summary>
    [SerializeField]
    protected bool _hurtSelf;
    [SerializeField]
    protected bool _hurtAllies;
    [SerializeField]
    protected bool _hurtFoes;
    [SerializeField]
    protected bool _hurtDestructibles;
    [SerializeField]
    protected bool _healSelf;
    [SerializeField]
    protected bool _healAllies;
    [SerializeField]
    protected bool _healFoes;
    public int _maxNumberOfCollisions;
    public KnockbackType _knockbackType;

    //Multi-shot
    public int numberToSpawn = 1;
    public float spawnInterval = 1f;
    [Range(0,  180)]
    public float spawnAngle = 10f;
    public bool isSpawner;
    public List<GameObject> _spawnerPrefabs = new List<GameObject>();
    
    [HeaderAttribute("AI Responses")]
    [SerializeField] public ResponseSet _responseSet = new ResponseSet(); 
	[SerializeField]
    public BulletParameters _spawnedObjParam;

    public virtual bool Activate(Transform transf, UnityEvent deactivateEvent)
    { 
		GameObject obj;	
        // Orientation keeps the owner's pitch and roll but zeroes yaw, so the horizontal facing
        // comes only from transf.forward. Example: an upright owner gives the identity
        // orientation, so with _offsetFromPlayer 1 and _heightAdjustment 0.5 the object spawns 1
        // unit ahead and 0.5 above the owner.
        Vector3 originPos = transf.position + new Vector3(0, _heightAdjustment, 0);
        Quaternion orientation = Quaternion.Euler(transf.rotation.eulerAngles.x, 0, transf.rotation.eulerAngles.z);
        Vector3 offset = orientation * (transf.forward * _offsetFromPlayer);
        obj = Instantiate(_prefabToSpawn, originPos + offset, orientation);
        // Both recolor branches need a PlayerController on the owner and a VisualEffect in the
        // prefab's children. Colors are multiplied component-wise, so a white source color becomes
        // exactly the player color.
        if(name == "LightningBolt")
        {
            //change colors of vfx to player color
            Color playerColor = transf.gameObject.GetComponent<PlayerController>().playerColor;
            VisualEffect vfx = obj.GetComponentInChildren<VisualEffect>();
            Vector4 colorOne = vfx.GetVector4("LightningColor");
            Vector4 colorTwo = vfx.GetVector4("SecondaryColor");

            vfx.SetVector4("LightningColor",(Vector4)(Color)colorOne*playerColor);
            vfx.SetVector4("SecondaryColor", (Vector4)(Color)colorTwo*playerColor);
        }
        else if(name == "Thunderwave")
        {
            Color playerColor = transf.gameObject.GetComponent<PlayerController>().playerColor;
            VisualEffect vfx = obj.GetComponentInChildren<VisualEffect>();
            Gradient BrightGradient = vfx.GetGradient("BrightGradient");
            Gradient DarkGradient = vfx.GetGradient("DarkGradient");
            Gradient ParticleGradient = vfx.GetGradient("ParticleGradient");
            List<GradientColorKey> ColorKeysBright = new List<GradientColorKey>();
            List<GradientColorKey> ColorKeysDark = new List<GradientColorKey>();
            List<GradientColorKey> ColorKeysParticle = new List<GradientColorKey>();
            // Each gradient's color keys are rebuilt, tinted by the player color at the same key
            // times, while the original alpha keys are kept. The edited gradients are then written
            // back with SetGradient.
            for(int i =0; i< BrightGradient.colorKeys.Length;i++)
            {
                GradientColorKey colorKey = new GradientColorKey(BrightGradient.colorKeys[i].color * playerColor, BrightGradient.colorKeys[i].time);
                ColorKeysBright.Add(colorKey);
            }
            for (int i = 0; i < DarkGradient.colorKeys.Length; i++)
            {
                GradientColorKey colorKey = new GradientColorKey(DarkGradient.colorKeys[i].color * playerColor, DarkGradient.colorKeys[i].time);
                ColorKeysDark.Add(colorKey);
            }
            for (int i = 0; i < ParticleGradient.colorKeys.Length; i++)
            {
                GradientColorKey colorKey = new GradientColorKey(ParticleGradient.colorKeys[i].color * playerColor, ParticleGradient.colorKeys[i].time);
                ColorKeysParticle.Add(colorKey);
            }

            BrightGradient.SetKeys(ColorKeysBright.ToArray(), BrightGradient.alphaKeys);
            DarkGradient.SetKeys(ColorKeysDark.ToArray(), DarkGradient.alphaKeys);
            ParticleGradient.SetKeys(ColorKeysParticle.ToArray(), ParticleGradient.alphaKeys);
            vfx.SetGradient("BrightGradient", BrightGradient);
            vfx.SetGradient("DarkGradient", DarkGradient);
            vfx.SetGradient("ParticleGradient", ParticleGradient);

        }

        //Create/generate tag list
        List<string> hurtTags;
        List<string> healTags;
        hurtTags = MakeHurtTagsList(transf);
        healTags = MakeHealTagsList(transf);
        // The scaled local scale is saved so it can be restored if the object is parented below.
        obj.transform.localScale *= _scale;
        Vector3 scale = obj.transform.localScale;
        // Adds the owner's local rotation, applied in world space, on top of the spawn
        // orientation.
        obj.transform.Rotate(transf.localRotation.eulerAngles, Space.World);

        var bulletScript = obj.GetComponent<BulletScript>();
        // The bullet gets this ability and the slot's deactivation event so it can refer back to
        // its source; the owner's GameObject is passed last.
        bulletScript.Setup(transf.forward,
                           durationTime,
                           _moveSpeed,
                           _range,
                           _damageDone,
                           _healingDone,
                           _knockbackScale,
                           hurtTags,
                           healTags,
                           _statusEffect,
                           this,
                           deactivateEvent,
                           _maxNumberOfCollisions, 
                           endTime, 
                           numberToSpawn,
                           transf.gameObject
                           );
        bulletScript.parentAbility = this;

        // The bullet sound is posted on the spawned object only when the Wwise event is valid.
        if (_Ak_Event_Bullet_Play.IsValid())
        {
            _Ak_Event_Bullet_Play.Post(bulletScript.gameObject);
        }

        // The ignore lists are filled after Setup, so the owner is skipped unless self-damage or
        // self-healing is allowed.
        if (!_hurtSelf)
        {
            bulletScript.hurtIgnores.Add(transf.gameObject);
        }
        if (!_healSelf)
        {
            bulletScript.healIgnores.Add(transf.gameObject);
        }

        // Assigning transform.parent keeps the world scale, which changes localScale relative to
        // the owner. Restoring the saved value makes the object scale with the owner instead.
        if(_trackPlayer)
        {
            obj.transform.parent = transf;
            obj.transform.localScale = scale;
        }

        // The base version always succeeds; AbilitySlot treats false as a failed use, so overrides
        // can reject activation.
        return true;
    }
    /// <summary>
    /// AbilitySlot.SetStateCooldown calls this hook when the active period ends; the base version
    /// does nothing.
    /// </summary>
    public virtual void Deactivate()
    {

    }

    /// <summary>
    /// Player and Enemy are each other's foes. For any other owner tag the foe tag stays
    /// "Placeholder". Example: a Player owner with only _healAllies gets ["Player"].
    /// </summary>
    protected virtual List<string> MakeHealTagsList(Transform transf)
    {
        string parentTag = "Placeholder";
        string enemyTag = "Placeholder";

        parentTag = transf.tag;
        if (parentTag == "Player")
        {
            enemyTag = "Enemy";
        }
        else if (parentTag == "Enemy")
        {
            enemyTag = "Player";
        }

        List<string> tags = new List<string>();
        if (_healAllies)
        {
            tags.Add(parentTag);
        }
        if (_healFoes)
        {
            tags.Add(enemyTag);
        }

        return tags;
    }
    /// <summary>
    /// Unlike the heal list, any owner tag other than Player treats "Player" as the foe. Example: a
    /// Player owner with only _hurtFoes gets ["Enemy","Destructible"]; an Enemy owner with both
    /// flags gets ["Enemy","Player","Destructible"].
    /// </summary>
    protected virtual List<string> MakeHurtTagsList(Transform transf)
    {
        string parentTag = "Placeholder";
        string enemyTag = "Placeholder";
        string destructibleTag = "Destructible";

        parentTag = transf.tag;
        if (parentTag == "Player")
        {
            enemyTag = "Enemy";
        }
        else
        {
            enemyTag = "Player";
        }

        List<string> tags = new List<string>();
        if (_hurtAllies)
        {
            tags.Add(parentTag);
        }
        if (_hurtFoes)
        {
            tags.Add(enemyTag);
        }
        // Destructible objects are targeted whenever the ability hurts either allies or foes.
        if (_hurtAllies || _hurtFoes)
        {
            tags.Add(destructibleTag);
        }

        return tags;
    }
}
