using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A lever that moves the door between its starting position and a toggled position, one physics
/// step at a time.
/// </summary>
public class LeverDoor : InteractableObjectBase
{
    [SerializeField] GameObject door;
    [SerializeField] float doorSpeed = 5.0f;
    bool isToggled = false;
    Vector3 originalPosition;
    bool inPosition = true;     //Easy way to tell if the door is in the desired spot, does not mean the lever is in the correct position
    [SerializeField] Vector3 toggledPosition = Vector3.zero;
    
    Animator leverAnim;
    List<ParticleSystem> psDust;

    public override void Start()
    {
        base.Start();

        leverAnim = GetComponentInChildren<Animator>();
        // Starts empty so the dust loops still run safely when no door is assigned.
        psDust = new List<ParticleSystem>();

        if(door)
        {
            originalPosition = door.transform.position;

           //If zero, go down one object length
            if(toggledPosition == Vector3.zero)
            {
                // Measured in world scale. For example, a door at y = 5 with lossyScale.y = 2 ends
                // at y = 3.
                toggledPosition = originalPosition - new Vector3(0.0f, door.transform.lossyScale.y, 0.0f);
            }
            else
            {
                // A non-zero value is an offset from the start, not a world position. For example,
                // (0,4,0) from (1,2,3) gives (1,6,3).
                toggledPosition = originalPosition + toggledPosition;
            }
            // Adds all particle systems of the door to the dust list
            psDust = door.GetComponentsInChildren<ParticleSystem>().ToList();
        }
    }

    private void FixedUpdate()
    {
        // Nothing moves until an interaction clears this flag.
        if (inPosition == true)
        {
            return;
        }

        if(door)
        {
            //Get our target position in world space
            Vector3 targetPosition = isToggled == true ? toggledPosition : originalPosition;

            //Get our direction to travel
            Vector3 direction = (targetPosition - door.transform.position).normalized;

            //Get our tick travel
            float travelAmount = Mathf.Min(doorSpeed * Time.fixedDeltaTime, Vector3.Distance(door.transform.position, targetPosition));

            //Move the object closer
            door.transform.position += direction * travelAmount;

            //Check if we are abouut in position
            if(Vector3.Distance(door.transform.position, targetPosition) <= 0.01f)
            {
                //Fix position
                door.transform.position = targetPosition;

                //Set bool to true
                inPosition = true;

                //Disable all dust particle systems
                foreach(ParticleSystem ps in psDust)
                {
                    ps.Stop();
                }
            }
        }
    }

    public override void OnObjectInteracted(GameObject player)
    {
        base.OnObjectInteracted(player);

        isToggled = !isToggled;
        // Toggling while the door is still moving turns it around from its current position.
        inPosition = false;

        if(leverAnim)
        {
            leverAnim.SetBool("Toggle", isToggled);
        }

        foreach(ParticleSystem ps in psDust)
        {
            ps.Play();
        }
    }
}
