/*
 * At start, builds one button card per inspector entry and hides the panel. Open shows it in place
 * of another panel, and Close swaps them back. Each card's button asks LevelLoader to fade and
 * load that card's scene.
 */
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneSelector : MonoBehaviour
{
    [System.Serializable]
    struct SceneCard
    {
        public string Name;
        public string SceneToLoad;
        [TextArea] public string Description;
    }


    [SerializeField] SceneCard[] Scenes;

    [SerializeField] GameObject SceneCardPrefab;

    [SerializeField] LevelManager LevelLoader;
    [SerializeField] Transform ButtonArea;
    GameObject ReturnPannel;



    bool _isOpen = false;
    public bool isOpen { get { return _isOpen; } }





    void Start()
    {
        foreach (var card in Scenes)
        {
            GameObject cardObject = Instantiate(SceneCardPrefab, ButtonArea);
            cardObject.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = card.Name;
            cardObject.transform.Find("Description").GetComponent<TextMeshProUGUI>().text = card.Description;
            // foreach gives each iteration its own card variable, so each lambda loads its own
            // scene.
            cardObject.GetComponentInChildren<Button>().onClick.AddListener(() => { LevelLoader.FadeAndLoadScene(card.SceneToLoad); });

        }

        // The visible panel is ButtonArea's parent; Open and Close toggle this same object.
        ButtonArea.parent.gameObject.SetActive(false);


    }



    
    public void Open(GameObject pannelToHide)
    {
        ButtonArea.parent.gameObject.SetActive(true);
        ReturnPannel = pannelToHide;
        ReturnPannel.SetActive(false);

        // Selects the first Button under this object so controller navigation has a starting
        // point; at least one must exist.
        GetComponentsInChildren<Button>()[0].Select();

        _isOpen = true;
    }

    public void Close()
    {
        ButtonArea.parent.gameObject.SetActive(false);
        // Requires an earlier Open, which stores ReturnPannel.
        ReturnPannel.SetActive(true);
        _isOpen = false;
    }




}
