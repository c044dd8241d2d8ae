/*
 * Pause-menu screen that lists every basic and special ability from AbilityCapsuleSpawner as cards
 * in two areas. Open remembers the calling pause menu, builds the cards on first use, and selects
 * the first button for controller navigation. Pressing a card spawns a capsule holding that
 * ability at a player's position. Close hides the menu and hands focus back to the pause menu.
 */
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

    /// <summary>
    /// Set after the first build so reopening the menu does not add a second set of cards.
    /// </summary>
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
        foreach(var ability in AbilityCapsuleSpawner.basicAbilities)
        {

            // The card prefab needs children named Name (a TextMeshProUGUI) and Icon (an Image),
            // plus a Button.
            var obj = Instantiate(AbilityCardPrefab, CantripsArea);

            var name = obj.transform.Find("Name").GetComponent<TextMeshProUGUI>();
            name.text = ability.name;

            var icon = obj.transform.Find("Icon").GetComponent<Image>();
            icon.sprite = ability._Sprite;

            var button = obj.GetComponentInChildren<Button>();
            // Each foreach iteration has its own ability variable, so every listener spawns the
            // ability of its own card.
            button.onClick.AddListener(() => SpawnAbility(ability));
        };

        foreach (var ability in AbilityCapsuleSpawner.specialAbilities)
        {

            var obj = Instantiate(AbilityCardPrefab, SpecialsArea);

            var name = obj.transform.Find("Name").GetComponent<TextMeshProUGUI>();
            name.text = ability.name;

            var icon = obj.transform.Find("Icon").GetComponent<Image>();
            icon.sprite = ability._Sprite;

            var button = obj.GetComponentInChildren<Button>();
            button.onClick.AddListener(() => SpawnAbility(ability));
        };

        Generated = true;
    }

    public void SpawnAbility(Ability ability)
    {
        var abilityCapsule = Instantiate(abilityCapsulePrefab, transform.position, Quaternion.identity);
        // FindAnyObjectByType returns one PlayerController with no set order, so with several
        // players the capsule lands on any one of them.
        abilityCapsule.transform.position = FindAnyObjectByType<PlayerController>().transform.position;
        var abilitySlotAttach = abilityCapsule.GetComponent<AbilitySlot>();

        if (abilitySlotAttach)
        {
            abilitySlotAttach._heldAbility = ability;
            abilitySlotAttach.slotType = ability.abilityType;
            // Instantiate has already run the billboard's Awake before the ability was assigned,
            // so the icon is refreshed here by hand.
            var ui = abilityCapsule.GetComponentInChildren<AbilityCapsuleBillboard>();

            if (ui)
            {
                ui._sprite = abilitySlotAttach._heldAbility._Sprite;
                ui.SetImage();
            }
        }
    }

    public void Close()
    {
        // The parent of CantripsArea is treated as the menu's root panel.
        CantripsArea.parent.gameObject.SetActive(false);

        pauseMenu.SetActive(true);

        var firstButton = pauseMenu.GetComponentInChildren<Button>();

        firstButton?.Select();
    }
}
