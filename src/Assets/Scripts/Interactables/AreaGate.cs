/*
 * Moves this object vertically between a low and a high height, 3 units apart by default, at
 * speedOfMove units per second. Awake takes the current y as the low point, or as the high point
 * when startsInUpPosition is set, and derives the other end from it. GateUp and GateDown only set
 * the target and start motion. Update then steps toward the target each frame and stops once it
 * arrives.
 */
using UnityEngine;

public class AreaGate : MonoBehaviour
{
    private float _heightToMove = 3;
    private float startHeight;
    private float endHeight;
    private float targetHeight;
    [SerializeField] private bool startsInUpPosition;
    public float speedOfMove = 0.5f;

    private bool running;

    public float heightToMove
    {
        get => _heightToMove;
        set
        {
            _heightToMove = value;
            // Recomputes only endHeight from the stored startHeight; startHeight and the current
            // target are left as they are.
            this.endHeight = this.startHeight + _heightToMove;
        }
    }

    public void Awake()
    {
        if (!startsInUpPosition)
        {
            this.startHeight = base.gameObject.transform.position.y;
            this.endHeight = startHeight + _heightToMove;
            this.targetHeight = startHeight;
        }
        else
        {
            this.endHeight = base.gameObject.transform.position.y;
            this.startHeight = endHeight - _heightToMove;
            this.targetHeight = endHeight;
        }
    }
    public void GateUp()
    {
        this.targetHeight = this.endHeight;
        this.running = true;
    }

    public void GateDown()
    {
        this.targetHeight = this.startHeight;
        this.running = true;
    }

    public void Update()
    {
        if (!running)
        {
            return;
        }
        else
        {
            if (base.gameObject.transform.position.y > targetHeight)
            {
                this.gameObject.transform.position -= new Vector3(0.0f, Time.deltaTime * this.speedOfMove, 0.0f);
                // Any overshoot is clamped to the exact target before stopping. For example, a
                // speed of 0.5 covers the default 3 units in 6 seconds.
                if (this.gameObject.transform.position.y <= targetHeight)
                {
                    this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x, targetHeight, this.gameObject.transform.position.z);
                    this.running = false;
                }
            }
            else if (base.gameObject.transform.position.y < targetHeight)
            {
                this.gameObject.transform.position += new Vector3(0.0f, Time.deltaTime * this.speedOfMove, 0.0f);
                if (this.gameObject.transform.position.y >= targetHeight)
                {
                    this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x, targetHeight, this.gameObject.transform.position.z);
                    this.running = false;
                }
            }
            else
            {
                // Already at the target, so stop; later frames then return immediately.
                this.running = false;
            }
        }
    }
}
