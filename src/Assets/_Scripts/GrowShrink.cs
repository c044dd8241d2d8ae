/*
 * Pulses x and y scale between minScale and maxScale, taking duration seconds each way; at time 3
 * with duration 2, PingPong gives 0.5 and the scale is 1.25.
 */
using UnityEngine;

public class GrowShrink : MonoBehaviour
{
    [SerializeField] private float minScale = 0.5f;
    [SerializeField] private float maxScale = 2.0f;
    [SerializeField] private float duration = 2.0f;
    
    
    // Update is called once per frame
    void Update()
    {
        float pingPong = Mathf.PingPong(Time.time / duration, 1f);

        float scale = Mathf.Lerp(minScale, maxScale, pingPong);

        transform.localScale = new Vector3(scale, scale, 1f);
    }
}
