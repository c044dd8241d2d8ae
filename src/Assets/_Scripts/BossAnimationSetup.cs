/*
 * Drives a boss phase change: SetNextPhase fires the animator trigger, then a coroutine waits
 * until animation layer 0 is in the BossPhaseAdvance state and asks BossStats for the current
 * phase to warp in the enemies for phase two or three.
 */
using System.Collections;
using System.Collections.Generic;
using NPC;
using UnityEngine;

public class BossAnimationSetup : MonoBehaviour
{
    private Animator bossAnimator;

    private BossStats bossStats;
    // Start is called before the first frame update
    void Start()
    {
        bossAnimator = GetComponent<Animator>();
        bossStats = GetComponent<BossStats>();
    }

    public void SetNextPhase()
    {
        bossAnimator.SetTrigger("BossPhaseTrigger");
        StartCoroutine(CheckAnimationCompleted());        
    }

    public IEnumerator CheckAnimationCompleted()
    {
        // The state is checked once per frame, and rotation is reset to identity on every frame it
        // has not yet been reached.
        while (!bossAnimator.GetCurrentAnimatorStateInfo(0).IsName("BossPhaseAdvance"))
        {
            transform.rotation = Quaternion.identity;
            yield return null;
        }

        // Phase animation reached, turn logic on for phase enemies
        switch (bossStats.GetPhase())
        {
            case 2: 
                bossStats.WarpSecond();
                break;
            case 3: 
                bossStats.WarpThird();
                break;
            default:
                break;
        }
    }   
}
