/*
 * Rolls once at Start whether this prop will drop sparkles, and destroys its child particle stream
 * if the roll fails. When a Player-tagged collider enters the trigger after a successful roll, it
 * sets drops and spawns sparkles through SparkleDropBase at a fixed offset. This happens up to
 * activationLimit times, and each drop removes a child particle stream.
 */
using UnityEngine;
using static UnityEngine.ParticleSystem;

public class EnviromentalPropSparkleDrop : SparkleDropBase
{
    private Vector3 adjustment = new Vector3(1, 4, 1);
    [SerializeField] private int activationLimit = 1;
    private int activationCount = 0;


    [Header("Checks if RandomRange(0f,1f) <= chanceactivated")]
    [SerializeField] private float chanceActivated = 0.33f;

    float percentRoll = 0.0f;
    bool willSpawn = false;

    // Start is called before the first frame update
    void Start()
    {
        
        percentRoll = Random.Range(0.0f,1.0f);
        // With chanceActivated 0.33, a roll of 0.2 spawns and a roll of 0.5 does not. A value of 1
        // or more always spawns.
        if (percentRoll <= chanceActivated)
        
        {
            willSpawn = true;
        }
        else
        {
            ParticleSystem animatedStream = base.gameObject.GetComponentInChildren<ParticleSystem>();

            if (animatedStream)
            {
                Destroy(animatedStream.gameObject);
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player") && willSpawn)
        {
            // The counter caps the drops. With the default limit of 1, later entries do nothing.
            if (activationCount < activationLimit)
            {
                activationCount++;
                SetDrops();

                SpawnSparkles(adjustment);

                ParticleSystem animatedStream = base.gameObject.GetComponentInChildren<ParticleSystem>();

                if (animatedStream)
                {
                    Destroy(animatedStream.gameObject);
                }
            }
        }
    }
}
