/*
 * Shows the icon and remaining uses of the ability held by the AbilitySlot on this object or a
 * parent. Awake finds the slot and draws its sprite, and Start repeats the lookup only if it is
 * still missing. Update keeps the use counter in sync each frame, and OnAbilitySwap is called
 * after the held ability changes to remove or redraw the capsule.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AbilityCapsuleBillboard : MonoBehaviour
{
    public AbilitySlot abilitySlot;
    public Sprite _sprite;
    public Image _image;
    public TextMeshProUGUI _usageText;

    // Start is called before the first frame update
    void Start()
    {
        if (abilitySlot == null)
        {
            abilitySlot = GetComponentInParent<AbilitySlot>();
        }
    }

    private void Awake()
    {
        if (abilitySlot == null)
        {
            abilitySlot = GetComponentInParent<AbilitySlot>();
        }
        if (abilitySlot != null)
        {
            if (abilitySlot._heldAbility)
            {
                _sprite = abilitySlot._heldAbility._Sprite;
                SetImage();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // A totalDurability of 0 hides the counter's parent object; otherwise it shows the slot's
        // current Durability.
        if (_usageText != null && abilitySlot._heldAbility)
        {
            if (abilitySlot._heldAbility.totalDurability == 0)
            {
                _usageText.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                _usageText.transform.parent.gameObject.SetActive(true);
                string abilityUsage = abilitySlot.Durability.ToString();
                _usageText.SetText(abilityUsage);
            }
            
        }
    }

    /// <summary>
    /// An empty slot removes the whole parent object. A non-basic ability with limited uses whose
    /// Durability has reached 0 is removed too.
    /// </summary>
    public void OnAbilitySwap()
    {
        if (abilitySlot._heldAbility == null)
        {
            Destroy(transform.parent.gameObject);
            return;
        }

        if (abilitySlot._heldAbility.abilityType != AbilityType.A_Basic
            && abilitySlot._heldAbility.totalDurability != 0
            && abilitySlot.Durability == 0
            && transform.parent != null)
        {
            Destroy(transform.parent.gameObject);
        }
        // Destroy takes effect at the end of the frame, so this refresh still runs on an object
        // that is about to be removed.
        _sprite = null;

        if (abilitySlot._heldAbility)
        {
            _sprite = abilitySlot._heldAbility._Sprite;
            SetImage();
        }
    }
    
    //Useful for in-engine
    private void SetSprite()
    {
        GetComponent<SpriteRenderer>().sprite = _sprite;
    }

    /// <summary>
    /// Call after setting _sprite. With _usageText assigned, the slot must hold an ability, since
    /// its totalDurability is read.
    /// </summary>
    public void SetImage()
    {
        if (_image != null)
            {
                _image.sprite = _sprite;
            }

        if (_usageText != null)
        {
            if (abilitySlot._heldAbility.totalDurability == 0)
            {
                _usageText.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                _usageText.transform.parent.gameObject.SetActive(true);
                string abilityUsage = abilitySlot.Durability.ToString();
                _usageText.SetText(abilityUsage);
            }

        }
    }
}
