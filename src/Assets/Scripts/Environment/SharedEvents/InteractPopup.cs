/*
 * Counts the players inside this object's trigger and shows a popup while any are near. It also
 * registers the object with each player's PlayerController. Entering players who are dead or have
 * no input are not counted. A leaving player is uncounted only when their PlayerController reports
 * that it had this object registered, which keeps enters and exits paired. The ready sound plays
 * when the count goes from zero to one, and a shown popup is turned toward the main camera each
 * frame.
 */
using UnityEngine;

public class InteractPopup : MonoBehaviour
{
    protected int playersNearby = 0;
    [SerializeField] public GameObject popupObject;
    
    [SerializeField] public AK.Wwise.Event _Ak_Event_Interactable_Ready_Play;


    //If you are going to set your own popup in the editor, do not add it to the interactpopup function
    public void SetPopupObject(GameObject newPopupObject)
    {
        // When popups are swapped, the new one copies the old one's visibility and the old one is
        // hidden. With no old popup, visibility follows the player count and whether this
        // component is enabled.
        if(popupObject != null)
        {
            if(popupObject.activeInHierarchy)
            {
                newPopupObject.SetActive(true);
            }
            else
            {
                newPopupObject.SetActive(false);
            }

            popupObject.SetActive(false);
        }
        else
        {
            newPopupObject.SetActive(playersNearby > 0 && this.enabled);
        }

        popupObject = newPopupObject;
    }


    private void _AddPlayerNearby()
    {
        playersNearby++;
        if (playersNearby > 0 && popupObject && this.enabled)
        {
            popupObject.SetActive(true);
        }

        if (playersNearby == 1)
        {
            _Ak_Event_Interactable_Ready_Play.Post(gameObject);
        }
    }

    private void _SubtractPlayerNearby()
    {
        playersNearby--;

        // If exits ever outnumber enters, the count is clamped back to zero and the popup is left
        // as it is.
        if(playersNearby < 0)
        {
            Debug.Log("InteractPopup.cs - Detecting players is not reliable, negative players detected?");
            playersNearby = 0;
            return;
        }
        if(playersNearby == 0 && popupObject)
        {
           popupObject.SetActive(false);
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        // Ignores this object's own parent, so a popup attached to a player does not count the
        // player who owns it.
        if(other.gameObject.CompareTag("Player") && other.transform != this.transform.parent)
        {
            PlayerController pController = other.gameObject.GetComponent<PlayerController>();

            //Shortcircut
            if (!pController)
            {
                return;
            }
            // Dead or input-less players are neither registered nor counted, so they cannot
            // interact and do not show the popup.
            if(pController.State is PlayerController.PlayerState.dead || pController.State is PlayerController.PlayerState.noInput)
            {
                return;
            }
            pController.AddInteractableInRange(gameObject);     
            _AddPlayerNearby();

        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            PlayerController pController = other.gameObject.GetComponent<PlayerController>();

            //Shortcircut
            if (!pController)
            {
                return;
            }
            // A player that entered in range leaves it whatever its state now
            if (pController.RemoveInteractableInRange(gameObject))
            {
                _SubtractPlayerNearby();
            }

        }
    }

    public virtual void Update()
    {
        if (popupObject && popupObject.activeSelf)
        {
            popupObject.transform.LookAt(Camera.main.transform.position, Vector3.up);
        }
    }
}
