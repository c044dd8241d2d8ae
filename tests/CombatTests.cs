/*
 * Plays combat through player 1's inputs in the Level scene and checks what follows: firing and
 * cooldowns, specials running out, aim markers, bullet kinds, hurt and heal rules, chest and
 * capsule pickups, status effects, sparkles and scores, the cheat menu and consumables. Play.Lines
 * takes script lines such as "1 UseAbility_Basic" to press, the same with "up" to release, "wait"
 * seconds, "place" and "key". It returns text that the tests search for event names such as
 * "Play_LightningBolt on AbilitySlot1". Objects are looked up by name, path or tag on each access,
 * and Assert.False on a Unity object checks that it was destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CombatTests
{
    static GameObject Player => GameObject.Find("Player1");
    /// <summary>
    /// Slot 1 answers UseAbility_Basic, slot 2 UseAbility_Special1 and slot 3 UseAbility_Special2,
    /// as the tests use them.
    /// </summary>
    static AbilitySlot Slot(int n) => Player.transform.Find("AbilitySlot" + n).GetComponent<AbilitySlot>();
    /// <summary>
    /// Searched afresh each time, so a count or index reflects the bullets alive at that moment.
    /// </summary>
    static GameObject[] Bullets => GameObject.FindGameObjectsWithTag("Bullet");
    static Ability Load(string path) => Resources.Load<Ability>(path);

    // A player in the start room facing north, ready to fire.
    static void Ready() => Play.Scene("Level", "join", "wait 1.5");

    static GameObject Spawn(string prefab, Vector3 at) => Object.Instantiate(Resources.Load<GameObject>(prefab), at, Quaternion.identity);

    [Fact]
    public void HoldingAimsAndReleasingFiresThenTheSlotCoolsDownOnTheHudAndTheBoltHurtsAnEnemyThatSpitsBack()
    {
        Ready();
        // A capsule and a sparkle in the bolt's way let it pass.
        Spawn("Prefabs/AbilityCapsule", Player.transform.position + new Vector3(0, 0, 3)).GetComponent<AbilitySlot>()._heldAbility = Load("SpecialAbilities/FrostFan");
        Spawn("SparkleBase", Player.transform.position + new Vector3(0, 0, 6));
        // Holding the basic button for 0.3 s shows the aim line, and releasing fires.
        Play.Lines("1 UseAbility_Basic", "wait 0.3");
        Assert.True(Play.Active("Player1/AimMarker/Line"));
        string fired = Play.Lines("1 UseAbility_Basic up", "wait 0.1");
        Assert.Contains("Play_LightningBolt on AbilitySlot1", fired);
        // One bolt, at larger z than the player, and slot 1 is cooling down.
        Assert.Single(Bullets);
        Assert.True(Bullets[0].transform.position.z > Player.transform.position.z);
        Assert.False(Slot(1).IsReady());
        // A ranged enemy 9 units ahead stands in the bolt's path.
        var enemy = Spawn("Prefabs/Enemies/Ranged", Player.transform.position + new Vector3(0, 0, 9)).GetComponent<NPC.EnemyStats>();
        Image icon = GameObject.Find("UIManager/HUD/PlayerPanel1/HUD/Ability1").GetComponent<Image>();
        // The HUD icon's fill grows as the cooldown passes, and 1.2 s after the release (0.1 + 0.3
        // + 0.3 + 0.5) the slot is ready again.
        string hit = Play.Lines("wait 0.3");
        float early = icon.fillAmount;
        hit += Play.Lines("wait 0.3");
        Assert.True(icon.fillAmount > early);
        hit += Play.Lines("wait 0.5");
        Assert.True(Slot(1).IsReady());
        // The hit shows as Play_Enemy_Damage on the enemy and leaves it under 20 health. Within 5
        // more seconds the enemy spits back, and the player drops below 100.
        Assert.Contains("Play_Enemy_Damage on Ranged(Clone)", hit);
        Assert.True(enemy.GetHealth() < 20);
        Assert.Contains("Play_Spit_Bullet", hit + Play.Lines("wait 5"));
        Assert.True(Player.GetComponent<PlayerStats>().GetHealth() < 100);
    }

    [Fact]
    public void ASpecialFailsOnceItsUsesRunOut()
    {
        Ready();
        // Three uses spend all the special's durability; each is a 0.1 s hold, a release and 1.5 s
        // to cool down. The HUD count is then empty, and a fourth try plays Play_Ability_Failed.
        for (int i = 0; i < 3; i++) Play.Lines("1 UseAbility_Special1", "wait 0.1", "1 UseAbility_Special1 up", "wait 1.5");
        Assert.Equal(0, Slot(2).Durability);
        Assert.Equal("", GameObject.Find("UIManager/HUD/PlayerPanel1/HUD/Ability2Durability").GetComponent<TMPro.TMP_Text>().text);
        Assert.Contains("Play_Ability_Failed on AbilitySlot2", Play.Lines("1 UseAbility_Special1", "wait 0.1", "1 UseAbility_Special1 up", "wait 0.1"));
    }

    /// <summary>
    /// Gives the ability, the aim line's point count (−1 where no line shows; it is then unchecked)
    /// and whether the line shows.
    /// </summary>
    [Theory]
    [InlineData("SpecialAbilities/FrostFan", 17, true)]
    [InlineData("SpecialAbilities/Boulder", 4, true)]
    [InlineData("SpecialAbilities/ClusterBomb", -1, false)]
    [InlineData("SpecialAbilities/ChainLightning", -1, false)]
    public void EachAimMarkerDrawsItsShape(string ability, int points, bool line)
    {
        Ready();
        Slot(2)._heldAbility = Load(ability);
        Play.Lines("1 UseAbility_Special1", "wait 0.2");
        Assert.Equal(line, Play.Active("Player1/AimMarker/Line"));
        if (line) Assert.Equal(points, Player.GetComponentInChildren<LineRenderer>(true).positionCount);
        // Only ClusterBomb shows the hit marker; ChainLightning shows neither line nor hit marker.
        Assert.Equal(ability.EndsWith("ClusterBomb"), Play.Active("Player1/AimMarker/HitMarker"));
    }

    [Fact]
    public void EachBulletKindDoesWhatItsScriptSays()
    {
        Ready();
        var fan = Load("SpecialAbilities/FrostFan");
        Slot(2)._heldAbility = fan;
        Play.Lines("1 UseAbility_Special1", "wait 0.1", "1 UseAbility_Special1 up", "wait 0.25");
        // FrostFan's shards 0.25 s after release: at least 3, fanning over at least 3 distinct x
        // directions.
        var shards = Bullets.Where(b => b.name.StartsWith("FrostShard")).ToList();
        Assert.True(shards.Count >= 3);
        Assert.True(shards.Select(s => s.GetComponent<BulletScript>()._direction.x).Distinct().Count() >= 3);

        Slot(2)._heldAbility = Load("SpecialAbilities/Boulder");
        // 1.5 s lets the slot cool down before the next use, and the boulder then grows over 0.5
        // s.
        Play.Lines("wait 1.5", "1 UseAbility_Special1", "wait 0.1", "1 UseAbility_Special1 up", "wait 0.1");
        GameObject boulder = Bullets.First(b => b.name.StartsWith("Boulder"));
        float size = boulder.transform.localScale.x;
        Play.Lines("wait 0.5");
        Assert.True(boulder.transform.localScale.x > size);

        Slot(2)._heldAbility = Load("SpecialAbilities/ClusterBomb");
        Play.Lines("wait 1.5", "1 UseAbility_Special1", "wait 0.1", "1 UseAbility_Special1 up", "wait 0.1");
        // Right after the cluster bomb fires no shard exists, since the fan's are gone by now.
        // After 0.9 s it plays its despawn event and exactly one FrostShard bullet exists.
        Assert.DoesNotContain(Bullets, b => b.name.StartsWith("FrostShard"));
        Assert.Contains("Play_ClusterBomb_Despawn", Play.Lines("wait 0.9"));
        Assert.Single(Bullets, b => b.name.StartsWith("FrostShard"));

        // Five at once spread over five directions, each pair further out than the last.
        Ready();
        Slot(2)._heldAbility = fan;
        // The spawner belongs to the prefab loaded from Resources, so setting it to 5 would
        // outlive this shot; the finally block puts back 3 whether or not the shot succeeds.
        var spawner = Resources.Load<GameObject>("Bullets/FrostFanSpawner").GetComponent<MultishotScript>();
        spawner.numberToSpawnAtOnce = 5;
        try { Play.Lines("1 UseAbility_Special1", "wait 0.1", "1 UseAbility_Special1 up", "wait 0.15"); }
        finally { spawner.numberToSpawnAtOnce = 3; }
        // Rounding x to three decimals keeps float noise from splitting one direction in two; five
        // shards at once must give five distinct directions.
        Assert.Equal(5, Bullets.Where(b => b.name.StartsWith("FrostShard")).Select(b => System.Math.Round(b.GetComponent<BulletScript>()._direction.x, 3)).Distinct().Count());
    }

    [Fact]
    public void BulletsHurtAndHealByTagSkipTheirIgnoresAndStopAtTheirMaxHits()
    {
        Ready();
        Vector3 at = Player.transform.position + new Vector3(0, 0, 6);
        var crate = Spawn("Props/Crate", at).GetComponent<EntityStats>();
        var other = Spawn("Props/Crate", at + Vector3.right * 20).GetComponent<EntityStats>();
        Play.Lines("wait 0.1");
        // Spawns a Boulder bullet with zero direction and sets it up with the given hurt and heal
        // tag lists and hit limit, owned by the player. By the results below, a hurt shot costs a
        // crate 5 health and a heal shot gives 3 back.
        BulletScript Shot(Vector3 where, List<string> hurt, List<string> heal, int maxHits)
        {
            var b = Spawn("Bullets/Boulder", where).GetComponent<BulletScript>();
            b.Setup(Vector3.zero, 5, 0, 0, 5, 3, 0, hurt, heal, null, Load("SpecialAbilities/Boulder"), null, maxHits, 0.1f, 0, Player);
            b.parentAbility = Load("SpecialAbilities/Boulder");
            return b;
        }
        // Placed one unit above the first crate, a shot that hurts Destructible takes it from 20
        // to 15.
        Shot(at + Vector3.up, new List<string> { "Destructible" }, new List<string>(), 1);
        Play.Lines("wait 0.3");
        Assert.Equal(15, crate.GetHealth());
        // The second crate is in this shot's hurtIgnores, so a shot that hurts Destructible leaves
        // it at 20.
        var ignoring = Shot(at + Vector3.right * 20 + Vector3.up, new List<string> { "Destructible" }, new List<string>(), 0);
        ignoring.hurtIgnores.Add(other.gameObject);
        Play.Lines("wait 0.3");
        Assert.Equal(20, other.GetHealth());
        // Listing Destructible under heal instead brings the first crate from 15 to 18.
        Shot(at + Vector3.up, new List<string>(), new List<string> { "Destructible" }, 0);
        Play.Lines("wait 0.3");
        Assert.Equal(18, crate.GetHealth());
        // With a limit of 2, the shot counts two collisions within a second and is then destroyed.
        var many = Shot(at + Vector3.up, new List<string> { "Destructible" }, new List<string>(), 2);
        Play.Lines("wait 1");
        Assert.Equal(2, many.collisionsSoFar);
        Assert.False(many);
    }

    [Fact]
    public void TheChestOpensOnceIntoTwoCapsulesAndACapsuleSwapsWithTheSlot()
    {
        Ready();
        // Player1 is placed at the chest. One interact opens it with Play_Chest_Open and leaves
        // two Ability-tagged capsules, and a second interact does not open it again.
        string opened = Play.Lines("place Player1 125 39 -37", "wait 0.3", "1 UseInteract", "wait 0.3");
        Assert.Contains("Play_Chest_Open", opened);
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Ability").Length);
        Assert.DoesNotContain("Play_Chest_Open", Play.Lines("1 UseInteract", "wait 0.3"));

        GameObject capsule = GameObject.FindGameObjectsWithTag("Ability")[0];
        var held = capsule.GetComponent<AbilitySlot>();
        // The first capsule becomes a special holding Boulder with 2 uses, and the player is
        // placed 1 unit short of it in z.
        held._heldAbility = Load("SpecialAbilities/Boulder");
        held.slotType = AbilityType.A_Special;
        held.Durability = 2;
        Play.Lines($"place Player1 {capsule.transform.position.x} 39 {capsule.transform.position.z - 1}", "wait 0.3");
        // Using Special1 there swaps them: the slot takes Boulder with its 2 uses, and the capsule
        // takes the slot's FrostFan with 3, the special's uses before any are spent.
        Play.Lines("1 UseAbility_Special1", "wait 0.1", "1 UseAbility_Special1 up", "wait 0.1");
        Assert.Equal("Boulder", Slot(2)._heldAbility.name);
        Assert.Equal(2, Slot(2).Durability);
        Assert.Equal("FrostFan", held._heldAbility.name);
        Assert.Equal(3, held.Durability);

        // The chest's first spawner draws from its weighted list.
        var weighted = GameObject.Find("StartRoom(Clone)/Chest/Spawner1").GetComponent<AbilityCapsuleSpawner>();
        // Sixty draws, each spawning a capsule. Every pick must be one of the three listed
        // abilities, and Boulder must come up more often than ClusterBomb, which rests on the
        // spawner's weights and on chance.
        var drawn = Enumerable.Range(0, 60).Select(_ => weighted.SpawnRandomObject().GetComponent<AbilitySlot>()._heldAbility.name).ToList();
        Assert.All(drawn, n => Assert.Contains(n, new[] { "Boulder", "FrostFan", "ClusterBomb" }));
        Assert.True(drawn.Count(n => n == "Boulder") > drawn.Count(n => n == "ClusterBomb"));
    }

    [Fact]
    public void AUsedUpSpecialLeavesNoEmptyCapsuleBehind()
    {
        Ready();
        // Three uses spend the special. Picking up the Boulder capsule 1 unit ahead then fills the
        // slot without dropping an empty capsule, so no Ability-tagged object is left.
        for (int i = 0; i < 3; i++) Play.Lines("1 UseAbility_Special1", "wait 0.1", "1 UseAbility_Special1 up", "wait 1.5");
        GameObject capsule = Spawn("Prefabs/AbilityCapsule", Player.transform.position + Vector3.forward);
        capsule.GetComponent<AbilitySlot>()._heldAbility = Load("SpecialAbilities/Boulder");
        capsule.GetComponent<AbilitySlot>().slotType = AbilityType.A_Special;
        Play.Lines("wait 0.1", "1 UseAbility_Special1", "wait 0.1", "1 UseAbility_Special1 up", "wait 0.1");
        Assert.Equal("Boulder", Slot(2)._heldAbility.name);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Ability"));
    }

    [Fact]
    public void BurnTicksAndFrostSlowsUntilTheyEnd()
    {
        Ready();
        var stats = Player.GetComponent<PlayerStats>();
        // Burn adds a StatusParticles child. After 1.1 s health is 100 − 3 × 2 = 94, shown as 0.94
        // on both the HUD bar and the bar over the player. After 3.6 s in all it is 100 − 6 × 2 =
        // 88, and the particles are gone.
        stats.ApplyEffect(Resources.Load<StatusEffect>("StatusEffects/Burn"), null);
        Assert.NotNull(Player.transform.Find("StatusParticles(Clone)"));
        Play.Lines("wait 1.1");
        Assert.Equal(100 - 3 * 2, stats.GetHealth());
        Assert.Equal(0.94f, GameObject.Find("UIManager/HUD/PlayerPanel1/HUD/HealthBar").GetComponent<Image>().fillAmount, 3);
        Assert.Equal(0.94f, Player.transform.Find("HealthBar/HealthBarFill").GetComponent<Image>().fillAmount, 3);
        Play.Lines("wait 2.5");
        Assert.Equal(100 - 6 * 2, stats.GetHealth());
        Assert.Null(Player.transform.Find("StatusParticles(Clone)"));

        // Frost halves move speed from 40 to 20, and speed is back at 40 3.5 s after the effect is
        // applied.
        stats.ApplyEffect(Resources.Load<StatusEffect>("StatusEffects/Frost"), null);
        Play.Lines("wait 0.5");
        Assert.Equal(20, stats.GetMoveSpeed());
        Play.Lines("wait 3");
        Assert.Equal(40, stats.GetMoveSpeed());
    }

    [Fact]
    public void ABrokenCrateDropsSparklesThatScoreOnce()
    {
        Ready();
        Play.Lines("1 Look 0 1", "wait 0.1", "1 Look 0 0");
        // Two basic shots 1 s apart break the crate 8 units ahead with Play_Crate_Break and
        // destroy it.
        GameObject crate = Spawn("Props/Crate", Player.transform.position + new Vector3(0, 0, 8));
        Assert.Contains("Play_Crate_Break", Play.Lines("1 UseAbility_Basic", "wait 0.1", "1 UseAbility_Basic up", "wait 1",
            "1 UseAbility_Basic", "wait 0.1", "1 UseAbility_Basic up", "wait 1"));
        Assert.False(crate);
        // Walking forward for 0.7 s collects the dropped sparkle once: one Play_Score_ event and a
        // score popup, and none in the next second. Its amount lands in the player's score, the
        // HUD text and PartyInfo's score list.
        var sparkle = Object.FindObjectOfType<Sparkles>();
        int amount = sparkle.SparkleAmount;
        string picked = Play.Lines("1 Move 0 1", "wait 0.7", "1 Move 0 0", "wait 0.3");
        Assert.Contains("Play_Score_", picked);
        Assert.NotNull(GameObject.Find("ScorePopup(Clone)"));
        Assert.DoesNotContain("Play_Score_", Play.Lines("wait 1"));
        Assert.Equal(amount, Player.GetComponent<PlayerScore>().playerScore);
        Assert.Equal(amount.ToString(), GameObject.Find("UIManager/HUD/PlayerPanel1/HUD/ScoreText").GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal(new List<int> { amount }, PartyInfo.instance._scores);
    }

    [Fact]
    public void SparkleAmountsAreWholeTensWithinTheirRange()
    {
        Play.Scene("Level");
        // Each of 30 sparkles must get an amount of 10, 20 or 30.
        var amounts = Enumerable.Range(0, 30).Select(_ => Spawn("SparkleBase", Vector3.zero)).ToList();
        Play.Lines("wait 0.05");
        Assert.All(amounts, s => Assert.Contains(s.GetComponentInChildren<Sparkles>().SparkleAmount, new[] { 10, 20, 30 }));
    }

    [Fact]
    public void TheLeaderWearsTheCrownAndScoresSoundBySize()
    {
        Play.Scene("Level", "join", "join", "wait 1");
        var manager = Object.FindObjectOfType<PlayerUIManager>();
        // Play.Output gives the text printed while the action runs.
        string sounds = Play.Output(() =>
        {
            GameObject.Find("Player2").GetComponent<PlayerScore>().updateScore(10);
            GameObject.Find("Player1").GetComponent<PlayerScore>().updateScore(30);
            GameObject.Find("Player1").GetComponent<PlayerScore>().updateScore(50);
        });
        Play.Lines("wait 0.1");
        // Scores of 10, 30 and 50 play Small, Medium and Large. "Play_Score_Medium on …" split on
        // '_' gives "Medium on …" at index 2, and its first word is the size.
        Assert.Equal(new[] { "Small", "Medium", "Large" }, sounds.Split('\n').Where(l => l.Contains("Play_Score_")).Select(l => l.Split('_')[2].Split(' ')[0]));
        // The group total is 10 + 30 + 50 = 90. Player1, on 80 against 10, wears the crown, and
        // Player2 does not.
        Assert.Equal(90, manager.groupScore);
        Assert.True(GameObject.Find("UIManager/HUD/PlayerPanel1/HUD/Crown").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Shown"));
        Assert.False(GameObject.Find("UIManager/HUD/PlayerPanel2/HUD/Crown").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Shown"));
    }

    [Fact]
    public void TheCheatMenuSpawnsTheChosenAbilitysCapsuleAtThePlayer()
    {
        Ready();
        // Alpha0 and P are held together for 0.1 s; then pause, two steps down and submit open the
        // cheat menu. One more step down and submit spawn a LightningBolt capsule within 0.1 of
        // the player.
        Play.Lines("key Alpha0 down", "key P down", "wait 0.1", "key P up", "key Alpha0 up");
        Play.Lines("1 Pause", "wait 0.1", "1 Navigate 0 -1", "1 Navigate 0 -1", "1 Submit", "wait 0.1");
        Assert.True(Play.Active("UIManager/CheatMenu"));
        Play.Lines("1 Navigate 0 -1", "1 Submit", "wait 0.1");
        var capsule = GameObject.FindGameObjectsWithTag("Ability")[0];
        Assert.Equal("LightningBolt", capsule.GetComponent<AbilitySlot>()._heldAbility.name);
        Assert.True(Vector3.Distance(capsule.transform.position, Player.transform.position) < 0.1f);
    }

    [Fact]
    public void ShieldsStopEnemyBulletsChainsLinkTargetsAndWavesHeal()
    {
        Ready();
        // A bare object tagged Enemy serves as the shooter that owns the bolt below.
        var enemy = new GameObject("Shooter") { tag = "Enemy" };
        Slot(3)._heldAbility = Load("ConsumableAbilities/Shield");
        Play.Lines("1 UseAbility_Special2", "wait 0.1", "1 UseAbility_Special2 up", "wait 0.1");
        // A bolt 1.5 units ahead moves back at the player and hurts the Player tag. It hits the
        // shield: Play_Shield_Hit plays and the bolt is destroyed.
        var shot = Spawn("Bullets/LightningBolt", Player.transform.position + new Vector3(0, 1, 1.5f)).GetComponent<BulletScript>();
        shot.Setup(Vector3.back, 5, 0, 0, 5, 0, 0, new List<string> { "Player" }, new List<string>(), null, Load("BasicAbilities/LightningBolt"), null, 1, 0.1f, 0, enemy);
        shot.parentAbility = Load("BasicAbilities/LightningBolt");
        Assert.Contains("Play_Shield_Hit", Play.Lines("wait 0.3"));
        Assert.False(shot);

        Vector3 at = Player.transform.position;
        // With crates 8 ahead and 6 to the right of that, ChainLightning makes two links, one from
        // the player and one onward from a crate.
        Spawn("Props/Crate", at + new Vector3(0, 0, 8));
        Spawn("Props/Crate", at + new Vector3(6, 0, 8));
        Slot(2)._heldAbility = Load("SpecialAbilities/ChainLightning");
        Play.Lines("wait 0.1", "1 UseAbility_Special1", "wait 0.1", "1 UseAbility_Special1 up", "wait 0.1");
        var links = Object.FindObjectsOfType<BulletChainScript>();
        Assert.Equal(2, links.Length);
        Assert.Contains(links, l => l.startPos == Player.transform);
        Assert.Contains(links, l => l.startPos != Player.transform && l.startPos.name == "Crate(Clone)");

        var stats = Player.GetComponent<PlayerStats>();
        // 50 damage leaves 50 health, and the healing wave brings it to 70.
        stats.TakeDamage(50, true, Vector3.zero, 0, Element.none, null);
        Slot(3)._heldAbility = Load("ConsumableAbilities/HealingWave");
        Play.Lines("wait 1.5", "1 UseAbility_Special2", "wait 0.1", "1 UseAbility_Special2 up", "wait 0.2");
        Assert.Equal(70, stats.GetHealth());
    }
}
