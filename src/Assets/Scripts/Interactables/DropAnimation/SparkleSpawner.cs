/*
 * Spawns sparkles using the serialized adjustment offset when an encounter asks.
 */
using UnityEngine;

public class SparkleSpawner : SparkleDropBase
{

    [SerializeField] private Vector3 adjustment =new Vector3(2,3,2);

    public void EncounterSparkleSpawn()
    {
        SpawnSparkles(adjustment);
    }

}
