using UnityEngine;

public class SetupRoomSpawner : MonoBehaviour
{
    [SerializeField]
    private PrefabSpawner spawner;

    /// <summary>
    /// Used when no LevelGeneration is found.
    /// </summary>
    int scaleValue = 40; //default

    // Start is called before the first frame update
    void Start()
    {
        //Find Level Generator and get the scaling value
        GameObject levelGenerator = GameObject.Find("LevelGenerator");
        if (levelGenerator)
        {
            LevelGeneration levelGenerationScript = levelGenerator.GetComponent<LevelGeneration>();
            if (levelGenerationScript)
            {
                scaleValue = levelGenerationScript.GetScaleFactor();
            }
        }

        if (spawner)
        {
            GameObject currentSpawn = spawner.SpawnRandomObject();

            if (currentSpawn)
            {
                // Sets a uniform scale that replaces the prefab's own scale.
                currentSpawn.transform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
            }
        }
    }

}
