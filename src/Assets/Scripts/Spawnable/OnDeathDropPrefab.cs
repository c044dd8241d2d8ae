using UnityEngine;

public class OnDeathDropPrefab : MonoBehaviour
{
    [SerializeField, Header("Also attach a PrefabSpawner component.")]
    PrefabSpawner spawner;

    void Start()
    {
        // Falls back to a PrefabSpawner on this object when none is assigned.
        if (spawner == null)
        {
            spawner = gameObject.GetComponent<PrefabSpawner>();
        }
    }

    void Update()
    {   
        
    }

    public void OnDestroy()
    {
        // During level destruction on exit, ignore this
        //  by first checking if the scene is loading.
        //  This prevents new sparkles from spawning upon world exit.
        if (!this.gameObject.scene.isLoaded) {
            return;
        }
        
        // Only on deletion of this object, create an instance of the drop.
        if (spawner != null)
        {
            spawner.SpawnRandomObject();
        }
    }
}
