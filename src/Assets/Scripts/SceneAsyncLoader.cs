/*
 * Loads targetScene in the background and holds activation until loading reaches 0.9 and extraTime
 * seconds have passed, filling progressBar meanwhile.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SceneAsyncLoader : MonoBehaviour
{
    [SerializeField] private Image progressBar;
    [SerializeField] private string targetScene;
    [SerializeField] private float extraTime = 5f;

    private float timer;


    private void Start()
    {
        timer = 0;
        StartCoroutine(LoadSceneAsync());
    }

    IEnumerator LoadSceneAsync()
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(targetScene);
        operation.allowSceneActivation = false;

        while (!operation.isDone)
        {
            timer += Time.deltaTime;

            // Shows the lower of load progress and elapsed share plus 0.05, e.g. progress 0.9
            // after 2 of 5 s gives min(0.9, 0.4) + 0.05 = 0.45.
            progressBar.fillAmount = (Mathf.Min(operation.progress, timer / extraTime)) + 0.05f;

            if (operation.progress >= 0.9f && timer >= extraTime)
            {
                progressBar.fillAmount = 1;
                operation.allowSceneActivation = true;
            }

            yield return null;
        }
    }
}
