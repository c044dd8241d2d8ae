/*
 * Destroys any bullet entering its trigger on layer 10 whose originator's tag differs from this
 * bullet's originator's, and posts the hit sound. It replaces the base trigger handling, so
 * destroyOnCollide has no effect here.
 */
using UnityEngine;

public class ShieldBullet : BulletScript
{
    protected override void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 10)
        {
            BulletScript otherBullet = other.gameObject.GetComponent<BulletScript>();
            if (otherBullet == null) //bullet doesn't have a bullet script
                return;
            if (otherBullet._originatorEntity.tag !=
                this._originatorEntity.tag)
            {
                if(parentAbility._Ak_Event_OnHit_Play.IsValid())
                {
                    parentAbility._Ak_Event_OnHit_Play.Post(this.gameObject);
                }
                otherBullet.StartCoroutine(otherBullet.DestroyBullet());
            }
        }
    }
}
