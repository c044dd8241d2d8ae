/*
 * Keeps run-wide party state in one static instance: per-player records, lives, damage totals, the
 * furthest Z distance reached, scores and timestamped event lines. Gameplay code reports stats
 * keyed by a player's GameObject, which is looked up in the players list and added to that
 * PlayerInfo's infoDict. Director-style queries then pick players by those counts or by score.
 * Reset sets the clock that AddEventText measures from, and OutputTelemetry writes everything out
 * as comma-separated rows.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

// Singleton that holds data about the players
public sealed class PartyInfo
{
    // Class members
    private static readonly PartyInfo _instance = new PartyInfo();

    public int livesLeft = 9;
    public List<PlayerInfo> players;

    public int bridgeBonusesClaimed = 0;
    public int numPlayers;

    public float avgHealth;

    public float totalDmgDealt;
    public float totalDmgReceived;

    /// <summary>
    /// Zero means not yet computed; UpdateZDistanceProgress fills it from the level scale on its
    /// first successful lookup.
    /// </summary>
    public float thresholdZDistanceProgress = 0;
    public float partyMaxZDistanceReached = float.MinValue;

    public int currentIsland;

    public int _seed;
    public List<int> _scores = new List<int>();

    public List<string> outputEvents = new List<string>();

    /// <summary>
    /// Set only by Reset; AddEventText reports time elapsed since it.
    /// </summary>
    DateTime beginTime;

    // Singleton objects
    public PartyInfo()
    {
        this.players = new List<PlayerInfo>();
    }

    // Properties
    public static PartyInfo instance
    {
        get
        {
            return _instance;
        }
    }
    // Player class methods
    // Check if the current player in party is within distance of actual highest point reached
    public bool WithinPlayerZProgress(float absoluteZPosition)
    {
        // if player is close to the distance achieved
        if (absoluteZPosition - thresholdZDistanceProgress < this.partyMaxZDistanceReached)
        {
            // True when the position, pulled back by the threshold, is still behind the furthest
            // point. With threshold 48 and max 100, Z 140 gives 92 (true) and Z 150 gives 102
            // (false). Before any progress is recorded the max is float.MinValue, so the result is
            // false.
            return true;
        }

        return false;
    }

    public void UpdateZDistanceProgress(float absoluteZDistance)
    {
        // Update progress just by seeing any valid player has reached a greater distance
        if (absoluteZDistance > partyMaxZDistanceReached)
        {
            partyMaxZDistanceReached = absoluteZDistance;
        }

        // The threshold is computed lazily; if the LevelGenerator object or its LevelGeneration
        // component is missing, it stays 0 and the lookup repeats on the next call.
        if (thresholdZDistanceProgress == 0)
        {
            GameObject levelGenerator = GameObject.Find("LevelGenerator");
            if (levelGenerator != null)
            {
                LevelGeneration levelGenerationScript = levelGenerator.GetComponent<LevelGeneration>();
                if (levelGenerationScript != null)
                {
                    // 1.2 times the level scale factor, so a scale of 40 gives a 48-unit margin.
                    this.thresholdZDistanceProgress = levelGenerationScript.GetScaleFactor()* 1.2f;
                }
            }
        }
    }

    public float GetZDistanceProgress()
    {
        return this.partyMaxZDistanceReached;
    }

    public void Reset()
    {
        players.Clear();
        this.outputEvents.Clear();
        this._scores.Clear();
        this.beginTime = System.DateTime.Now;
        numPlayers = 0;
        livesLeft = 9;
        totalDmgDealt = 0;
        totalDmgReceived = 0;
        currentIsland = 0;
        partyMaxZDistanceReached = float.MinValue;
        thresholdZDistanceProgress = 0;
        this.bridgeBonusesClaimed = 0;
    }

    public PlayerInfo GetPlayerInfoByNumber(int num)
    {
        // Numbers are 1-based and bounded by numPlayers rather than the list size: with numPlayers
        // 3, 1 maps to players[0], and 0 or 4 returns null.
        if (num <= numPlayers && num > 0)
        {
            return players[num - 1];
        }
        else
        {
           return null;
        }
    }

    public PlayerInfo GetPlayerInfoByObject(GameObject obj)
    {
        foreach (PlayerInfo player in players)
        {
            if (player.obj == obj)
            {
                return player;
            }
        }
        return null;
    }

    public void UpdateAvgHealth()
    {
        float health = 0f;
        foreach (PlayerInfo player in players)
        {
            health += (player.obj.GetComponent<PlayerStats>().GetHealth());
        }
        // Sums PlayerStats health over every record and divides by numPlayers, so numPlayers has
        // to match the list length for a true mean.
        this.avgHealth = health / numPlayers;
    }

    public void UpdateHealingReceived(GameObject player, float healing)
    {
        // List.Find yields null for an unregistered object, so these Update methods expect the
        // GameObject to be in players already; they bump the infoDict entries seeded by the
        // PlayerInfo constructor.
        PlayerInfo playerInfo = players.Find(x => x.obj == player);
        playerInfo.infoDict["Healing Received"] = playerInfo.infoDict["Healing Received"] + healing;
    }

    public void UpdateTimesDashed(GameObject player)
    {
        PlayerInfo playerInfo = players.Find(x => x.obj == player);
        // Dashes are counted twice: in the PlayerInfo dash counters through UpdateDashes, and in
        // the "Times Dashed" dictionary entry that GetMostDashes reads.
        playerInfo.UpdateDashes(1);
        playerInfo.infoDict["Times Dashed"] = playerInfo.infoDict["Times Dashed"] + 1;
    }

    public void UpdateAlliesRevived(GameObject player)
    {
        PlayerInfo playerInfo = players.Find(x => x.obj == player);
        playerInfo.infoDict["Allies Revived"] = playerInfo.infoDict["Allies Revived"] + 1;
    }
    public void UpdateEnemieskilled(GameObject player)
    {
        PlayerInfo playerInfo = players.Find(x => x.obj == player);
        playerInfo.infoDict["Enemies Killed"] = playerInfo.infoDict["Enemies Killed"] + 1;
    }
    public GameObject GetMostBase(string key)
    {
        if (players.Count == 0)
        {
            return null;
        }

        // Because the maximum starts at 0, a player wins only with a strictly positive value, and
        // the strict comparison keeps the earliest player on ties; if every value is 0, the result
        // is null.
        float max = 0;
        PlayerInfo maxPlayer = null;

        foreach (PlayerInfo player in players)
        {
            if (player.infoDict[key] > max)
            {
                max = player.infoDict[key];
                maxPlayer = player;
            }
        }
        return maxPlayer?.obj;
    }
    public GameObject GetRandomLowScorePlayer()
    {
        if (players.Count == 0)
        {
            return null;
        }
        else if (players.Count == 1)
        {
            return players[0].obj;
        }

        // Only records whose GameObject still exists are copied, so the sort never touches
        // destroyed players.
        List<GameObject> players_copy = new List<GameObject>();
        foreach(PlayerInfo player in players)
        {
            if(player.obj)
            {
                players_copy.Add(player.obj);
            }
        }


        // Sorts ascending by PlayerScore.playerScore; a pair where either object lacks the
        // component compares as equal.
        players_copy.Sort(delegate(GameObject player1, GameObject player2)
            {
                PlayerScore playerScore1 = player1.GetComponent<PlayerScore>();
                PlayerScore playerScore2 = player2.GetComponent<PlayerScore>();

                if (playerScore1 && playerScore2)
                {
                    return playerScore1.playerScore.CompareTo(playerScore2.playerScore);
                }
                else
                {
                    return 0;
                }
            });


        if (players_copy.Count == 2)
        {
            return players_copy[0];
        }
        else if (players_copy.Count > 2)
        {
            // The int overload of Random.Range excludes its upper bound, so this picks index 0 or
            // 1, one of the two lowest scorers.
            int idxNum = UnityEngine.Random.Range(0, 2);

            return players_copy[idxNum];
        }
        // Reached when fewer than two live objects remain; it falls back to the first record's
        // object.
        return players[0].obj;
        
    }

    /// <summary>
    /// GetMost*** functions return the player gameObjects of the player with the most of that stat.
    /// Usage depends on different AI directors objectives. 
    /// </summary>
    /// 

    // Returns the player with the most amount of dashes
    public GameObject GetMostDashes()
    {
        return GetMostBase("Times Dashed");
    }

    // Returns the player with the most amount of enemies killed
    public GameObject GetMostKills()
    {
        return GetMostBase("Enemies Killed");
    }

    // Returns the player with the most amount of healing received
    public GameObject GetMostHealingReceived()
    {
        return GetMostBase("Healing Received");
    }

    public void AddEventText(string text)
    {
        // Add the current time to the list.

        TimeSpan subtractedTime = System.DateTime.Now - this.beginTime;
        // Fields are not zero-padded, so 1 hour 5 minutes 3 seconds becomes "1:5:3"; each stored
        // line is the text, a comma, then that time.
        string time = subtractedTime.Hours.ToString() + ":" + subtractedTime.Minutes.ToString() + ":" + subtractedTime.Seconds.ToString();
        outputEvents.Add(text + "," + time);
    }

    // Output telemetry - Based of live screen
    public void OutputTelemetry()
    {
        DateTime time = System.DateTime.Now;
        string dateToString = time.Year.ToString() + "_" + time.Month.ToString() + "_" + time.Day.ToString(); // Aka: Date
        string timeToString = time.Hour.ToString() + "_" + time.Minute.ToString() + "_" + time.Second.ToString();

        // Creates a file in Application.dataPath named from the current date and time; the second
        // argument opens it in append mode.
        StreamWriter textOutput = new StreamWriter(Application.dataPath + "/" + "RunOutput_" + dateToString + "_" + timeToString + ".csv", true);
        // Seed
        textOutput.WriteLine("Seed: " + _seed);
        textOutput.WriteLine(" , Player 1, Player 2, Player 3, Player 4");

        // Score
        string score = "Score: ";
        // Scores come from _scores in list order, while the later rows iterate players, so the
        // columns line up only when both lists follow the same player order.
        for(int i = 0; i < _scores.Count; i++)
        {
            score += ", " + _scores[i];
        }
        textOutput.WriteLine(score);


        // Damage Dealt
        string damageDealt = "Damage Dealt: ";
        foreach (PlayerInfo player in players)
        {
            damageDealt += ", " + player.dmgDealt;
        }
        textOutput.WriteLine(damageDealt);

        // Damage Received
        string damageReceived = "Damage Received: ";
        foreach(PlayerInfo player in players)
        {
            damageReceived += ", " + player.dmgReceived;
        }
        textOutput.WriteLine(damageReceived);

        // Lives lost
        string livesLost = "Lives Lost: ";
        foreach (PlayerInfo player in players)
        {
            livesLost += ", " + player.livesLost;
        }
        textOutput.WriteLine(livesLost);

        // Stats based of internal dictionary
        // key: stat name, Value: string of stats per player
        // this then gets outputted to the text file
        Dictionary<string, string> csvStringOutput = new Dictionary<string, string>();

        // Get every stat from every player.
        foreach (PlayerInfo player in players)
        {
            // Each stat name becomes one row: the first player's value starts it after the key,
            // and each later player's value is appended, giving "Enemies Killed,3,5" for two
            // players.
            foreach (var playerStats in player.infoDict)
            {
                if (!csvStringOutput.ContainsKey(playerStats.Key))
                {
                    csvStringOutput.Add(playerStats.Key, playerStats.Key + "," + playerStats.Value);
                    continue;
                }
                else
                {
                    csvStringOutput[playerStats.Key] = csvStringOutput[playerStats.Key] + "," + playerStats.Value;
                }
            }
        }
            // String usage: "Result" + "," + "values" like CSV format
            foreach (string text in csvStringOutput.Values)
            {
                textOutput.WriteLine(text);
            }

        textOutput.WriteLine(" ");

        // Events
        textOutput.WriteLine("Event, Time");
        // Logged before the event loop so that the closing entry appears in this file's event
        // section.
        AddEventText("Closed Stream");

        foreach (string output in outputEvents)
        {
            textOutput.WriteLine(output);
        }

        Debug.Log("Wrote to Telemetry");
        textOutput.Close();
    }
}
