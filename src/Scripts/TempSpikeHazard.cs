/*
 * Damages any Player-tagged object in contact on every physics step, with knockback along the
 * reversed first contact normal times ten.
 */
using UnityEngine;

public class TempSpikeHazard : MonoBehaviour
{
    public float damageOnContact = 0.1f;
    private void Update()
    {
    }
    private void OnCollisionStay(Collision collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            collision.gameObject.GetComponent<EntityStats>().TakeDamage(damageOnContact,
                false, collision.contacts[0].normal * -10f,1.0f, Element.none, this.gameObject);
        }
    }
}
