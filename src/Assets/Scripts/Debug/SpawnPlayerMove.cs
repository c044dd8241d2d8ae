/*
 * Shifts any Player-tagged collider entering this trigger three units along +x, keeping y and z.
 */
using UnityEngine;

public class SpawnPlayerMove : MonoBehaviour
{

    void OnTriggerEnter(Collider obj)
    {
        if (obj.CompareTag("Player"))
        {
            obj.transform.position = new Vector3(obj.transform.position.x+3, obj.transform.position.y, obj.transform.position.z);
        }
    }
}
