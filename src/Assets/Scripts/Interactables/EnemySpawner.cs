/*
 * Spawns at most one random enemy prefab per call at this position, with no parent, either on
 * demand or once when the party's z progress reaches it. Each call resolves an empty chance first,
 * then a weight for each entry from its ResponseSet. It picks an entry by a sequential raffle over
 * the entries sorted by weight, highest first.
 */
using System;
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
    [SerializeField] private bool spawnOnStart = false;
    public Color gizmoColor = Color.green;

    [Serializable]
    private class SpawnableEnemy
    {
        public GameObject prefabToSpawn;
        public ResponseSet probabilityResponse;

        [HideInInspector] public float weight;

        public void CalculateWeight(ResponseContext context)
        {
            weight = Mathf.Max(probabilityResponse.ResolveAsFloat(context), 0.0f);
        }
    }

    [Header("Empty Chance is 0.0 - 1.0")]
    [SerializeField] private ResponseSet emptyChanceResponse;

    [Header("Enemies to Spawn\nOutputs are normalized into\nprobability, like raffle entries.")]
    [SerializeField] private SpawnableEnemy[] prefabs;

    private static int _CompareSpawnablePrefabs(SpawnableEnemy lhs, SpawnableEnemy rhs)
    {
        return rhs.weight.CompareTo(lhs.weight);
    }

    public GameObject SpawnRandomObject()
    {
        ResponseContext context = new ResponseContext(this.gameObject, null, null, null);

        // Values of 0 or less never skip; values of 1 or more always return null.
        float emptyChance = emptyChanceResponse.ResolveAsFloat(context);

        //check if it is empty and return if successful
        if (emptyChance > 0.0f &&  UnityEngine.Random.Range(0.0f, 1.0f) <= emptyChance)
        {
            return null;
        }

        // First calculate the weights. Weights are like raffle tickets; outputs will be normalized probability values.
        float totalWeight = 0.0f;
        foreach (SpawnableEnemy spawnable in prefabs)
        {
            // Entries without a prefab get no weight and are skipped again in the pick, so they
            // add no tickets.
            if (spawnable.prefabToSpawn == null) continue;
            spawnable.CalculateWeight(context);
            totalWeight += spawnable.weight;
        }

        // Sort the weights by score descending
        Array.Sort(prefabs, _CompareSpawnablePrefabs);

        // Use random value to pick one
        foreach (SpawnableEnemy spawnable in prefabs)
        {
            if (spawnable.prefabToSpawn == null) continue;

            // Example with weights 2, 1, 1 (total 4): the first wins at 2/4; otherwise the total
            // is 2 and the second wins half of the time; otherwise the last wins. That gives 50%,
            // 25% and 25%.
            if (UnityEngine.Random.Range(0.0f, totalWeight) <= spawnable.weight)
            {
                GameObject instantiatedObject = Instantiate(spawnable.prefabToSpawn, this.transform.position, Quaternion.identity);
                instantiatedObject.transform.SetParent(null);
                return instantiatedObject;
            }
            totalWeight -= spawnable.weight;
        }

        return null;
    }

    public void Update()
    {
        // Clearing the flag before spawning makes this spawn happen only once.
        if (spawnOnStart && PartyInfo.instance.WithinPlayerZProgress(transform.position.z))
        {
            spawnOnStart = false;
            SpawnRandomObject();
        }
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = gizmoColor;
        Gizmos.DrawSphere(transform.position, 1.3f);
    }
}
