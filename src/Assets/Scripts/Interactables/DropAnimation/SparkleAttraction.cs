/*
 * Pulls its parent object toward a Player-tagged collider while that collider stays in this
 * trigger, at speed units per second. Entering sets the target and staying refreshes it to the
 * player's position. Leaving, or arriving within 0.0001 units, stops the motion.
 */
using UnityEngine;

public class SparkleAttraction : MonoBehaviour
{
  bool hasTarget;
  [SerializeField]  float speed=1;
  [SerializeField]  Vector3 targetPosition;
    void Start()
    {
        
    }

    void Update()
    {
        if (this.hasTarget)
        {
            float step = Time.deltaTime * this.speed;
            var parentTransform = transform.parent;
            // Moves the parent, not this object, so the trigger travels with it.
            parentTransform.position = Vector3.MoveTowards(parentTransform.position, this.targetPosition, step);

            if (Vector3.Distance(parentTransform.position, this.targetPosition) < 0.0001f)  // Small distance threshold
            {
                this.hasTarget = false;
            }
        }
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player")&&!hasTarget)
        {
            hasTarget = true;
            targetPosition = other.transform.position;
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.CompareTag("Player")&& hasTarget)
        {
            targetPosition = other.transform.position;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Player") && hasTarget)
        {
            hasTarget = false;
        }
    }
}
