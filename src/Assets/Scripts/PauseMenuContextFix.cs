using UnityEngine;
using UnityEngine.UI;

public class PauseMenuContextFix : MonoBehaviour
{
	public GameObject resumeButton;

	// Start is called before the first frame update
	void Start()
    {
        
    }

    /// <summary>
    /// Gives controller navigation a focused button. PauseManager also calls this directly.
    /// </summary>
    public void OnEnable()
    {
        if(resumeButton != null)
        {
            resumeButton?.GetComponent<Button>()?.Select();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
