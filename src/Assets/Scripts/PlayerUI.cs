/*
 * Drives one player's HUD panel: a health bar with a trailing "slow" bar, three ability icons, and
 * a score with a crown. PlayerUIManager binds a panel to a PlayerInput through AssignPlayer and
 * then feeds it health, ability and score updates. The panel also updates the overhead health bars
 * found under that player's object. Update eases the slow bars toward the main bar and fades out
 * the slot 2 and 3 icons whose uses have run out, playing a particle effect during the fade.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;

public class PlayerUI : MonoBehaviour
{
    public PlayerInput playerParent;

    [Header("UI Elements")]
    public GameObject playerHUD;
    public GameObject playerJoin;

    [Header("Healthbars")]
    [SerializeField] public Image PlayerHealthBar;
    [SerializeField] public Image PlayerHealthBarSlow;

    [HideInInspector]
    public Image OverheadPlayerHealthBar;
    [HideInInspector]
    public Image OverheadPlayerHealthBarSlow;
    /// <summary>
    /// slowHealthTimer is the 0–1 lerp parameter, reset on each health change; oldHealthSnapshot is
    /// the fill before that change.
    /// </summary>
    private float slowHealthTimer;
    private float oldHealthSnapshot;

    [Header("Ability 1")]
    [SerializeField] public Image Ability1;
    [SerializeField] public ParticleSystem Ability1PS;
    Material Ability1Mat;
    /// <summary>
    /// Fade values feed the material's _FadeAmount: 1 is fully shown, counted down to 0 at one unit
    /// per second.
    /// </summary>
    float fade1 = 1;

    [SerializeField] public TextMeshProUGUI Ability1Button;

    [Header("Ability 2")]
    [SerializeField] public Image Ability2;
    Material Ability2Mat;
    float fade2 = 1;
    bool fadeOut2 = false;

    [SerializeField] public TextMeshProUGUI Ability2Button;
    [SerializeField] public TextMeshProUGUI Ability2Durability;
    [SerializeField] public ParticleSystem Ability2PS;

    [Header("Ability 3")]
    [SerializeField] public Image Ability3;
    Material Ability3Mat;
    float fade3 = 1;
    bool fadeOut3 = false;

    [SerializeField] public TextMeshProUGUI Ability3Button;
    [SerializeField] public TextMeshProUGUI Ability3Durability;
    [SerializeField] public ParticleSystem Ability3PS;

    [Header("Score")]
    public TMPro.TextMeshProUGUI ScoreText;
    public Image ScoreBackcround;
    public GameObject crown;
    public int playerscore = 0;

    private void Start()
    {
        // Cached so Update and UpdateAbility can set _FadeAmount without fetching the material
        // each time.
        Ability1Mat = Ability1.material;
        Ability2Mat = Ability2.material;
        Ability3Mat = Ability3.material;
    }

    private void Update()
    {
        // The fade lasts about one second; particles play while it runs and stop once it reaches
        // 0, which also clears fadeOut2.
        if (fadeOut2)
        {
            if (fade2 > 0)
            {
                fade2 -= Time.deltaTime;
                if (fade2 <= 0)
                    fade2 = 0;

                Ability2Mat.SetFloat("_FadeAmount", fade2);
                if (!Ability2PS.isPlaying)
                    Ability2PS.Play();
            }
            else
            {
                fadeOut2 = false;
                if (Ability2PS.isPlaying)
                    Ability2PS.Stop();
            }
        }

        if (fadeOut3)
        {
            if (fade3 > 0)
            {
                fade3 -= Time.deltaTime;
                if (fade3 <= 0)
                    fade3 = 0;

                Ability3Mat.SetFloat("_FadeAmount", fade3);
                if (!Ability3PS.isPlaying)
                    Ability3PS.Play();
            }
            else
            {
                fadeOut3 = false;
                if (Ability3PS.isPlaying)
                    Ability3PS.Stop();
            }
        }

        // The slow bars ease from the pre-change fill to the new fill; the timer gains 0.75 per
        // second, so the catch-up takes about 1.33 s, e.g. going from 0.8 to 0.5, after 0.5 s t is
        // 0.375 and the slow bar shows 0.6875.
        if (PlayerHealthBarSlow.fillAmount != PlayerHealthBar.fillAmount)
        {
            if (PlayerHealthBarSlow)
            {
                PlayerHealthBarSlow.fillAmount = Mathf.Lerp(oldHealthSnapshot, PlayerHealthBar.fillAmount, slowHealthTimer);
            }
            if (OverheadPlayerHealthBarSlow)
            {
                OverheadPlayerHealthBarSlow.fillAmount = Mathf.Lerp(oldHealthSnapshot, OverheadPlayerHealthBar.fillAmount, slowHealthTimer);
            }

            slowHealthTimer += .75f * Time.deltaTime;
        }
    }

    /// <summary>
    /// Updates the ui with the current player
    /// </summary>
    /// <param name="player">Player (canvas parent)</param>
    public void AssignPlayer(PlayerInput player)
    {
        playerHUD.SetActive(true);
        playerJoin.SetActive(false);
        playerParent = player;
        // The overhead bars are looked up by fixed child paths under the player object.
        OverheadPlayerHealthBar = player.transform.Find("HealthBar/HealthBarFill").gameObject.GetComponent<Image>();
        OverheadPlayerHealthBarSlow = player.transform.Find("HealthBar/HealthBarFillSlow").gameObject.GetComponent<Image>();
    }

    /// <summary>
    /// Clearing playerParent marks the panel as free for PlayerUIManager.AssignUI; the overhead bar
    /// references are kept.
    /// </summary>
    public void UnassignPlayer()
    {
        playerHUD.SetActive(false);
        playerJoin.SetActive(true);
        playerParent = null;
    }

    public void UpdateHealthBar(float healthPercent)
    {
        // The snapshot comes from the HUD bar before it is overwritten and is the starting point
        // of both slow bar lerps.
        oldHealthSnapshot = PlayerHealthBar.fillAmount;
        PlayerHealthBar.fillAmount = healthPercent;
        if (OverheadPlayerHealthBar != null)
        {
            OverheadPlayerHealthBar.fillAmount = healthPercent;
        }
        slowHealthTimer = 0;
    }

    /// <summary>
    /// Slots are matched by name string; the fill shows the remaining cooldown inversely, e.g.
    /// cooldownPercent 0.25 gives 0.75. For slots 2 and 3, zero uses starts the fade and blanks the
    /// count, while any other value cancels the fade and shows the icon fully.
    /// </summary>
    public void UpdateAbility(AbilitySlot.uiInfo info)
    {
        if (info.name == "slot1")
        {
            Ability1.fillAmount = 1 - info.cooldownPercent;
            Ability1.sprite = info.abilitysprite;
            fade1 = 1;
            Ability1Mat.SetFloat("_FadeAmount", fade1);
        }
        if (info.name == "slot2")
        {
            Ability2.sprite = info.abilitysprite;
            if (info.usesLeft == 0)
            {
                fadeOut2 = true;
                Ability2Durability.text = "";
            }
            else
            {
                fade2 = 1;
                Ability2Mat.SetFloat("_FadeAmount", fade2);
                fadeOut2 = false;
                Ability2.fillAmount = 1 - info.cooldownPercent;
                Ability2Durability.text = info.usesLeft.ToString();
            }
        }
        if (info.name == "slot3")
        {
            Ability3.sprite = info.abilitysprite;
            if (info.usesLeft == 0)
            {
                fadeOut3 = true;
                Ability3Durability.text = "";
            }
            else
            {
                fade3 = 1;
                Ability3Mat.SetFloat("_FadeAmount", fade3);
                fadeOut3 = false;
                Ability3.fillAmount = 1 - info.cooldownPercent;
                Ability3Durability.text = info.usesLeft.ToString();
            }
        }
    }

    /// <summary>
    /// The score is stored even when the text is hidden, because the manager compares playerscore
    /// to place crowns.
    /// </summary>
    public void UpdateScoreUI(int score)
    {
        if (ScoreText.enabled)
        {
            ScoreText.text = score.ToString();
        }

        playerscore = score;
    }

    /// <summary>
    /// Fades the given material's _FadeAmount down by frame time and stops once the value drops
    /// below 0.
    /// </summary>
    IEnumerator FadeAbilityUI(Material abilityMat, float fade)
    {
        while (fade >= 0f)
        {
            fade -= Time.deltaTime;
            abilityMat.SetFloat("_FadeAmount", fade);
            yield return null;
        }
    }
}
