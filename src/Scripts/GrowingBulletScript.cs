using UnityEngine;

/// <summary>
/// Bullet script that makes the bullet grow over time. 
/// </summary>
public class GrowingBulletScript : BulletScript
{
    public float growthRate = 0.25f;

    protected override void Update()
    {
        base.Update();

        // Size grows in step with distance traveled. For example, _scale 1 and growthRate 0.25
        // give 3 after 8 units.
        transform.localScale = Vector3.one * (_heldAbility._scale + _totalDistance * growthRate);
    }
}
