/*
 * Computes a weighted score for AI decisions. A ResponseSet starts from baseOutput and adds the
 * output of each ResponseCurve. Each curve reads one raw game value chosen by its inputType and
 * maps it through an AnimationCurve. The raw values come from the PartyInfo singleton, components
 * on the self or target object, the boss phase, or random numbers, and the objects arrive in a
 * ResponseContext. Inputs that read components fall back to a fixed value when the object or
 * component is missing.
 */
using System.Collections.Generic;
using UnityEngine;

/* 
 * Use the Resolve functions to get back a result!
 * Add context about the environment with the ResponseContext struct
 */

[System.Serializable]
public class ResponseSet
{
    // functions returns the values of the original response curve
    //   with each responce curve added to the result
    public float baseOutput = 0;
    /// <summary>
    /// Summed in list order; a null or empty list leaves just baseOutput.
    /// </summary>
    public List<ResponseCurve> responses;
    /// <summary>
    /// Example: baseOutput 1 with curves returning 0.5 and -2 gives -0.5. Every curve is evaluated
    /// again on each call, so random inputs can change the total between calls.
    /// </summary>
    public float ResolveAsFloat(ResponseContext context)
    {
        // nothing in list?
        if (responses == null || responses.Count == 0)
            return baseOutput;

        float result = baseOutput;
        foreach(ResponseCurve r in responses)
        {
            result += r.Resolve(context);
        }

        return result;
    }

    // same as asFloat above, but forces result to be a int value not less than 0
    // returns floor of restuls if asFloat returns result less than 0, returns 0
    public int ResolveAsNonNegativeInt(ResponseContext context)
    {
        float result = ResolveAsFloat(context);
        // Negative totals clamp to 0, and the cast then drops the fraction, so -0.5 gives 0 and
        // 2.7 gives 2.
        if (result < 0)
            return 0;

        return (int)result;
    }
}

// data struct to feed the ResponseSet functions above
public struct ResponseContext
{
    public GameObject selfObject;       // the parent object of this NPC (e.g. AI, intent module, cooldowns, stats, etc)
    public GameObject targetObject;     // the object targeted by this action/whatever we're basing this response off, which might just be self obj
    public AbilitySlot abilitySlot;     // (optional) not used by the response curves
    public AI.UnpackedAction unpackedAction;    // (optional) the unpacked action context, if we need the relevant context locals
    /// <summary>
    /// All four fields default to null, so callers fill only what the chosen inputs read:
    /// selfObject for self health, closest player and cooldown; targetObject for the target-based
    /// inputs; and unpackedAction for the cooldown input.
    /// </summary>
    public ResponseContext(GameObject self = null, GameObject target = null, AbilitySlot ability = null, AI.UnpackedAction unpacked = null)
    {
        selfObject = self;
        targetObject = target;
        abilitySlot = ability;
        unpackedAction = unpacked;
    }
}




/// <summary>
/// Pairs one input selector with a curve that turns that raw value into a weight; both are set in
/// the inspector.
/// </summary>
[System.Serializable]
public class ResponseCurve
{
    public RC_INPUT_TYPE inputType;
    public AnimationCurve curve;

    /// <summary>
    /// Get the weight value from ResponseCurve curve,
    /// evaluated at the raw input selected by inputType.
    /// </summary>
    public float Resolve(ResponseContext context)
    {
        // The curve's x axis is in the raw input's own units (distance, percent, count, phase), so
        // its keys should cover that input's range. Outside the keys, the curve's wrap mode
        // decides the value.
        return curve.Evaluate(_GetRawInput(context));
    }

    private float _GetRawInput(ResponseContext context)
    {
        switch (inputType)
        {
            // Party counts come straight from the singleton and ignore the context.
            case RC_INPUT_TYPE.PARTY_PLAYER_COUNT:              return PartyInfo.instance.numPlayers;
            case RC_INPUT_TYPE.PARTY_LIVES_REMAINING:           return PartyInfo.instance.livesLeft;
            case RC_INPUT_TYPE.CLOSEST_PLAYER_DIST:             return _Input_GetClosestPlayer(context.selfObject);
            case RC_INPUT_TYPE.SELF_HEALTH_PERCENT:             return _Input_GetHealthPercent(context.selfObject);
            case RC_INPUT_TYPE.TARGET_HEALTH_PERCENT:           return _Input_GetHealthPercent(context.targetObject);
            case RC_INPUT_TYPE.ACTION_COOLDOWN_NORMALIZED:      return _Input_GetActionCooldownNormalized(context.selfObject, context.unpackedAction);
            case RC_INPUT_TYPE.TARGET_DISTANCE:                 return _Input_GetTargetDistance(context.selfObject, context.targetObject);
            case RC_INPUT_TYPE.TARGET_RECENT_DMG_DEALT_NORMALIZED:      return _Input_GetTargetRecentDmgDealtNormalized(context.targetObject);
            case RC_INPUT_TYPE.TARGET_RECENT_DMG_RECEIVED_NORMALIZED:   return _Input_GetTargetRecentDmgReceivedNormalized(context.targetObject);
            case RC_INPUT_TYPE.TARGET_RECENT_DASHES_NORMALIZED:         return _Input_GetTargetRecentDashesNormalized(context.targetObject);
            case RC_INPUT_TYPE.BOSS_PHASE_123:                  return _Input_GetBossPhase();
            case RC_INPUT_TYPE.TARGET_CLOSEST_OTHER_PLAYER:     return _Input_GetTargetClosestOtherPlayer(context.targetObject);
            case RC_INPUT_TYPE.RANDOM_BELL_CURVE:               return _Input_RandomBellCurve();

            // Input types not listed here read as 0.
            default:        return 0;
        }
    }

    private float _Input_RandomBellCurve()
    {
        float a = Random.Range(0.0f, 1.0f);
        float b = Random.Range(0.0f, 1.0f);
        float c = Random.Range(0.0f, 1.0f);
        // Averaging three uniform values in 0..1 keeps the result in 0..1 but piles it toward 0.5.
        // For example, 0.2, 0.9 and 0.4 give 0.5.
        return (a + b + c) / (3.0f);
    }

    /// <summary>
    /// Full 3D distance from the target to the nearest other party member, skipping the target
    /// itself and empty player slots.
    /// </summary>
    private float _Input_GetTargetClosestOtherPlayer(GameObject targetObject)
    {
        if (targetObject != null)
        {
            float closestDist = float.MaxValue;

            foreach (var p in PartyInfo.instance.players)
            {
                GameObject otherPlayer = p.obj;

                if (otherPlayer == null || otherPlayer == targetObject)
                    continue;

                float dist = Vector3.Distance(otherPlayer.transform.position, targetObject.transform.position);
                if (dist < closestDist)
                    closestDist = dist;
            }

            // Stays float.MaxValue when no other player exists, such as in a solo party.
            return closestDist;
        }
        else
        {
            return float.MaxValue;
        }
    }





    private float _Input_GetTargetDistance(GameObject self, GameObject target)
    {
        if (self != null && target != null)
        {
            Vector3 selfPos = self.transform.position;
            Vector3 targetPos = target.transform.position;
            // Zeroing y measures only horizontal distance: self at (0,5,0) and target at (3,0,4)
            // give 5.
            selfPos.y = 0;
            targetPos.y = 0;
            return Vector3.Distance(selfPos, targetPos);
        }
        else
        {
            // Either object missing counts as distance 0.
            return 0;
        }
    }

    private float _Input_GetBossPhase()
    {
        return NPC.BossStats.GetBossPhase();
    }



    /// <summary>
    /// Divides the target's recent damage dealt by the party's highest. If two players dealt 20 and
    /// 50, a target who dealt 20 gets 0.4 and the top player gets 1.
    /// </summary>
    private float _Input_GetTargetRecentDmgDealtNormalized(GameObject targetObject)
    {
        int playerNum = PartyInfo.instance.numPlayers;

        float maxDmgRecentDealt = 0;

        // Player numbers are 1-based, hence 1..numPlayers inclusive.
        for (int i = 1; i <= playerNum; ++i)
        {
            var pInfo = PartyInfo.instance.GetPlayerInfoByNumber(i);
            if (pInfo.dmgDealtRecent > maxDmgRecentDealt)
                maxDmgRecentDealt = pInfo.dmgDealtRecent;
        }

        // With no recent damage anywhere, returns 0 before the division could divide by zero.
        if (maxDmgRecentDealt == 0)
            return 0;

        float targetRecentDmgDealt = PartyInfo.instance.GetPlayerInfoByObject(targetObject).dmgDealtRecent;

        return targetRecentDmgDealt / maxDmgRecentDealt;
    }

    /// <summary>
    /// Same max-then-divide pattern as above, for recent damage received.
    /// </summary>
    private float _Input_GetTargetRecentDmgReceivedNormalized(GameObject targetObject)
    {
        int playerNum = PartyInfo.instance.numPlayers;

        float maxDmgRecentReceived = 0;

        for (int i = 1; i <= playerNum; ++i)
        {
            var pInfo = PartyInfo.instance.GetPlayerInfoByNumber(i);
            if (pInfo.dmgReceivedRecent > maxDmgRecentReceived)
                maxDmgRecentReceived = pInfo.dmgReceivedRecent;
        }

        if (maxDmgRecentReceived == 0)
            return 0;

        float targetRecentDmgReceived = PartyInfo.instance.GetPlayerInfoByObject(targetObject).dmgReceivedRecent;

        return targetRecentDmgReceived / maxDmgRecentReceived;
    }

    /// <summary>
    /// Same max-then-divide pattern, for recent dash counts.
    /// </summary>
    private float _Input_GetTargetRecentDashesNormalized(GameObject targetObject)
    {
        int playerNum = PartyInfo.instance.numPlayers;

        float maxDashesRecent = 0;

        for (int i = 1; i <= playerNum; ++i)
        {
            var pInfo = PartyInfo.instance.GetPlayerInfoByNumber(i);
            if (pInfo.timesDashedRecent > maxDashesRecent)
                maxDashesRecent = pInfo.timesDashedRecent;
        }

        if (maxDashesRecent == 0)
            return 0;

        float targetRecentDashes = PartyInfo.instance.GetPlayerInfoByObject(targetObject).timesDashedRecent;

        return targetRecentDashes / maxDashesRecent;
    }

    /// <summary>
    /// Without self, an unpacked action, or an IntentBase on self, the input falls back to 1.0.
    /// </summary>
    private float _Input_GetActionCooldownNormalized(GameObject self, AI.UnpackedAction unpacked)
    {
        if (self != null && unpacked != null)
        {
            NPC.IntentBase intent = self.GetComponent<NPC.IntentBase>();
            if (intent != null)
            {
                // The cooldown is looked up by the action's name in the intent module.
                return intent.GetActionCooldownLeftPercent(unpacked.action.actionName);
            }
        }

        return 1.0f;
    }

    /// <summary>
    /// A null object or one without EntityStats reads as 0 health percent.
    /// </summary>
    private float _Input_GetHealthPercent(GameObject obj)
    {
        if (obj == null)
            return 0.0f;

        EntityStats entityStats = obj.GetComponent<EntityStats>();

        if (entityStats == null)
            return 0.0f;

        return entityStats.GetHealthPercent();
    }

    private float _Input_GetClosestPlayer(GameObject obj)
    {
        if (obj == null)
            return 0.0f;

        // The sense module may sit on a child object, hence the children search; no sense module
        // gives 0.
        NPC.SenseBase senseModule = obj.GetComponentInChildren<NPC.SenseBase>();
        if (senseModule == null)
            return 0f;

        return senseModule.GetClosestPlayerDistance();
    }

}
