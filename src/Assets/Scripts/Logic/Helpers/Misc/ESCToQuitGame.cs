using UnityEngine;
using UnityEngine.SceneManagement;

public class ESCToQuitGame : MonoBehaviour
{
    /// <summary>
    /// Private but serialized, so the scene keeps the reference set in the Inspector.
    /// </summary>
    [SerializeField] private SceneSelector sandboxMenu;

    // Update is called once per frame
    public void Update()
    {
    }
}
