/*
 * Selects a button whenever a menu is enabled, for controller navigation. Normally that is the
 * first button, but right after SetControlsMenuOpened it is the second.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuParent : MonoBehaviour
{
    bool controlsSubMenuOpened;

    public virtual void OnEnable()
    {
        if (!controlsSubMenuOpened)
        {
            Button firstButton = GetComponentInChildren<Button>();
            if (firstButton)
                firstButton.Select();
        }
        else
        {
            Button[] allButtons = GetComponentsInChildren<Button>();
            if (allButtons.Length >= 2)
                allButtons[1].Select();

            // The flag is consumed, so the next enable returns to the first button.
            controlsSubMenuOpened = false;
        }
    }

    public void SetControlsMenuOpened()
    {
        controlsSubMenuOpened = true;
    }
}
