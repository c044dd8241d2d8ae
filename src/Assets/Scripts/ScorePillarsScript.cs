/*
 * Animates a bar chart of party scores every frame. Each pillar's ColorBlock grows and its text
 * counts up from zero toward that player's score, and pillars past the number of scores are
 * hidden. Growth uses unscaled time, so it runs even while Time.timeScale is 0.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;


public class ScorePillarsScript : MonoBehaviour
{
    public List<GameObject> pillars;
    List<int> playerScores;
    float winLerpValue = 0;
    float pillarHeightLerpValue = 0;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        float highestScore = 0;

        playerScores = PartyInfo.instance._scores;

        if (playerScores.Count > 0)
        {
            for (int i = 0; i < playerScores.Count; i++)
            {
                float score = playerScores[i];
                if (score > highestScore)
                {
                    highestScore = score;
                }
            }
            // Padding the top score by 1.33 keeps the leader's bar at about 75% of full height.
            // Scores 30 and 60 make it 79.8, giving target heights of about 1.46 and 2.92 out of
            // 3.89.
            highestScore *= 1.33f;

            for (int i = 0; i < playerScores.Count; i++)
            {
                float scorePillarHeightTarget = highestScore > 0 ? playerScores[i] / highestScore : 0;
                RectTransform colorBlockRect = pillars[i].transform.Find("ColorBlock").GetComponent<RectTransform>();
                float maxPillarHeight = 3.89f;
                float pillarHeightTarget = maxPillarHeight * scorePillarHeightTarget;
                // One shared rise applies to all pillars and each stops at its own target, so
                // smaller scores finish first.
                float height = Mathf.Lerp(0f, maxPillarHeight, winLerpValue);
                if (height > pillarHeightTarget)
                    height = pillarHeightTarget;

                // The count-up runs toward the padded top score and is capped at the player's own
                // score.
                float textValue = Mathf.Lerp(0f, highestScore, winLerpValue);
                if (textValue > playerScores[i])
                    textValue = playerScores[i];

                colorBlockRect.localScale = new Vector3(colorBlockRect.localScale.x, height, colorBlockRect.localScale.z);
                pillars[i].GetComponentInChildren<TMP_Text>().text = ((int)(textValue)).ToString();
            }
            // 0.5 per unscaled second completes the animation in 2 seconds; both values clamp at
            // 1.
            winLerpValue += Time.unscaledDeltaTime * 0.5f;

            pillarHeightLerpValue += Time.unscaledDeltaTime * 0.5f;


            if (winLerpValue > 1f)
            {
                winLerpValue = 1f;
            }
            if(pillarHeightLerpValue> 1f)
            {
                pillarHeightLerpValue = 1f;
            }

        }

        // Shows one pillar per score slot. The loop above indexes pillars by score, so there must
        // be at least as many pillars as scores.
        if (playerScores.Count < pillars.Count)
        {
            for (int i = pillars.Count - 1; i >= 0; i--)
            {
                if (i >= playerScores.Count)
                    pillars[i].SetActive(false);
                else
                    pillars[i].SetActive(true);

            }
        }
        else if (playerScores.Count == pillars.Count)
        {
            for (int i = pillars.Count - 1; i >= 0; i--)
            {
                pillars[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Flattens every pillar's color block to zero height, keeping its x and z scale.
    /// </summary>
    private void SetPillars()
    {
        foreach (var pillar in pillars)
        {

            RectTransform colorBlockRect = pillar.transform.Find("ColorBlock").GetComponent<RectTransform>();
            colorBlockRect.localScale = new Vector3(colorBlockRect.localScale.x, 0, colorBlockRect.localScale.z);
        }
    }
}
