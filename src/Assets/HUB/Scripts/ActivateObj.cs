/*
 * Activates whichever GameObject the caller passes in, not the serialized Obj field.
 */
using UnityEngine;

public class ActivateObj : MonoBehaviour
{
    [SerializeField] GameObject Obj;
    public void ActivateObject(GameObject obj)
    {
        obj.SetActive(true);
    }
}
