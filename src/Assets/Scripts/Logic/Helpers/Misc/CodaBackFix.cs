/*
 * Closes the coda by invoking the assigned No button's click, doing nothing if none is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class CodaBackFix : MonoBehaviour
{
    public Button noButton;

    public void CloseCoda() {
        if (noButton != null) {
            noButton.onClick.Invoke();
        }
    }
}
