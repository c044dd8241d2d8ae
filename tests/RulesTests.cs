using System.Collections.Generic;
using NPC;
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void PartyLooksUpPlayersByNumberAndObjectAndResets()
    {
        Play.Scene("SplashScreen");
        PartyInfo party = PartyInfo.instance;
        party.Reset();
        var one = new GameObject("Player1");
        var two = new GameObject("Player2");
        party.players.Add(new PlayerInfo(1, one));
        party.players.Add(new PlayerInfo(2, two));
        party.numPlayers = 2;
        party.livesLeft = 3;

        Assert.Same(two, party.GetPlayerInfoByNumber(2).obj);
        Assert.Null(party.GetPlayerInfoByNumber(0));
        Assert.Null(party.GetPlayerInfoByNumber(3));
        Assert.Equal(1, party.GetPlayerInfoByObject(one).playerNum);
        Assert.Null(party.GetPlayerInfoByObject(new GameObject("Stranger")));

        party.UpdateTimesDashed(two);
        Assert.Equal(1, party.GetPlayerInfoByNumber(2).infoDict["Times Dashed"]);

        party.Reset();
        Assert.Empty(party.players);
        Assert.Equal(9, party.livesLeft);
        Assert.Null(party.GetPlayerInfoByNumber(1));
    }

    static EntityStats Entity(params (Element element, float multiplier)[] multipliers)
    {
        var stats = new GameObject("Target").AddComponent<EntityStats>();
        Play.Set(stats, "healthMax", 10f);
        foreach (var (element, multiplier) in multipliers)
            stats.multipliers.Add(new EntityStats.ElementMultipliers { element = element, multiplier = multiplier });
        Play.Lines("wait 0.05");
        return stats;
    }

    [Fact]
    public void DamageFollowsElementMultipliersAndInvulnerability()
    {
        Play.Scene("SplashScreen");
        EntityStats stats = Entity((Element.fire, 2), (Element.ice, 0));

        Assert.Equal(4, stats.TakeDamage(2, false, Vector3.zero, 0, Element.fire, null));
        Assert.Equal(0, stats.TakeDamage(2, false, Vector3.zero, 0, Element.none, null));
        Assert.Equal(2, stats.TakeDamage(2, true, Vector3.zero, 0, Element.none, null));
        Play.Lines("wait 1.1");
        Assert.Equal(0, stats.TakeDamage(5, false, Vector3.zero, 0, Element.ice, null));
        Assert.Equal(4, stats.GetHealth());
    }

    [Fact]
    public void HealingStopsAtFullHealthAndWaitsForItsCooldown()
    {
        Play.Scene("SplashScreen");
        EntityStats stats = Entity();
        stats.TakeDamage(6, false, Vector3.zero, 0, Element.none, null);

        Assert.True(stats.Heal(2, false));
        Assert.False(stats.Heal(2, false));
        Assert.True(stats.Heal(20, true));
        Assert.Equal(10, stats.GetHealth());
        Assert.False(stats.Heal(1, true));
    }

    [Fact]
    public void ResponseSetsAddTheirCurvesToTheBaseAndClampAtZero()
    {
        PartyInfo.instance.Reset();
        PartyInfo.instance.numPlayers = 3;
        var set = new ResponseSet { baseOutput = 1.5f };
        var context = new ResponseContext();
        Assert.Equal(1.5f, set.ResolveAsFloat(context));

        set.responses = new List<ResponseCurve>
        {
            new ResponseCurve { inputType = RC_INPUT_TYPE.PARTY_PLAYER_COUNT, curve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(4, 4, 1, 1)) },
            new ResponseCurve { inputType = RC_INPUT_TYPE.BOSS_PHASE_123, curve = new AnimationCurve(new Keyframe(1, -10), new Keyframe(3, 0)) },
        };
        Assert.Equal(3 + 1.5f - 10, set.ResolveAsFloat(context), 3);
        Assert.Equal(0, set.ResolveAsNonNegativeInt(context));
        set.baseOutput = 9.2f;
        Assert.Equal(2, set.ResolveAsNonNegativeInt(context));
    }

    [Fact]
    public void TheBossAdvancesItsPhaseAsItsHealthFallsPastEachThreshold()
    {
        Play.Scene("SplashScreen");
        PartyInfo.instance.Reset();
        var boss = new GameObject("Boss", typeof(Animator), typeof(UnityEngine.AI.NavMeshAgent), typeof(BossAnimationSetup));
        var stats = boss.AddComponent<BossStats>();
        Play.Set(stats, "healthMax", 30f);
        Play.Set(stats, "healthCurrent", 30f);
        foreach (string point in new[] { "secondPhasePoint", "thirdPhasePoint" }) Play.Set(stats, point, new GameObject(point).transform);
        Assert.DoesNotContain("Error:", Play.Lines("wait 0.05"));
        Assert.Equal(1, BossStats.GetBossPhase());

        stats.TakeDamage(9, true, Vector3.zero, 0, Element.none, null);
        Assert.Equal(1, stats.GetPhase());
        stats.TakeDamage(2, true, Vector3.zero, 0, Element.none, null);
        Assert.Equal(2, BossStats.GetBossPhase());
        stats.TakeDamage(1, true, Vector3.zero, 0, Element.none, null);
        Assert.Equal(2, stats.GetPhase());
        stats.TakeDamage(9, true, Vector3.zero, 0, Element.none, null);
        Assert.Equal(3, stats.GetPhase());
        stats.TakeDamage(5, true, Vector3.zero, 0, Element.none, null);
        Assert.Equal(3, stats.GetPhase());

        Object.Destroy(boss);
        Play.Lines("wait 0.05");
        Assert.Equal(1, BossStats.GetBossPhase());
    }
}
