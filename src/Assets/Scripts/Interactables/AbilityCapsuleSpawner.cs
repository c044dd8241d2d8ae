/*
 * Spawns one ability capsule at this spawner's position. It spawns on demand through
 * SpawnRandomObject, or once from Update when the party's z progress reaches it. The first Awake
 * of any instance loads every basic, consumable and special Ability from Resources into static
 * lists that all spawners share. A spawn first rolls the empty chance. It then picks an ability by
 * raffle-style weights from abilitiesToSpawn, or, when that array is empty, shuffles the static
 * lists filtered by type and element and takes the first match. The chosen ability goes into the
 * capsule's AbilitySlot and sets its billboard sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AbilityCapsuleSpawner : MonoBehaviour
{
    [SerializeField] private GameObject abilityCapsulePrefab;

    public Color gizmoColor = Color.cyan;

    [Header("Configuration")]
    [Header("Empty Chance is 0.0 - 1.0")]
    [SerializeField] private ResponseSet emptyChanceResponse;

    /// <summary>
    /// When set, Update spawns once after the party reaches this z. SpawnRandomObject also lifts
    /// the capsule 15 units while this flag is still set.
    /// </summary>
    [SerializeField] private bool spawnOnStart = false;

    // Ability lists
    public static List<Ability> basicAbilities;
    public static List<Ability> consumableAbilities;
    public static List<Ability> specialAbilities;

    [System.Serializable]
    private class SpawnableAbility
    {
        public Ability ability;
        public ResponseSet probabilityResponse;

        [HideInInspector] public float weight;

        public void CalculateWeight(ResponseContext context)
        {
            // Negative resolved values clamp to 0, so such an entry gets no tickets; for example,
            // -2 becomes 0.
            weight = Mathf.Max(probabilityResponse.ResolveAsFloat(context), 0.0f);
        }
    }

    [Header("HELLO! These weights are like raffle tickets")]
    [SerializeField] private SpawnableAbility[] abilitiesToSpawn;

    [Header("The following options are Legacy supported so nothing breaks.\nDo not have to use this is you used the above array.")]
    [Header("Abilities are grabbed from Ability/Resources subfolders.")]
    [SerializeField] private bool limitByType = false;
    [SerializeField] private AbilityType abilityType;
    [SerializeField] private bool limitByElement = false;
    [SerializeField] private Element elementType;

    /// <summary>
    /// Static, so the Resources load runs once for all instances instead of once per spawner.
    /// </summary>
    private static bool abilitiesLoaded = false;
    private static System.Random RNG = new System.Random();

    private void _LoadAbilities()
    {
        // load and cast the resources in their folders
        UnityEngine.Object[] basicAbilityTemp = Resources.LoadAll(Constants.PATH_ABILITIES_BASIC, typeof(Ability));
        Ability[] basicAbilityObjs = (basicAbilityTemp == null) ? null : Array.ConvertAll<UnityEngine.Object, Ability>(basicAbilityTemp, delegate (UnityEngine.Object item) { return item as Ability; });

        UnityEngine.Object[] consumableTemp = Resources.LoadAll(Constants.PATH_ABILITIES_CONSUMABLE, typeof(Ability));
        Ability[] consumableObjs = (consumableTemp == null) ? null : Array.ConvertAll<UnityEngine.Object, Ability>(consumableTemp, delegate (UnityEngine.Object item) { return item as Ability; });

        UnityEngine.Object[] specialTemp = Resources.LoadAll(Constants.PATH_ABILITIES_SPECIAL, typeof(Ability));
        Ability[] specialObjs = (specialTemp == null) ? null : Array.ConvertAll<UnityEngine.Object, Ability>(specialTemp, delegate (UnityEngine.Object item) { return item as Ability; });

        // initialize the lists
        if (basicAbilityObjs != null)
            basicAbilities = new List<Ability>(basicAbilityObjs);
        else
            basicAbilities = new List<Ability>();

        if (consumableObjs != null)
            consumableAbilities = new List<Ability>(consumableObjs);
        else
            consumableAbilities = new List<Ability>();

        if (specialObjs != null)
            specialAbilities = new List<Ability>(specialObjs);
        else
            specialAbilities = new List<Ability>();

        abilitiesLoaded = true;
    }

    private void Awake()
    {
        if (!abilitiesLoaded)
            _LoadAbilities();

        // Destroys a child named SpawnerOrb, if there is one, when play starts; other children are
        // kept.
        if (this.transform.childCount > 0)
        {
            Transform child = this.transform.Find("SpawnerOrb");
            if (child != null)
            {
                Destroy(child.gameObject);
            }
        }
    }

    public void Update()
    {
        // Checked every frame until the party's progress covers this z. Clearing the flag before
        // spawning makes the spawn happen only once.
        if (spawnOnStart && PartyInfo.instance.WithinPlayerZProgress(transform.position.z))
        {
            spawnOnStart = false;
            SpawnRandomObject();
        }
    }

    public GameObject SpawnRandomObject()
    {
        if (abilityCapsulePrefab == null) return null;

        ResponseContext context = new ResponseContext(this.gameObject, null, null, null);
        float chance = emptyChanceResponse.ResolveAsFloat(context);
        // Example: with chance 0.3, the call returns null when the roll lands in [0, 0.3], about
        // 30% of calls. A chance of 0 or below never skips.
        if (chance > 0.0f && UnityEngine.Random.Range(0.0f, 1.0f) <= chance)
        {
            return null;
        }

        Ability ability = null;

        // if the weighted array is populated, use it
        if (abilitiesToSpawn.Length > 0)
        {
            // A non-empty weighted array takes precedence, and limitByType and limitByElement are
            // then ignored.
            ability = SpawnRandomFromArray(context);
        }
        // legacy support - use old system
        else
        {
            // we need to grab all abilities and add them to a list where we can remove items.
            List<Ability> availableAbilities = new List<Ability>();

            // first, grab all abilities that match our requirements and add them to the list above.
            if (!limitByType)
            {
                // AddRange copies references into this fresh list, so the shuffle below reorders
                // it without touching the static lists.
                availableAbilities.AddRange(basicAbilities);
                availableAbilities.AddRange(consumableAbilities);
                availableAbilities.AddRange(specialAbilities);
            }
            else
            {
                // Any other AbilityType value adds nothing, which leads to the null return below.
                switch (abilityType)
                {
                    case AbilityType.A_Basic:
                        availableAbilities.AddRange(basicAbilities);
                        break;
                    case AbilityType.A_Consumable:
                        availableAbilities.AddRange(consumableAbilities);
                        break;
                    case AbilityType.A_Special:
                        availableAbilities.AddRange(specialAbilities);
                        break;
                }
            }

            // next, pick an item from the list we have confidence in meeting our requirements
            // if list is empty, return null
            if (availableAbilities.Count == 0)
            {
                return null;
            }

            // this queue is sorted randomly
            Queue<Ability> abilityQueue = _GenerateShuffledAbilityQueue(availableAbilities);

            // if we matter about elements, match them
            if (limitByElement)
            {
                // Dequeues in shuffled order until an entry matches elementType. If none does,
                // ability stays null and the spawn returns null.
                while (abilityQueue.Count > 0)
                {
                    Ability candidate = abilityQueue.Dequeue();
                    if (candidate.elementType == elementType)
                    {
                        ability = candidate;
                        break;
                    }
                }
            }
            else
            {
                ability = abilityQueue.Dequeue();
            }
        }

        if (ability == null) return null;

        Vector3 initialPosition = this.transform.position;
        // Update clears spawnOnStart before it calls in, so this 15-unit lift applies only to
        // calls made while the flag is still set.
        if (spawnOnStart)
        {
            initialPosition += new Vector3(0.0f, 15.0f, 0.0f);
        }

        GameObject instantiatedObject = Instantiate(abilityCapsulePrefab, initialPosition, Quaternion.identity);
        if (instantiatedObject == null) return null;

        instantiatedObject.transform.SetParent(null);

        AbilitySlot slot = instantiatedObject.GetComponent<AbilitySlot>();

        if (slot)
        {
            slot._heldAbility = ability;

            slot.slotType = ability.abilityType;
            AbilityCapsuleBillboard billboard = instantiatedObject.GetComponentInChildren<AbilityCapsuleBillboard>();
            if (billboard)
            {
                billboard._sprite = slot._heldAbility._Sprite;
                billboard.SetImage();
            }
        }

        return instantiatedObject;
    }
    /// <summary>
    /// The reversed comparison sorts by weight descending; for example, weights 1, 5, 3 become 5,
    /// 3, 1.
    /// </summary>
    private static int _CompareSpawnableAbilities(SpawnableAbility lhs, SpawnableAbility rhs)
    {
        return rhs.weight.CompareTo(lhs.weight);
    }
    public Ability SpawnRandomFromArray(ResponseContext context)
    {
        // First calculate the weights. Weights are like raffle tickets; outputs will be normalized probability values.
        float totalWeight = 0.0f;
        foreach (SpawnableAbility spawnable in abilitiesToSpawn)
        {
            spawnable.CalculateWeight(context);
            totalWeight += spawnable.weight;
        }

        // Sort the weights by score descending
        Array.Sort(abilitiesToSpawn, _CompareSpawnableAbilities);

        // Use random value to pick one
        foreach (SpawnableAbility spawnable in abilitiesToSpawn)
        {
            // Each step draws in [0, remaining total] and keeps this entry if the draw is at most
            // its weight; otherwise it removes the entry's tickets. With weights 3 and 1, the
            // first wins 3/4 of the time; otherwise the total drops to 1 and the second always
            // wins. With all weights at 0, the first entry is returned. The sort leaves the
            // serialized array in this order after the call.
            if (UnityEngine.Random.Range(0.0f, totalWeight) <= spawnable.weight)
            {
                return spawnable.ability;
            }
            totalWeight -= spawnable.weight;
        }
        return null;
    }

    private static Queue<Ability> _GenerateShuffledAbilityQueue(List<Ability> abilities)
    {
        // Fisher-Yates shuffle
        int count = abilities.Count;
        for (int i = 0; i < count - 1; i++)
        {
            // j ranges over i to count-1, so each position swaps with itself or a later entry. For
            // example, with count 4 and i 1, j is picked from 1 to 3.
            int j = i + RNG.Next(count - i);
            Ability temp = abilities[j];
            abilities[j] = abilities[i];
            abilities[i] = temp;
        }

        Queue<Ability> queue = new Queue<Ability>(abilities);
        return queue;
    }

    /// <summary>
    /// Editor marker: a sphere of radius 1.3 in gizmoColor at the spawner's position.
    /// </summary>
    public void OnDrawGizmos()
    {
        Gizmos.color = gizmoColor;
        Gizmos.DrawSphere(transform.position, 1.3f);
    }
}
