using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AbilityMenu : MonoBehaviour
{
    [SerializeField]
    private GameObject AbilityCardPrefab;
    [SerializeField]
    private GameObject abilityCapsulePrefab;

    [SerializeField]
    private Transform CantripsArea;
    [SerializeField]
    private Transform SpecialsArea;

    private bool Generated;

    private GameObject pauseMenu;

    private void Start()
    {

    }

    public void Open(GameObject pauseMenu)
    {
        this.pauseMenu = pauseMenu;

        if(!Generated)
        {
            SpawnCards();
        }

        var firstButton = GetComponentsInChildren<Button>()[0];

        firstButton?.Select();
    }

    //Gets the two lists of abilities from the capsule spawner, and then creates card objects to display them each in their own containers
    private void SpawnCards()
    {
        foreach(var card in AbilityCapsuleSpawner.basicAbilities)
        {

            var obj = Instantiate(AbilityCardPrefab, CantripsArea);

            var name = obj.transform.Find("Name").GetComponent<TextMeshProUGUI>();
            name.text = card.name;

            var icon = obj.transform.Find("Icon").GetComponent<Image>();
            icon.sprite = card._Sprite;

            var button = obj.GetComponentInChildren<Button>();
            button.onClick.AddListener(() => SpawnAbility(card));
        };

        foreach (var card in AbilityCapsuleSpawner.specialAbilities)
        {

            var obj = Instantiate(AbilityCardPrefab, SpecialsArea);

            var name = obj.transform.Find("Name").GetComponent<TextMeshProUGUI>();
            name.text = card.name;

            var icon = obj.transform.Find("Icon").GetComponent<Image>();
            icon.sprite = card._Sprite;

            var button = obj.GetComponentInChildren<Button>();
            button.onClick.AddListener(() => SpawnAbility(card));
        };

        Generated = true;
    }

    public void SpawnAbility(Ability ability)
    {
        var AbilityCapsule = Instantiate(abilityCapsulePrefab, transform.position, Quaternion.identity);
        AbilityCapsule.transform.position = FindAnyObjectByType<PlayerController>().transform.position;
        var abilitySlotAttach = AbilityCapsule.GetComponent<AbilitySlot>();

        if (abilitySlotAttach)
        {
            abilitySlotAttach._heldAbility = ability;
            abilitySlotAttach.slotType = ability.abilityType;
            var ui = AbilityCapsule.GetComponentInChildren<AbilityCapsuleBillboard>();

            if (ui)
            {
                ui._sprite = abilitySlotAttach._heldAbility._Sprite;
                ui.SetImage();
            }
        }
    }

    public void Close()
    {
        CantripsArea.parent.gameObject.SetActive(false);

        pauseMenu.SetActive(true);

        var firstButton = pauseMenu.GetComponentInChildren<Button>();

        firstButton?.Select();
    }
}
