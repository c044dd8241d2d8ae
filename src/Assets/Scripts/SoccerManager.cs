/*
 * Returns the ball to its starting position whenever it leaves this object's trigger volume.
 */
using UnityEngine;

public class SoccerManager : MonoBehaviour
{
    [SerializeField] private GameObject ball;

    private Vector3 spawnPos;
    void Start()
    {
        if (ball)
        {
            spawnPos = ball.transform.position;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject == ball)
        {
            ball.transform.position = spawnPos;
        }
    }
}
