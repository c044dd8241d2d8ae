/*
 * Pulses the alpha of the Image and/or TextMeshPro text on this object. It uses Time.time, so the
 * pulse halts while timeScale is 0.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIFadeInOut : MonoBehaviour
{
    bool hasImage;
    bool hasText;

    TextMeshProUGUI textUI;
    Image imageUI;

    float duration = 2;

    // Start is called before the first frame update
    void Start()
    {
        if (gameObject.GetComponent<Image>())
        {
            hasImage = true;
            imageUI = gameObject.GetComponent<Image>();
        }
        if(gameObject.GetComponent<TextMeshProUGUI>() != null)
        {
            hasText = true;
            textUI = gameObject.GetComponent<TextMeshProUGUI>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        float timePassed = Mathf.PingPong(Time.time, duration)/duration;
        if (hasImage)
        {
            Color tempCol = imageUI.color;
            // PingPong over 2 s makes t go from 0 to 1 and back every 4 s. SmoothStep maps t into
            // 0.2..1 and the Lerp maps that into 0.36..1, so alpha never drops below 0.36.
            tempCol.a = Mathf.Lerp(0.2f, 1f, Mathf.SmoothStep(0.2f, 1f, timePassed));
            imageUI.color = tempCol;
        }

        if (hasText)
        {
            Color tempCol = textUI.color;
            tempCol.a = Mathf.Lerp(0.2f, 1f, Mathf.SmoothStep(0.2f, 1f, timePassed));
            textUI.color = tempCol;
        }
    }
}
