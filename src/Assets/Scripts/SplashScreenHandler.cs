/*
 * Steps through four splash screens on a timer, then loads MainMenu. Each stage lasts its
 * configured number of seconds of scaled time. SkipNextSplash moves the clock forward to the end
 * of the first or second stage.
 */
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class SplashScreenHandler : MonoBehaviour
{
    [SerializeField] GameObject mireRelLogo;
    [SerializeField] GameObject wwiseLogo;
    [SerializeField] GameObject melroRixLogo;
    [SerializeField] GameObject controllerPreferred;


	public float mireRelLogoTime = 3;
	public float wwiseLogoTime = 3;
	public float melroRixLogoTime = 3;
	public float controllerPreferredTime = 3;

	float timePassed = 0;

	// Start is called before the first frame update
	void Start()
    {
		Cursor.visible = false;
		mireRelLogo.SetActive(true);
		wwiseLogo.SetActive(false);
		melroRixLogo.SetActive(false);
		controllerPreferred.SetActive(false);
	}

    // Update is called once per frame
    void Update()
    {
		timePassed += Time.deltaTime;

		if (timePassed < mireRelLogoTime)
		{
			mireRelLogo.SetActive(true);
		}

		// Stage bounds are cumulative. With all times at 3, the first logo runs 0–3 s, the second
		// 3–6, the third 6–9 and the controller screen 9–12, and the menu loads after 12.
		if (timePassed > mireRelLogoTime && timePassed <= wwiseLogoTime + mireRelLogoTime)
		{
			mireRelLogo.SetActive(false);
			wwiseLogo.SetActive(true);
		}
		else if (timePassed > mireRelLogoTime && timePassed <= melroRixLogoTime + wwiseLogoTime + mireRelLogoTime)
		{
			wwiseLogo.SetActive(false);
			melroRixLogo.SetActive(true);
		}
		else if (timePassed > melroRixLogoTime + wwiseLogoTime + mireRelLogoTime && timePassed <= melroRixLogoTime + wwiseLogoTime + mireRelLogoTime + controllerPreferredTime)
		{
			melroRixLogo.SetActive(false);
			controllerPreferred.SetActive(true);
		}
		else if(timePassed > melroRixLogoTime + wwiseLogoTime + mireRelLogoTime + controllerPreferredTime)
		{
			SceneManager.LoadScene("MainMenu");
		}
	}

    public void SkipNextSplash(InputAction.CallbackContext buttonContext)
    {
        // Input callbacks also fire for the started and canceled phases; only performed skips.
        if (!buttonContext.performed)
            return;

		// Only the first two stages can be skipped; later presses do nothing.
		if (timePassed < mireRelLogoTime)
		{
			timePassed = mireRelLogoTime;
		}
		else if (timePassed < wwiseLogoTime + mireRelLogoTime)
		{
			timePassed = wwiseLogoTime + mireRelLogoTime;
		}
	}
}
