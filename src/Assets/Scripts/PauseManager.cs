/*
 * Runs the in-game pause, cheat, lose and confirmation (CODA) popups. It switches players between
 * normal and menu input and freezes gameplay through Time.timeScale. contextFix.resumeButton also
 * records which popup is up: TogglePause does nothing while it holds winResume or loseResume, and
 * OnLose does nothing while it holds loseResume. isPaused is static and shared, and Start resets
 * it on each scene's manager.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PauseManager : MenuParent
{
    /// <summary>
    /// Cleared while the lose screen or CODA dialog is up; CloseCODA sets it again.
    /// </summary>
    [HideInInspector]
    public bool canEscape = true;

	public PauseMenuContextFix contextFix;

	[SerializeField] PlayerInputManager playerInputManager;


    [SerializeField] AudioClip buttonPos;
    [SerializeField] AudioClip buttonNeg;


    [SerializeField] GameObject codaCanvas;
    [SerializeField] GameObject codaYes;

	[SerializeField]
	public GameObject pauseResume;
    public GameObject winResume;
    public GameObject loseResume;

	public AudioClip buttonHover;

    public EventSystem eventSystem;

    public static bool isPaused;

    GameObject pauseCanvas;
    GameObject cheatCanvas;
    AudioSource audioSource;

    void Awake()
    {
        // Needs children named PauseMenu and CheatMenu; Find returns null otherwise and
        // .gameObject throws.
        pauseCanvas = transform.Find("PauseMenu").gameObject;
        cheatCanvas = transform.Find("CheatMenu").gameObject;
		audioSource = GetComponent<AudioSource>();
        codaCanvas.SetActive(false);
		// Replaces any inspector value with the component on the pause canvas.
		contextFix = pauseCanvas.GetComponent<PauseMenuContextFix>();
    }

    void Start()
    {
        // A static value outlives a scene load, so a fresh scene starts unpaused.
        isPaused = false;
    }

    public void TogglePause(GameObject player)
    {
        // don't do anything if we are on one of these popups...
        if (contextFix.resumeButton == winResume || contextFix.resumeButton == loseResume)
            return;

        if (isPaused)
        {
            // Unpausing restores normal input and time, and also hides the cheat canvas in case it
            // was open.
            playerInputManager.GetComponent<PlayerHandler>().SetPlayersNormalInput();
            Time.timeScale = 1;
            audioSource.clip = buttonNeg;
            audioSource.Play();
            pauseCanvas.SetActive(false);
            cheatCanvas.SetActive(false);
            isPaused = false;
        }
        else
        {
            //set inputs of players to menu inputs, and set event system to grab player action maps
            playerInputManager.GetComponent<PlayerHandler>().SetPlayersMenuInput();
            // Gives the UI input module the pausing player's actions, so that player drives the
            // menu.
            if (eventSystem)
                eventSystem.GetComponent<InputSystemUIInputModule>().actionsAsset = player.GetComponent<PlayerInput>().actions;

            Time.timeScale = 0;
            audioSource.clip = buttonPos;
            audioSource.Play();
            pauseCanvas.SetActive(true);
            isPaused = true;

            // Marks the pause popup as the current one.
            contextFix.resumeButton = pauseResume;
        }
    }

    /// <summary>
    /// Same as the unpause branch of TogglePause, but it leaves the cheat canvas as it is.
    /// </summary>
    public void ResumeButton()
    {
        playerInputManager.GetComponent<PlayerHandler>().SetPlayersNormalInput();
        Time.timeScale = 1;
        audioSource.clip = buttonNeg;
        audioSource.Play();
        pauseCanvas.SetActive(false);
        isPaused = false;

    }

    public void MainMenuButton()
    {
        // Time.timeScale is global and survives loading a scene, so it is reset before leaving.
        Time.timeScale = 1;
        audioSource.clip = buttonNeg;
        audioSource.Play();
        MusicController.Instance.SetGameState(MusicController.GameStates.Menu);
        MusicController.Instance.SetCombatState(MusicController.CombatStates.Nombat);
        SceneManager.LoadScene("MainMenu");
    }

    public void CheatMenuButton()
    {
        pauseCanvas.SetActive(false);
        cheatCanvas.SetActive(true);
        cheatCanvas.GetComponent<AbilityMenu>()?.Open(pauseCanvas);
    }

    public void QuitButton()
    {
        Time.timeScale = 1;
        audioSource.clip = buttonNeg;
        audioSource.Play();
        Application.Quit();
    }

    public void OnHover()
    {
        audioSource.clip = buttonHover;
        audioSource.Play();
    }


    public void OnLose()
    {
        GameObject loseMenu = transform.Find("LoseScreen").gameObject;

		// don't do anything if we are already on this popups...
		if (contextFix.resumeButton == loseResume)
            return;

		//set inputs of players to menu inputs
		playerInputManager.GetComponent<PlayerHandler>().SetPlayersMenuInput();

		// Together with resumeButton = loseResume, this keeps TogglePause and repeat OnLose calls
		// from acting.
		canEscape = false;

        contextFix.resumeButton = loseResume;

		Time.timeScale = 0;

        loseMenu.SetActive(true);
    }

	private void OnApplicationFocus(bool hasFocus)
	{
		// Losing window focus pauses for the first player, but only when a player exists and the
		// game isn't already paused. TogglePause may still refuse during a win or lose popup.
		if (!hasFocus && !isPaused && playerInputManager.GetComponent<PlayerHandler>().GetPlayers().Count > 0)
		{
			TogglePause(playerInputManager.GetComponent<PlayerHandler>().GetPlayers()[0].gameObject);
		}
	}

	/// <summary>
	/// Indexes player 0, so at least one player must be registered.
	/// </summary>
	public void SetFirstPlayerControlsUI()
    {
		//set event system to grab first player action map
		if (eventSystem)
			eventSystem.GetComponent<InputSystemUIInputModule>().actionsAsset = playerInputManager.GetComponent<PlayerHandler>().GetPlayers()[0].actions;
	}
	/// <summary>
	/// Names the action the CODA confirm button runs; it is matched against CODA's string argument.
	/// </summary>
	public enum Previous
    {
        None,
        MainMenu,
        Quit,
    }
    public void CODA(string prev)
    {
        codaCanvas.SetActive(true);
        canEscape = false;
        Previous p = Previous.None;
		// This TryParse overload is case-sensitive, and a failed parse leaves p at None, which
		// falls to the default MainMenu case. So "Quit" wires QuitButton but "quit" wires
		// MainMenuButton.
		Enum.TryParse(prev, out p);



        // Each call adds one listener. CloseCODA removes both possible ones, so each CODA call
        // should be paired with a CloseCODA before the next.
        switch (p)
        {
            case Previous.MainMenu:
                codaYes.GetComponent<Button>().onClick.AddListener(MainMenuButton);
                break;
            case Previous.Quit:
                codaYes.GetComponent<Button>().onClick.AddListener(QuitButton);
                break;

            default:
                codaYes.GetComponent<Button>().onClick.AddListener(MainMenuButton);
                break;

        }
    }

    public void CloseCODA()
    {
		canEscape = true;
        codaCanvas.SetActive(false);
        // Called directly to reselect the stored resume button once the dialog hides.
        contextFix.OnEnable();
		codaYes.GetComponent<Button>().onClick.RemoveListener(MainMenuButton);
		codaYes.GetComponent<Button>().onClick.RemoveListener(QuitButton);
    }

}
