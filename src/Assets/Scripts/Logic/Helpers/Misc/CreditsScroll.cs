/*
 * Rolls credits in three phases: a wait of initialPhaseTime, an upward scroll until local y passes
 * endGoal, then a wait of endPhaseTime, after which it switches the music to the menu state and
 * loads MainMenu. Holding submit speeds up both the scroll and the waits, and cancel skips
 * straight to the menu.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class CreditsScroll : MonoBehaviour
{
    public float scrollSpeed = 1;
    public float scrollSpeedModifier = 5;
    private float modifiedScrollSpeed = 1;
    public float endGoal = 1;
    public float initialPhaseTime = 3;
    public float endPhaseTime = 3;

    Vector3 startPosition;
    // Start is called before the first frame update
    void Start()
    {
        startPosition = transform.position;
        modifiedScrollSpeed = scrollSpeed;
    }

    // Update is called once per frame
    void Update()
    {
        if (initialPhaseTime > 0)
        {
            // The timers drain by the speed ratio. Example: with scrollSpeed 1 and a modifier of
            // 5, holding submit makes a 3 s wait last 0.6 s.
            initialPhaseTime -= Time.deltaTime * (modifiedScrollSpeed / scrollSpeed);
            return;
        }

        // The limit is checked on local y while movement is applied in world space.
        if (transform.localPosition.y <= endGoal)
        {
            transform.position += Vector3.up * modifiedScrollSpeed * Time.deltaTime;
        }
        else
        {
            if (endPhaseTime > 0)
            {
                endPhaseTime -= Time.deltaTime * (modifiedScrollSpeed / scrollSpeed);
            }
            else
            {
                MusicController.Instance.SetGameState(MusicController.GameStates.Menu);
                SceneManager.LoadScene("MainMenu");
            }
        }
    }


    /// <summary>
    /// Performed while the press is held sets the fast speed, and canceled restores the base speed.
    /// </summary>
    public void OnSubmit(InputAction.CallbackContext pressValue)
    {
        if (pressValue.canceled)
        {
            modifiedScrollSpeed = scrollSpeed;
        }

        if (pressValue.performed)
        {
            modifiedScrollSpeed = scrollSpeed * scrollSpeedModifier;
        }

    }

    public void OnCancel(InputAction.CallbackContext pressValue)
    {
        if (pressValue.performed)
        {
            MusicController.Instance.SetGameState(MusicController.GameStates.Menu);
            SceneManager.LoadScene("MainMenu");
        }
    }
}
