using UnityEngine;
using System.Collections.Generic;

public class PlayerInfo
{
    public int playerNum;
    public GameObject obj;

    public float dmgDealt = 0;
    /// <summary>
    /// The Recent counters grow together with the totals. The per-second decay constants below are
    /// applied elsewhere.
    /// </summary>
    public float dmgDealtRecent = 0;
    public float dmgReceived = 0;
    public float dmgReceivedRecent = 0;
    public int timesDashed = 0;
    public float timesDashedRecent = 0;

    // These consts determine the the decay rate for some of the off-screen stats.
    // Statistics do decrease automatically, so that skill is acccurately reflected in accounting compared to the current stage of the game the player is in. 
    public const float dmgDealtRecentDecayPerSecond = .15f;
    /// <summary>
    /// For example, at 0.15 per second a recent value of 3 takes 20 seconds to reach zero.
    /// </summary>
    public const float dmgReceivedRecentDecayPerSecond = .15f;
    public const float timesDashedRecentDecayPerSecond = .6f;

    public int livesLost = 0;
    public int enemiesKilled = 0;
    public float healingDone = 0;
    public float healingReceived = 0;
    public int alliesRevived = 0;

    public float healthPercent = 1;

    /// Generic statistics: For stats that are not read by AI director but by end game score or calculation.
    // String key | Float value
    public Dictionary<string, float> infoDict = new Dictionary<string, float>();    

    public PlayerInfo(int num, GameObject obj1)
    {
        this.playerNum = num;
        this.obj = obj1;

        // PartyInfo reads these exact key strings. Renaming one here breaks those lookups and any
        // GetMostBase call that uses it.
        infoDict.Add("Enemies Killed", 0);
        infoDict.Add("Times Dashed", 0);
        infoDict.Add("Healing Received", 0);
        infoDict.Add("Allies Revived", 0);
    }

    public void UpdateDamageDealt(float damage)
    {
        this.dmgDealt += damage;
        this.dmgDealtRecent += damage;
    }

    public void UpdateDamageReceived(float damage)
    {
        this.dmgReceived += damage;
        this.dmgReceivedRecent += damage;
    }
    // Update function for the case that a player receives a dash, either teleport to position or regular dash.
    // Each time they receive a dash, the timesDashed metric gets ticked, but the recent version pertains to how recently they have dashed
    public void UpdateDashes(int dashes)
    {
        this.timesDashed += dashes;
        this.timesDashedRecent += dashes;
    }
}
