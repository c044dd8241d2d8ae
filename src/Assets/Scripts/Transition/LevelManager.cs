/*
 * Handles screen fades and scene changes using a full-screen image, and posts UI hover and select
 * sounds through Wwise. IsFading and IsFadingIn start true and Start makes the panel opaque, so
 * every scene begins by fading in. FadeAndLoadScene then switches to a fade-out and loads the
 * named scene once FadeDuration has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using AK.Wwise;
using UnityEngine.SocialPlatforms.Impl;

public class LevelManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        FadePanel.color = OpaqueColor;
        Cursor.visible = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (IsFading)
        {
            if (IsFadingIn)
            {
                FadeIn();
            }
            else
            {
                FadeOut();
            }
        }
    }

    public void FadeIn()
    {
        FadeTimer += Time.deltaTime;

        // Color.Lerp clamps the fraction to 0..1; with FadeDuration 1, alpha is 0.5 after half a
        // second.
        FadePanel.color = Color.Lerp(OpaqueColor, TransparentColor, FadeTimer / FadeDuration);

        if (FadeTimer >= FadeDuration)
        {
            // Resetting the timer lets the next fade start from zero.
            FadeTimer = 0;
            IsFading = false;
        }
    }

    public void FadeOut()
    {
        FadeTimer += Time.deltaTime;

        FadePanel.color = Color.Lerp(TransparentColor, OpaqueColor, FadeTimer / FadeDuration);

        if (FadeTimer >= FadeDuration)
        {
            FadeTimer = 0;
            IsFading = false;
        }

    }

    public void FadeAndLoadScene(string newSceneName)
    {
        IsFading = true;
        IsFadingIn = false;
        SceneToLoadName = newSceneName;

        // Invoke finds the method by its name, so renaming ActualLoadScene stops the load; the
        // delay matches the length of the fade-out.
        Invoke("ActualLoadScene", FadeDuration);

    }

    public void ActualLoadScene()
    {
        SceneManager.LoadScene(SceneToLoadName);
    }



    public void OnHover()
    {
        AkSoundEngine.PostEvent("Play_UI_Button_Hover", this.gameObject);
    }

    public void OnSelect()
    {
        AkSoundEngine.PostEvent("Play_UI_Button_Select", this.gameObject);
    }




    private float FadeTimer;
    public float FadeDuration = 1f;
    private bool IsFading = true;
    private bool IsFadingIn = true;

    public UnityEngine.UI.Image FadePanel;
    public Color OpaqueColor = new Color(0, 0, 0, 1);
    public Color TransparentColor = new Color(0, 0, 0, 0);
    private string SceneToLoadName = "";

    // Wwise events for audio triggers
    public AK.Wwise.Event _Ak_Event_Hover_Play;
    public AK.Wwise.Event _Ak_Event_Select_Play;
}
