using UnityEngine;

public class Billboard : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        //This object rotates to always face the camera
        transform.LookAt(Camera.main.transform.position, Vector3.up);
    }
}
