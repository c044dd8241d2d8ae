/*
 * TriggerBridge fires the animator's BossDefeated trigger and adds the golden yarn object to the
 * player manager's camera target group. It then blends the directional light to a target colour
 * and intensity. Start must have run first, and TriggerBridge snapshots the light's starting
 * values for the blend.
 */
using System.Collections;
using UnityEngine;
public class BossBridgeAnimation : MonoBehaviour
{
    private Animator animator;
    private Light worldLight;
    private Color startColor;
    private float startIntensity;
    [SerializeField] private float targetIntensity = 0.35f;
    [SerializeField] private Color targetColor;
    [SerializeField] private float transitionDuration;
    [SerializeField] private GameObject goldenYarnObject;

    void Start()
    {
        animator = GetComponent<Animator>();
        worldLight = GameObject.Find("Directional Light").GetComponent<Light>();
    }
    public void TriggerBridge()
    {
        animator.SetTrigger("BossDefeated");
        startColor = worldLight.color;
        startIntensity = worldLight.intensity;
        AddCameraTargetGroup();
        StartCoroutine(ColorOverTime());
    }
    private IEnumerator ColorOverTime()
    {
        float timePassed = 0f;

        while (worldLight.color != targetColor)
        {
            timePassed += Time.deltaTime;
            // Clamping to 1 lands the colour on targetColor and ends the loop; a zero duration
            // divides to infinity, clamps to 1 and finishes on the first frame.
            float lerpValue = Mathf.Min(timePassed / transitionDuration, 1f);
            worldLight.color = Color.Lerp(startColor, targetColor, lerpValue);
            worldLight.intensity = startIntensity + ((targetIntensity - startIntensity) * lerpValue);
            yield return null;
        }
    }
    private void AddCameraTargetGroup()
    {
        GameObject playerHandler = GameObject.Find("PlayerManager");
        if (playerHandler != null)
        {
            playerHandler.GetComponent<PlayerHandler>().AddTargetGroup(goldenYarnObject);
        }
    }
}
