using UnityEngine;

public class CrownScript : MonoBehaviour
{
    private float normalSize = 1f;
    private float reducedSize;

    private float scale = 1f;
    private float targetSize = 1;

    private float lerpValue;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Uses unscaled time so it keeps going while paused, at half rate: 1 after 2 seconds.
        lerpValue += Time.unscaledDeltaTime * .5f;

    }

    public void UseNormalSize()
    {
        targetSize = normalSize;
    }

    public void UseReducedSize()
    {
        targetSize = reducedSize;
    }
}
