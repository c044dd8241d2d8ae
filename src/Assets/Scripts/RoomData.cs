/*
 * Inspector data for a room prefab: the directions it connects, the phases it may spawn in, its
 * special roles and its selection weight, stored with TileData's flag types.
 */
using UnityEngine;

class RoomData : MonoBehaviour
{
    [SerializeField]
    public TileData.ConnectDirectionBits connectDirections;
    [SerializeField]
    public TileData.PhaseSpawnBits phases;

    [SerializeField]
    public bool isStartRoom;

    [SerializeField]
    public bool isBossRoom;

    [SerializeField]
    public bool isMiniBossRoom;

    [SerializeField]
    public bool isBridge;

    [SerializeField]
    public bool isDecorEdge;

    [SerializeField, Range(0.01f, 1f)]
    public float roomWeight = 0.1f;

}
