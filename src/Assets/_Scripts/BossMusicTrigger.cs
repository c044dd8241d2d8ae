/*
 * The first time the player leaves this trigger, the music is set to non-combat, the boss game
 * state and boss phase one; triggerHit ignores every later exit.
 */
using UnityEngine;

public class BossMusicTrigger : MonoBehaviour
{
    bool triggerHit;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void OnTriggerExit(Collider other)
    {
        if(!triggerHit && other.tag == "Player")
        {
            triggerHit = true;
            MusicController.Instance.SetCombatState(MusicController.CombatStates.Nombat);
            MusicController.Instance.SetGameState(MusicController.GameStates.Boss);
            MusicController.Instance?.SetBossPhase(MusicController.BossPhases.Phase1);
        }
    }

}
