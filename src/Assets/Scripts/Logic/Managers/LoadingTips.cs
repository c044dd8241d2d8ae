/*
 * Fills a loading screen at start. It shows one random line from a fixed list of messages and
 * activates one random child of the tips parent, and each part is skipped if its reference is
 * unset.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingTips : MonoBehaviour
{
    private static readonly string[] _loadingMessageStrings = {
        "Setting sail...",
        "Kittin' around...",
        "Playing with yarn...",
        "Considering\npawsibilities...",
        "Creating the\npurrfect run...",
        "Licking paws...",
        "Laying in the sun..."
    };

    [SerializeField] private GameObject _tipsParentObject;
    [SerializeField] private TextMeshProUGUI _loadingMessage;
    // Start is called before the first frame update
    void Start()
    {
        if(_loadingMessage != null)
            _loadingMessage.text = GetRandomLoadingMessage();

        if (_tipsParentObject != null)
        {
            int tipsCount = _tipsParentObject.transform.childCount;
            // Random.Range with ints excludes the maximum, so the pick is a child index from 0 to
            // tipsCount - 1.
            int pickTip = Random.Range(0, tipsCount);
            _tipsParentObject.transform.GetChild(pickTip)?.gameObject.SetActive(true);
        }
    }

    private string GetRandomLoadingMessage()
    {
        int pick = Random.Range(0, _loadingMessageStrings.Length);
        return _loadingMessageStrings[pick];
    }
}
