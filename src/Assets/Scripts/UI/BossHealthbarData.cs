/*
 * Boss healthbar visuals: on defeat it swaps the telegraph image to the yarn sprite, plays an
 * attached Animation if one exists, and logs the defeat to PartyInfo's event list for telemetry.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossHealthbarData : MonoBehaviour
{
    // Assigned in editor. Graphical elements of the healthbar.
    public Image telegraphingImage;
    public Image healthbarFill;
    public Image healthbarFillSlow;
    public Sprite yarnSprite;

    public void OnBossDefeat()
    {
        this.telegraphingImage.sprite = yarnSprite;
        Animation healthbarAnimation = GetComponent<Animation>();

        if (healthbarAnimation != null)
        {
            healthbarAnimation.Play();
        }

        PartyInfo.instance.AddEventText("Boss Defeated!");
    }

    public void SetYarnSprite()
    {
        this.telegraphingImage.sprite = yarnSprite;
    }
}
