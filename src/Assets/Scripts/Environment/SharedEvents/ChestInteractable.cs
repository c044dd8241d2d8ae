/*
 * A chest that fires its animator's Shake trigger on a repeating timer until opened. Opening plays
 * the Open trigger and hides and disables its popup through DisableInteraction. Each assigned
 * AbilityCapsuleSpawner then spawns a random object.
 */
using UnityEngine;

public class ChestInteractable : InteractableObjectBase
{
    [SerializeField] float shakeInterval = 3;
    float shakeTimer = 0.0f;
    Animator animator;
    bool isOpen = false;
    [SerializeField] AbilityCapsuleSpawner[] spawners;

    public override void Start()
    {
        base.Start();

        animator = GetComponentInChildren<Animator>();
        shakeTimer = shakeInterval;
    }

    public override void OnObjectInteracted(GameObject player)
    {
        if (!isInteractable)
        {
            return;
        }

        base.OnObjectInteracted(player);

        if (animator)
        {
            animator.SetTrigger("Open");
        }
       
        // DisableInteraction also disables this component, which stops Update. If the component is
        // enabled again, this flag still keeps it from shaking.
        isOpen = true;

        DisableInteraction();

        foreach(AbilityCapsuleSpawner spawner in spawners)
        {
            spawner.SpawnRandomObject();
        }
    }

    public void Update()
    {
        if(isOpen == true)
        {
            return;
        }

        if (shakeTimer <= 0)
        {
            if (animator)
            {
                animator.SetTrigger("Shake");
            }

            // Adding instead of resetting carries any overshoot into the next interval.
            shakeTimer += shakeInterval;
        }
        else
        {
            shakeTimer -= Time.deltaTime;

        }
    }
}
