using UnityEngine;

public class LockRotationIdentity : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Resets the world rotation every frame so the object stays axis-aligned however its
        // parent turns.
        transform.rotation = Quaternion.identity;
    }
}
