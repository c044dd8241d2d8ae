using UnityEngine;
using UnityEngine.AI;

public class EnemySparkleDrop : SparkleDropBase
{
    /// <summary>
    /// A fixed offset handed to SpawnSparkles on every death.
    /// </summary>
    private Vector3 adjustment = new Vector3(1, 1.5f, 1);
    // OnDeath is called when the DeathBehavior component of the object
    // calls this in sync with the animation complete event.
    // This spawns the sparkles before the object is even deleted, 
    // which is helpful.
    public void OnDeath()
    {
        SpawnSparkles(adjustment);
    }
}
