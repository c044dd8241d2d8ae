/*
 * Tracks the player's progress across islands. Entering the trigger advances PartyInfo's island
 * counter, switches the music to boss combat on islands 1 and 2, and logs an event line. Leaving
 * it forward past a child marker uses the advanced counter to pick the island name and level
 * music, then fades that name in and out on the UI text. hasEntered and hasExited let each step
 * run only once.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class IslandAttributor : MonoBehaviour
{
    
    private bool hasEntered;
    private bool hasExited;
    
    private GameObject displayItems;
    private string islandName = "";
    private float textFadeInTime = 2.0f;
    private float textDisplayDuration = 4.0f;
    private float textFadeOutTime = 2.0f;
    public MusicController _musicController;
    Transform zRef;
    // Start is called before the first frame update
    void Start()
    {
        // On exit, the player must be past this first child's z for the title to show.
        zRef = transform.GetChild(0);
        displayItems = GameObject.FindWithTag("UIDescriptor");
        _musicController = MusicController.Instance;
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.tag != "Player" || hasEntered) { return; }

        hasEntered = true;

        switch(PartyInfo.instance.currentIsland)
        {
            case 1:
                // Nombat -> Boss
                if (_musicController != null) // Always check you’re not calling a null pointer
                    _musicController.SetCombatState(MusicController.CombatStates.Boss);
                break;
            case 2:
                // Nombat -> Boss
                if (_musicController != null) // Always check you’re not calling a null pointer
                    _musicController.SetCombatState(MusicController.CombatStates.Boss);
                break;
            default:
                break;
        }

        // The log reads the counter before the increment below: island 0 reports the tutorial, and
        // island 2 reads "Miniboss 2 Reached."
        if(PartyInfo.instance.currentIsland == 0)
        {
            PartyInfo.instance.AddEventText("Tutorial Finished.");
        }

        if(PartyInfo.instance.currentIsland != 0)
        {
            PartyInfo.instance.AddEventText("Miniboss " + PartyInfo.instance.currentIsland.ToString() + " Reached.");
        }

        // The exit handler reads this advanced value, so entering from island 0 makes the exit
        // show Fungal Frolic.
        PartyInfo.instance.currentIsland++;
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag != "Player" || hasExited) { return; }

        // Leaving backward, at or behind the marker's z, is ignored and does not use up the single
        // exit.
        if(other.transform.position.z <= zRef.position.z) { return; }

        hasExited = true;

        // Counter values outside 1 to 3 keep the previous islandName and leave the music
        // unchanged.
        switch(PartyInfo.instance.currentIsland)
        {
            case 1:
                islandName = "Fungal\nFrolic";
                // Combat -> Nombat
                if (_musicController != null) // Always check you’re not calling a null pointer
                {
                    _musicController.SetCombatState(MusicController.CombatStates.Nombat);
                    _musicController.SetGameState(MusicController.GameStates.LVL1);
                }
                break;
            case 2:
                islandName = "Whimsy\nWoods";
                // Combat -> Nombat
                if (_musicController != null) // Always check you’re not calling a null pointer
                {
                    _musicController.SetCombatState(MusicController.CombatStates.Nombat);
                    _musicController.SetGameState(MusicController.GameStates.LVL2);
                }
                break;
            case 3:
                islandName = "Crystal\nCrossroads";
                // Combat -> Nombat
                if (_musicController != null) // Always check you’re not calling a null pointer
                {
                    _musicController.SetCombatState(MusicController.CombatStates.Nombat);
                    _musicController.SetGameState(MusicController.GameStates.LVL3);
                }
                break;
            default:
                break;
        }
       
        TextMeshProUGUI displayText = displayItems.GetComponentInChildren<TextMeshProUGUI>();
        displayText.text = islandName;
        StartCoroutine(DisplayTextSequence());
    }

    private IEnumerator DisplayTextSequence()
    {
        TextMeshProUGUI displayText = displayItems.GetComponentInChildren<TextMeshProUGUI>();
        // Alpha rises as the timer counts down: with a 2 second fade-in and 0.5 seconds left,
        // alpha is 1 - 0.25 = 0.75.
        float timer = textFadeInTime;

        while(timer > 0)   
        {
            timer -= Time.deltaTime;
            float f = 1.0f + -1.0f * (timer / textFadeInTime);
            displayText.alpha = f;
            yield return new WaitForEndOfFrame();
        }

        // The text stays fully visible for textDisplayDuration seconds between the two fades.
        yield return new WaitForSeconds(textDisplayDuration);

        timer = textFadeOutTime;

        while(timer > 0)   
        {
            timer -= Time.deltaTime;
            // Alpha falls with the remaining time; 1 second left of 2 gives 0.5.
            float f = 0.0f + 1.0f * (timer / textFadeOutTime);
            displayText.alpha = f;
            yield return new WaitForEndOfFrame();
        }
    } 
}
