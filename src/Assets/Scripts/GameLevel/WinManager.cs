/*
 * Runs the victory screen. Awake reads each player's score from PlayerUIManager, flattens the
 * pillar bars, switches the music state, gives players menu input and outputs telemetry. Each
 * Update grows every pillar's ColorBlock height and score label along one shared 0-to-1 lerp that
 * takes about two seconds of unscaled time, stopping each pillar at its share of the top score.
 * Tick sounds post at intervals during the climb, and one end sound posts when the lerp completes.
 * The buttons restore the time scale and then load a scene or quit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class WinManager : MenuParent
{
    [SerializeField] GameObject playermanager;

    AudioSource musicPlayer;
    [SerializeField] AudioClip victoryJingle;
    [SerializeField] AudioClip bgMusic;
    GameObject parentCanvas;
    [SerializeField] AudioClip buttonPos;
    [SerializeField] AudioClip buttonNeg;
    AudioSource audioSource;
    [SerializeField] List<int> playerScores;
	int totalScore;
    [SerializeField] public List<GameObject> pillars;

    public GameObject gameUICanvas;

    public int scoreTickSoundInterval = 500;
    public AK.Wwise.Event _Ak_Event_ScoreTick_Play;
    public AK.Wwise.Event _Ak_Event_ScoreTallyEnd_Play;

    private List<int> lastTickSoundScore;

    public AK.Wwise.RTPC _Ak_RTPC_ScoreTallyPercent;

    private float winLerpValue = 0.0f;
    private float pillarHeightLerpValue = 0.0f;

    void Awake()
    {
        //set parentcanvas and audio component
        parentCanvas = transform.parent.gameObject;
        audioSource = parentCanvas.GetComponent<AudioSource>();

        playerScores = playermanager.GetComponent<PlayerUIManager>().WinScreenScore();
		totalScore = playermanager.GetComponent<PlayerUIManager>().groupScore;

        // Pillars start at zero height so the tally in Update grows them from nothing.
        SetPillars();

        MusicController.Instance.SetGameState(MusicController.GameStates.Win);
        MusicController.Instance.SetCombatState(MusicController.CombatStates.Nombat);

        var pauseManager = parentCanvas.GetComponent<PauseManager>();

        // Points the pause manager's resume button at the win-screen button before handing players
        // menu controls.
        pauseManager.contextFix.resumeButton = pauseManager.winResume;
	    playermanager.GetComponent<PlayerHandler>().SetPlayersMenuInput();
		pauseManager.SetFirstPlayerControlsUI();
        PartyInfo.instance.OutputTelemetry();
    }
    public override void OnEnable()
    {
        base.OnEnable();
        if (gameUICanvas != null)
        {
            gameUICanvas.SetActive(false);
        }

    }
    void Start()
    {
        lastTickSoundScore = new List<int>();

        // Holds one last-tick marker per score. Update indexes pillars with the same i, so pillars
        // needs at least as many entries as playerScores.
        for(int i = 0; i < playerScores.Count; i++)
        {
            lastTickSoundScore.Add(0);
        }

    }

    //button function calls 
    public void ResetButton()
    {
        StartCoroutine(ResetLevel());

    }

    public void MenuButton()
    {
        StartCoroutine(MainMenu());

    }

    public void QuitButton()
    {
        StartCoroutine(QuitGame());

    }

    //Game Over restart
    public IEnumerator ResetLevel()
    {
        // WaitForSeconds counts scaled time, so restoring timeScale first lets the 0.3 second wait
        // finish even after a pause.
        Time.timeScale = 1;
        yield return new WaitForSeconds(0.3f);
        SceneManager.LoadScene("Loading");
    }
    public IEnumerator MainMenu()
    { // reload start page
        Time.timeScale = 1;
        // Unlike ResetLevel and QuitGame, this loads the scene before the wait.
        SceneManager.LoadScene("MainMenu");
        yield return new WaitForSeconds(0.3f);
    }

    public IEnumerator QuitGame()
    {
        Time.timeScale = 1;
        yield return new WaitForSeconds(0.3f);
        Application.Quit();
    }


    void SetPillars()
    {
        
        foreach(var pillar in pillars)
        {
            var colorBlock = pillar.transform.Find("ColorBlock").GetComponent<RectTransform>();
            colorBlock.localScale = new Vector3(colorBlock.localScale.x, 0, colorBlock.localScale.z);
        }
    }

    private void Update()
    {

        // The top score is found each frame, and the highest pillar reaches full height.
        float maxscore = 0;
		for (int i = 0; i < playerScores.Count; i++)
		{
			float score = playerScores[i];
			if (score > maxscore)
			{
				maxscore = score;
			}
        }

        // A tick sounds about every tenth of the top score, and at least every point. A top score
        // of 2350 gives an interval of 235.
        scoreTickSoundInterval = Mathf.Max(1, (int)(maxscore * (1.0f / 10.0f)));

        for (int i = 0; i < playerScores.Count; i++)
		{
			// Each pillar's final height is its share of the top score. A score of 1200 against
			// 2400 gives 0.5, which caps the pillar at 1.945.
			float percent = maxscore > 0 ? playerScores[i] / maxscore : 0;
			var colorPillar = pillars[i].transform.Find("ColorBlock").GetComponent<RectTransform>();

            float maxHeightScale = 3.89f;
            float maxHeightPillar = maxHeightScale * percent;

            // All pillars rise at the same rate toward full height and stop at their own cap, so
            // lower scores finish sooner.
            float colorBlockScale = Mathf.Lerp(0, maxHeightScale, winLerpValue);
            if(colorBlockScale > maxHeightPillar)
            {
                colorBlockScale = maxHeightPillar;
            }
            // The label counts up along the same curve and stops at the player's score. Both stop
            // once the lerp passes the player's share, so label and bar end together.
            float colorBlockScore = Mathf.Lerp(0, maxscore, winLerpValue);
            if (colorBlockScore > playerScores[i])
            {
                colorBlockScore = playerScores[i];
            }

            colorPillar.localScale = new Vector3(colorPillar.localScale.x, colorBlockScale, colorPillar.localScale.z);

            var text = pillars[i].GetComponentInChildren<TMP_Text>();
            text.text = ((int)colorBlockScore).ToString();

            // A tick is due once the shown score passes the last ticked value by more than one
            // interval. The marker then moves up by exactly one interval, so a big jump gives one
            // tick per frame until it catches up.
            bool shouldTick = colorBlockScore - lastTickSoundScore[i] > scoreTickSoundInterval;

            // Ticks only while the bar is still rising. A top score of 0 gives a cap of 0, so no
            // tick runs and the division below is never reached.
            if (shouldTick && colorBlockScale < maxHeightPillar)
            {
                // The value runs from -50 at zero to +50 at the top score. A score of 1175 out of
                // 2350 gives 0.
                _Ak_RTPC_ScoreTallyPercent.SetValue(colorPillar.gameObject, ((colorBlockScore * 100) / maxscore) - 50);

				_Ak_Event_ScoreTick_Play.Post(colorPillar.gameObject);
                lastTickSoundScore[i] += scoreTickSoundInterval;
            }

		}


        if (winLerpValue < 1)
        {
			// Adding half the unscaled frame time per frame makes the tally take about two
			// seconds, and it still runs when timeScale is 0.
			winLerpValue += Time.unscaledDeltaTime * 0.5f;
        }

        if (pillarHeightLerpValue < 1)
        {
            pillarHeightLerpValue += Time.unscaledDeltaTime * 0.5f;
        }

        // The value is clamped only after it passes 1, so the end sound posts once, on the
        // crossing frame. After that the value stays exactly 1 and neither branch runs. The sound
        // is posted on pillars[0], which must exist.
        if (winLerpValue > 1)
        {
            winLerpValue = 1.0f;
            _Ak_Event_ScoreTallyEnd_Play.Post(pillars[0].gameObject);
        }

        if (pillarHeightLerpValue > 1)
        {
            pillarHeightLerpValue = 1.0f;
        }

    }
}
