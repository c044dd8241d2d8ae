/*
 * The right arrow cycles the first head material through the eyes array, and the up arrow changes
 * which hat is active; each index wraps to zero at the end of its array.
 */
using UnityEngine;

public class CatCustomizerTest : MonoBehaviour
{
    public Material[] eyes;
    public MeshRenderer head;
    private int index;

    public GameObject[] hats;
    private int hI;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.RightArrow))
        {
            // The materials array is copied, edited and assigned back, because changing the
            // returned array alone does not update the renderer.
            Material[] oldMats = head.materials;
            index++;
            if(index == eyes.Length) {index = 0;}
            oldMats[0] = eyes[index];
            head.materials = oldMats;
        }

        if(Input.GetKeyDown(KeyCode.UpArrow))
        {
            hats[hI].SetActive(false);
            hI++;
            if(hI == hats.Length) {hI = 0;}
            hats[hI].SetActive(true);
        }
    }
}
