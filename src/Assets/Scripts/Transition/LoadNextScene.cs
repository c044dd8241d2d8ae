/*
 * Loads a scene by name at once, with no fade.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadNextScene : MonoBehaviour
{
    public void NextScene(string Name)
    {
        SceneManager.LoadScene(Name);
    }
}
