/*
 * Routes player events to the per-player panels in playerUIArray and owns the shared lives count
 * and group score. While enabled, it listens to the static damage, ability and score events. For
 * each event it finds the panel whose bound PlayerInput object name matches the event's player and
 * forwards the update. Score updates also play a sound tiered by the points gained, add to the
 * group score, move crowns to the top scorers, and refresh PartyInfo's win-screen score list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;

public class PlayerUIManager : MonoBehaviour
{
    /// <summary>
    /// Awake overwrites this, so the most recently awakened manager wins.
    /// </summary>
    public static PlayerUIManager instance;
    [SerializeField] public int livesMax = 3;
    /// <summary>
    /// PlayerStats.CheckForDeath decrements this; reaching 0 there ends the game for the whole
    /// party.
    /// </summary>
    [SerializeField] public int livesCurrent = 3;
    public TMP_Text livesText;
    public TMP_Text groupScoreText;
    public int groupScore;
    public Canvas uiCanvas;
    public GameObject livesContainer;

    [SerializeField] private GameObject UIPrefab;
    [SerializeField] private List<PlayerUI> playerUIArray = new();

    // Event
    public AK.Wwise.Event _Ak_Event_Score_Small_Play;
    public AK.Wwise.Event _Ak_Event_Score_Medium_Play;
    public AK.Wwise.Event _Ak_Event_Score_Large_Play;

    public void SpawnUI(PlayerInput playerInput)
    {
    }

    /// <summary>
    /// Takes the first free panel in list order; if every panel is bound, the player gets none.
    /// </summary>
    public void AssignUI(PlayerInput playerInput)
    {
        // Loop to find the available ui
        foreach (PlayerUI ui in playerUIArray)
        {
            // If there is a ui with no player attached
            if (ui.playerParent == null)
            {
                // Assign the ui to the player
                ui.AssignPlayer(playerInput);
                // The crown is shown on join; later score updates switch it through animator
                // triggers.
                ui.crown.SetActive(true);
                break;
            }
        }
    }

    public void UnassignUI(PlayerInput playerInput)
    {
        foreach (PlayerUI ui in playerUIArray)
        {
            if (playerInput == ui.playerParent)
            {
                ui.UnassignPlayer();
                break;
            }
        }
    }

    void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        // Subscribed here and removed in OnDisable; the static events would otherwise keep calling
        // this manager after it is disabled.
        PlayerStats.OnPlayerTakeDamage += PlayerStats_OnPlayerTakeDamage;
        AbilitySlot.OnAbilityUpdate += AbilitySlot_OnAbilityUpdate;
        PlayerScore.OnScoreUpdate += PlayerScore_OnScoreUpdate;
    }

    private void Start()
    {
        if (livesText)
        {
            livesText.text = "Lives: " + livesCurrent.ToString() + "/" + livesMax.ToString();
        }
        if (groupScoreText)
        {
            groupScoreText.text = groupScore.ToString();
        }

        livesContainer.GetComponent<Animator>().ResetTrigger("Death");
    }

    private void OnDisable()
    {
        PlayerStats.OnPlayerTakeDamage -= PlayerStats_OnPlayerTakeDamage;
        AbilitySlot.OnAbilityUpdate -= AbilitySlot_OnAbilityUpdate;
        PlayerScore.OnScoreUpdate -= PlayerScore_OnScoreUpdate;
    }

    private void AbilitySlot_OnAbilityUpdate(object sender, AbilitySwapArgs e)
    {
        foreach (PlayerUI ui in playerUIArray)
        {
            if (ui.playerParent == null) continue;
            // Matching is by name, so players whose objects share a name would all receive the
            // same update.
            if (e.uiInfo.parentName == ui.playerParent.name)
            {
                ui.UpdateAbility(e.uiInfo);
            }
        }
    }
    private void PlayerStats_OnPlayerTakeDamage(object sender, PlayerTakeDamageArgs e)
    {
        foreach (PlayerUI ui in playerUIArray)
        {
            if (ui.playerParent == null) continue;
            if (e.PlayerName == ui.playerParent.name)
            {
                ui.UpdateHealthBar(e.Health);
            }
        }
    }

    private void PlayerScore_OnScoreUpdate(object sender, PlayerScore.PlayerUpdateScoreArgs e)
    {
        // Sound tiers: 50 or more is large, 30–49 medium, 1–29 small, and 0 or less plays nothing.
        if (e.additionScore >= 50)
            _Ak_Event_Score_Large_Play.Post(gameObject);
        else if (e.additionScore >= 30)
            _Ak_Event_Score_Medium_Play.Post(gameObject);
        else if (e.additionScore > 0)
            _Ak_Event_Score_Small_Play.Post(gameObject);


        foreach (PlayerUI ui in playerUIArray)
        {
            if (ui.playerParent == null) continue;
            if (e.PlayerName == ui.playerParent.name)
            {
                ui.UpdateScoreUI(e.Score);
                // Added inside the match, so the group score grows once for each panel whose name
                // matches.
                groupScore += e.additionScore;
                SetGroupScoreText();
            }
        }

        // Every player tied at the top gets a crown; because maxPoints starts at 0, all bound
        // players are crowned while everyone is at 0.
        int maxPoints = 0;
        List<PlayerUI> maxScorePlayers = new();

        foreach (PlayerUI ui in playerUIArray)
        {
            if (ui.playerParent == null) continue;

            if (ui.playerscore > maxPoints)
            {
                maxPoints = ui.playerscore;
                maxScorePlayers.Clear();
                maxScorePlayers.Add(ui);
            }
            else if (ui.playerscore == maxPoints)
            {
                maxScorePlayers.Add(ui);
            }
        }

        foreach (PlayerUI ui in playerUIArray)
        {
            if (ui.playerParent == null) continue;

            if (maxScorePlayers.Contains(ui))
            {
                // Sets one trigger and resets the opposite one so a queued stale trigger cannot
                // flip the crown back.
                ui.crown.GetComponent<Animator>().SetTrigger("ActivateCrown");
                ui.crown.GetComponent<Animator>().ResetTrigger("DeactivateCrown");
            }
            else
            {
                ui.crown.GetComponent<Animator>().SetTrigger("DeactivateCrown");
                ui.crown.GetComponent<Animator>().ResetTrigger("ActivateCrown");
            }
        }

        // The list holds bound panels only, in panel order.
        PartyInfo.instance._scores = WinScreenScore();
    }

    public void SetLivesText()
    {
        if (livesText)
        {
            livesText.text = "Lives: " + livesCurrent.ToString() + "/" + livesMax.ToString();
        }
        // Plays the Death animation on every life lost; Start resets this trigger.
        livesContainer.GetComponent<Animator>().SetTrigger("Death");
    }

    public void SetGroupScoreText()
    {
        if (groupScoreText)
        {
            groupScoreText.text = groupScore.ToString();
        }
    }

    public List<int> WinScreenScore()
    {
        List<int> score = new List<int>();
        foreach (PlayerUI ui in playerUIArray)
        {
            if (ui.playerParent == null) continue;
            score.Add(ui.playerscore);
        }
        return score;
    }
}
