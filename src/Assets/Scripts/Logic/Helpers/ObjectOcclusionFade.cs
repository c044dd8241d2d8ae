/*
 * Swaps every material slot of this object's MeshRenderer to the Resources material "Transparent"
 * while doFade is true, and puts back the materials cached at Start when it is false. Without a
 * MeshRenderer the component does nothing.
 */
using UnityEngine;

public class ObjectOcclusionFade : MonoBehaviour
{
    Material[] usualMaterials;
    Material transparentMaterial;
    MeshRenderer rend;
    public bool doFade;

    // Start is called before the first frame update
    void Start()
    {
        rend = GetComponent<MeshRenderer>();

        if (rend) {
            // Cached once; the loops below assume the renderer keeps this many slots.
            usualMaterials = rend.materials;
            transparentMaterial = Resources.Load<Material>("Transparent");
        }
        
    }

    /// <summary>
    /// Runs on the physics step, so a doFade change shows up on the next fixed update.
    /// </summary>
    void FixedUpdate()
    {
        if (rend) {
            //Fade
            if (doFade) {
                Material[] newMaterials = rend.materials;

                for (int i = 0; i < usualMaterials.Length; i++) {
                    newMaterials[i] = transparentMaterial;
                }

                rend.materials = newMaterials;
            }
            //Unfade
            else {
                if (usualMaterials != rend.materials) {
                    Material[] newMaterials = rend.materials;

                    for (int i = 0; i < usualMaterials.Length; i++) {
                        newMaterials[i] = usualMaterials[i];
                    }

                    rend.materials = newMaterials;

                }
            }
        }
    }
}
