/*
 * Counts the solid colliders that overlap this trigger on two layers, so callers can ask whether
 * the player stands on ground or, more loosely, on either kind of ground.
 */
using UnityEngine;

// Required Components or Locations:
// GroundDetector script -> GroundDetector

public class PlayerGroundDetector : MonoBehaviour
{
    int ground = 12;
    int unsafeGround = 18;

    /// <summary>
    /// Enter and exit use the same filter, so each counted collider adds one and later removes one,
    /// and several overlapping colliders on one layer each count separately.
    /// </summary>
    private int ContactCount;
    private int unsafeContactCount;

    private void OnTriggerEnter(Collider other)
    {
        if (!other.isTrigger && other.tag != "DeathPlane" && other.gameObject.layer == ground)
        {
            ContactCount++;
        }
        if (!other.isTrigger && other.tag != "DeathPlane" && other.gameObject.layer == unsafeGround)
        {
            unsafeContactCount++;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.isTrigger && other.tag != "DeathPlane" && other.gameObject.layer == ground)
        {
            ContactCount--;
        }
        if (!other.isTrigger && other.tag != "DeathPlane" && other.gameObject.layer == unsafeGround)
        {
            unsafeContactCount--;
        }
    }

    public bool IsGrounded()
    {
         // If any part of our collider is touching any part of a ground collider
        if (ContactCount > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true if either count is above zero, so a collider on the unsafeGround layer alone is
    /// enough.
    /// </summary>
    public bool IsUnsafeGrounded()
    {
        if (IsGrounded())
        {
            return true;
        }

        if (unsafeContactCount > 0)
        {
            return true;
        }
        return false;
    }
}
