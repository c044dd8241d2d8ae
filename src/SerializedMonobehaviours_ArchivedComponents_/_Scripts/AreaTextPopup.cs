/*
 * Fades a UI group in while at least one Player-tagged object is inside this trigger, and out when
 * the last one leaves. Start hides every text and image under connectedTextObject unless startOn
 * is set. Entries and exits keep a list of distinct players, and each trigger-driven fade stops
 * any running fade before it starts. Both fades read the current alpha of the first text child, so
 * that child must exist.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AreaTextPopup : MonoBehaviour
{
    [SerializeField] private float textFadeTimer = 1.0f;
    private List<GameObject> playersInArea;
    [SerializeField] private GameObject connectedTextObject;
    [SerializeField] private bool startOn = false;   
    void Start()
    {
        playersInArea = new List<GameObject>();

        if (!startOn)
        {
            
            float alpha = 0.0f;
            foreach (TextMeshProUGUI textObject in connectedTextObject.GetComponentsInChildren<TextMeshProUGUI>())
            {
                textObject.alpha = alpha;
            }
            foreach (Image imageObject in connectedTextObject.GetComponentsInChildren<Image>())
            {
                Color c = imageObject.color;
                c.a = alpha;
                imageObject.color = c;
                
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Player") return;
        if (!playersInArea.Contains(other.gameObject))
        {
            playersInArea.Add(other.gameObject);
        }

        // Only the first arrival starts a fade-in; later players just join the list.
        if (playersInArea.Count == 1)
        {
            StopAllCoroutines();
            StartCoroutine(FadeTextIn());
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag != "Player") return;
        if (playersInArea.Contains(other.gameObject))
        {
            playersInArea.Remove(other.gameObject);
        }

        if (playersInArea.Count == 0)
        {
            StopAllCoroutines();

            StartCoroutine(FadeTextOut());
        }
    }

    /// <summary>
    /// Unlike the trigger path, this starts a fade-in without stopping a fade-out that may be
    /// running.
    /// </summary>
    public void FadeIn()
    {
        StartCoroutine(FadeTextIn());
    }
    private IEnumerator FadeTextIn()
    {
        float timer = textFadeTimer;
        // Starts partway when the group is already visible: with a 1 s fade and alpha 0.4 the
        // timer is 0.6, and alpha climbs from 0.4.
        timer -= connectedTextObject.GetComponentInChildren<TextMeshProUGUI>().alpha * textFadeTimer;
        while (timer > 0.0f)
        {
            timer -= Time.deltaTime;
            // The last frame can overshoot; a timer of -0.01 on a 1 s fade gives alpha 1.01.
            float alpha = 1 + -1 * (timer/textFadeTimer);
            foreach (TextMeshProUGUI textObject in connectedTextObject.GetComponentsInChildren<TextMeshProUGUI>())
            {
                textObject.alpha = alpha;
            }
            foreach (Image imageObject in connectedTextObject.GetComponentsInChildren<Image>())
            {
                Color c = imageObject.color;
                c.a = alpha;
                imageObject.color = c;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator FadeTextOut()
    {
        // Time left is proportional to visibility, so a half-visible group fades out in half the
        // duration, and the final alpha can dip slightly below zero.
        float timer = connectedTextObject.GetComponentInChildren<TextMeshProUGUI>().alpha * textFadeTimer;
        while (timer > 0.0f)
        {
            timer -= Time.deltaTime;
            float alpha = 0 + 1 * (timer/textFadeTimer);
            foreach (TextMeshProUGUI textObject in connectedTextObject.GetComponentsInChildren<TextMeshProUGUI>())
            {
                textObject.alpha = alpha;
            }
            foreach (Image imageObject in connectedTextObject.GetComponentsInChildren<Image>())
            {
                Color c = imageObject.color;
                c.a = alpha;
                imageObject.color = c;
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
