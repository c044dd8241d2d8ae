/*
 * A timed pickup worth a random multiple of 10 that gives its value to the first Player touching
 * it, then destroys its parent.
 */
using UnityEngine;


public class Sparkles : MonoBehaviour
{
    [SerializeField] private int sparklemin;
    [SerializeField] private int sparklemax = 30;
    [SerializeField] private int sparkleamount;
    bool hasActivated = false;
    public AK.Wwise.Event _Ak_Event_Sparkle_Spawn_Play;
    [SerializeField] private float lifelength;

    public int SparkleAmount { get => sparkleamount;}

    void Start()
    {
        // Integer division drops the ones digit, e.g. min 15 and max 30 give 1..3, so 10, 20 or
        // 30; the +1 is needed because the int Random.Range excludes its upper bound.
        int sparkleMinMod = sparklemin / 10;
        int sparkleMaxMod = sparklemax / 10;
        sparkleamount = Random.Range(sparkleMinMod, sparkleMaxMod + 1) * 10;

        _Ak_Event_Sparkle_Spawn_Play.Post(gameObject);
    }

    void Update()
    {
        if (lifelength <= 0)
        {
            Destroy(transform.parent.gameObject);
        }
        else
        {
            lifelength -= Time.deltaTime;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player") && !hasActivated)
        {
            // Blocks a second award from another trigger in the same frame, since Destroy only
            // takes effect at frame end.
            hasActivated = true;
            other.gameObject.BroadcastMessage("updateScore", sparkleamount);
            Destroy(transform.parent.gameObject);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
    }
}
