/*
 * Bullet variant whose four chain points follow start and end anchors every frame, after the base
 * BulletScript update. The bullet and the last two points sit at endPos, and the first two points
 * sit at the start position.
 */
using UnityEngine;

public class BulletChainScript : BulletScript
{
    public GameObject pos1;
    public GameObject pos2;
    public GameObject pos3;
    public GameObject pos4;
    public Transform startPos;
    public Transform endPos;
    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
        SetChainPositions(startPos != null ? startPos.position : transform.position);
    }

    /// <summary>
    /// A null anchor leaves its points where they are. Update passes startPos's position when it is
    /// set, otherwise the bullet's own position.
    /// </summary>
    public void SetChainPositions(Vector3 startPosition)
    {
        if (endPos != null)
        {
            transform.position = endPos.position;
            pos4.transform.position = endPos.position;
            pos3.transform.position = endPos.position;
        }
        if (startPos != null)
        {
            pos2.transform.position = startPosition;
            pos1.transform.position = startPosition;
        }
    }
}
