using UnityEngine;

/// <summary>
/// Moves by directionToMove units per second and destroys its GameObject once more than maxLifespan
/// seconds have passed.
/// </summary>
public class FadeMoveDelete : MonoBehaviour
{
    [SerializeField] private float maxLifespan = 1f;
    [SerializeField] private Vector3 directionToMove = Vector3.zero;
    
    private float timeElapsed = 0f;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        timeElapsed += Time.deltaTime;
        
        if (timeElapsed > maxLifespan)
        {
            // Destroy takes effect at the end of the frame, so the return stops one last move.
            Destroy(gameObject);
            return;
        }
        
        transform.position += directionToMove * Time.deltaTime;
    }
}
