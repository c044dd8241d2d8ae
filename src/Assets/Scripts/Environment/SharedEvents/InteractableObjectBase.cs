/*
 * A base for interactables. Start caches an AudioSource. OnObjectInteracted gives the player
 * sparkleamount by broadcasting updateScore and posts the interact sound. DisableInteraction hides
 * and disables any InteractPopup on the same object, then turns off this component and its
 * interactable flag.
 */
using UnityEngine;

public class InteractableObjectBase : MonoBehaviour
{
    [SerializeField] private AudioSource audioPlayer;

    [SerializeField] private int sparkleamount;
    public bool isInteractable = true;


    [SerializeField] public AK.Wwise.Event _Ak_Event_Interact_Play;


    // Start is called before the first frame update
    public virtual void Start()
    {

        audioPlayer = GetComponent<AudioSource>();
    }

    public virtual void OnObjectInteracted(GameObject player)
    {
        if(!isInteractable)
        {
            return;
        }

        if(player)
        {
            // BroadcastMessage calls updateScore on every component of the player and its children
            // that has that method.
            player.BroadcastMessage("updateScore", sparkleamount);
        }

        _Ak_Event_Interact_Play.Post(gameObject);
    }

    public virtual void DisableInteraction()
    {
        //Disable popup on activate
        InteractPopup popup = gameObject.GetComponent<InteractPopup>();
        if (popup != null)
        {
            if (popup.popupObject != null)
            {
                popup.popupObject.SetActive(false);
            }
            popup.enabled = false;
        }

        isInteractable = false;
        // Disabling the component stops its Update calls. OnObjectInteracted can still be called
        // directly, which is why the isInteractable flag is checked.
        this.enabled = false;
    }
}
