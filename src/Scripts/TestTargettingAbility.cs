/*
 * Logs every collider inside a box at the caster, sized by the caster's scale times _scale, and
 * draws that box in red for debugging. Activation always reports success.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewAbility", menuName = "Ability/TestTargetingAbility")]
public class TestTargettingAbility : Ability
{
    public override bool Activate(Transform transf, UnityEngine.Events.UnityEvent deactivateEvent)
    {
        // OverlapBox takes half extents. For example, localScale (2,2,2) with _scale 1.5 gives
        // (1.5,1.5,1.5), a 3-unit cube that matches the box drawn below.
        Collider[] hitColliders = Physics.OverlapBox(transf.position, transf.localScale * _scale / 2, transf.rotation);
        for (var i = 0; i < hitColliders.Length; i++)
        {
            Debug.Log("Hit : " + hitColliders[i].name + i);
        }
        DrawDebugBox(transf.position,transf.rotation, transf.localScale * _scale, Color.red);
        return true;
    }

    public void DrawDebugBox(Vector3 pos, Quaternion rot, Vector3 scale, Color c) 
    {
        // create matrix
        Matrix4x4 m = new Matrix4x4();
        // Maps the unit cube, with corners at ±0.5, onto the given position, rotation and full
        // size, so scale here is the whole box size, not half of it.
        m.SetTRS(pos, rot, scale);

        var point1 = m.MultiplyPoint(new Vector3(-0.5f, -0.5f, 0.5f));
        var point2 = m.MultiplyPoint(new Vector3(0.5f, -0.5f, 0.5f));
        var point3 = m.MultiplyPoint(new Vector3(0.5f, -0.5f, -0.5f));
        var point4 = m.MultiplyPoint(new Vector3(-0.5f, -0.5f, -0.5f));
        
        
        var point5 = m.MultiplyPoint(new Vector3(-0.5f, 0.5f, 0.5f));
        var point6 = m.MultiplyPoint(new Vector3(0.5f, 0.5f, 0.5f));
        var point7 = m.MultiplyPoint(new Vector3(0.5f, 0.5f, -0.5f));
        var point8 = m.MultiplyPoint(new Vector3(-0.5f, 0.5f, -0.5f));

        // The bottom ring, the top ring and then the four verticals make up the twelve edges;
        // without a duration, each line lasts one frame.
        Debug.DrawLine(point1, point2, c);
        Debug.DrawLine(point2, point3, c);
        Debug.DrawLine(point3, point4, c);
        Debug.DrawLine(point4, point1, c);
        
        Debug.DrawLine(point5, point6, c);
        Debug.DrawLine(point6, point7, c);
        Debug.DrawLine(point7, point8, c);
        Debug.DrawLine(point8, point5, c);
        
        Debug.DrawLine(point1, point5, c);
        Debug.DrawLine(point2, point6, c);
        Debug.DrawLine(point3, point7, c);
        Debug.DrawLine(point4, point8, c);
    }
}
