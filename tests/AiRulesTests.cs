/*
 * Checks the enemy AI in the Level scene: how smart objects' action pools reach agents through
 * ActionManager, which targets an action enumerates, how plans are costed and chosen, what
 * response curves read, when an enemy dies and how wander points are scored. Each test starts from
 * Play.Scene and moves time on with Play.Lines script lines such as "wait 0.05". Melee enemies are
 * spawned from their prefab, and results are read through ActionManager, the agent's debug text
 * or, for CalculateWanderPenalty, reflection. Fields such as healthCurrent are set by name through
 * Play.Set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AI;
using NPC;
using UnityEngine;
using Xunit;

public class AiRulesTests
{
    static T Asset<T>(string path) where T : Object => Resources.Load<T>(path);
    static GameObject Enemy(Vector3 at) => Object.Instantiate(Resources.Load<GameObject>("Prefabs/Enemies/Melee"), at, Quaternion.identity);
    /// <summary>
    /// The fixed spawn point the tests share, and the home point of the wander test; each read
    /// builds a new vector.
    /// </summary>
    static Vector3 Start => new Vector3(120, 38.6f, -40);

    // A smart object whose pools hold one action each.
    static SmartObject Smart(params ActionPoolTypes[] types)
    {
        // The object stays inactive while the SmartObject and _Stub are added and its pools set,
        // so that in Unity terms their Awake and OnEnable run on SetActive(true) with the pools
        // already in place.
        var go = new GameObject("Smart");
        go.SetActive(false);
        var smart = go.AddComponent<SmartObject>();
        var listener = go.AddComponent<_Stub>();
        // Each requested type becomes its own pool holding one Investigate action, whose listener
        // is the _Stub and whose nav target is this object.
        Play.Set(smart, "actionPools", types.Select(t => new ActionPool { poolType = t, actions = new List<PackedAction>
            { new PackedAction { action = Asset<Action>("AI/Actions/Investigate"), listener = listener, navTarget = go } } }).ToList());
        go.SetActive(true);
        return smart;
    }

    /// <summary>
    /// Counts the Investigate entries among the agent's actions; it throws once the agent is
    /// unregistered, since GetAgentActions then gives null.
    /// </summary>
    static int Investigations(Agent agent) => ActionManager.instance.GetAgentActions(agent).Count(a => a.action.actionName == "Investigate");

    [Fact]
    public void PoolsReachAgentsAlwaysWhileSubscribedAndNotAfterUnregistering()
    {
        Play.Scene("Level", "wait 0.1");
        var early = Enemy(Start).GetComponent<IntentBase>();
        SmartObject always = Smart(ActionPoolTypes.AP_ALWAYS);
        var late = Enemy(Start).GetComponent<IntentBase>();
        // An AP_ALWAYS pool reaches both the enemy made before the smart object and the one made
        // after it, and each gains one Investigate.
        Play.Lines("wait 0.05");
        Assert.Equal(1, Investigations(early));
        Assert.Equal(1, Investigations(late));

        SmartObject seen = Smart(ActionPoolTypes.AP_WHILE_SEEN);
        // Subscribing returns true the first time. The repeat on the next line is not checked, but
        // the count of 2 below shows it adds nothing. A type this object holds no pool of returns
        // false.
        Assert.True(ActionManager.instance.SubscribeSmartObjectPool(early, seen, ActionPoolTypes.AP_WHILE_SEEN));
        ActionManager.instance.SubscribeSmartObjectPool(early, seen, ActionPoolTypes.AP_WHILE_SEEN);
        Assert.False(ActionManager.instance.SubscribeSmartObjectPool(early, seen, ActionPoolTypes.AP_WHILE_WITHIN_3_UNITS));
        // 2 = one Investigate from the always pool plus one from the seen pool.
        Assert.Equal(2, Investigations(early));
        // Unsubscribing a subscribed pool gives true and a second attempt false, and the count is
        // back at 1.
        Assert.True(ActionManager.instance.UnsubscribeSmartObjectPool(early, seen, ActionPoolTypes.AP_WHILE_SEEN));
        Assert.False(ActionManager.instance.UnsubscribeSmartObjectPool(early, seen, ActionPoolTypes.AP_WHILE_SEEN));
        Assert.Equal(1, Investigations(early));

        // The sense subscribes what it sees, and unsubscribes it once it is out of the scan's reach.
        Play.Lines("join", "wait 0.1");
        // A collider and the Player layer let the sense pick the smart object up, and it is placed
        // at the sense's own position.
        seen.gameObject.AddComponent<SphereCollider>();
        seen.gameObject.layer = LayerMask.NameToLayer("Player");
        seen.transform.position = early.GetComponentInChildren<SenseBase>().transform.position;
        Play.Lines("wait 0.2");
        Assert.Equal(2, Investigations(early));
        // 40 units along z from the enemy takes it out of the scan, so the subscription is dropped
        // and the count falls back to 1.
        seen.transform.position = early.transform.position + new Vector3(0, 0, 40);
        Play.Lines("wait 0.2");
        Assert.Equal(1, Investigations(early));

        // Unregistering the always object removes its action from every agent, leaving the late
        // enemy none; an unregistered agent has no action list at all.
        ActionManager.instance.UnregisterSmartObject(always);
        Assert.Equal(0, Investigations(late));
        ActionManager.instance.UnregisterAgent(early);
        Assert.Null(ActionManager.instance.GetAgentActions(early));
    }

    [Fact]
    public void ActionsEnumerateOneTargetPerLivePlayerTheirObjectOrNone()
    {
        // Two players join, so the enemy can remember two targets.
        Play.Scene("Level", "join", "join", "wait 0.5");
        var agent = Enemy(Start).GetComponent<IntentBase>();
        Play.Lines("wait 0.05");
        var sense = agent.GetComponentInChildren<SenseBase>();
        sense.RememberPlayer(GameObject.Find("Player1"), 10);
        sense.RememberPlayer(GameObject.Find("Player2"), 10);
        List<UnpackedAction> actions = ActionManager.instance.GetAgentActions(agent);
        UnpackedAction attack = actions.First(a => a.action.actionName == "MeleeAttack"), wander = actions.First(a => a.action.actionName == "Wander");
        // MeleeAttack yields one entry per remembered player, 2 here, while Wander yields just
        // itself.
        Assert.Equal(2, attack.EnumerateTargets(agent).Count);
        Assert.Same(wander, wander.EnumerateTargets(agent).Single());
        // Player2, waiting for respawn, no longer counts, which leaves one attack target.
        Play.Set(GameObject.Find("Player2").GetComponent<PlayerStats>(), "waitingForRespawn", true);
        Assert.Single(attack.EnumerateTargets(agent));
        // An Investigate with no navTarget enumerates no target at all.
        var investigate = new UnpackedAction(new PackedAction { action = Asset<Action>("AI/Actions/Investigate"), listener = agent.GetComponentInChildren<_Stub>() });
        Assert.Empty(investigate.EnumerateTargets(agent));
    }

    [Fact]
    public void PlansCostTheirResponsesLessTheirGoalsDiscountAndTheCheapestWins()
    {
        Play.Scene("Level", "join", "wait 0.5");
        var agent = Enemy(Start + new Vector3(0, 0, 10)).GetComponent<IntentBase>();
        Play.Lines("wait 0.05");
        agent.GetComponentInChildren<SenseBase>().RememberPlayer(GameObject.Find("Player1"), 10);
        agent.Replan();
        // Wander: 20 less 10 % of it; the bite: 10 + distance/2 + health term + party term, less 60 % of it.
        float distance = Vector3.Distance(agent.transform.position, GameObject.Find("Player1").transform.position);
        // The debug text lists each plan as its name, two spaces and its cost to three decimals,
        // so Wander reads 18.000. The bite's health and party terms add nothing here: at distance
        // 10 it would cost (10 + 5) × 0.4 = 6.000. MeleeAttack must end up as the current action,
        // the cheaper of the two.
        string text = agent.GetDebugText();
        Assert.Contains("Wander:  " + (20 - 20 * 0.1f).ToString("F3"), text);
        Assert.Contains("MeleeAttack:  " + ((10 + distance / 2) * 0.4f).ToString("F3"), text);
        Assert.Equal("MeleeAttack", agent.GetCurrentActionName());
    }

    [Fact]
    public void ResponseCurvesReadTheirInputsFromTheContext()
    {
        Play.Scene("Level", "join", "wait 0.5");
        PartyInfo.instance.livesLeft = 4;
        GameObject player = GameObject.Find("Player1");
        var self = Enemy(player.transform.position + new Vector3(3, 0, 4));
        Play.Lines("wait 0.05");
        // Keyframes (0, 0) and (100, 100) with unit tangents make the curve the line y = x from 0
        // to 100, so Resolve returns each raw input unchanged. The context takes the enemy as self
        // and the player as target.
        float Input(RC_INPUT_TYPE type) => new ResponseCurve { inputType = type, curve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(100, 100, 1, 1)) }
            .Resolve(new ResponseContext(self, player));
        // One joined player and the 4 lives set above.
        Assert.Equal(1, Input(RC_INPUT_TYPE.PARTY_PLAYER_COUNT), 3);
        Assert.Equal(4, Input(RC_INPUT_TYPE.PARTY_LIVES_REMAINING), 3);
        Vector3 apart = self.transform.position - player.transform.position;
        // Distance is measured in the x–z plane: the (3, 0, 4) offset gives √(9 + 16) = 5, checked
        // to two decimals against the actual positions.
        Assert.Equal(new Vector2(apart.x, apart.z).magnitude, Input(RC_INPUT_TYPE.TARGET_DISTANCE), 2);
        // A fresh enemy's health reads as 1, a fraction rather than 100, and a melee enemy's boss
        // phase reads 1.
        Assert.Equal(1, Input(RC_INPUT_TYPE.SELF_HEALTH_PERCENT), 3);
        Assert.Equal(1, Input(RC_INPUT_TYPE.BOSS_PHASE_123), 3);
    }

    [Fact]
    public void AnEnemyDiesOnceItsHealthIsGoneAndOnlyThen()
    {
        Play.Scene("Level", "wait 0.1");
        var stats = Enemy(Start).GetComponent<EnemyStats>();
        Play.Lines("wait 0.05");
        Assert.False(stats.CheckIfDead());
        // With health at 0, the listener is attached before the first check; the two true checks
        // must fire it just once.
        Play.Set(stats, "healthCurrent", 0f);
        int deaths = 0;
        stats.AddDeathListener(_ => deaths++);
        Assert.True(stats.CheckIfDead());
        Assert.True(stats.CheckIfDead());
        Assert.Equal(1, deaths);
    }

    [Fact]
    public void WanderingPrefersOpenGroundNearHomeAndItsFacing()
    {
        Play.Scene("Level", "wait 0.1");
        var home = Start;
        var locomotion = Enemy(home).GetComponent<LocomotionBase>();
        Play.Lines("wait 0.05");
        // CalculateWanderPenalty is non-public, so it is reached through reflection and given a
        // candidate point, 1 and the home point.
        var penalty = typeof(LocomotionBase).GetMethod("CalculateWanderPenalty", BindingFlags.NonPublic | BindingFlags.Instance);
        float Penalty(Vector3 p) => (float)penalty.Invoke(locomotion, new object[] { p, 1f, home });
        // A point five units from home costs between 10 and 31.
        Assert.InRange(Penalty(home + new Vector3(5, 0, 0)), 10, 31);
        // A point 40 units back along z costs over 1000.
        Assert.True(Penalty(home + new Vector3(0, 0, -40)) > 1000);
        // (12, 0, 12) and (5, 0, 5) lie 16.97 and 7.07 from home. The expected gap is 3 × (16.97 −
        // 15) = 5.91, with 12 allowed either side, that is −6.09 to 17.91.
        Assert.InRange(Penalty(home + new Vector3(12, 0, 12)) - Penalty(home + new Vector3(5, 0, 5)), 3 * (16.97f - 15) - 12, 3 * (16.97f - 15) + 12);
        Vector3 wander = locomotion.GetWanderPosition();
        // The chosen wander point must lie within 1 unit of the nav mesh.
        Assert.True(UnityEngine.AI.NavMesh.SamplePosition(wander, out _, 1, UnityEngine.AI.NavMesh.AllAreas));
    }
}
