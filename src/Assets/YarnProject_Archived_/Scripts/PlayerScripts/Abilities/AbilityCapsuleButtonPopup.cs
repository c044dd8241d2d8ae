/*
 * Pickup popup that grows and rises while players are near, and shows the swap prompt once fully
 * open. Update first runs InteractPopup's Update, which supplies playersNearby. It then eases
 * lerpValue within 0–1 and drives prompt visibility and the canvas's scale and height from it.
 */
using UnityEngine;
using UnityEngine.InputSystem.XR;
using static AbilitySlot;

public class AbilityCapsuleButtonPopup : InteractPopup
{
    [SerializeField]
    public float minScale = 1;
    [SerializeField]
    public float maxScale = 1.5f;
    public GameObject canvasToScale;
    public GameObject specialButtonPrompt;
    public GameObject basicButtonPrompt;
    public GameObject swapText;
    public AbilitySlot slot;

    public float lerpValue;
    public float lerpRate;
    public float lerpDecreaseRate;

    // Start is called before the first frame update
    void Start()
    {
    }

    public override void Update()
    {
        base.Update();
        // Example: with lerpRate 2 the popup opens fully in 0.5 s; at lerpValue 0.5 the default
        // scale is 1.25 and the height is 1.5.
        if (playersNearby > 0)
        {
            lerpValue += lerpRate * Time.deltaTime;
        }
        else
        {
            lerpValue -= lerpDecreaseRate * Time.deltaTime;
        }
        // Clamping keeps the value from overshooting, so closing always starts from at most 1.
        lerpValue = Mathf.Clamp(lerpValue, 0, 1);

        //Can swap to
        if (lerpValue >= 1)
        {
            if (swapText)
                swapText.SetActive(true);
            // This needs slot and its held ability to be set. The prompt matching the ability type
            // is shown; any other type leaves the prompts as they were.
            if (slot._heldAbility.abilityType == AbilityType.A_Basic)
            {
                specialButtonPrompt?.SetActive(false);
                basicButtonPrompt?.SetActive(true);
            }
            if (slot._heldAbility.abilityType == AbilityType.A_Special)
            {
                specialButtonPrompt?.SetActive(true);
                basicButtonPrompt?.SetActive(false);
            }
        }
        else
        {
            if(swapText)
                swapText.SetActive(false);
            specialButtonPrompt?.SetActive(false);
            basicButtonPrompt?.SetActive(false);
        }
        // Scale and height follow lerpValue linearly, from minScale at height 1 up to maxScale at
        // height 2.
        float value = Mathf.Lerp(minScale, maxScale, lerpValue);
        float height = Mathf.Lerp(1, 2, lerpValue);
        if (canvasToScale)
        {
            canvasToScale.transform.localScale = Vector3.one * value;
            canvasToScale.transform.localPosition = Vector3.up * height;
        }
    }
}
