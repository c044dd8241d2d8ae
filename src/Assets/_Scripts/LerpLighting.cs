/*
 * The first time the player leaves this trigger, the Directional Light's color blends from its
 * color at Start to targetColor over transitionDuration seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LerpLighting : MonoBehaviour
{
    [SerializeField] private Light worldLight;
    private Color startColor;
    [SerializeField] private Color targetColor;
    [SerializeField] private float transitionDuration;

    bool triggerHit;

    // Start is called before the first frame update
    void Start()
    {
        // This lookup by name replaces any light assigned in the inspector.
        worldLight = GameObject.Find("Directional Light").GetComponent<Light>();
        startColor = worldLight.color;
    }

    private void OnTriggerExit(Collider other)
    {
        if(!triggerHit && other.tag == "Player")
        {
            triggerHit = true;
            StartCoroutine(ColorOverTime());
        }
    }

    private IEnumerator ColorOverTime()
    {
        float timePassed = 0f;

        // Color.Lerp clamps its factor, so once timePassed reaches transitionDuration the color
        // equals targetColor exactly and the loop ends; at 1 second of 4 the blend is a quarter
        // done.
        while(worldLight.color != targetColor)
        { 
            timePassed += Time.deltaTime;
            float value = timePassed / transitionDuration;
            worldLight.color = Color.Lerp(startColor, targetColor, value);
            yield return null;
        }
    }

}
