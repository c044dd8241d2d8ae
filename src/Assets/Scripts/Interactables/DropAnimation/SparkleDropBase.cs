/*
 * Spawns a burst of sparkles around this object, with the count rolled in Start from the DropType.
 * All instances share the sparkle prefab through a static field loaded from Resources. Each
 * sparkle is placed on a horizontal circle and pushed back toward the center.
 */
using UnityEngine;

public class SparkleDropBase : MonoBehaviour
{
    [Header("Low - 1-3 Sparkles")]
    [Header("Medium - 4-7 Sparkles")]
    [Header("High - 7-10 Sparkles")]
    [Header("Boss - 11-5 Sparkles")]
    [SerializeField] private DropType sparkleAmount;
    private static GameObject sparkle;
    private int amountofOrbs;

    void Start()
    {
        if (sparkle == null)
        {
            sparkle = Resources.Load<GameObject>("SparkleBase");
        }
        SetDrops();
    }

    void Update()
    {

    }

    public void SpawnSparkles(Vector3 adjustmentvalues)
    {
       
        if (sparkle == null)
        {
          sparkle = Resources.Load<GameObject>("SparkleBase");
        }
        Vector3 currentPos = transform.position;

        for (int i = amountofOrbs; i > 0; i--)
        {
            Vector3 start = Vector3.zero;
            start.x = Random.Range(-1f, 1f);
            start.z = Random.Range(-1f, 1f);
            // A random xz direction scaled by adjustment.x sets the circle radius. adjustment.y
            // raises the spawn point, so launchdir also points downward.
            start.Normalize();
            start *= adjustmentvalues.x;
            currentPos.x = transform.position.x + start.x;
            currentPos.y = transform.position.y + adjustmentvalues.y;
            currentPos.z = transform.position.z + start.z;
            GameObject spawnedSparkle = Instantiate(sparkle, currentPos, transform.rotation);
            Vector3 launchdir = transform.position - currentPos;
            launchdir.Normalize();
            spawnedSparkle.GetComponent<Rigidbody>().AddForce(launchdir * 100);
        }
    }

    public void SetDroptype(DropType dropType)
    {
        // Changing the type doesn't re-roll the count; SetDrops must run again for it to apply.
        sparkleAmount = dropType;
    }

   public void SetDrops()
    {
        if (sparkleAmount == DropType.low)
        {
            // Integer Random.Range excludes the maximum, so low yields 1 to 3 and boss yields 11
            // to 15.
            amountofOrbs = Random.Range(1, 4);
        }
        if (sparkleAmount == DropType.medium)
        {
            amountofOrbs = Random.Range(4, 8);
        }
        if (sparkleAmount == DropType.high)
        {
            amountofOrbs = Random.Range(7, 11);
        }
        if (sparkleAmount == DropType.boss)
        {
            amountofOrbs = Random.Range(11, 16);
        }
    }

   

}
