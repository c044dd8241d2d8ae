/*
 * Handles the lose screen's buttons. Each one plays a click sound, waits 0.3 s, then reloads the
 * current scene, goes to MainMenu or quits. It relies on its parent holding an AudioSource and a
 * PauseManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using TMPro;
using Unity.VisualScripting;
using System.Collections;

public class LoseManager: MenuParent
{
    [SerializeField] AudioClip loseJingle;
    [SerializeField] AudioClip bgMusic;

    GameObject parentCanvas;

    [SerializeField] AudioClip buttonPos;
    [SerializeField] AudioClip buttonNeg;

    AudioSource audioSource;

    void Awake()
    {
        // On wake, also switches music to game-over, hands menu control to the first player and
        // writes out party telemetry.
        parentCanvas = transform.parent.gameObject;
        audioSource = parentCanvas.GetComponent<AudioSource>();
		MusicController.Instance.SetGameState(MusicController.GameStates.GameOver);
        parentCanvas.GetComponent<PauseManager>().SetFirstPlayerControlsUI();
        PartyInfo.instance.OutputTelemetry();
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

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

    public IEnumerator ResetLevel()
    {
        // timeScale must be 1 first, because WaitForSeconds counts scaled time and would never
        // finish while the game is frozen at 0.
        Time.timeScale = 1;
        audioSource.clip = buttonPos;
        audioSource.Play();
        yield return new WaitForSeconds(.3f);
        // Reloads by the active scene's name, restarting the current level.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public IEnumerator MainMenu()
    {
        Time.timeScale = 1;
        audioSource.clip = buttonNeg;
        audioSource.Play();

        yield return new WaitForSeconds(.3f);

        SceneManager.LoadScene("MainMenu");
    }

    public IEnumerator QuitGame() 
    {
        Time.timeScale = 1;
        audioSource.clip = buttonNeg;
        audioSource.Play();

        yield return new WaitForSeconds(.3f);

        Application.Quit();
    }
}
