/*
 * Ends the level when a Player-tagged collider enters this trigger. It freezes time, shows the
 * UIManager's WinScreen child, points the pause manager's resume button at the win screen's resume
 * button, and swaps the music to a non-looping victory jingle.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndLevel : MonoBehaviour 
{
    private GameObject uiManager;
    private GameObject winScreen;
    private GameObject boss;
    private AudioSource musicPlayer;

    [SerializeField] private AudioClip victoryJingle;
    [SerializeField] private AudioClip bgMusic;

    void Start()
    {

        if (uiManager == null)
        {
            uiManager = GameObject.Find("UIManager");
            if(uiManager)
            {
                // Transform.Find looks for WinScreen among the UIManager's children, so the win
                // screen is only found if it sits under that object.
                winScreen = uiManager.transform.Find("WinScreen").gameObject;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            // A timeScale of 0 stops scaled time for gameplay, and the UI keeps running.
            Time.timeScale = 0f;

            if (winScreen) {
                winScreen.SetActive(true);

                PauseManager pauseManager = uiManager.GetComponent<PauseManager>();

                // Rerouted so resuming acts on the win screen and not the normal pause screen;
                // UIManager must carry a PauseManager.
                pauseManager.contextFix.resumeButton = pauseManager.winResume;
            }

            if (musicPlayer)
            {
                musicPlayer.Pause();
                musicPlayer.clip = victoryJingle;
                musicPlayer.loop = false;
                musicPlayer.Play();
            }
        }
    }
}
