/*
 * Drives an Animator found on this object or a parent through parameter names set in the
 * inspector, and posts a Wwise footstep event. Each Play method sets one trigger or bool, but only
 * when its name was changed from the "blank" default, so one component can serve models whose
 * controllers lack some of these parameters.
 */
using UnityEngine;
using AK.Wwise;

public class AnimationBase : MonoBehaviour
{
    private Animator anim;

    [SerializeField]
    private string deathTrigger = "blank";
    [SerializeField]
    private string damagedTrigger = "blank";
    [SerializeField]
    private string walkingBool = "blank";
    [SerializeField]
    private string idleTrigger = "blank";
    [SerializeField]
    private string attackTrigger = "blank";
    [SerializeField]
    private string resetTrigger = "blank";
    [SerializeField]
    private string bossPhaseTrigger = "blank";

    // Wwise event for footsteps
    public AK.Wwise.Event _Ak_Event_Footstep_Play;

    // Start is called before the first frame update
    void Start()
    {
        // GetComponentInParent also checks this object itself; the Play methods use anim, so
        // calling them before Start runs would hit a null reference.
        anim = GetComponentInParent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PlayDamagedAnimation()
    {
        if(damagedTrigger != "blank")
        {
            anim.SetTrigger(damagedTrigger);
        }
    }

    public void PlayBossPhaseAnimation()
    {
        if (bossPhaseTrigger != "blank")
        {
            anim.SetTrigger(bossPhaseTrigger);
        }
    }

    public void PlayDeathAnimation()
    {
        if(deathTrigger != "blank")
        {
            anim.SetTrigger(deathTrigger);
        }
    }

    public void PlayWalkingAnimation(bool isWalking)
    {
        if(walkingBool != "blank")
        {
            anim.SetBool(walkingBool, isWalking);
        }
    }

    public void PlayIdleAnimation()
    {
        if (idleTrigger != "blank")
        {
            anim.SetTrigger(idleTrigger);
        }
    }

    public void PlayAttackAnimation()
    {
        if (attackTrigger != "blank")
        {
            anim.SetTrigger(attackTrigger);
        }
    }

    public void PlayResetAnimation()
    {
        if (resetTrigger != "blank")
        {
            anim.SetTrigger(resetTrigger);
        }
    }

    public void PlayFootstep()
    {
        _Ak_Event_Footstep_Play.Post(this.gameObject);
    }
}
