/*
 * Play-mode tests for enemies, the boss, encounters, spawners and the agent trace log. Each test
 * loads a scene through Play, drives it with scripted commands and waits, and asserts on component
 * state and on the text those commands return, where sound and music calls show up as lines.
 * EnemyAhead sets up a joined player with one melee enemy a set distance north, turned to face the
 * player. Private fields are reached through Play.Set or reflection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AI;
using NPC;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EnemyTests
{
    /// <summary>
    /// Found by name on each use, so it follows the player of whichever scene was loaded last.
    /// </summary>
    static GameObject Player => GameObject.Find("Player1");
    static GameObject Spawn(string prefab, Vector3 at, float turn = 0) => Object.Instantiate(Resources.Load<GameObject>(prefab), at, Quaternion.Euler(0, turn, 0));

    // A player in the start room and an enemy some steps north of it, facing it.
    static GameObject EnemyAhead(float distance = 10)
    {
        Play.Scene("Level", "join", "wait 1");
        // The enemy is placed on positive z and turned 180 degrees about y so it faces back toward
        // the player.
        return Spawn("Prefabs/Enemies/Melee", Player.transform.position + new Vector3(0, 0, distance), 180);
    }

    [Fact]
    public void AnEnemySensesAPlayerApproachesTelegraphsAndBitesThenForgetsAndWanders()
    {
        GameObject enemy = EnemyAhead();
        // Taken before any time passes, so a smaller distance later shows the enemy moved in by
        // itself.
        float start = Vector3.Distance(enemy.transform.position, Player.transform.position);
        string fight = Play.Lines("wait 4");
        Assert.Contains("Play_Enemy_Aggro on Melee(Clone)", fight);
        Assert.Contains("Wwise SetState CombatState Combat", fight);
        Assert.Contains("Play_Bite on AbilitySlot", fight);
        Assert.True(Vector3.Distance(enemy.transform.position, Player.transform.position) < start);
        Assert.True(Player.GetComponent<PlayerStats>().GetHealth() < 100);

        Transform far = Object.FindObjectsOfType<RoomData>().First(r => r.name.StartsWith("Room_") && r.transform.position.z > 200).transform;
        // Any room beyond z 200 puts the player out of the enemy's reach, and fourteen seconds
        // lets the enemy drop its target and fall back to wandering.
        Play.Lines($"place Player1 {far.position.x} 39 {far.position.z}", "wait 14");
        Assert.Equal("Wander", enemy.GetComponent<IntentBase>().GetCurrentActionName());
        Assert.DoesNotContain(enemy, EnemyInfo.GetAggroedEnemiesObjs());
    }

    // A hit stuns an enemy off its agent and pushes it for the stun's length; the next hit pushes it as far again.
    [Fact]
    public void EachHitKnocksAnEnemyBackAlikeAndItWalksAgainAfterItsStun()
    {
        GameObject enemy = EnemyAhead(12);
        var agent = enemy.GetComponent<UnityEngine.AI.NavMeshAgent>();
        // A short wait lets the new enemy start with its agent on before the first hit.
        Play.Lines("wait 0.05");
        for (int hit = 0; hit < 2; hit++)
        {
            // Read before every hit, so the second push is measured from where the first one left
            // the enemy.
            float x = enemy.transform.position.x;
            // The force is two units toward negative x with a stun of 1. At 0.5 s the agent is
            // still off and by 1.1 s it is back. Both times x must have dropped by 0.5 to 1.5, so
            // pushes must not build up.
            enemy.GetComponent<EnemyStats>().TakeDamage(1, true, Vector3.left * 2, 1, Element.none, Player);
            Play.Lines("wait 0.5");
            Assert.False(agent.enabled);
            Play.Lines("wait 0.6");
            Assert.True(agent.enabled);
            Assert.InRange(x - enemy.transform.position.x, 0.5f, 1.5f);
        }
    }

    [Fact]
    public void AnEnemyKilledByAPlayerIsCreditedShowsDeathDropsSparklesAndGoes()
    {
        GameObject enemy = EnemyAhead(12);
        Play.Lines("wait 0.05");
        var stats = enemy.GetComponent<EnemyStats>();
        stats.TakeDamage(10, true, Vector3.zero, 0, Element.none, Player);
        // Ten damage leaving two thirds fits a 30-point pool, with 20 of 30 left; the 20 fire
        // damage below brings it to zero.
        Assert.Equal(2f / 3, enemy.transform.Find("Canvas/HealthBar").GetComponent<Image>().fillAmount, 3);
        Play.Lines("wait 0.5");
        Assert.Contains(enemy, EnemyInfo.GetAggroedEnemiesObjs());
        // The slow bar trails the main one, so after half a second it only has to have started
        // falling.
        Assert.True(enemy.transform.Find("Canvas/HealthBarSlow").GetComponent<Image>().fillAmount < 1);
        stats.TakeDamage(20, true, Vector3.zero, 0, Element.fire, Player);
        Assert.True(stats.GetIsDead());
        Assert.Equal(1, PartyInfo.instance.GetPlayerInfoByObject(Player).infoDict["Enemies Killed"]);
        Assert.Equal("Death", enemy.transform.Find("Expression/Telegraph").GetComponent<Image>().sprite.name);
        Assert.NotNull(Object.FindObjectOfType<Sparkles>());
        string gone = Play.Lines("wait 1");
        // A destroyed Unity object compares as false, so this checks the enemy is gone within a
        // second.
        Assert.False(enemy);
        Assert.Contains("CombatState Nombat", gone);
        Assert.DoesNotContain("Error:", gone + Play.Lines("wait 0.5"));
    }

    [Fact]
    public void AStunningHitTakesAnEnemyOffItsAgentAndBack()
    {
        GameObject enemy = EnemyAhead(12);
        Play.Lines("wait 0.05");
        // No attacker is passed. The agent and kinematic changes are checked before any wait, so
        // the hit must apply them at once.
        enemy.GetComponent<EnemyStats>().TakeDamage(1, true, new Vector3(0, 0, 5), 0.5f, Element.none, null);
        Assert.False(enemy.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled);
        Assert.False(enemy.GetComponent<Rigidbody>().isKinematic);
        Play.Lines("wait 0.7");
        Assert.True(enemy.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled);
        Assert.True(enemy.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void AMinibossEncounterRaisesItsGatesSpawnsEnemiesInWavesAndEndsWhenTheyDie()
    {
        Play.Scene("Level", "join", "wait 1");
        // Only a miniboss room whose spawner has phases will spawn waves to count.
        var encounter = Object.FindObjectsOfType<EncounterSpawner>().First(e => e.transform.parent.name.StartsWith("MiniBoss") && e.encounterPhases.Count > 0);
        Transform room = encounter.transform.parent;
        Vector3 centre = room.position + new Vector3(0, 39, 0);
        Play.Lines($"place Player1 {centre.x} 39 {centre.z}", "wait 2.5");
        var gates = room.GetComponentsInChildren<AreaGate>();
        // Gates above y 39 count as raised; below the floor height of 38.6 they count as lowered.
        Assert.All(gates, g => Assert.True(g.transform.position.y > 39));
        // Enemies within 15 units of the centre are taken as the current wave, which is expected
        // to be two.
        List<EnemyStats> enemies = Object.FindObjectsOfType<EnemyStats>().Where(e => Vector3.Distance(e.transform.position, centre) < 15).ToList();
        Assert.Equal(2, enemies.Count);
        Assert.True(EnemyInfo.GetAggroedEnemies() >= 2);
        enemies[0].Kill();
        Play.Lines("wait 0.1");
        Assert.All(gates, g => Assert.True(g.transform.position.y > 39));
        enemies[1].Kill();
        Play.Lines("wait 1.5");
        // The second wave, behind the same gates.
        Assert.All(gates, g => Assert.True(g.transform.position.y > 39));
        enemies = Object.FindObjectsOfType<EnemyStats>().Where(e => Vector3.Distance(e.transform.position, centre) < 15).ToList();
        Assert.Equal(2, enemies.Count);
        enemies.ForEach(e => e.Kill());
        Play.Lines("wait 1.5");
        // Once the second wave dies, the encounter ends, lowering the gates and leaving Sparkles
        // near the centre.
        Assert.All(gates, g => Assert.True(g.transform.position.y < 38.6f));
        Assert.Contains(Object.FindObjectsOfType<Sparkles>(), s => Vector3.Distance(s.transform.position, centre) < 10);
    }

    [Fact]
    public void SpawnersPickByWeightAndMayStayEmpty()
    {
        Play.Scene("Level");
        var spawner = Spawn("Props/EnemySpawner", new Vector3(120, 39, -40)).GetComponent<EnemySpawner>();
        var spawned = Enumerable.Range(0, 200).Select(_ => spawner.SpawnRandomObject()).ToList();
        int empty = spawned.Count(s => s == null), melee = spawned.Count(s => s != null && s.name.StartsWith("Melee"));
        // Null draws are empty spawns; the range of 20 to 60 out of 200 is centred on 40, a fifth.
        Assert.InRange(empty, 20, 60);
        // Melee should come out about twice as often as all other enemies together, within 40. For
        // example, 40 empty, 107 melee and 53 others allows 66 to 146.
        Assert.InRange(melee, 2 * (200 - empty - melee) - 40, 2 * (200 - empty - melee) + 40);
    }

    [Fact]
    public void TheBossGoesThroughItsPhasesWarpsAndItsDefeatOpensTheBridge()
    {
        Play.Scene("Level", "join", "wait 1");
        Transform room = Object.FindObjectOfType<BossMusicTrigger>().transform.parent;
        // Walking north for a second from 18 units south of the centre crosses the boss music
        // trigger.
        string music = Play.Lines($"place Player1 {room.position.x} 39 {room.position.z - 18}", "wait 0.5", "1 Move 0 1", "wait 1", "1 Move 0 0", "wait 0.5");
        Assert.Contains("Wwise SetSwitch GameState Boss", music);
        Assert.Contains("Wwise SetState BossPhase Phase1", music);
        var boss = Object.FindObjectOfType<BossStats>();
        // Each phase's warp lands on the room's floor at that phase's point, wherever the boss has gone, even while knocked back.
        boss.TakeDamage(10, true, Vector3.back * 5, 1, Element.none, Player);
        Play.Lines("wait 0.8");
        // Output catches what the damage call prints itself, so the phase state line is not missed
        // before the next tick.
        string phases = Play.Output(() => boss.TakeDamage(50, true, Vector3.zero, 0, Element.none, Player)) + Play.Lines("wait 0.1");
        // Phase 2 warps to 7 units west of the room centre at floor height, and phase 3 to 7 units
        // east.
        Assert.True(Vector3.Distance(boss.transform.position, room.position + new Vector3(-7, 38.6f, 0)) < 0.5f);
        phases += Play.Lines("wait 1.4");
        Assert.Contains("Wwise SetState BossPhase Phase2", phases);
        Assert.Equal(2, BossStats.GetBossPhase());
        // After 10 + 50 damage, a fill of 0.6 fits a 150-point pool.
        Assert.Equal(0.6f, room.Find("BossHealthbar/Fill").GetComponent<Image>().fillAmount, 3);
        phases = Play.Output(() => boss.TakeDamage(50, true, Vector3.zero, 0, Element.none, Player)) + Play.Lines("wait 0.1");
        Assert.True(Vector3.Distance(boss.transform.position, room.position + new Vector3(7, 38.6f, 0)) < 0.5f);
        phases += Play.Lines("wait 1.4");
        Assert.Contains("Wwise SetState BossPhase Phase3", phases);
        Play.Output(() => boss.TakeDamage(50, true, Vector3.zero, 0, Element.none, Player));
        Play.Lines("wait 1.5");
        Assert.Equal(0, room.Find("BossHealthbar/Fill").GetComponent<Image>().fillAmount);
        Assert.Contains(PartyInfo.instance.outputEvents, e => e.StartsWith("Boss Defeated!"));
        Assert.True(room.Find("Bridge").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Open"));
        Assert.False(boss);
    }

    [Fact]
    public void AgentsWithTheirLogOnAndCollectedGraphsWriteTheirTraceFile()
    {
        if (File.Exists("Logs/Agents/AgentTrace.txt")) File.Delete("Logs/Agents/AgentTrace.txt");
        var prefab = Resources.Load<GameObject>("Prefabs/Enemies/Melee").GetComponent<IntentBase>();
        // Set on the loaded prefab so the clone copies it, then reset in finally so later spawns
        // in the session start with it off, even if spawning throws.
        Play.Set(prefab, "debugLogOn", true);
        try { EnemyAhead(); }
        finally { Play.Set(prefab, "debugLogOn", false); }
        Play.Lines("wait 2");
        // The agents' shared trace is a private static field, so reflection fetches it and the
        // graph writes into the same file.
        var trace = (TraceFile)typeof(Agent).GetField("traceLog", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        // Keeping the graph local leaves it unreachable once Draw returns, so the forced
        // collection and finalizer wait run any finalizer it has before quitting.
        void Draw()
        {
            var graph = new GraphViz.Graph("Plan", trace);
            var a = new GraphViz.Node("Wander");
            var b = new GraphViz.Node("MeleeAttack");
            graph.PostNode(a);
            graph.PostNode(b);
            graph.PostEdge(new GraphViz.Edge("plans", a, b));
        }
        Draw();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        Assert.Contains("MeleeAttack:", GameObject.Find("Melee(Clone)").GetComponentInChildren<TMPro.TMP_Text>().text);
        // The file is read only after quit, since short lines wait in the buffer, as the next test
        // shows.
        Play.Lines("quit");
        string log = File.ReadAllText("Logs/Agents/AgentTrace.txt");
        Assert.Contains("Agent #", log);
        Assert.Contains("digraph G {", log);
    }

    [Fact]
    public void TraceFilesKeepLinesUntilTheirBufferFills()
    {
        var trace = TraceFile.CreateTraceFile("Tests", "Buffer.txt");
        string path = "Logs/Tests/Buffer.txt";
        long before = new FileInfo(path).Length;
        trace.Log("short line");
        Assert.Equal(before, new FileInfo(path).Length);
        // Ten thousand characters overflow the buffer, pushing both lines to disk.
        trace.Log(new string('x', 10000));
        Assert.True(new FileInfo(path).Length > before + 10000);
    }
}
