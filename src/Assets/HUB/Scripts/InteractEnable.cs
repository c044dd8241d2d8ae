/*
 * An interactable that fires its animator's Shake trigger on a repeating timer until a player
 * opens it. Opening plays Open and stops further interaction through DisableInteraction. It then
 * activates spawnObject and has each assigned AbilityCapsuleSpawner spawn a random object.
 */
using UnityEngine;

public class InteractEnable : InteractableObjectBase
{
    [SerializeField] GameObject spawnObject;
    [SerializeField] float shakeInterval = 3;
    float shakeTimer = 0.0f;
    Animator animator;
    bool isOpen = false;
    [SerializeField] AbilityCapsuleSpawner[] spawners;

	// Start is called before the first frame update
	public override void Start()
	{
        base.Start();
        if(spawnObject)
        {
            spawnObject.SetActive(false);
        }
		animator = GetComponentInChildren<Animator>();
		// The timer starts full, so the first shake comes one interval after Start.
		shakeTimer = shakeInterval;
	}

	/*If interacted, set the spawn object to active and destroys the barrel and that barrel only*/

	public override void OnObjectInteracted(GameObject player)
    {
        // Returning here, before the base call, stops the animation, spawning and scoring from
        // running again after the object is opened.
        if(!isInteractable)
        {
            return;
        }

        base.OnObjectInteracted(player);

        if (animator)
        {
            animator.SetTrigger("Open");
        }
        isOpen = true;

        DisableInteraction();

        //Activate the teleporter
        spawnObject.SetActive(true);

        foreach (AbilityCapsuleSpawner spawner in spawners)
        {
            spawner.SpawnRandomObject();
        }
    }

    public void Update()
    {
        if (isOpen == true)
        {
            return;
        }

        if (shakeTimer <= 0)
        {
            if (animator)
            {
                animator.SetTrigger("Shake");
            }

            // Adding instead of resetting keeps the overshoot: a timer of -0.02 with an interval
            // of 3 becomes 2.98.
            shakeTimer += shakeInterval;
        }
        else
        {
            shakeTimer -= Time.deltaTime;

        }
    }
}
