/*
 * Lets another player revive the player this object is parented to. Interaction sets a flag and
 * records the reviver in PartyInfo. The next Update clears the flag and calls Respawn on the
 * parent's PlayerStats.
 */
using UnityEngine;

public class Respawn : InteractableObjectBase
{
    private GameObject player;
    bool isToggled = false;
    bool hasTriggered = false;

    // Start is called before the first frame update
    public override void Start()
    {
        player = transform.parent.gameObject;
    }

    public void Awake()
    {
        isToggled = false;
    }

    void Update()
    {
        if (isToggled == true)
        {
            isToggled = false;
            player.GetComponent<PlayerStats>().Respawn(); // Turn on player respawn via button

        }
    }

    public override void OnObjectInteracted(GameObject otherPlayer)
    {
        if (isToggled == false)
        {
            isToggled = true;
            PartyInfo.instance.UpdateAlliesRevived(otherPlayer);
        }
    }
}
