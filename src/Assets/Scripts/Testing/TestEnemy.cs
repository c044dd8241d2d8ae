using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.AI;

public class TestEnemy : MonoBehaviour
{

    [SerializeField]
    NavMeshAgent agent;

    [SerializeField]
    GameObject goal;

    [SerializeField]
    GameObject obstacle;

    [SerializeField]
    GameObject extra;

    NavMeshSurface surface;
    // Start is called before the first frame update
    void Start()
    {
        surface = GetComponent<NavMeshSurface>();

        agent.destination = goal.transform.position;

        // Invoke looks the method up by name, so renaming SpawnObstacle silently stops the spawn.
        Invoke("SpawnObstacle", 3);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void SpawnObstacle()
    {
        Instantiate(obstacle);
        Instantiate(extra);

        // The NavMesh is rebuilt after spawning so the agent paths around the new objects.
        surface.BuildNavMesh();
    }
}
