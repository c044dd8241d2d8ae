using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests
{
    static GameObject Player(int n) => GameObject.Find("Player" + n);
    static PlayerStats Stats(int n) => Player(n).GetComponent<PlayerStats>();
    static string Text(string path) => GameObject.Find(path).GetComponent<TMPro.TMP_Text>().text;
    static string Kill(int n) => Play.Output(() => Stats(n).TakeDamage(500, true, Vector3.zero, 0, Element.none, null));

    // Players standing long enough in the start room for their ground to be stored.
    static void Party(int players) => Play.Scene("Level", Enumerable.Repeat("join", players).Concat(new[] { "wait 0.5", "place Player2 110 39 -40", "wait 2" }).ToArray());

    [Fact]
    public void ADownedPlayerCostsALifeAndAnAllyRevivesIt()
    {
        Party(2);
        Vector3 stored = Player(2).GetComponent<PlayerController>().StoredPos;
        Kill(2);
        Play.Lines("wait 1.5");
        Assert.True(Stats(2).WaitingForRespawn);
        Assert.Equal("Lives: 2/3", Text("UIManager/HUD/LivesText"));
        Assert.True(Play.Active("Player2/InfoMarker/DownIcon"));
        Assert.Contains("Play_Player_Respawn", Play.Lines("place Player1 111.5 39 -40", "wait 0.3", "1 UseInteract", "wait 0.3"));
        Assert.Equal(100, Stats(2).GetHealth());
        Assert.False(Stats(2).WaitingForRespawn);
        Assert.True(Vector3.Distance(stored, Player(2).transform.position) < 1);
        Assert.Equal(1, PartyInfo.instance.GetPlayerInfoByNumber(1).infoDict["Allies Revived"]);
        Assert.Equal(0, Stats(2).TakeDamage(10, false, Vector3.zero, 0, Element.none, null));
    }

    [Fact]
    public void ALonePlayerRespawnsAtOnce()
    {
        Play.Scene("Level", "join", "wait 2");
        Kill(1);
        Assert.Contains("Play_Player_Respawn", Play.Lines("wait 1.5"));
        Assert.Equal(100, Stats(1).GetHealth());
        Assert.Equal("Lives: 2/3", Text("UIManager/HUD/LivesText"));
    }

    [Fact]
    public void WhenTheLivesRunOutTheLoseScreenWritesTheRunAndResetReloads()
    {
        Party(2);
        Object.FindObjectOfType<PlayerUIManager>().livesCurrent = 1;
        Kill(2);
        string lost = Play.Lines("wait 1.5");
        Assert.True(Play.Active("UIManager/LoseScreen"));
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("Wwise SetSwitch GameState GameOver", lost);
        string file = Directory.GetFiles(Application.dataPath, "RunOutput_*.csv").OrderBy(File.GetLastWriteTime).Last();
        string run = File.ReadAllText(file);
        Assert.Contains("Seed: " + PartyInfo.instance._seed, run);
        Assert.Contains("Lives Lost: , 0, 1", run);
        Assert.Contains("Player 2 joined", run);
        Assert.Contains("Loading scene Level", Play.Lines("1 Submit", "wait 0.5"));
    }

    [Fact]
    public void APlayerOutOfViewIsBubbledFloatsBackAndPops()
    {
        Play.Scene("Level", "join", "join", "wait 2");
        Transform far = Object.FindObjectsOfType<RoomData>().Where(r => r.name.StartsWith("Room_")).OrderByDescending(r => r.transform.position.z).First().transform;
        Play.Lines($"place Player2 {far.position.x} 39 {far.position.z}", "wait 0.5");
        PlayerStats bubbled = new[] { Stats(1), Stats(2) }.Single(s => s.bubbled);
        float before = Vector3.Distance(Player(1).transform.position, Player(2).transform.position);
        Play.Lines("wait 2");
        Assert.True(Vector3.Distance(Player(1).transform.position, Player(2).transform.position) < before);
        Assert.Equal(41.5f, bubbled.transform.position.y, 1);
        Assert.Contains("Play_Bubble_Pop", Play.Output(bubbled.Respawn));
        Assert.False(bubbled.bubbled);
    }

    [Fact]
    public void LeavingTheStartIslandNamesTheNextAndSetsItsMusic()
    {
        Play.Scene("Level", "join", "wait 1");
        Transform island = GameObject.Find("StartRoom(Clone)/IslandNameMusicTrigger").transform;
        string crossing = Play.Lines($"place Player1 {island.position.x} 39 {island.position.z - 3}", "1 Move 0 1", "wait 1.5", "1 Move 0 0", "wait 0.5");
        Assert.Contains(PartyInfo.instance.outputEvents, e => e.StartsWith("Tutorial Finished."));
        Assert.Equal("Fungal\nFrolic", Text("UIDescriptor"));
        Assert.InRange(GameObject.Find("UIDescriptor").GetComponent<TMPro.TMP_Text>().alpha, 0.1f, 1);
    }

    [Fact]
    public void CrossingABridgeGivesItsBonusAndShiftsTheLight()
    {
        Play.Scene("Level", "join", "wait 1");
        Transform bonus = Object.FindObjectsOfType<BridgeBonusBillboard>().OrderBy(b => b.transform.position.z).First().transform;
        Color light = Object.FindObjectOfType<Light>().color;
        Play.Lines($"place Player1 {bonus.position.x} 39 {bonus.position.z - 2}", "1 Move 0 1", "wait 1.5", "1 Move 0 0", "wait 1");
        Assert.Equal(250, Player(1).GetComponent<PlayerScore>().playerScore);
        Assert.Equal("250", bonus.Find("Canvas/Score").GetComponent<TMPro.TMP_Text>().text);
        Assert.Contains(bonus.Find("Canvas/Reason").GetComponent<TMPro.TMP_Text>().text, new[] { "Dashed the most!", "Recovered the most!", "Defeated the most!", "The Most Silly!", "Smelled the flowers!", "The Whimsiest WiZard!" });
        Assert.NotEqual(light, Object.FindObjectOfType<Light>().color);
    }

    [Fact]
    public void TheBonusGoesToTheLowScorerWhoKilledMost()
    {
        Play.Scene("Level", "join", "join", "wait 1");
        Player(1).GetComponent<PlayerScore>().updateScore(100);
        PartyInfo.instance.UpdateEnemieskilled(Player(2));
        var bonus = Object.FindObjectsOfType<BridgeBonusBillboard>().First();
        bonus.OnTriggerEnter(Player(1).GetComponent<Collider>());
        Assert.Equal(250, Player(2).GetComponent<PlayerScore>().playerScore);
        Assert.Equal("Defeated the most!", bonus.bonusReasonText.text);
    }

    [Fact]
    public void SpawnersWaitForThePartysProgress()
    {
        Play.Scene("Level", "join", "wait 1", "1 Move 0 1", "wait 0.2", "1 Move 0 0", "wait 0.5");
        float reached = PartyInfo.instance.GetZDistanceProgress();
        Assert.False(PartyInfo.instance.WithinPlayerZProgress(reached + 48));
        Assert.True(PartyInfo.instance.WithinPlayerZProgress(reached + 47));
        Assert.DoesNotContain(Object.FindObjectsOfType<NPC.EnemyStats>(), e => e.transform.position.z > reached + 48);
    }

    [Fact]
    public void TheSpawnNudgeMovesAPlayerStandingOnIt()
    {
        Play.Scene("Level", "join", "wait 1");
        Transform nudge = GameObject.Find("StartRoom(Clone)/SpawnNudge").transform;
        Play.Lines($"place Player1 {nudge.position.x} 39 {nudge.position.z}", "wait 0.2");
        Assert.InRange(Player(1).transform.position.x - nudge.position.x, 2.5f, 3.5f);
    }

    [Fact]
    public void ReachingTheEndShowsTheWinScreenTalliesTheScoresAndWritesTheRun()
    {
        Play.Scene("Level", "join", "join", "wait 1");
        Player(1).GetComponent<PlayerScore>().updateScore(300);
        Player(2).GetComponent<PlayerScore>().updateScore(100);
        Transform end = GameObject.Find("BossRoom(Clone)/EndLevel").transform;
        // Past the boss room's floor there is only water until the boss's defeat opens the bridge.
        Play.Lines($"place Player1 {end.position.x} 39 {end.position.z - 10}", $"place Player2 {end.position.x + 2} 39 {end.position.z - 10}", "1 Move 0 1", "2 Move 0 1", "wait 1.5", "1 Move 0 0", "2 Move 0 0");
        Assert.False(Play.Active("UIManager/WinScreen"));
        GameObject.Find("BossRoom(Clone)/Encounter").GetComponent<EncounterSpawner>().AdvanceEncounterPhase();
        Assert.True(Play.Active("BossRoom(Clone)/Bridge/Walkway"));
        // The second player is about to walk in too when the first one wins.
        string won = Play.Lines($"place Player2 {end.position.x + 2} 39 {end.position.z - 2.2f}", "2 Move 0 1", $"place Player1 {end.position.x} 39 {end.position.z}", "wait 0.1");
        Assert.Equal(0, Time.timeScale);
        Assert.True(Play.Active("UIManager/WinScreen"));
        Assert.Contains("Wwise SetSwitch GameState Win", won);
        Assert.Contains("Application.dataPath", won);
        string tally = Play.Lines("wait 2.5");
        Assert.Contains("Play_Score_Tick", tally);
        Assert.Contains("Play_Score_Tally_End", tally);
        var pillars = Object.FindObjectOfType<WinManager>().pillars;
        Assert.Equal(3.89f, pillars[0].transform.Find("ColorBlock").localScale.y, 2);
        Assert.Equal(3.89f / 3, pillars[1].transform.Find("ColorBlock").localScale.y, 2);
        Assert.Equal("300", pillars[0].GetComponentInChildren<TMPro.TMP_Text>().text);
        Assert.Contains("Loading scene Loading", Play.Lines("1 Submit", "wait 0.5"));
    }

    [Fact]
    public void CheatKeysToggleCheatsAndTeleportThePartyWithBubblesPopped()
    {
        Play.Scene("Level", "join", "join", "wait 1");
        Play.Lines("key Alpha9 down", "wait 0.1", "key Alpha9 up");
        Assert.NotEqual(900, Player(1).transform.position.z);
        Play.Lines("key Alpha0 down", "key P down", "key P up", "key Alpha0 up", "key Alpha9 down", "wait 0.2", "key Alpha9 up");
        Vector3 boss = Object.FindObjectsOfType<RoomData>().Single(r => r.isBossRoom).transform.position;
        Assert.Equal(new Vector3(boss.x, 38.6f, boss.z - 15), Player(1).transform.position - new Vector3(0, Player(1).transform.position.y - 38.6f, 0));
        Assert.Equal(boss.z - 5, Player(2).transform.position.z, 1);
        Assert.DoesNotContain("Play_Water_Splash", Play.Lines("wait 1"));
        Assert.True(Play.Active("UIManager/PauseMenu/Cheats") || !Play.Active("UIManager/PauseMenu"));

        Transform first = Object.FindObjectsOfType<IslandAttributor>().OrderBy(i => i.transform.position.z).ElementAt(1).transform;
        Play.Lines("key L down", "wait 0.2", "key L up");
        Assert.Equal(first.position.z, Player(1).transform.position.z, 1);
        Assert.False(Stats(1).bubbled);
    }
}
