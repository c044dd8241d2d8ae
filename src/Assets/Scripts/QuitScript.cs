/*
 * Button handlers for a menu: they show or hide the credits canvas and quit the application.
 */
using UnityEngine;

public class QuitScript : MonoBehaviour
{
    [SerializeField]
    private MenuParent contextFix;
    [SerializeField]
    private GameObject codaCanvas;

    // Turn the credits on and off
    public void CODA()
    {
        codaCanvas.SetActive(true);
    }
    public void CloseCODA()
    {
        codaCanvas.SetActive(false);
        // Re-runs the menu's OnEnable after the credits close.
        contextFix.OnEnable();
    }

    public void CloseGame()
    {
        Application.Quit();
    }
}
