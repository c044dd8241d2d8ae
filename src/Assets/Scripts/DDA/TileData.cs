/*
 * Plain data record for one grid tile: its allowed connection directions, the phases it spawns in,
 * its position, collapse state and candidate orientations.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileData
{
    [System.Flags]
    public enum ConnectDirectionBits
    {
        /// <summary>
        /// Flags are four bits apart, so values combine with bitwise OR; for example, north plus
        /// south is 1 | 256 = 257.
        /// </summary>
        DIR_NORTH = 1 << 0,
        DIR_EAST = 1 << 4,
        DIR_SOUTH = 1 << 8,
        DIR_WEST = 1 << 12,
        DEBUG_DO_NOT_SELECT = 1 << 16
    }
    [System.Flags]
    public enum PhaseSpawnBits
    {
        PHASE_NONE = 0,
        PHASE_DEV1 = 1 << 0,
        PHASE_DEV2 = 1 << 4,
        PHASE_DEV3 = 1 << 8,
        DEBUG_DO_NOT_SELECT = 1 << 12
    }

    public ConnectDirectionBits tileOrientation;
    public PhaseSpawnBits tilePhase;
    public Vector2Int tilePos = new Vector2Int(0, 0);
    public bool isCollapsed;
    public List<ConnectDirectionBits> tileOrientationPool;
    public GameObject tileObject;
    public float tileWeight;
    public bool isRiver;
    public bool isBridge;
    public bool isMiniBossEncounter;
}
