/*
 * Awards a one-time score bonus when the first Player-tagged collider crosses this bridge.
 * PickBonus raises the party's claim counter to choose the amount and takes a random low-scoring
 * player as the recipient. The shown reason depends on whether that player also leads in kills,
 * dashes or healing. Each AddBonus method sends the score, fills in the name, amount and reason
 * texts, and sets the portrait material for that player.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BridgeBonusBillboard : MonoBehaviour
{
    public Image playerImage;

    public float firstBonus = 250f;
    public float secondBonus = 350f;
    public float thirdBonus = 350f;
    /// <summary>
    /// Set by PickBonus before any AddBonus call reads it.
    /// </summary>
    private float currentBonus = 250f;

    public TMP_Text bonusPlayerNameText;
    public TMP_Text bonusReasonText;
    public TMP_Text bonusScoreNumText;

    /// <summary>
    /// Public, so it can be preset to stop this bridge from paying out at all.
    /// </summary>
    public bool bonusTriggered;

    public bool isDevOneBridge;
    public bool isDevTwoBridge;

    [SerializeField] private Material player1RTMat;   
    [SerializeField] private Material player2RTMat;
    [SerializeField] private Material player3RTMat;
    [SerializeField] private Material player4RTMat;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void PickBonus()
    {
        //instance is like a global. It might not be clear why this is a great way of counting which bridge is which, but for now it works.
        PartyInfo.instance.bridgeBonusesClaimed++;
        // The counter is raised first, so the first bridge reads 1. A fourth or later claim falls
        // to the default and pays firstBonus again, 250 by default.
        switch (PartyInfo.instance.bridgeBonusesClaimed)
        {
            case 1:
                currentBonus = firstBonus;
                break;
            case 2:
                currentBonus = secondBonus;
                break;
            case 3:
                currentBonus = thirdBonus;
                break;
            default:
                currentBonus = firstBonus;
                break;
        }


        //pick a bonus
        GameObject lowestPlayer;
        GameObject mostDash;
        GameObject mostKills;
        GameObject mostHealing;

        //determine the internal reasons for giving the bonus
        mostDash = PartyInfo.instance.GetMostDashes();
        mostKills = PartyInfo.instance.GetMostKills();
        mostHealing = PartyInfo.instance.GetMostHealingReceived();
        lowestPlayer = PartyInfo.instance.GetRandomLowScorePlayer();

        //for single player mode if player has one of the top 3 stat, any of the top stat bonuses can go to them.
        if (PartyInfo.instance.players.Count == 1)
        {
            // The int overload excludes 4, giving 0 to 3, one per reason.
            int singlePlayerBonusSelector = Random.Range(0, 4);
            
            switch (singlePlayerBonusSelector)
            {
                case 0:
                    AddBonusMostDashes(lowestPlayer);
                    return;
                case 1:
                    AddBonusMostHealing(lowestPlayer);
                    return;
                case 2:
                    AddBonusMostKills(lowestPlayer);
                    return;
                case 3:
                    AddBonusPity(lowestPlayer);
                    return;
                default:
                    AddBonusPity(lowestPlayer);
                    return;
            }
        }

        // These are reference checks in order kills, dashes, healing, so a player who leads
        // several stats gets the kills reason.
        if(lowestPlayer == mostKills)
        {
            AddBonusMostKills(lowestPlayer);
            return;
        }

        if (lowestPlayer == mostDash)
        {
            AddBonusMostDashes(lowestPlayer);
            return;
        }

        if (lowestPlayer == mostHealing)
        {
            AddBonusMostHealing(lowestPlayer);
            return;
        }

        AddBonusPity(lowestPlayer);

    }

    private void AddBonusPity(GameObject bonusPlayer)
    {
        // A missing player means no award and no text, though the claim counter has already gone
        // up.
        if (bonusPlayer == null)
        {
            return;
        }

        // BroadcastMessage calls updateScore on every script of the player object and its
        // children.
        bonusPlayer.BroadcastMessage("updateScore", currentBonus);
        bonusPlayerNameText.SetText(bonusPlayer.name);
        bonusScoreNumText.SetText(currentBonus.ToString());
        SetPlayerImageRender(PartyInfo.instance.GetPlayerInfoByObject(bonusPlayer).playerNum);

        // The int range gives 0 to 2, so one of the three texts is always chosen.
        int reason = Random.Range(0, 3);
        switch (reason)
        {
            case 0:
                bonusReasonText.SetText("The Most Silly!");
                break;
            case 1:
                bonusReasonText.SetText("Smelled the flowers!");
                break;
            case 2:
                bonusReasonText.SetText("The Whimsiest WiZard!");
                break;
            default:
                break;
        }
    }

    private void AddBonusMostDashes(GameObject bonusPlayer)
    {
        if (bonusPlayer == null)
        {
            return;
        }

        bonusPlayer.BroadcastMessage("updateScore", currentBonus);
        bonusPlayerNameText.SetText(bonusPlayer.name);
        bonusScoreNumText.SetText(currentBonus.ToString());
        SetPlayerImageRender(PartyInfo.instance.GetPlayerInfoByObject(bonusPlayer).playerNum);
        bonusReasonText.SetText("Dashed the most!");
    }

    private void AddBonusMostKills(GameObject bonusPlayer) 
    { 
        if(bonusPlayer == null)
        {
            return;
        }

        bonusPlayer.BroadcastMessage("updateScore", currentBonus);
        bonusPlayerNameText.SetText(bonusPlayer.name);
        SetPlayerImageRender(PartyInfo.instance.GetPlayerInfoByObject(bonusPlayer).playerNum);
        bonusScoreNumText.SetText(currentBonus.ToString());
        bonusReasonText.SetText("Defeated the most!");
    }

    private void AddBonusMostHealing(GameObject bonusPlayer)
    {
        if (bonusPlayer == null)
        {
            return;
        }

        bonusPlayer.BroadcastMessage("updateScore", currentBonus);
        SetPlayerImageRender(PartyInfo.instance.GetPlayerInfoByObject(bonusPlayer).playerNum);
        bonusPlayerNameText.SetText(bonusPlayer.name);
        bonusScoreNumText.SetText(currentBonus.ToString());
        bonusReasonText.SetText("Recovered the most!");
    }

    public void OnTriggerEnter(Collider other)
    {
        if (bonusTriggered)
        {
            return;
        }

        // bonusTriggered is set before anything else, so a second player entering during the same
        // award is ignored.
        if (other.gameObject.tag == "Player")
        {
            bonusTriggered = true;
            PickBonus();
            // Either flag adds the same event text once.
            if (isDevOneBridge)
            {
                PartyInfo.instance.AddEventText("Bridge Crossed");
                return;
            }

            if (isDevTwoBridge)
            {
                PartyInfo.instance.AddEventText("Bridge Crossed");
            }
        }
    }

    private void SetPlayerImageRender(int playerNum)
    {
        // The portrait stays disabled until the first award.
        playerImage.enabled = true;
        // Player numbers 1 to 4 pick their own render material, and any other number shows player
        // 1's.
        switch(playerNum)
        {
            case 1:
                playerImage.material = player1RTMat;
                break;
            case 2:
                playerImage.material = player2RTMat;
                break;
            case 3:
                playerImage.material = player3RTMat;
                break;
            case 4:
                playerImage.material = player4RTMat;
                break;
            default:
                playerImage.material = player1RTMat;
                break;
        }
    }
}
