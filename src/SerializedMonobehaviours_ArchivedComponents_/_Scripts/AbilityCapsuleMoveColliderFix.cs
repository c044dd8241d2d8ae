/*
 * Each LateUpdate, moves this object onto the sphere's world position and then zeroes the sphere's
 * local position.
 */
using UnityEngine;

public class AbilityCapsuleMoveColliderFix : MonoBehaviour
{
	public GameObject sphere;

	void LateUpdate()
    {
		if(sphere != null)
        {
			transform.position = sphere.transform.position;
			sphere.transform.localPosition = Vector3.zero;
        }
    }
}
