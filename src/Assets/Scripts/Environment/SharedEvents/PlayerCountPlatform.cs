/*
 * Moves a platform between its start position and endTransform based on how many Player-tagged
 * colliders stand in its trigger. That count is compared with a threshold picked by PartyInfo's
 * party size. Trigger events update the rider list, parent riders to the moving object and refresh
 * the count text. When the threshold is met or lost, they set a new target behind a short delay.
 * Update waits out the delay and then moves the object linearly from where it was at the change to
 * the target, over a time set by moveSpeed.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

public class PlayerCountPlatform : MonoBehaviour
{

    [SerializeField] float moveSpeed = 5.0f;
    [SerializeField] float platformDelay = 0.5f;

    Vector3 startPos;
    Vector3 endPos;
    Vector3 currStartPos;
    Vector3 targetPos;
    /// <summary>
    /// Seconds for the current leg, found as distance divided by moveSpeed. It is recomputed at
    /// every target change so partial moves keep the same speed.
    /// </summary>
    float moveDuration;
    /// <summary>
    /// Seconds spent in the current delay. It counts up to platformDelay and then returns to zero.
    /// </summary>
    float delayDuration;

    /// <summary>
    /// Seconds into the current leg. It is capped at moveDuration and cleared once the object is at
    /// its target.
    /// </summary>
    float platformTimer = 0.0f;
    bool inDelay = false;

    List<GameObject> playersOnPlatform;

    [Header("Platform Data")]
    [SerializeField] GameObject objectToMove;
    [SerializeField] Transform endTransform;

    [SerializeField] TextMeshProUGUI countText;

    [Header("Player Requirement Data")]
    [SerializeField] int twoPlayerThreshold = 2;
    /// <summary>
    /// Riders needed for each party size. A one-player party always needs 1 and ignores these
    /// fields.
    /// </summary>
    [SerializeField] int threePlayerThreshold = 2;
    [SerializeField] int fourPlayerThreshold = 2;

    // Start is called before the first frame update
    void Start()
    {
        playersOnPlatform = new List<GameObject>();

        //Set start and end positions
        startPos = objectToMove.transform.position;
        endPos = endTransform.position;
        // The target equals the start, so nothing moves until a trigger changes it.
        targetPos = startPos;
        currStartPos = startPos;

        //Set duration
        float distance = Vector3.Distance(startPos, endPos);
        // For example, a 10-unit rise at moveSpeed 5 takes 2 seconds.
        moveDuration = distance / moveSpeed;

        //Look up the player input manager of the level
        GameObject.FindWithTag("PlayerManager").GetComponent<PlayerInputManager>();
    }

    // Update is called once per frame
    void Update()
    {
        //Are we in delay?
        if(inDelay)
        {
            // Movement is held for every frame of the delay, including the frame that ends it,
            // because of the return below.
            delayDuration += Time.deltaTime;

            //Is delay done?
            if(delayDuration >= platformDelay)
            {
                //End Delay
                inDelay = false;
                delayDuration = 0.0f;
            }
            return;
        }

        //Check if we are where we should be
        if (objectToMove.transform.position != targetPos)
        {
            //Update timer
            platformTimer += Time.deltaTime;
            // Capping the timer makes the last step land on targetPos, so the comparison above
            // stops moving the object on the next frame.
            if (platformTimer > moveDuration) { platformTimer = moveDuration; }

            //Move
            objectToMove.transform.position = currStartPos + ((targetPos - currStartPos) * (platformTimer / moveDuration));

        }
        else
        {
            // At rest the timer is cleared so the next leg starts from zero. The trigger handlers
            // also reset it when they set a target.
            if (platformTimer != 0)
            {
                platformTimer = 0.0f;
            }
        }
    }

    /*  Counts the players standing on the platform not including the team overview bow
        A counter displays the players standing on the platform compared to how many they need if they are not already in positition
        As soon as the numbers are met, starting at 1, the platform begins to raise
        If he number of required players are not met, the platform resets to the bottom position
    */

    private void OnTriggerEnter(Collider other)
    {
        // Only Player-tagged colliders take part in the count.
        if (other.tag != "Player")
        {
            return;
        }

        //Add player to list
        if (!playersOnPlatform.Contains(other.gameObject))
        {
            playersOnPlatform.Add(other.gameObject);
            // Parenting riders to the moving object carries them along. OnTriggerExit sets their
            // parent to null, so any parent they had before is not restored.
            other.transform.parent = objectToMove.transform;
        }

        // Party sizes outside 1 to 4 match no case, so the text and target stay as they were even
        // though the list changed.
        switch (PartyInfo.instance.numPlayers)
        {
            case 1: //1 player
                // A solo party needs one rider, whatever the threshold fields say.
                countText.text = playersOnPlatform.Count.ToString() + "/" + 1.ToString();
                if (playersOnPlatform.Count >= 1)
                {
                    // The rise starts from the current position, so a platform caught mid-descent
                    // climbs from where it is. With 4 of 10 units covered and moveSpeed 5, the 6
                    // units left take 1.2 seconds.
                    inDelay = true;
                    currStartPos = objectToMove.transform.position;
                    targetPos = endPos;
                    platformTimer = 0.0f;
                    // A further entry at the threshold restarts the delay and leg. At the top this
                    // gives a zero-length leg, which Update treats as already at rest.
                    moveDuration = Vector3.Distance(currStartPos, targetPos) / moveSpeed;

                }
                break;
            case 2: //2 players
                countText.text = playersOnPlatform.Count.ToString() + "/" + twoPlayerThreshold.ToString();
                if (playersOnPlatform.Count >= twoPlayerThreshold)
                {
                    inDelay = true;
                    currStartPos = objectToMove.transform.position;
                    targetPos = endPos;
                    platformTimer = 0.0f;
                    moveDuration = Vector3.Distance(currStartPos, targetPos) / moveSpeed;

                }
                break;
            case 3: //3 players
                countText.text = playersOnPlatform.Count.ToString() + "/" + threePlayerThreshold.ToString();
                if (playersOnPlatform.Count >= threePlayerThreshold)
                {
                    inDelay = true;
                    currStartPos = objectToMove.transform.position;
                    targetPos = endPos;
                    platformTimer = 0.0f;
                    moveDuration = Vector3.Distance(currStartPos, targetPos) / moveSpeed;

                }
                break;
            case 4: //4 players
                countText.text = playersOnPlatform.Count.ToString() + "/" + fourPlayerThreshold.ToString();
                if (playersOnPlatform.Count >= fourPlayerThreshold)
                {
                    inDelay = true;
                    currStartPos = objectToMove.transform.position;
                    targetPos = endPos;
                    platformTimer = 0.0f;
                    moveDuration = Vector3.Distance(currStartPos, targetPos) / moveSpeed;
                }
                break;

        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag != "Player")
        {
            return;
        }

        if (playersOnPlatform.Contains(other.gameObject))
        {
            playersOnPlatform.Remove(other.gameObject);
            other.transform.parent = null;
        }

        // This bare count is replaced by the switch below for party sizes 1 to 4.
        countText.text = playersOnPlatform.Count.ToString() ?? "";

        switch (PartyInfo.instance.numPlayers)
        {
            case 1: //1 player
                countText.text = playersOnPlatform.Count.ToString() + "/" + 1.ToString();
                // Lowering mirrors raising. Once riders fall below the threshold, the platform
                // returns to startPos after the delay, starting from wherever it is.
                if (playersOnPlatform.Count < 1)
                {
                    inDelay = true;
                    currStartPos = objectToMove.transform.position;
                    targetPos = startPos;
                    platformTimer = 0.0f;
                    moveDuration = Vector3.Distance(currStartPos, targetPos) / moveSpeed;
                }
                break;
            case 2: //2 players
                countText.text = playersOnPlatform.Count.ToString() + "/" + twoPlayerThreshold.ToString();
                // With a threshold of 2, one of two riders stepping off sends the platform back
                // down.
                if (playersOnPlatform.Count < twoPlayerThreshold)
                {
                    inDelay = true;
                    currStartPos = objectToMove.transform.position;
                    targetPos = startPos;
                    platformTimer = 0.0f;
                    moveDuration = Vector3.Distance(currStartPos, targetPos) / moveSpeed;
                }
                break;
            case 3: //3 players
                countText.text = playersOnPlatform.Count.ToString() + "/" + threePlayerThreshold.ToString();
                if (playersOnPlatform.Count < threePlayerThreshold)
                {
                    inDelay = true;
                    currStartPos = objectToMove.transform.position;
                    targetPos = startPos;
                    platformTimer = 0.0f;
                    moveDuration = Vector3.Distance(currStartPos, targetPos) / moveSpeed;
                }
                break;
            case 4: //4 players
                countText.text = playersOnPlatform.Count.ToString() + "/" + fourPlayerThreshold.ToString();
                if (playersOnPlatform.Count < fourPlayerThreshold)
                {
                    inDelay = true;
                    currStartPos = objectToMove.transform.position;
                    targetPos = startPos;
                    platformTimer = 0.0f;
                    moveDuration = Vector3.Distance(currStartPos, targetPos) / moveSpeed;
                }
                break;

        }
    }

    //This is for when we destroy the bow
    private void UpdatePlayerRequirementUI()
    {
        // Only the count text is refreshed for the current party size. The platform target is left
        // unchanged.
        switch (PartyInfo.instance.numPlayers)
        {
            case 1: //1 player
                countText.text = playersOnPlatform.Count.ToString() + "/" + 1.ToString();
                break;
            case 2: //2 players
                countText.text = playersOnPlatform.Count.ToString() + "/" + twoPlayerThreshold.ToString();
                break;
            case 3: //3 players
                countText.text = playersOnPlatform.Count.ToString() + "/" + threePlayerThreshold.ToString();
                break;
            case 4: //4 players
                countText.text = playersOnPlatform.Count.ToString() + "/" + fourPlayerThreshold.ToString();
                break;

        }
    }
}
