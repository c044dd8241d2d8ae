using UnityEngine;

public class PrefabSpawner : MonoBehaviour
{
    [SerializeField, Header("Configuration"), Range(0.0f, 100.0f)]
    private float emptyChance = 0.0f;
    [SerializeField]
    private bool spawnOnStart = false;

    // Monobehavior overloads
    void Start()
    {
        if (spawnOnStart)
        {
            SpawnRandomObject();
        }

        // In the case of shared prefabs, this object also
        //  manages the orb.
        if (transform.childCount > 0)
        {
            // Find checks only direct children by name.
            Transform orb = transform.Find("SpawnerOrb");
            if (orb != null)
            {
                Destroy(orb.gameObject);
            }
        }
    }

    [System.Serializable]
    private class SpawnablePrefab
    {
        /// <summary>
        /// The prefab to spawn.
        /// </summary>
        public GameObject prefabToSpawn;

        /// <summary>
        /// The weight given when randomizing what to spawn next.
        /// </summary>
        public float weight = 1;
    }

    //------------------------------------------------------
    // SpawnablePrefab data and logic
    //------------------------------------------------------

    // The prefabs which this object can spawn.
    [SerializeField, Header("Prefabs to Spawn\nWeights are like raffle entries.")] 
    private SpawnablePrefab[] prefabs = null;

    // Comparator used for sorting algorithm. Note this sorts by biggest first
    private static int _CompareSpawnablePrefabs(SpawnablePrefab lhs, SpawnablePrefab rhs)
    {
        // Reversed operands give a descending order by weight.
        return rhs.weight.CompareTo(lhs.weight);
    }

    /// <summary>
    /// Spawns a random object dependent on its weight value.
    /// </summary>
    public GameObject SpawnRandomObject()
    {
        // Determine whether or not to spawn anything
        if (Random.Range(0f, 100f) < emptyChance || prefabs.Length == 0)
        {
            return null;
        }

        // Determine maximum weight
        float maxWeight = 0;
        foreach (SpawnablePrefab spawnablePrefab in prefabs)
        {
            maxWeight += spawnablePrefab.weight;
        }

        // Sort by largest to smallest for the rolling algorithm
        System.Array.Sort(prefabs, _CompareSpawnablePrefabs);

        // Uses Weight distribution to decide what will be spawned
        foreach (SpawnablePrefab spawnablePrefab in prefabs)
        {
            // Rolls against the weight still left. For example, with weights 3 and 1, the first
            // roll in [0,4] hits with about 75% chance. Otherwise the remaining weight is 1, and
            // the last entry always hits when its weight is positive.
            if (Random.Range(0, maxWeight) <= spawnablePrefab.weight)
            {
                // Spawn object and ensure it's at the proper position.
                GameObject spawnedObject = GameObject.Instantiate(spawnablePrefab.prefabToSpawn, transform.position, Quaternion.identity);
                spawnedObject.transform.SetParent(null);

                return spawnedObject;
            }

            maxWeight -= spawnablePrefab.weight;
        }

        // If code reaches this point, raffle algorithm failed. Set all weights to something positive and try again.
        Debug.Log("PrefabSpawner.cs - Rolling by weights failed. Did you put negative or zero weights? No object spawned.");

        return null;
    }
}
