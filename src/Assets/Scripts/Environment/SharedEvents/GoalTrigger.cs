using UnityEngine;

public class GoalTrigger : MonoBehaviour
{
    [SerializeField] private GameObject spawnObject; // Object to spawn when goal is hit
    [SerializeField] private GameObject despawnObject; // Object to Despawn when goal is hit
    public AK.Wwise.Event _Ak_SoccerGoal_Play;
	// Start is called before the first frame update
	void Start()
    {
        // Both objects must be assigned, or Start throws.
        spawnObject.SetActive(false);
        despawnObject.SetActive(true);
	}

    private void OnTriggerEnter(Collider other)
    {
        // Requires both layer 11 and the name "Ball". The activeSelf check keeps the goal sound to
        // the first scoring hit only.
        if (other.gameObject.layer == 11 & other.gameObject.name == "Ball" & !spawnObject.activeSelf)
        {
            _Ak_SoccerGoal_Play.Post(gameObject);
            spawnObject.SetActive(true); // Turn on trap door platform
        }

        // Runs separately from the spawn check, so each object is switched only while it is still
        // in its starting state.
        if (other.gameObject.layer == 11 & other.gameObject.name == "Ball" & despawnObject.activeSelf)
        {
            despawnObject.SetActive(false);
        }
    }
}
