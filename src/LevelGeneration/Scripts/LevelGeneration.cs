/*
 * Builds a grid level procedurally and spawns room prefabs into the scene. Start seeds Unity's
 * Random and calls ReloadMap, which runs the whole pipeline in order. That pipeline loads room
 * prefabs once into static lists keyed by their connection bits, creates a tile grid, gives every
 * tile a pool of candidate direction combinations, and carves two rivers with one bridge each. It
 * then collapses tiles in order of lowest entropy, and each collapse prunes its neighbours' pools
 * so that openings match. A breadth-first search from the bottom-middle tile to the top-middle
 * tile validates the layout: a failed layout is generated again, unreachable tiles become edge
 * props, and the rest become rooms with path arrows, start and boss rooms, border decor and a
 * baked navmesh. All methods share tileMap, which is indexed as x + z * xMapSize, along with the
 * river lists and the per-phase reachable-tile counters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.AI;
using Unity.AI.Navigation;
using System.Runtime.CompilerServices;
using System.Linq;
using ConnectDirectionBits = TileData.ConnectDirectionBits;
using PhaseSpawnBits = TileData.PhaseSpawnBits;

/// <summary>
/// Per-layout state lives in instance fields that ReloadMap rebuilds. The room prefab lists are
/// static, so they outlive the scene reloads that OnReset triggers and are filled only once.
/// </summary>
public class LevelGeneration : MonoBehaviour
{
    // Vars
    private TileData[] tileMap = null;
    /// <summary>
    /// Tiles of the lower river, in the order _DesignateRivers marked them. The tile chosen as the
    /// bridge is removed from this list before river neighbours are pruned, so the bridge's
    /// neighbours may still open toward it.
    /// </summary>
    private List<TileData> riverOneToTwo = null;
    /// <summary>
    /// Tiles of the upper river, handled the same way as riverOneToTwo, including removal of its
    /// bridge tile before neighbour pruning.
    /// </summary>
    private List<TileData> riverTwoToThree = null;

    // Debug
    private Vector3[] shortPathPoints = null;

    // Room Lists for Dynamic Spawning
    private static List<GameObject> roomList_N = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_NE = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_NS = null; // Created in _LoadRoomData()
    /// <summary>
    /// Holds north-south prefabs whose RoomData is flagged as a bridge. Only tiles picked as river
    /// crossings draw from this list, because _ChooseTileTypeFromOrientation checks isBridge.
    /// </summary>
    private static List<GameObject> roomList_NS_Bridge = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_NW = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_NES = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_NEW = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_NSW = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_NESW = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_E = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_ES = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_ESW = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_EW = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_S = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_SW = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_W = null; // Created in _LoadRoomData()

    /// <summary>
    /// Mini-boss lists exist only for combinations that contain north. The tile below each bridge
    /// is forced to open north and is the only tile flagged for a mini-boss encounter.
    /// </summary>
    private static List<GameObject> roomList_NESW_MiniBoss = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_NES_MiniBoss = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_NEW_MiniBoss = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_NSW_MiniBoss = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_NE_MiniBoss = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_NS_MiniBoss = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_NW_MiniBoss = null; // Created in _LoadRoomData()

    /// <summary>
    /// Start and boss prefabs are never placed on the grid itself. _SpawnStartAndEnd puts one of
    /// each just outside the middle column.
    /// </summary>
    private static List<GameObject> roomList_Start = null; // Created in _LoadRoomData()
    private static List<GameObject> roomList_Boss = null; // Created in _LoadRoomData()
    /// <summary>
    /// Decor pieces, used both for unreachable tiles and for the ring around the map border.
    /// </summary>
    private static List<GameObject> roomList_Edge = null; // Created in _LoadRoomData()
    /// <summary>
    /// Set at the start of _LoadRoomData and never cleared, so every later generation in the same
    /// run reuses the loaded lists.
    /// </summary>
    private static bool roomsLoaded = false; // Created in _LoadRoomData()

    /// <summary>
    /// When true, Start uses the serialized seed, so the same layout can be reproduced.
    /// </summary>
    [SerializeField] private bool useSeed = false;
    /// <summary>
    /// When true, Update counts the timer down and then reloads the scene, which produces a fresh
    /// level at each expiry.
    /// </summary>
    [SerializeField] private bool resetDebug = false;
    /// <summary>
    /// In unit-test mode, no room, edge, start or boss objects are instantiated. Retry checks are
    /// relaxed, stats go to GenerationUnitTest, and the scene reloads after each run.
    /// </summary>
    [SerializeField] private bool unitTest = false;

    /// <summary>
    /// Prefab placed over the upper bridge once the bridges are chosen; it is skipped when
    /// unassigned.
    /// </summary>
    [SerializeField] private GameObject lightingLerp = null;
    private GameObject lightingEffect = null;
    /// <summary>
    /// Set by _DesignateRivers when no bridge can be placed. ReloadMap then stops right after river
    /// placement while the scene reload it requested is pending.
    /// </summary>
    private bool resetQueued = false;
    /// <summary>
    /// Surface whose navmesh is rebuilt after every room has been spawned.
    /// </summary>
    [SerializeField] private NavMeshSurface ground = null;

    /// <summary>
    /// Overwritten in Start with a random value unless useSeed is set.
    /// </summary>
    [SerializeField] private int seed = 1000;
    /// <summary>
    /// Width in tiles; Awake raises it to at least 3 and makes it odd.
    /// </summary>
    [SerializeField] private int xMapSize = 7;
    [SerializeField] private int zMapSize = 7;
    /// <summary>
    /// World units per tile. Tile (x, z) is placed at (x * scaleFactor, 0, z * scaleFactor), and
    /// every spawned prefab is scaled uniformly by this value.
    /// </summary>
    [SerializeField] private int scaleFactor = 40;
    [SerializeField] private float timer = 2.5f;
    /// <summary>
    /// Row fractions that split the map into phases. _CalculateCurrentPhase compares z / zMapSize
    /// against these values with a strict greater-than, and _DesignateRivers uses them to pick the
    /// river rows.
    /// </summary>
    [SerializeField] private float dev3BeginPercent = 0.7f;
    [SerializeField] private float dev2BeginPercent = 0.4f;
    /// <summary>
    /// Minimum number of reachable tiles each phase needs before ReloadMap accepts a layout. It is
    /// capped at xMapSize at the point of use.
    /// </summary>
    [SerializeField] private int minPhaseTileAmount = 8;

    /// <summary>
    /// Reachable-tile counts per phase, filled during ReloadMap's reachability pass and reset at
    /// the start of every attempt.
    /// </summary>
    private int travCountDev1 = 0;
    private int travCountDev2 = 0;
    private int travCountDev3 = 0;

    public int GetScaleFactor()
    {
        return scaleFactor;
    }

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    private void Awake()
    {
        // Sizes are fixed here once, before Start generates anything. Values passed later through
        // _SetMapData skip these checks.
        if (xMapSize < 3)
        {
            xMapSize = 3;
            Debug.Log("Level X Sizing was less than 3, updated to be at least " + xMapSize);
        }

        // An odd width makes xMapSize / 2 the exact middle column, where the start and end tiles
        // sit. For example, a width of 4 becomes 5, with the middle at x = 2.
        if (xMapSize % 2 == 0)
        {
            xMapSize++;
            Debug.Log("Level X Sizing was even, updated to be: " + xMapSize);
        }

        // With six rows and the default percentages, the rivers fall on rows 2 and 4. That leaves
        // row 3 between them and row 5 above, which the bridge test needs.
        if (zMapSize < 6)
        {
            zMapSize = 6;
            Debug.Log("Level Z Sizing was less than 5, updated to be at least " + zMapSize);
        }
    }

    /// <summary>
    /// Start is called on the frame when a script is enabled just before
    /// any of the Update methods is called the first time.
    /// </summary>
    void Start()
    {

        if (useSeed)
        {
            // Seeding before ReloadMap makes the whole layout, including retries, follow from this
            // one value.
            Random.InitState(seed);
        }
        else
        {
            // Random.Range with integer bounds excludes the maximum, so the seed falls in
            // 1..19999. It is then applied so that the stored seed reproduces this exact map.
            seed = Random.Range(1, 20000);
            Random.InitState(seed);
        }
        ReloadMap();
        // Runs after ReloadMap, handing on the seed that was actually used, including one drawn at
        // random.
        PartyInfo.instance._seed = seed;
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
    {
        // The timer is counted down only in debug-reset mode. Once it reaches zero, OnReset runs
        // every frame until the scene reload takes effect.
        if (resetDebug)
        {
            if (timer <= 0)
            {
                OnReset();
            }
            else
            {
                timer -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Completely resets the map when called
    /// </summary>
    private void OnReset()
    {
        // Reloading the active scene destroys every spawned room and this component. Only the
        // static prefab lists survive, so the next instance skips _LoadRoomData.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Generates the whole level: collapses the tile map, validates that every tile can be reached,
    /// marks the shortest path with arrows and spawns the rooms, edges and navigation mesh
    /// </summary>
    private void ReloadMap()
    {
        // ReloadMap calls itself on a rejected layout, so the counters are cleared here. Otherwise
        // counts from discarded attempts would add up and pass the phase-size check falsely.
        travCountDev1 = 0;
        travCountDev2 = 0;
        travCountDev3 = 0;

        // Prefabs are loaded only on the first generation of the run; later calls, including
        // retries, reuse the static lists.
        if (!roomsLoaded)
        {
            _LoadRoomData();
        }

        // The order matters here. The grid must exist before pools are filled, and the pools must
        // exist before _DesignateRivers prunes them around the rivers and bridges.
        _InitializeTileMap();
        _InitializeRiverLists();
        _PopulateOptions();
        _DesignateRivers();
        // _DesignateRivers could not place both bridges and has already requested a scene reload,
        // so collapsing this layout would be wasted work.
        if (resetQueued)
        {
            return;
        }

        // Randomly close off the corners of the map
        int firstCollapseIndex = Random.Range(0, 2);
        // firstCollapseIndex does two jobs. A value of 1 closes the bottom-left corner, and
        // collapse then starts at tile 1 instead of the corner, which is already marked collapsed.
        if (firstCollapseIndex == 1)
        {
            // A closed corner is marked as a collapsed river, so it never receives a room. Its
            // east neighbour (index 1) loses west openings, and its north neighbour (index
            // xMapSize, at (0, 1)) loses south openings.
            tileMap[0].isCollapsed = true;
            tileMap[0].isRiver = true;
            tileMap[1].tileOrientationPool.RemoveAll(dir => dir.HasFlag(ConnectDirectionBits.DIR_WEST));
            tileMap[xMapSize].tileOrientationPool.RemoveAll(dir => dir.HasFlag(ConnectDirectionBits.DIR_SOUTH));
        }

        if (Random.Range(0, 2) == 1)
        {
            // Top-left corner at index (zMapSize - 1) * xMapSize. Its east neighbour loses west
            // openings, and the tile below it loses north openings.
            tileMap[(zMapSize - 1) * xMapSize].isCollapsed = true;
            tileMap[(zMapSize - 1) * xMapSize].isRiver = true;
            tileMap[1 + (zMapSize - 1) * xMapSize].tileOrientationPool.RemoveAll(dir => dir.HasFlag(ConnectDirectionBits.DIR_WEST));
            tileMap[(zMapSize - 2) * xMapSize].tileOrientationPool.RemoveAll(dir => dir.HasFlag(ConnectDirectionBits.DIR_NORTH));
        }

        if (Random.Range(0, 2) == 1)
        {
            // Bottom-right corner at index xMapSize - 1. The tile to its west loses east openings,
            // and the tile above it (index 2 * xMapSize - 1) loses south openings.
            tileMap[xMapSize - 1].isCollapsed = true;
            tileMap[xMapSize - 1].isRiver = true;
            tileMap[xMapSize - 2].tileOrientationPool.RemoveAll(dir => dir.HasFlag(ConnectDirectionBits.DIR_EAST));
            tileMap[(xMapSize - 1) + xMapSize].tileOrientationPool.RemoveAll(dir => dir.HasFlag(ConnectDirectionBits.DIR_SOUTH));
        }

        if (Random.Range(0, 2) == 1)
        {
            // Top-right corner, the last index of the array. Its west and south neighbours lose
            // the openings that would point into it.
            tileMap[(xMapSize - 1) + (zMapSize - 1) * xMapSize].isCollapsed = true;
            tileMap[(xMapSize - 1) + (zMapSize - 1) * xMapSize].isRiver = true;
            tileMap[(xMapSize - 2) + (zMapSize - 1) * xMapSize].tileOrientationPool.RemoveAll(dir => dir.HasFlag(ConnectDirectionBits.DIR_EAST));
            tileMap[(xMapSize - 1) + (zMapSize - 2) * xMapSize].tileOrientationPool.RemoveAll(dir => dir.HasFlag(ConnectDirectionBits.DIR_NORTH));
        }

        // Collapsing a first tile seeds neighbour pruning before the entropy search begins.
        _CollapseTile(tileMap[firstCollapseIndex]);
        // The loop ends when _FindTileToCollapse returns null. That happens once every tile is
        // collapsed or is left with an empty pool; empty-pool tiles are never collapsed.
        for (TileData nextTile = _FindTileToCollapse(); nextTile != null; nextTile = _FindTileToCollapse())
        {
            _CollapseTile(nextTile);
        }

        // Start and end are the middle tiles of the bottom and top rows. _PopulateOptions forced
        // these two tiles to open south and north toward the start and boss rooms.
        Vector2Int startPos = new Vector2Int(xMapSize / 2, 0);
        Vector2Int endPos = new Vector2Int(xMapSize / 2, zMapSize - 1);
        // The breadth-first search follows collapsed orientations, so it returns null when no
        // chain of openings links the bottom-middle tile to the top-middle tile.
        List<TileData> shortestPath = _FindShortestPath(startPos, endPos);

        // A failed layout is regenerated by recursion without reseeding, so the Random stream
        // continues and yields a different map. In unit-test mode the null path falls through to
        // stats logging instead.
        if (shortestPath == null)
        {
            if (!unitTest)
            {
                Debug.Log("Impossible Level Generated!");
                ReloadMap();
                return;
            }
        }
        else
        {
            // Tiles which can not be reached are replaced with edge pieces
            List<TileData> unreachableTiles = new List<TileData>();
            // Every remaining tile runs its own search from the start, so this pass costs one
            // breadth-first search per tile.
            foreach (TileData tile in tileMap)
            {
                // River and bridge tiles are not rooms that need reaching here, and the start and
                // end are already known to be connected.
                if (tile.isBridge || tile.isRiver || tile.tilePos == startPos || tile.tilePos == endPos)
                {
                    continue;
                }

                if (_FindShortestPath(startPos, tile.tilePos) == null)
                {
                    Debug.Log("Unable to path to tile at " + tile.tilePos + ", deleting...");
                    // Clearing tileObject makes _SpawnTiles skip this tile; an edge prop is
                    // instantiated at its position instead.
                    tile.tileObject = null;
                    unreachableTiles.Add(tile);
                }
                else
                {
                    // Counts only reachable tiles, bucketed by the same row-based phase that
                    // selects room prefabs.
                    switch (_CalculateCurrentPhase(tile.tilePos))
                    {
                        case PhaseSpawnBits.PHASE_DEV1:
                            travCountDev1++;
                            break;
                        case PhaseSpawnBits.PHASE_DEV2:
                            travCountDev2++;
                            break;
                        case PhaseSpawnBits.PHASE_DEV3:
                            travCountDev3++;
                            break;
                    }
                }
            }

            if (!unitTest)
            {
                // A phase may hold as little as one row of tiles between the rivers
                int minTiles = Mathf.Min(minPhaseTileAmount, xMapSize);
                // For example, with 7 columns and the default minimum of 8, the threshold is 7, so
                // a layout with only 6 reachable DEV2 tiles is rejected and generated again.
                if (travCountDev1 < minTiles || travCountDev2 < minTiles || travCountDev3 < minTiles)
                {
                    Debug.Log("Not enough tiles spawned for a good generation (" + travCountDev1 + ", " + travCountDev2 + ", " + travCountDev3 + ")");
                    ReloadMap();
                    return;
                }
            }

            foreach (TileData tile in unreachableTiles)
            {
                // Unreachable tiles are filled at ground level with an edge prefab picked for
                // their phase, at full uniform scale.
                GameObject edgeObject = Instantiate(_ChooseEdgeTile(tile), new Vector3(tile.tilePos.x * scaleFactor, 0, tile.tilePos.y * scaleFactor), Quaternion.identity);
                edgeObject.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
            }

            // _SpawnTiles replaces each tile's prefab reference with the spawned instance. The
            // arrow code below depends on this, because it searches child transforms on that
            // instance.
            _SpawnTiles();

            // Point the path arrows of each room towards the next room on the shortest path
            shortPathPoints = new Vector3[shortestPath.Count * 2];
            int pointIndex = 0;
            // Each consecutive pair on the path forms one segment, stored as two points for
            // Gizmos.DrawLineList. The final tile is handled separately after the loop.
            for (int i = 0; i < shortestPath.Count - 1; i++)
            {
                Vector3 fromPoint = new Vector3(shortestPath[i].tilePos.x * scaleFactor, scaleFactor, shortestPath[i].tilePos.y * scaleFactor);
                Vector3 toPoint = new Vector3(shortestPath[i + 1].tilePos.x * scaleFactor, scaleFactor, shortestPath[i + 1].tilePos.y * scaleFactor);
                // Consecutive path tiles are one grid step apart, so exactly one axis of delta is
                // nonzero; x is tested first.
                Vector3 delta = toPoint - fromPoint;

                ConnectDirectionBits pathDirection = 0;
                if (delta.x > 0f)
                {
                    pathDirection = ConnectDirectionBits.DIR_EAST;
                }
                else if (delta.x < 0f)
                {
                    pathDirection = ConnectDirectionBits.DIR_WEST;
                }
                else if (delta.z > 0f)
                {
                    pathDirection = ConnectDirectionBits.DIR_NORTH;
                }
                else if (delta.z < 0f)
                {
                    pathDirection = ConnectDirectionBits.DIR_SOUTH;
                }

                Vector3 arrowRotation = Vector3.zero;
                // In a unit test the rooms are not spawned, so the tiles hold the prefabs themselves
                GameObject sigInfo = unitTest ? null : shortestPath[i].tileObject.transform.Find("SigInfo")?.gameObject;
                // The implicit Unity bool is false both for null and for a missing SigInfo child,
                // so rooms without that child get no arrow.
                if (sigInfo)
                {
                    sigInfo.SetActive(true);
                    // The current Euler angles are read so that only the z rotation changes and
                    // the prefab's other axes are kept.
                    arrowRotation = shortestPath[i].tileObject.transform.Find("SigInfo/Canvas/Arrow").localEulerAngles;
                }

                // North maps to 180, east to 90 and west to 270 degrees of z. South has no case,
                // so a south step leaves the arrow at the prefab's own z rotation.
                switch (pathDirection)
                {
                    case ConnectDirectionBits.DIR_NORTH:
                        if (sigInfo)
                        {
                            arrowRotation.z = 180f;
                            shortestPath[i].tileObject.transform.Find("SigInfo/Canvas/Arrow").localEulerAngles = arrowRotation;
                        }
                        break;
                    case ConnectDirectionBits.DIR_EAST:
                        if (sigInfo)
                        {
                            arrowRotation.z = 90f;
                            shortestPath[i].tileObject.transform.Find("SigInfo/Canvas/Arrow").localEulerAngles = arrowRotation;
                        }
                        break;
                    case ConnectDirectionBits.DIR_WEST:
                        if (sigInfo)
                        {
                            arrowRotation.z = 270f;
                            shortestPath[i].tileObject.transform.Find("SigInfo/Canvas/Arrow").localEulerAngles = arrowRotation;
                        }
                        break;
                }

                // Points are written in pairs, advancing pointIndex by two for each segment.
                shortPathPoints[pointIndex] = fromPoint;
                pointIndex++;
                shortPathPoints[pointIndex] = toPoint;
                pointIndex++;
            }

            // The end tile gets the same 180-degree rotation as a north step, pointing on toward
            // the boss room that _SpawnStartAndEnd places one row beyond the top.
            TileData lastTile = shortestPath[shortestPath.Count - 1];
            GameObject lastSigInfo = unitTest ? null : lastTile.tileObject.transform.Find("SigInfo")?.gameObject;
            if (lastSigInfo)
            {
                lastSigInfo.SetActive(true);
                Vector3 lastRotation = lastTile.tileObject.transform.Find("SigInfo/Canvas/Arrow").localEulerAngles;
                lastRotation.z = 180f;
                lastTile.tileObject.transform.Find("SigInfo/Canvas/Arrow").localEulerAngles = lastRotation;
            }

            // Start, boss and edge pieces are spawned only for an accepted layout, and both
            // methods return at once in unit-test mode.
            _SpawnStartAndEnd();
            _SpawnEdges();
        }

        // The navmesh is baked last so that the surface covers every room and edge object spawned
        // above.
        if (ground)
        {
            ground.BuildNavMesh();
        }
        else if (!unitTest)
        {
            Debug.Log("Ground not defined within LevelGeneration!");
        }

        if (unitTest)
        {
            // shortestPath == null is passed as its own flag, because in unit-test mode a failed
            // path is logged here instead of retried.
            GetComponent<GenerationUnitTest>().LogStats(shortestPath, false, shortestPath == null);
            OnReset();
        }
    }

    /// <summary>
    /// Draws the shortest path between the start and end of the level
    /// </summary>
    private void OnDrawGizmos()
    {
        // Draws each point pair from ReloadMap as a magenta segment in the Scene view.
        Gizmos.color = Color.magenta;
        Gizmos.DrawLineList(shortPathPoints);
    }

    /// <summary>
    /// Adjusts the stored size of the map, used for dynamic sizing as well as testing
    /// </summary>
    /// <param name="_xMapSize">The desired X sizing of the map</param>
    /// <param name="_zMapSize">The desired Z sizing of the map</param>
    public void _SetMapData(int _xMapSize, int _zMapSize)
    {
        // Stored as given, without the minimum-size and odd-width adjustments that Awake applies.
        xMapSize = _xMapSize;
        zMapSize = _zMapSize;
    }

    /// <summary>
    /// Returns the boolean for unit testing
    /// </summary>
    /// <returns>The desired result of searching for if the LevelGeneration component is unit testing</returns>
    public bool _GetDoUnitTest()
    {
        return unitTest;
    }

    /// <summary>
    /// Returns the seed as an integer
    /// </summary>
    /// <returns>Returns the maps generated seed</returns>
    public int _GetSeed()
    {
        return seed;
    }

    /// <summary>
    /// Loads all of the rooms from the associated resources folder using the set RoomData component's bits
    /// which allows for their proper assignment within the Level. 
    /// </summary>
    private void _LoadRoomData()
    {
        // The flag is set before the lists are filled, so the scan below runs only once even if
        // some prefabs are skipped.
        roomsLoaded = true;
        roomList_N = new List<GameObject>();
        roomList_NE = new List<GameObject>();
        roomList_NS = new List<GameObject>();
        roomList_NS_Bridge = new List<GameObject>();
        roomList_NW = new List<GameObject>();
        roomList_NES = new List<GameObject>();
        roomList_NEW = new List<GameObject>();
        roomList_NSW = new List<GameObject>();
        roomList_NESW = new List<GameObject>();
        roomList_E = new List<GameObject>();
        roomList_ES = new List<GameObject>();
        roomList_ESW = new List<GameObject>();
        roomList_EW = new List<GameObject>();
        roomList_S = new List<GameObject>();
        roomList_SW = new List<GameObject>();
        roomList_W = new List<GameObject>();

        roomList_NESW_MiniBoss = new List<GameObject>();
        roomList_NES_MiniBoss = new List<GameObject>();
        roomList_NEW_MiniBoss = new List<GameObject>();
        roomList_NSW_MiniBoss = new List<GameObject>();
        roomList_NE_MiniBoss = new List<GameObject>();
        roomList_NS_MiniBoss = new List<GameObject>();
        roomList_NW_MiniBoss = new List<GameObject>();

        roomList_Start = new List<GameObject>();
        roomList_Boss = new List<GameObject>();
        roomList_Edge = new List<GameObject>();

        // Filters all game objects by their associated props     
        foreach (GameObject item in System.Array.ConvertAll(Resources.LoadAll("LevelAreas", typeof(GameObject)), item => item as GameObject))
        {
            // Prefabs without a RoomData component cannot be sorted and are logged and skipped.
            RoomData roomData = item.GetComponent<RoomData>();

            // Safeguard that assures that the current object isn't empty
            if (!roomData)
            {
                Debug.Log("Could not find Room Data for " + item.name);
                continue;
            }

            // Flags are tested in the order start, boss, mini-boss, edge and then connections.
            // Each prefab lands in exactly one list, and the first matching flag wins.
            if(roomData.isStartRoom)
            {
                roomList_Start.Add(item);
                continue;
            }

            if(roomData.isBossRoom)
            {
                roomList_Boss.Add(item);
                continue;
            }

            if(roomData.isMiniBossRoom)
            {
                // Only north-containing combinations have mini-boss lists. A mini-boss prefab with
                // any other combination matches no case and is dropped without a log.
                switch (roomData.connectDirections)
                {
                    case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_EAST:
                        roomList_NE_MiniBoss.Add(item);
                        break;
                    case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_SOUTH:
                        roomList_NS_MiniBoss.Add(item);
                        break;
                    case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_WEST:
                        roomList_NW_MiniBoss.Add(item);
                        break;
                    case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_SOUTH:
                        roomList_NES_MiniBoss.Add(item);
                        break;
                    case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_WEST:
                        roomList_NEW_MiniBoss.Add(item);
                        break;
                    case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_SOUTH | ConnectDirectionBits.DIR_WEST:
                        roomList_NSW_MiniBoss.Add(item);
                        break;
                    case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_SOUTH | ConnectDirectionBits.DIR_WEST:
                        roomList_NESW_MiniBoss.Add(item);
                        break;
                
                }

                continue;
            }

            if(roomData.isDecorEdge)
            {
                roomList_Edge.Add(item);
                continue;
            }

            // This only logs; the prefab still goes through the exact-value switch below.
            if (roomData.connectDirections.HasFlag(ConnectDirectionBits.DEBUG_DO_NOT_SELECT))
            {
                Debug.Log("It seems like the debug flag was set on " + item.name + ", please ensure that the 'everything' option is not selected!");
            }

            // Each case matches the exact bit value. A north-east prefab goes only to roomList_NE,
            // never to roomList_N or roomList_E.
            switch(roomData.connectDirections)
            {
                case ConnectDirectionBits.DIR_NORTH:
                    roomList_N.Add(item);
                    break;
                case ConnectDirectionBits.DIR_EAST:
                    roomList_E.Add(item);
                    break;
                case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_EAST:
                    roomList_NE.Add(item);
                    break;
                case ConnectDirectionBits.DIR_SOUTH:
                    roomList_S.Add(item);
                    break;
                case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_SOUTH:
                    // North-south prefabs are split by the bridge flag, so bridge pieces never
                    // appear on ordinary tiles and the reverse.
                    if (roomData.isBridge)
                        roomList_NS_Bridge.Add(item);
                    else
                        roomList_NS.Add(item);
                    break;
                case ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_SOUTH:
                    roomList_ES.Add(item);
                    break;
                case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_SOUTH:
                    roomList_NES.Add(item);
                    break;
                case ConnectDirectionBits.DIR_WEST:
                    roomList_W.Add(item);
                    break;
                case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_WEST:
                    roomList_NW.Add(item);
                    break;
                case ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_WEST:
                    roomList_EW.Add(item);
                    break;
                case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_WEST:
                    roomList_NEW.Add(item);
                    break;
                case ConnectDirectionBits.DIR_SOUTH | ConnectDirectionBits.DIR_WEST:
                    roomList_SW.Add(item);
                    break;
                case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_SOUTH | ConnectDirectionBits.DIR_WEST:
                    roomList_NSW.Add(item);
                    break;
                case ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_SOUTH | ConnectDirectionBits.DIR_WEST:
                    roomList_ESW.Add(item);
                    break;
                case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_SOUTH | ConnectDirectionBits.DIR_WEST:
                    roomList_NESW.Add(item);
                    break;
                // A value with no connections, or with bits outside these combinations, is logged
                // and not stored.
                default:
                    Debug.Log("Room loaded with no connections at GameObject: " + item.name);
                    continue;
            }
        }
    }

    /// <summary>
    /// Using the map size data, this fills in the map with its associated positional data
    /// </summary>
    private void _InitializeTileMap()
    {
        // The layout is row-major with x fastest: index = x + z * xMapSize. On a 7-wide map, tile
        // (2, 3) is at index 23, and every method here indexes tileMap this way. Note that
        // tilePos.y holds z.
        tileMap = new TileData[xMapSize * zMapSize];
        for (int x = 0; x < xMapSize; x++)
        {
            for (int z = 0; z < zMapSize; z++)
            {
                // Creates an instance of the TileData for every index
                tileMap[x + z * xMapSize] = new TileData()
                {
                    tilePos = new Vector2Int(x, z)
                };
            }

        }
    }

    /// <summary>
    /// Instantiates and Initializes the lists used to draw the association between rivers during bridge generation
    /// </summary>
    private void _InitializeRiverLists()
    {
        // Fresh lists for every attempt, so a regenerated layout never inherits river tiles from a
        // rejected one.
        riverOneToTwo = new List<TileData>();
        riverTwoToThree = new List<TileData>();
    }

    /// <summary>
    /// Populates the available options for each TileData instance within the map
    /// Each tile is given potential orientations in which can be chosen at random
    /// for map generation
    /// </summary>
    private void _PopulateOptions()
    {
        // Every tile starts from the same full set of combinations, which is then trimmed per
        // tile.
        List<ConnectDirectionBits> directions = _GetDirectionPermutations();

        // Remove invalid choices for any tiles on the map edge
        foreach (TileData tile in tileMap)
        {
            // Each tile gets its own copy of orientation permutations
            List<ConnectDirectionBits> directionCopy = new List<ConnectDirectionBits>(directions);

            // LHS of map
            if (tile.tilePos.x == 0)
            {
                // Left and right columns lose openings that would lead off the map. The row checks
                // below apply independently, so corner tiles are trimmed on both axes.
                directionCopy.RemoveAll(dir => dir.HasFlag(ConnectDirectionBits.DIR_WEST));
            }

            // RHS of map
            else if (tile.tilePos.x == xMapSize - 1)
            {
                directionCopy.RemoveAll(dir => dir.HasFlag(ConnectDirectionBits.DIR_EAST));
            }

            // Bottom of map
            if (tile.tilePos.y == 0)
            {
                // On the bottom row, only the middle column must open south, toward the start room
                // spawned below it; every other bottom tile must not.
                if (tile.tilePos.x == xMapSize / 2)
                {
                    directionCopy.RemoveAll(dir => !dir.HasFlag(ConnectDirectionBits.DIR_SOUTH));
                }
                else
                {
                    directionCopy.RemoveAll(dir => dir.HasFlag(ConnectDirectionBits.DIR_SOUTH));
                }
            }

            // Top of map
            else if (tile.tilePos.y == zMapSize - 1)
            {
                // On the top row, only the middle column must open north, toward the boss room;
                // the rest must not.
                if (tile.tilePos.x == xMapSize / 2)
                {
                    directionCopy.RemoveAll(dir => !dir.HasFlag(ConnectDirectionBits.DIR_NORTH));
                }
                else
                {
                    directionCopy.RemoveAll(dir => dir.HasFlag(ConnectDirectionBits.DIR_NORTH));
                }
            }


            // Each tile receives its own list, because later pruning removes entries per tile. A
            // shared list would prune every tile at once.
            tile.tileOrientationPool = directionCopy;
        }
    }

    /// <summary>
    /// Generates a list of all possible permutations of direction bits for the given ConnectDirectionBits enum
    /// </summary>
    /// <returns>Returns the list of all permutations of branches within a ConnectDirectionBits enum</returns>
    private List<ConnectDirectionBits> _GetDirectionPermutations()
    {
        List<ConnectDirectionBits> permutations = new List<ConnectDirectionBits>();
        // Enum.GetValues returns every defined value of the enum, and each one becomes a bit
        // position in the loop below.
        ConnectDirectionBits[] directions = (ConnectDirectionBits[])System.Enum.GetValues(typeof(ConnectDirectionBits));
        int directionCount = directions.Length;
        // For n defined values there are 2^n masks; mask 0 is skipped below, so only non-empty
        // combinations are produced.
        int permutationCount = 1 << directionCount; // 2^n combinations including the empty one

        for (int i = 1; i < permutationCount; i++)
        {
            ConnectDirectionBits currentCombination = 0;
            for (int j = 0; j < directionCount; j++)
            {
                // Bit j of i selects directions[j]. For example, i = 5 (binary 101) ORs
                // directions[0] and directions[2].
                if ((i & (1 << j)) != 0)
                {
                    currentCombination |= directions[j];
                }
            }
            permutations.Add(currentCombination);
        }
        return permutations;
    }

    /// <summary>
    /// Collapses the tile to prepare for map generation, collapse informing its neighboring tiles as to what connections have been set
    /// </summary>
    /// <param name="tData">The tile being collapsed</param>
    private void _CollapseTile(TileData tData)
    {
        // Bridge tiles keep the north-south orientation set in _DesignateRivers. River tiles never
        // receive an orientation.
        if (tData.isBridge == false && tData.isRiver == false)
        {
            tData.tileOrientation = _ChooseTileOrientation(tData);
        }

        // Bridges still get a prefab here; their isBridge flag steers the north-south case to the
        // bridge list.
        if (tData.isRiver == false)
        {
            tData.tileObject = _ChooseTileTypeFromOrientation(tData);
        }

        Vector2Int position = tData.tilePos;
        // Only non-river tiles push constraints here. River neighbours were already pruned in
        // _DesignateRivers, and closed corners were pruned in ReloadMap.
        if (tData.isRiver == false)
        {
            // Each call passes the side of the neighbour that faces back toward this tile, plus
            // this tile's orientation. The tile above is told about its south side, for example.
            _UpdateNeighboringTile(position.x, position.y + 1, ConnectDirectionBits.DIR_SOUTH, tData.tileOrientation); // N
            _UpdateNeighboringTile(position.x, position.y - 1, ConnectDirectionBits.DIR_NORTH, tData.tileOrientation); // S
            _UpdateNeighboringTile(position.x + 1, position.y, ConnectDirectionBits.DIR_WEST, tData.tileOrientation); // E
            _UpdateNeighboringTile(position.x - 1, position.y, ConnectDirectionBits.DIR_EAST, tData.tileOrientation); // W
        }

        // Marked collapsed last, so _UpdateNeighboringTile and _FindTileToCollapse ignore this
        // tile from now on.
        tData.isCollapsed = true;
    }


    /// <summary>
    /// Choses a direction to point towards for connections, prevents the favoring of extremes by using a weight as well as normalizing the results
    /// prior to generation
    /// </summary>
    /// <param name="tData">The tile in which has its directions mixed</param>
    /// <returns>Returns one direction from the given TileData instance</returns>
    private ConnectDirectionBits _ChooseTileOrientation(TileData tData)
    {

        // potentialTiles is the list of tile prefabs that can be used to collapse the current tile
        Dictionary<ConnectDirectionBits, float> potentialTiles = new Dictionary<ConnectDirectionBits, float>();
        // Pool entries are distinct, since they come from distinct masks, so Add never meets a
        // duplicate key. Weights come from the fixed table in _GetTileWeightInDirection.
        foreach (ConnectDirectionBits item in tData.tileOrientationPool)
        {
            potentialTiles.Add(item, _GetTileWeightInDirection(item));
        }

        // Normalize the weight
        float sum = 0f;
        foreach (KeyValuePair<ConnectDirectionBits, float> item in potentialTiles)
        {
            sum += item.Value;
        }

        // selectedTileWeight is the random weight chosen to decide which tile will be selected
        float selectedTileWeight = Random.Range(0f, 1f);

        // Select the choice to collapse the tile
        float travWeight = 0f;
        // This is a roulette-wheel pick. For example, a pool of N|S (0.8), N|E|S (0.9) and N
        // (0.075) sums to 1.775, giving cumulative shares of about 0.451, 0.958 and 1.0 in
        // enumeration order. A roll of 0.5 then picks N|E|S.
        foreach (KeyValuePair<ConnectDirectionBits, float> item in potentialTiles)
        {
            travWeight += item.Value / sum;
            if (selectedTileWeight <= travWeight)
            {
                return item.Key;
            }
        }

        // If this error was reached please check your input weights!
        Debug.Log("_ChooseTileOrientation weighted direction could not amass to a weight for choice.");
        // Reached when no entry is returned, such as for an empty pool. The method logs this tile
        // and each in-bounds neighbour, then falls back to an orientation open on all four sides.
        _DisplayTileDataInfo(tData);
        if (tData.tilePos.x - 1 >= 0)
        {
            _DisplayTileDataInfo(tileMap[(tData.tilePos.x - 1) + tData.tilePos.y * xMapSize]);
        }
        if (tData.tilePos.x + 1 < xMapSize)
        {
            _DisplayTileDataInfo(tileMap[(tData.tilePos.x + 1) + tData.tilePos.y * xMapSize]);
        }
        if (tData.tilePos.y - 1 >= 0)
        {
            _DisplayTileDataInfo(tileMap[tData.tilePos.x + (tData.tilePos.y - 1) * xMapSize]);
        }
        if (tData.tilePos.y + 1 < zMapSize)
        {
            _DisplayTileDataInfo(tileMap[tData.tilePos.x + (tData.tilePos.y + 1) * xMapSize]);
        }

        return ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_SOUTH | ConnectDirectionBits.DIR_WEST;
    }

    /// <summary>
    /// Using the direction bits of the tile, a prefab is selected from the given RoomData component within the game object.
    /// </summary>
    /// <param name="tData">The tile in which the prefab is given</param>
    /// <returns>A game object that can be used to spawn in the selected tile</returns>
    private GameObject _ChooseTileTypeFromOrientation(TileData tData)
    {
        List<GameObject> roomChoices = null;
        // A prefab list is chosen by the exact orientation. North-containing cases switch to
        // mini-boss lists for flagged tiles, and north-south checks the mini-boss flag before the
        // bridge flag.
        switch (tData.tileOrientation)
        {
            case ConnectDirectionBits.DIR_NORTH:
                roomChoices = roomList_N;
                break;
            case ConnectDirectionBits.DIR_EAST:
                roomChoices = roomList_E;
                break;
            case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_EAST:
                if (tData.isMiniBossEncounter)
                {
                    roomChoices = roomList_NE_MiniBoss;
                }
                else
                {
                    roomChoices = roomList_NE;
                }
                break;
            case ConnectDirectionBits.DIR_SOUTH:
                roomChoices = roomList_S;
                break;
            case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_SOUTH:
                if (tData.isMiniBossEncounter)
                {
                    roomChoices = roomList_NS_MiniBoss;
                }
                else if (tData.isBridge)
                {
                    roomChoices = roomList_NS_Bridge;
                }
                else
                {
                    roomChoices = roomList_NS;
                }
                break;
            case ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_SOUTH:
                roomChoices = roomList_ES;
                break;
            case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_SOUTH:
                if (tData.isMiniBossEncounter)
                {
                    roomChoices = roomList_NES_MiniBoss;
                }
                else
                {
                    roomChoices = roomList_NES;
                }
                break;
            case ConnectDirectionBits.DIR_WEST:
                roomChoices = roomList_W;
                break;
            case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_WEST:
                if (tData.isMiniBossEncounter)
                {
                    roomChoices = roomList_NW_MiniBoss;
                }
                else
                {
                    roomChoices = roomList_NW;
                }
                break;
            case ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_WEST:
                roomChoices = roomList_EW;
                break;
            case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_WEST:
                if (tData.isMiniBossEncounter)
                {
                    roomChoices = roomList_NEW_MiniBoss;
                }
                else
                {
                    roomChoices = roomList_NEW;
                }
                break;
            case ConnectDirectionBits.DIR_SOUTH | ConnectDirectionBits.DIR_WEST:
                roomChoices = roomList_SW;
                break;
            case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_SOUTH | ConnectDirectionBits.DIR_WEST:
                if (tData.isMiniBossEncounter)
                {
                    roomChoices = roomList_NSW_MiniBoss;
                }
                else
                {
                    roomChoices = roomList_NSW;
                }
                break;
            case ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_SOUTH | ConnectDirectionBits.DIR_WEST:
                roomChoices = roomList_ESW;
                break;
            case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_SOUTH | ConnectDirectionBits.DIR_WEST:
                if (tData.isMiniBossEncounter)
                {
                    roomChoices = roomList_NESW_MiniBoss;
                }
                else
                {
                    roomChoices = roomList_NESW;
                }
                break;
        }

        // Adds Weights and Random Rolls to Choice the Spawned Room Type
        PhaseSpawnBits currentPhase = _CalculateCurrentPhase(tData.tilePos);
        // The phase is stored on the tile so that _DisplayTileDataInfo can report it.
        tData.tilePhase = currentPhase;

        Dictionary<GameObject, float> potentialRooms = new Dictionary<GameObject, float>();

        // Only prefabs whose phase mask includes this tile's phase are eligible, each weighted by
        // its own roomWeight.
        foreach (GameObject item in roomChoices)
        {
            RoomData roomData = item.GetComponent<RoomData>();
            if (roomData && roomData.phases.HasFlag(currentPhase))
            {
                potentialRooms.Add(item, roomData.roomWeight);
            }
        }

        float sum = 0f;
        foreach (KeyValuePair<GameObject, float> item in potentialRooms)
        {
            sum += item.Value;
        }

        float selectedRoomWeight = Random.Range(0f, 1f);

        float travWeight = 0f;
        // The same cumulative-share pick as _ChooseTileOrientation, over the phase-filtered rooms.
        foreach (KeyValuePair<GameObject, float> item in potentialRooms)
        {
            travWeight += item.Value / sum;
            if (selectedRoomWeight <= travWeight)
            {
                return item.Key;
            }
        }

        Debug.Log("Error Loading Room in _ChooseTileTypeFromOrientation(). Please ensure there are rooms for the phase: " + currentPhase);
        // A null result leaves tileObject null, so _SpawnTiles skips the tile and no room appears
        // there.
        return null;
    }

    /// <summary>
    /// Slightly repurposed version of _ChooseTileTypeFromOrientation() that supports the edge of the map by deciding which prefabs will
    /// be selected to populate the edges onto the map.
    /// </summary>
    /// <param name="tData">The tile being assigned an edge prefab</param>
    /// <returns>A game object that can be used to spawn in the selected tile</returns>
    private GameObject _ChooseEdgeTile(TileData tData)
    {
        // Edge pieces follow the same phase rule as rooms, so their decor matches the band they
        // border.
        PhaseSpawnBits currentPhase = _CalculateCurrentPhase(tData.tilePos);
        tData.tilePhase = currentPhase;

        Dictionary<GameObject, float> potentialRooms = new Dictionary<GameObject, float>();

        // Draws only from the edge list, with the same phase filter, weights and cumulative pick
        // as room selection.
        foreach (GameObject item in roomList_Edge)
        {
            RoomData roomData = item.GetComponent<RoomData>();
            if (roomData && roomData.phases.HasFlag(currentPhase))
            {
                potentialRooms.Add(item, roomData.roomWeight);
            }
        }

        float sum = 0f;
        foreach (KeyValuePair<GameObject, float> item in potentialRooms)
        {
            sum += item.Value;
        }

        float selectedRoomWeight = Random.Range(0f, 1f);

        float travWeight = 0f;
        foreach (KeyValuePair<GameObject, float> item in potentialRooms)
        {
            travWeight += item.Value / sum;
            if (selectedRoomWeight <= travWeight)
            {
                return item.Key;
            }
        }

        Debug.Log("Error Loading Edge in _ChooseEdgeTile(). Please ensure there are rooms for the phase: " + currentPhase);
        return null;
    }

    /// <summary>
    /// Returns the current phase in which the tile is within, using their X and Z index
    /// </summary>
    /// <param name="x">X index</param>
    /// <param name="z">Z index</param>
    /// <returns></returns>
    private PhaseSpawnBits _CalculateCurrentPhase(int x, int z)
    {
        // With 10 rows and the defaults of 0.4 and 0.7, rows 0 to 4 are DEV1 (4/10 is not above
        // 0.4), rows 5 to 7 are DEV2 (7/10 is not above 0.7), and rows 8 and 9 are DEV3.
        float tileProgress = 0f;
        PhaseSpawnBits currentPhase = PhaseSpawnBits.PHASE_NONE;

        // Calculate what percentage of the map has passed for phase calculations
        tileProgress = (float) z / zMapSize;

        // Check to see what phase the current tile is within
        if (tileProgress > dev3BeginPercent)
        {
            currentPhase = PhaseSpawnBits.PHASE_DEV3;
        }
        else if (tileProgress > dev2BeginPercent)
        {
            currentPhase = PhaseSpawnBits.PHASE_DEV2;
        }
        else
        {
            currentPhase = PhaseSpawnBits.PHASE_DEV1;
        }

        return currentPhase;
    }

    /// <summary>
    /// Overloaded _CalculateCurrentPhase() which provides a vector2Int to an already seperated coordinates call.
    /// </summary>
    /// <param name="tilePos">Current Tile Position</param>
    /// <returns></returns>
    private PhaseSpawnBits _CalculateCurrentPhase(Vector2Int tilePos)
    {
        // Tile positions store z in their y component.
        return _CalculateCurrentPhase(tilePos.x, tilePos.y);
    }

    /// <summary>
    /// Once a tile has been collapsed, this updates its neighbors with orientation to influence future generation of their orientation.
    /// It does this with a predicate function, which ensures only valid rooms which would connect properly are able to spawn.
    /// </summary>
    /// <param name="x">X position to update</param>
    /// <param name="z">Z position to update</param>
    /// <param name="relatedNeighborDirection">The direction in which the neighboring tile travels down in relation to the tile collapsed</param>
    /// <param name="relatedNeighborOrientation">The orientation in which the neighboring tile faces in relation to the tile collapsed</param>
    private void _UpdateNeighboringTile(int x, int z, ConnectDirectionBits relatedNeighborDirection, ConnectDirectionBits relatedNeighborOrientation)
    {
        // Collapsing a border tile probes positions off the map, and those calls are ignored here.
        if (x < 0 || x >= xMapSize || z < 0 || z >= zMapSize)
        {
            return;
        }

        TileData tData = tileMap[x + z * xMapSize];
        // Collapsed tiles, including rivers and closed corners, keep their result; only pools of
        // open tiles are narrowed.
        if (tData.isCollapsed)
        {
            return;
        }

        // The rule: the neighbour's facing side must be open exactly when the collapsed tile opens
        // toward it. If a tile collapses to E|S, its east neighbour keeps only orientations with
        // WEST, and its north neighbour drops every orientation with SOUTH.
        tData.tileOrientationPool.RemoveAll(currOrientation =>
        {
            bool removeCurrOrientation = false;

            // relatedNeighborDirection names the neighbour's own side, so each case checks the
            // collapsed tile's opposite side: the neighbour's NORTH is compared with the collapsed
            // tile's SOUTH.
            switch (relatedNeighborDirection)
            {
                case ConnectDirectionBits.DIR_NORTH:
                    if (relatedNeighborOrientation.HasFlag(ConnectDirectionBits.DIR_SOUTH))
                    {
                        if (!currOrientation.HasFlag(ConnectDirectionBits.DIR_NORTH))
                        {
                            removeCurrOrientation = true;
                        }
                    }
                    else
                    {
                        if (currOrientation.HasFlag(ConnectDirectionBits.DIR_NORTH))
                        {
                            removeCurrOrientation = true;
                        }
                    }
                    break;
                case ConnectDirectionBits.DIR_EAST:
                    if (relatedNeighborOrientation.HasFlag(ConnectDirectionBits.DIR_WEST))
                    {
                        if (!currOrientation.HasFlag(ConnectDirectionBits.DIR_EAST))
                        {
                            removeCurrOrientation = true;
                        }
                    }
                    else
                    {
                        if (currOrientation.HasFlag(ConnectDirectionBits.DIR_EAST))
                        {
                            removeCurrOrientation = true;
                        }
                    }
                    break;
                case ConnectDirectionBits.DIR_SOUTH:
                    if (relatedNeighborOrientation.HasFlag(ConnectDirectionBits.DIR_NORTH))
                    {
                        if (!currOrientation.HasFlag(ConnectDirectionBits.DIR_SOUTH))
                        {
                            removeCurrOrientation = true;
                        }
                    }
                    else
                    {
                        if (currOrientation.HasFlag(ConnectDirectionBits.DIR_SOUTH))
                        {
                            removeCurrOrientation = true;
                        }
                    }
                    break;
                case ConnectDirectionBits.DIR_WEST:
                    if (relatedNeighborOrientation.HasFlag(ConnectDirectionBits.DIR_EAST))
                    {
                        if (!currOrientation.HasFlag(ConnectDirectionBits.DIR_WEST))
                        {
                            removeCurrOrientation = true;
                        }
                    }
                    else
                    {
                        if (currOrientation.HasFlag(ConnectDirectionBits.DIR_WEST))
                        {
                            removeCurrOrientation = true;
                        }
                    }
                    break;
            }
            return removeCurrOrientation;
        });
    }

    /// <summary>
    /// Attempts to find a tile which has not been collapsed yet, returning the one with the least entropy 
    /// </summary>
    /// <returns>Returns the next tile to be collapsed</returns>
    private TileData _FindTileToCollapse()
    {
        TileData currMinEntropyTile = null;
        float minEntropy = float.MaxValue;

        // A linear scan over the whole grid. The strict less-than keeps the first tile in array
        // order on ties.
        foreach (TileData tileData in tileMap)
        {
            // Tiles whose pools were pruned to nothing are never chosen, so they stay uncollapsed
            // with no prefab.
            if (!tileData.isCollapsed && tileData.tileOrientationPool.Count > 0)
            {
                float entropy = _CalculateEntropy(tileData);
                if (entropy < minEntropy)
                {
                    minEntropy = entropy;
                    currMinEntropyTile = tileData;
                }
            }
        }

        return currMinEntropyTile;
    }

    /// <summary>
    /// Using the orientation poola and their caculated weights, using entropy for picking the orientations can naturally assist with spawning
    /// more diverse variations of levels while still allowing for the high connectivity typically found in Wavefunction Collapse generation. for 
    /// those studying this implementation of the algorithm.
    /// </summary>
    /// <param name="tData">The tile being caculated for entropy against its options</param>
    /// <returns>The current entropy</returns>
    private float _CalculateEntropy(TileData tData)
    {
        if (tData.tileOrientationPool == null || tData.tileOrientationPool.Count == 0)
        {
            Debug.Log("Tile Orientation Pool is empty!");
            return 0f;
        }

        // Weights are inverted (1 - w), so rare, low-weight orientations get the larger
        // probability share. Every table weight is below 1, so the sum is positive for any
        // non-empty pool.
        float sumEntropy = 0f;
        foreach (ConnectDirectionBits dir in tData.tileOrientationPool)
        {
            sumEntropy += (1f - _GetTileWeightInDirection(dir));
        }

        float totalEntropy = 0f;
        foreach (ConnectDirectionBits dir in tData.tileOrientationPool)
        {
            float probability = (1f - _GetTileWeightInDirection(dir)) / sumEntropy;
            // Shannon entropy with natural log. For a pool of N|S (0.8) and E|W (0.75), the
            // inverted values 0.2 and 0.25 give probabilities of 0.444 and 0.556 and an entropy of
            // about 0.687.
            totalEntropy -= probability * Mathf.Log(probability);
        }

        // Adding the row index biases collapse toward the bottom without forcing a strict row
        // order. A row-0 tile at 1.2 still precedes a row-1 tile at 0.3, because 1.2 is less than
        // 1.3.
        return totalEntropy + tData.tilePos.y;
    }

    /// <summary>
    /// BFS to find the shortest path from the given start and end tile indexes
    /// </summary>
    /// <param name="start">The start position to pathfind from</param>
    /// <param name="end">The end position to pathfind from</param>
    /// <returns>The path between the two tile indexes</returns>
    private List<TileData> _FindShortestPath(Vector2Int start, Vector2Int end)
    {
        // Tiles are linked only through the current tile's own open sides; the neighbour's facing
        // side is not checked here.
        ConnectDirectionBits[] compassDirs = new ConnectDirectionBits[]
        {
            ConnectDirectionBits.DIR_NORTH,
            ConnectDirectionBits.DIR_EAST,
            ConnectDirectionBits.DIR_SOUTH,
            ConnectDirectionBits.DIR_WEST,
        };

        Queue<TileData> queue = new Queue<TileData>();
        queue.Enqueue(tileMap[start.y * xMapSize + start.x]);

        // Tiles are marked visited when enqueued, so each is queued once. On this unweighted grid,
        // the first time the end is dequeued gives a path with the fewest steps.
        HashSet<TileData> visited = new HashSet<TileData>
        {
            tileMap[start.y * xMapSize + start.x]
        };

        // Maps each discovered tile to the tile it was reached from; the start has no entry.
        Dictionary<TileData, TileData> parent = new Dictionary<TileData, TileData>();

        while (queue.Count > 0)
        {
            TileData currentTile = queue.Dequeue();

            if (currentTile.tilePos == end)
            {
                List<TileData> endPath = _ReconstructPath(parent, currentTile);
                // _ReconstructPath stops at the start because the start has no parent, so the
                // start is added at the front here. When start equals end, the result is just the
                // start tile.
                endPath.Insert(0, tileMap[start.y * xMapSize + start.x]);
                return endPath;
            }

            List<Vector2Int> neighborOffsets = new List<Vector2Int>();
            foreach (ConnectDirectionBits connectDirectionBits in compassDirs)
            {
                if (currentTile.tileOrientation.HasFlag(connectDirectionBits))
                {
                    switch (connectDirectionBits)
                    {
                        case ConnectDirectionBits.DIR_NORTH:
                            neighborOffsets.Add(new Vector2Int(0, 1));
                            break;
                        case ConnectDirectionBits.DIR_EAST:
                            neighborOffsets.Add(new Vector2Int(1, 0));
                            break;
                        case ConnectDirectionBits.DIR_SOUTH:
                            neighborOffsets.Add(new Vector2Int(0, -1));
                            break;
                        case ConnectDirectionBits.DIR_WEST:
                            neighborOffsets.Add(new Vector2Int(-1, 0));
                            break;
                    }
                }
            }

            foreach (Vector2Int offset in neighborOffsets)
            {
                Vector2Int neighborPosition = currentTile.tilePos + offset;

                // Openings that point off the map, such as the start's south side and the end's
                // north side, are dropped by this bounds check.
                if (neighborPosition.x >= 0 && neighborPosition.x < xMapSize && neighborPosition.y >= 0 && neighborPosition.y < zMapSize)
                {
                    // Check that the potential neighbor hasn't been checked before
                    if (!visited.Contains(tileMap[neighborPosition.y * xMapSize + neighborPosition.x]))
                    {
                        TileData neighborTile = tileMap[neighborPosition.y * xMapSize + neighborPosition.x];
                        queue.Enqueue(neighborTile);
                        visited.Add(neighborTile);
                        parent[neighborTile] = currentTile;
                    }
                }
            }
        }

        // The queue emptied without reaching the end, so no connection exists.
        return null;
    }

    /// <summary>
    /// Reconstructs the shortest path, nodes are stored within parent arrays as essentially a track line of all the nodes.
    /// </summary>
    /// <param name="parent">The map list with children and their associated nodes.</param>
    /// <param name="endTile">The end of the graph</param>
    /// <returns></returns>
    private List<TileData> _ReconstructPath(Dictionary<TileData, TileData> parent, TileData endTile)
    {
        List<TileData> path = new List<TileData>();
        TileData tile = endTile;

        // Parents are walked back from the end until the parentless start. For the path start→A→B,
        // this collects B and then A, and the reversal gives [A, B].
        while (parent.ContainsKey(tile))
        {
            path.Add(tile);
            tile = parent[tile];
        }

        path.Reverse();
        return path;
    }

    /// <summary>
    /// Once the level has generated, the start and end rooms are spawned seperately through this function, otherwise they would be assigned like
    /// any of the other rooms.
    /// </summary>
    private void _SpawnStartAndEnd()
    {
        if (unitTest) { return; }
        // Both lists must have prefabs; otherwise neither the start room nor the boss room is
        // spawned.
        if (roomList_Start.Count == 0)
        {
            Debug.Log("No Start Rooms are enabled within the resources folder!");
            return;
        }

        if (roomList_Boss.Count == 0)
        {
            Debug.Log("No Boss Rooms are enabled within the resources folder!");
            return;
        }

        GameObject startObject = roomList_Start[Random.Range(0, roomList_Start.Count)];
        GameObject endObject = roomList_Boss[Random.Range(0, roomList_Boss.Count)];
        // On a 7-wide map at scale 40, the middle column is x = 3. The start room sits at (120, 0,
        // -40), below row 0, and the boss room at (120, 0, 280), one row past the top.
        startObject = Instantiate(startObject, new Vector3(((xMapSize / 2) * scaleFactor), 0, -scaleFactor), Quaternion.identity);
        startObject.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
        endObject = Instantiate(endObject, new Vector3(((xMapSize / 2) * scaleFactor), 0, (zMapSize * scaleFactor)), Quaternion.identity);
        endObject.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
    }

    /// <summary>
    /// Spawns the decorative edge pieces around the border of the generated map
    /// </summary>
    private void _SpawnEdges()
    {
        if (unitTest) { return; }
        if (roomList_Edge.Count == 0) {
            Debug.Log("No Edge Rooms are enabled within the resources folder!");
            return;
        }

        // Cycle through tile data for the edge rooms
        foreach (TileData tile in tileMap)
        {
            Vector2Int tilePos = tile.tilePos;
            // Only border tiles pass this test, because it negates the interior condition.
            if (!(tilePos.x > 0 && tilePos.x < (xMapSize - 1) && tilePos.y > 0 && tilePos.y < (zMapSize-1)))
            {
                // The middle column is skipped, since the start and boss rooms occupy the spaces
                // beyond its ends.
                if (tilePos.x != xMapSize/2)
                {
                    GameObject edgePrefab = _ChooseEdgeTile(tile);
                    // Each decor piece gets a random height between 2 and 5 world units.
                    float y = Random.Range(2f, 5f);
                    // River or bridge tiles on the border get a prop only when they are a river
                    // corner. That prop is placed on the corner tile itself rather than outside
                    // the map.
                    if (tile.isRiver || tile.isBridge)
                    {
                        if (tilePos == new Vector2Int(0, 0) && tileMap[tilePos.x + tilePos.y * xMapSize].isRiver == true)
                        {
                            float scaleRandomRange = Random.Range(-(scaleFactor / 10f), scaleFactor / 10f);
                            GameObject edgeObject = Instantiate(edgePrefab, new Vector3(tilePos.x * scaleFactor, y, tilePos.y * scaleFactor), Quaternion.identity);
                            edgeObject.transform.localScale = new Vector3(scaleFactor, scaleFactor + scaleRandomRange, scaleFactor);
                        }
                        if (tilePos == new Vector2Int(xMapSize - 1, 0) && tileMap[tilePos.x + tilePos.y * xMapSize].isRiver == true)
                        {
                            float scaleRandomRange = Random.Range(-(scaleFactor / 10f), scaleFactor / 10f);
                            GameObject edgeObject = Instantiate(edgePrefab, new Vector3(tilePos.x * scaleFactor, y, tilePos.y * scaleFactor), Quaternion.identity);
                            edgeObject.transform.localScale = new Vector3(scaleFactor, scaleFactor + scaleRandomRange, scaleFactor);
                        }
                        if (tilePos == new Vector2Int(0, zMapSize - 1) && tileMap[tilePos.x + tilePos.y * xMapSize].isRiver == true)
                        {
                            float scaleRandomRange = Random.Range(-(scaleFactor / 10f), scaleFactor / 10f);
                            GameObject edgeObject = Instantiate(edgePrefab, new Vector3(tilePos.x * scaleFactor, y, tilePos.y * scaleFactor), Quaternion.identity);
                            edgeObject.transform.localScale = new Vector3(scaleFactor, scaleFactor + scaleRandomRange, scaleFactor);

                        }
                        if (tilePos == new Vector2Int(xMapSize - 1, zMapSize - 1) && tileMap[tilePos.x + tilePos.y * xMapSize].isRiver == true)
                        {
                            float scaleRandomRange = Random.Range(-(scaleFactor / 10f), scaleFactor / 10f);
                            GameObject edgeObject = Instantiate(edgePrefab, new Vector3(tilePos.x * scaleFactor, y, tilePos.y * scaleFactor), Quaternion.identity);
                            edgeObject.transform.localScale = new Vector3(scaleFactor, scaleFactor + scaleRandomRange, scaleFactor);
                        }
                    }

                    else
                    {
                        // The random range runs from -scaleFactor/25 to +scaleFactor/10 and is
                        // added to the Y scale only. At scale 40, heights vary by between -1.6 and
                        // +4 units.
                        float scaleRandomRange = Random.Range(-(scaleFactor / 25f), scaleFactor / 10f);
                        // Props on the left column go one tile outside the map. A second prop goes
                        // two tiles out when both vertical neighbours exist and are neither river
                        // nor bridge.
                        if (tilePos.x == 0)
                        {
                            GameObject edgeObject = Instantiate(edgePrefab, new Vector3((-1) * scaleFactor, y, tilePos.y * scaleFactor), Quaternion.identity);
                            edgeObject.transform.localScale = new Vector3(scaleFactor, scaleFactor + scaleRandomRange, scaleFactor);
                            // Requiring both neighbours excludes the corner rows, so corners never
                            // get the second, outer prop on this axis.
                            if (tilePos.y - 1 >= 0 && tilePos.y + 1 < zMapSize)
                            {
                                if (tileMap[tilePos.x + (tilePos.y - 1) * xMapSize].isRiver == false && tileMap[tilePos.x + (tilePos.y - 1) * xMapSize].isBridge == false &&
                                    tileMap[tilePos.x + (tilePos.y + 1) * xMapSize].isRiver == false && tileMap[tilePos.x + (tilePos.y + 1) * xMapSize].isBridge == false)
                                {
                                    scaleRandomRange = Random.Range(-(scaleFactor / 25f), scaleFactor / 10f);
                                    y = Random.Range(2f, 5f);
                                    GameObject outerEdgeObject = Instantiate(edgePrefab, new Vector3((-2) * scaleFactor, y, tilePos.y * scaleFactor), Quaternion.identity);
                                    outerEdgeObject.transform.localScale = new Vector3(scaleFactor, scaleFactor + scaleRandomRange, scaleFactor);
                                }

                            }
                        }
                        // Mirrors the left column on the right, at x = xMapSize and xMapSize + 1.
                        if (tilePos.x == xMapSize - 1)
                        {
                            GameObject edgeObject = Instantiate(edgePrefab, new Vector3((xMapSize) * scaleFactor, y, tilePos.y * scaleFactor), Quaternion.identity);
                            edgeObject.transform.localScale = new Vector3(scaleFactor, scaleFactor + scaleRandomRange, scaleFactor);
                            if (tilePos.y - 1 >= 0 && tilePos.y + 1 < zMapSize)
                            {
                                if (tileMap[tilePos.x + (tilePos.y - 1) * xMapSize].isRiver == false && tileMap[tilePos.x + (tilePos.y - 1) * xMapSize].isBridge == false &&
                                    tileMap[tilePos.x + (tilePos.y + 1) * xMapSize].isRiver == false && tileMap[tilePos.x + (tilePos.y + 1) * xMapSize].isBridge == false)
                                {
                                    scaleRandomRange = Random.Range(-(scaleFactor / 25f), scaleFactor / 10f);
                                    y = Random.Range(2f, 5f);
                                    GameObject outerEdgeObject = Instantiate(edgePrefab, new Vector3((xMapSize+1) * scaleFactor, y, tilePos.y * scaleFactor), Quaternion.identity);
                                    outerEdgeObject.transform.localScale = new Vector3(scaleFactor, scaleFactor + scaleRandomRange, scaleFactor);
                                }

                            }
                        }
                        // Props on the bottom row go below the map, with a second prop two rows
                        // down when both horizontal neighbours exist and are not river or bridge.
                        // A corner tile therefore gets props on both of its outer sides.
                        if (tilePos.y == 0)
                        {
                            GameObject edgeObject = Instantiate(edgePrefab, new Vector3(tilePos.x * scaleFactor, y, (-1) * scaleFactor), Quaternion.identity);
                            edgeObject.transform.localScale = new Vector3(scaleFactor, scaleFactor + scaleRandomRange, scaleFactor);
                            if (tilePos.x - 1 >= 0 && tilePos.x + 1 < xMapSize)
                            {
                                if (tileMap[(tilePos.x - 1) + tilePos.y * xMapSize].isRiver == false && tileMap[(tilePos.x - 1) + tilePos.y * xMapSize].isBridge == false &&
                                    tileMap[(tilePos.x + 1) + tilePos.y * xMapSize].isRiver == false && tileMap[(tilePos.x + 1) + tilePos.y * xMapSize].isBridge == false)
                                {

                                    scaleRandomRange = Random.Range(-(scaleFactor / 25f), scaleFactor / 10f);
                                    y = Random.Range(2f, 5f);
                                    GameObject outerEdgeObject = Instantiate(edgePrefab, new Vector3(tilePos.x * scaleFactor, y, (-2) * scaleFactor), Quaternion.identity);
                                    outerEdgeObject.transform.localScale = new Vector3(scaleFactor, scaleFactor + scaleRandomRange, scaleFactor);
                                }

                            }

                        }

                        // The top row gets a single ring only, one row past the grid.
                        if (tilePos.y == zMapSize - 1)
                        {
                            GameObject edgeObject = Instantiate(edgePrefab, new Vector3(tilePos.x * scaleFactor, y, (zMapSize) * scaleFactor), Quaternion.identity);
                            edgeObject.transform.localScale = new Vector3(scaleFactor, scaleFactor + scaleRandomRange + scaleRandomRange, scaleFactor);
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Opposite direction helper functon, as there are a couple of instances in which this is needed, this method also
    /// creates an exception when the enum within the function is malformed, that is, if the value recieved from the ConnectDirectionBits
    /// is invalid.
    /// </summary>
    /// <param name="direction">The item being checked against the switch to obtain the opposite direction.</param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentException">The ConnectDirectionBits direction is not one of the enums options!</exception>
    public static ConnectDirectionBits _OppositeDirection(ConnectDirectionBits direction)
    {
        // Accepts only a single direction. A combined value such as N|E throws an
        // ArgumentException.
        switch (direction)
        {
            case ConnectDirectionBits.DIR_NORTH:
                return ConnectDirectionBits.DIR_SOUTH;
            case ConnectDirectionBits.DIR_EAST:
                return ConnectDirectionBits.DIR_WEST;
            case ConnectDirectionBits.DIR_SOUTH:
                return ConnectDirectionBits.DIR_NORTH;
            case ConnectDirectionBits.DIR_WEST:
                return ConnectDirectionBits.DIR_EAST;
            default:
                throw new System.ArgumentException("Invalid direction", nameof(direction));
        }
    }

    /// <summary>
    /// Designates the initial rivers across the level, using random weights to influence the river impact
    /// </summary>
    private void _DesignateRivers()
    {
        // The river rows are ceil(rows * percent) - 1. On a 7-row map these are rows 2 and 4,
        // which _CalculateCurrentPhase places at the top of DEV1 and DEV2.
        int riverOneYPos = Mathf.CeilToInt(zMapSize * dev2BeginPercent) - 1;
        int riverTwoYPos = Mathf.CeilToInt(zMapSize * dev3BeginPercent) - 1;

        Vector2Int riverOnePos = new Vector2Int(0, riverOneYPos);
        Vector2Int riverTwoPos = new Vector2Int(0, riverTwoYPos);

        // Each river starts at column 0 of its row and is walked east until its column reaches
        // xMapSize.
        tileMap[riverOnePos.x + riverOnePos.y * xMapSize].isRiver = true;
        riverOneToTwo.Add(tileMap[riverOnePos.x + riverOnePos.y * xMapSize]);
        while (riverOnePos.x < xMapSize)
        {
            // On maps with 8 or more rows, each step rolls 0 to 3. Two outcomes move east, one
            // tries up and one tries down, so on average half the steps advance.
            if (zMapSize > 10)
            {
                int desiredWeightRandom = Random.Range(0, 4);
                switch (desiredWeightRandom)
                {
                    case 0:
                        riverOnePos.x += 1;
                        break;
                    case 1:
                        riverOnePos.x += 1;
                        break;
                    case 2:
                        riverOnePos.y += 1;
                        // A move up is undone when it would go more than one row above the river's
                        // base row or onto a tile that is already river, so the river stays on its
                        // base row or the row above.
                        if (riverOnePos.y > riverOneYPos + 1 || tileMap[riverOnePos.x + riverOnePos.y * xMapSize].isRiver == true)
                        {
                            riverOnePos.y -= 1;
                            break;
                        }
                        break;
                    case 3:
                        riverOnePos.y -= 1;
                        // A move down is undone when it would go below the base row or onto an
                        // existing river tile; an undone move leaves the position unchanged for
                        // that step.
                        if (riverOnePos.y < riverOneYPos || tileMap[riverOnePos.x + riverOnePos.y * xMapSize].isRiver == true)
                        {
                            riverOnePos.y += 1;
                            break;
                        }
                        break;
                }
            }
            else if (zMapSize >= 8)
            {
                int desiredWeightRandom = Random.Range(0, 4);
                switch (desiredWeightRandom)
                {
                    case 0:
                        riverOnePos.x += 1;
                        break;
                    case 1:
                        riverOnePos.x += 1;
                        break;
                    case 2:
                        riverOnePos.y += 1;
                        if (riverOnePos.y > riverOneYPos + 1 || tileMap[riverOnePos.x + riverOnePos.y * xMapSize].isRiver == true)
                        {
                            riverOnePos.y -= 1;
                            break;
                        }
                        break;
                    case 3:
                        riverOnePos.y -= 1;
                        if (riverOnePos.y < riverOneYPos || tileMap[riverOnePos.x + riverOnePos.y * xMapSize].isRiver == true)
                        {
                            riverOnePos.y += 1;
                            break;
                        }
                        break;
                }

            }
            else
            {
                // On maps with fewer than 8 rows, the river is a straight line along its base row.
                riverOnePos.x += 1;
            }

            if (tileMap[riverOnePos.x + riverOnePos.y * xMapSize].isRiver == false && riverOnePos.x >= 0
                && riverOnePos.x < xMapSize && riverOnePos.y >= 0 && riverOnePos.y < zMapSize)
            {
                tileMap[riverOnePos.x + riverOnePos.y * xMapSize].isRiver = true;
                riverOneToTwo.Add(tileMap[riverOnePos.x + riverOnePos.y * xMapSize]);
            }
        }



        // The second river is walked the same way from column 0 of its own base row.
        tileMap[riverTwoPos.x + riverTwoPos.y * xMapSize].isRiver = true;
        riverTwoToThree.Add(tileMap[riverTwoPos.x + riverTwoPos.y * xMapSize]);

        while (riverTwoPos.x < xMapSize)
        {
            if (zMapSize > 10)
            {
                int desiredWeightRandom = Random.Range(0, 4);
                switch (desiredWeightRandom)
                {
                    case 0:
                        riverTwoPos.x += 1;
                        break;
                    case 1:
                        riverTwoPos.x += 1;
                        break;
                    case 2:
                        riverTwoPos.y += 1;
                        if (riverTwoPos.y > riverTwoYPos + 1 || tileMap[riverTwoPos.x + riverTwoPos.y * xMapSize].isRiver == true)
                        {
                            riverTwoPos.y -= 1;
                            break;
                        }
                        break;
                    case 3:
                        riverTwoPos.y -= 1;
                        if (riverTwoPos.y < riverTwoYPos || tileMap[riverTwoPos.x + riverTwoPos.y * xMapSize].isRiver == true)
                        {
                            riverTwoPos.y += 1;
                            break;
                        }
                        break;
                }
            }
            else if (zMapSize >= 8)
            {
                int desiredWeightRandom = Random.Range(0, 4);
                switch (desiredWeightRandom)
                {
                    case 0:
                        riverTwoPos.x += 1;
                        break;
                    case 1:
                        riverTwoPos.x += 1;
                        break;
                    case 2:
                        riverTwoPos.y += 1;
                        if (riverTwoPos.y > riverTwoYPos + 1 || tileMap[riverTwoPos.x + riverTwoPos.y * xMapSize].isRiver == true)
                        {
                            riverTwoPos.y -= 1;
                            break;
                        }
                        break;
                    case 3:
                        riverTwoPos.y -= 1;
                        if (riverTwoPos.y < riverTwoYPos || tileMap[riverTwoPos.x + riverTwoPos.y * xMapSize].isRiver == true)
                        {
                            riverTwoPos.y += 1;
                            break;
                        }
                        break;
                }

            }
            else
            {
                riverTwoPos.x += 1;
            }

            if (tileMap[riverTwoPos.x + riverTwoPos.y * xMapSize].isRiver == false && riverTwoPos.x >= 0
                && riverTwoPos.x < xMapSize && riverTwoPos.y >= 0 && riverTwoPos.y < zMapSize)
            {
                tileMap[riverTwoPos.x + riverTwoPos.y * xMapSize].isRiver = true;
                riverTwoToThree.Add(tileMap[riverTwoPos.x + riverTwoPos.y * xMapSize]);
            }
        }

        // Integer Random.Range excludes its maximum, so selection is 1 or 2.
        int selection = Random.Range(1,3);
        TileData bridgeOneToTwo = null;
        TileData bridgeTwoToThree = null;

        switch (selection)
        {
            // Take the lowest tile index x value between the two rivers
            case 1:
                // Case 1 puts the lower bridge at the leftmost qualifying river tile and the upper
                // bridge at the rightmost. The two crossings sit on opposite sides, so the path
                // has to cross the middle band.
                for (int i = 0; i < riverOneToTwo.Count - 1; i++)
                {
                    // A river tile qualifies only when the tiles directly above and below it exist
                    // and are not river. This makes the bridge a single-tile crossing between dry
                    // tiles.
                    if (riverOneToTwo[i].tilePos.y + 1 < zMapSize && tileMap[riverOneToTwo[i].tilePos.x + (riverOneToTwo[i].tilePos.y + 1) * xMapSize].isRiver == false
                        && riverOneToTwo[i].tilePos.y - 1 >= 0 && tileMap[riverOneToTwo[i].tilePos.x + (riverOneToTwo[i].tilePos.y - 1) * xMapSize].isRiver == false)
                    {
                        if (bridgeOneToTwo == null || riverOneToTwo[i].tilePos.x < bridgeOneToTwo.tilePos.x)
                        {
                            bridgeOneToTwo = riverOneToTwo[i];
                        }
                    }
                }
                for (int i = 0; i < riverTwoToThree.Count - 1; i++)
                {


                    if (riverTwoToThree[i].tilePos.y + 1 < zMapSize && tileMap[riverTwoToThree[i].tilePos.x + (riverTwoToThree[i].tilePos.y + 1) * xMapSize].isRiver == false
                        && riverTwoToThree[i].tilePos.y - 1 >= 0 && tileMap[riverTwoToThree[i].tilePos.x + (riverTwoToThree[i].tilePos.y - 1) * xMapSize].isRiver == false)
                    {
                        if (bridgeTwoToThree == null || riverTwoToThree[i].tilePos.x > bridgeTwoToThree.tilePos.x)
                        {
                            bridgeTwoToThree = riverTwoToThree[i];
                        }
                    }
                }
                break;

            // Take the highest tile index x value between the two rivers
            case 2:
                // Case 2 mirrors case 1: the lower bridge goes rightmost and the upper bridge
                // leftmost.
                for (int i = 0; i < riverOneToTwo.Count - 1; i++)
                {
                    if (riverOneToTwo[i].tilePos.y + 1 < zMapSize && tileMap[riverOneToTwo[i].tilePos.x + (riverOneToTwo[i].tilePos.y + 1) * xMapSize].isRiver == false
                        && riverOneToTwo[i].tilePos.y - 1 >= 0 && tileMap[riverOneToTwo[i].tilePos.x + (riverOneToTwo[i].tilePos.y - 1) * xMapSize].isRiver == false)
                    {
                        if (bridgeOneToTwo == null || riverOneToTwo[i].tilePos.x > bridgeOneToTwo.tilePos.x)
                        {
                            bridgeOneToTwo = riverOneToTwo[i];
                        }
                    }
                }
                for (int i = 0; i < riverTwoToThree.Count - 1; i++)
                {
                    if (riverTwoToThree[i].tilePos.y + 1 < zMapSize && tileMap[riverTwoToThree[i].tilePos.x + (riverTwoToThree[i].tilePos.y + 1) * xMapSize].isRiver == false
                        && riverTwoToThree[i].tilePos.y - 1 >= 0 && tileMap[riverTwoToThree[i].tilePos.x + (riverTwoToThree[i].tilePos.y - 1) * xMapSize].isRiver == false)
                    {
                        if (bridgeTwoToThree == null || riverTwoToThree[i].tilePos.x < bridgeTwoToThree.tilePos.x)
                        {
                            bridgeTwoToThree = riverTwoToThree[i];
                        }
                    }
                }
                break;
        }

        // When either river has no qualifying tile, a scene reload is requested. resetQueued then
        // tells ReloadMap to stop before any collapse runs on this layout.
        if (bridgeOneToTwo == null || bridgeTwoToThree == null)
        {
            Debug.Log("Unable to connect bridges, regenerating level!");
            if (unitTest)
            {
                GetComponent<GenerationUnitTest>().LogStats(null, true, false);
            }
            OnReset();
            resetQueued = true;
            return;
        }
        else
        {
            // A bridge stops being river and gets a fixed north-south orientation, which
            // _CollapseTile keeps.
            bridgeOneToTwo.isBridge = true;
            bridgeOneToTwo.isRiver = false;
            bridgeOneToTwo.tileOrientation = ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_SOUTH;
            bridgeTwoToThree.isBridge = true;
            bridgeTwoToThree.isRiver = false;
            bridgeTwoToThree.tileOrientation = ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_SOUTH;
            // The tile below each bridge is trimmed on border columns so it cannot open off the
            // map.
            if (bridgeOneToTwo.tilePos.x == 0)
            {
                tileMap[bridgeOneToTwo.tilePos.x + (bridgeOneToTwo.tilePos.y - 1) * xMapSize].tileOrientationPool.RemoveAll(dir => dir.HasFlag(ConnectDirectionBits.DIR_WEST));
            }
            else if (bridgeOneToTwo.tilePos.x == xMapSize - 1)
            {
                tileMap[bridgeOneToTwo.tilePos.x + (bridgeOneToTwo.tilePos.y - 1) * xMapSize].tileOrientationPool.RemoveAll(dir => dir.HasFlag(ConnectDirectionBits.DIR_EAST));
            }
            // The tile below the bridge keeps only orientations that open north into the bridge,
            // and it is flagged so that _ChooseTileTypeFromOrientation draws from a mini-boss
            // list.
            tileMap[bridgeOneToTwo.tilePos.x + (bridgeOneToTwo.tilePos.y - 1) * xMapSize].tileOrientationPool.RemoveAll(dir => !dir.HasFlag(ConnectDirectionBits.DIR_NORTH));
            tileMap[bridgeOneToTwo.tilePos.x + (bridgeOneToTwo.tilePos.y - 1) * xMapSize].isMiniBossEncounter = true;

            if (bridgeTwoToThree.tilePos.x == 0)
            {
                tileMap[bridgeTwoToThree.tilePos.x + (bridgeTwoToThree.tilePos.y - 1) * xMapSize].tileOrientationPool.RemoveAll(dir => dir.HasFlag(ConnectDirectionBits.DIR_WEST));
            }
            else if (bridgeTwoToThree.tilePos.x == xMapSize - 1)
            {
                tileMap[bridgeTwoToThree.tilePos.x + (bridgeTwoToThree.tilePos.y - 1) * xMapSize].tileOrientationPool.RemoveAll(dir => dir.HasFlag(ConnectDirectionBits.DIR_EAST));
            }
            tileMap[bridgeTwoToThree.tilePos.x + (bridgeTwoToThree.tilePos.y - 1) * xMapSize].tileOrientationPool.RemoveAll(dir => !dir.HasFlag(ConnectDirectionBits.DIR_NORTH));
            tileMap[bridgeTwoToThree.tilePos.x + (bridgeTwoToThree.tilePos.y - 1) * xMapSize].isMiniBossEncounter = true;
            // Bridges leave the river lists so that the pruning below does not forbid openings
            // toward them.
            riverOneToTwo.Remove(bridgeOneToTwo);
            riverTwoToThree.Remove(bridgeTwoToThree);

            // Spawning Visual Effect Pointer to Boss Tiles
            if (lightingLerp != null)
            {
                // A layout generated again replaces the effect of the one it discards
                if (lightingEffect)
                {
                    Destroy(lightingEffect);
                }
                // The effect is placed over the upper bridge at half a tile's height. For a bridge
                // at (5, 4) with scale 40, that is (200, 20, 160).
                lightingEffect = Instantiate(lightingLerp, new Vector3(bridgeTwoToThree.tilePos.x * scaleFactor, (scaleFactor / 2f), bridgeTwoToThree.tilePos.y * scaleFactor), Quaternion.identity);
            }
        }

        // Every non-river neighbour of a river tile loses openings toward it. For river tile (3,
        // 2), tile (4, 2) drops WEST, (2, 2) drops EAST, (3, 3) drops SOUTH and (3, 1) drops
        // NORTH.
        foreach (TileData tile in riverOneToTwo)
        {
            if (tile.tilePos.x + 1 < xMapSize && tileMap[tile.tilePos.x + 1 + tile.tilePos.y * xMapSize].isRiver == false)
            {
                tileMap[tile.tilePos.x + 1 + tile.tilePos.y * xMapSize].tileOrientationPool.RemoveAll((bitDir) =>
                {
                    return (bitDir & ConnectDirectionBits.DIR_WEST) == ConnectDirectionBits.DIR_WEST;
                });

            }

            if (tile.tilePos.x - 1 >= 0 && tileMap[tile.tilePos.x - 1 + tile.tilePos.y * xMapSize].isRiver == false)
            {
                tileMap[tile.tilePos.x - 1 + tile.tilePos.y * xMapSize].tileOrientationPool.RemoveAll((bitDir) =>
                {
                    return (bitDir & ConnectDirectionBits.DIR_EAST) == ConnectDirectionBits.DIR_EAST;
                });
            }

            if (tile.tilePos.y + 1 < zMapSize && tileMap[tile.tilePos.x + (tile.tilePos.y + 1) * xMapSize].isRiver == false)
            {
                tileMap[tile.tilePos.x + (tile.tilePos.y + 1) * xMapSize].tileOrientationPool.RemoveAll((bitDir) =>
                {
                    return (bitDir & ConnectDirectionBits.DIR_SOUTH) == ConnectDirectionBits.DIR_SOUTH;
                });
            }

            if (tile.tilePos.y - 1 >= 0 && tileMap[tile.tilePos.x + (tile.tilePos.y - 1) * xMapSize].isRiver == false)
            {
                tileMap[tile.tilePos.x + (tile.tilePos.y - 1) * xMapSize].tileOrientationPool.RemoveAll((bitDir) =>
                {
                    return (bitDir & ConnectDirectionBits.DIR_NORTH) == ConnectDirectionBits.DIR_NORTH;
                });
            }
        }
        // The same pruning around the upper river.
        foreach (TileData tile in riverTwoToThree)
        {
            if (tile.tilePos.x + 1 < xMapSize && tileMap[tile.tilePos.x + 1 + tile.tilePos.y * xMapSize].isRiver == false)
            {
                tileMap[tile.tilePos.x + 1 + tile.tilePos.y * xMapSize].tileOrientationPool.RemoveAll((bitDir) =>
                {
                    return (bitDir & ConnectDirectionBits.DIR_WEST) == ConnectDirectionBits.DIR_WEST;
                });
            }

            if (tile.tilePos.x - 1 >= 0 && tileMap[tile.tilePos.x - 1 + tile.tilePos.y * xMapSize].isRiver == false)
            {
                tileMap[tile.tilePos.x - 1 + tile.tilePos.y * xMapSize].tileOrientationPool.RemoveAll((bitDir) =>
                {
                    return (bitDir & ConnectDirectionBits.DIR_EAST) == ConnectDirectionBits.DIR_EAST;
                });
            }

            if (tile.tilePos.y + 1 < zMapSize && tileMap[tile.tilePos.x + (tile.tilePos.y + 1) * xMapSize].isRiver == false)
            {
                tileMap[tile.tilePos.x + (tile.tilePos.y + 1) * xMapSize].tileOrientationPool.RemoveAll((bitDir) =>
                {
                    return (bitDir & ConnectDirectionBits.DIR_SOUTH) == ConnectDirectionBits.DIR_SOUTH;
                });
            }

            if (tile.tilePos.y - 1 >= 0 && tileMap[tile.tilePos.x + (tile.tilePos.y - 1) * xMapSize].isRiver == false)
            {
                tileMap[tile.tilePos.x + (tile.tilePos.y - 1) * xMapSize].tileOrientationPool.RemoveAll((bitDir) =>
                {
                    return (bitDir & ConnectDirectionBits.DIR_NORTH) == ConnectDirectionBits.DIR_NORTH;
                });
            }
        }
    }

    /// <summary>
    /// Once the level structure has been generated, this iterates across the map levels to begin the object spawning process
    /// with the associated scale factor attached
    /// </summary>
    private void _SpawnTiles()
    {
        foreach (TileData tile in tileMap)
        {
            Vector2Int tilePos = tile.tilePos;
            // Tiles with no prefab (unreachable, or with no room for their phase) and river tiles
            // are skipped; in unit-test mode nothing is spawned.
            if (tile.tileObject != null && !unitTest && !tile.isRiver)
            {
                // This actually instantiates and sets the object's current spawn indexes and scale
                GameObject room = Instantiate(tile.tileObject, new Vector3(tilePos.x * scaleFactor, 0, tilePos.y * scaleFactor), Quaternion.identity);
                room.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
                // tileObject now holds the instance instead of the prefab, which ReloadMap's arrow
                // code searches for the SigInfo child.
                tile.tileObject = room;
            }
        }
    }


    /// <summary>
    /// Utility function used primarily for debug and validating information present within the TileData instance
    /// </summary>
    /// <param name="tData">The tile designated to be displayed</param>
    private void _DisplayTileDataInfo(TileData tData)
    {
        // Prints one tile's position, phase, bridge flag and river flag on a single log line.
        Debug.Log("Position: " + tData.tilePos + ", Phase: " + tData.tilePhase + ", Bridge Status: " + tData.isBridge + ", River Status: " + tData.isRiver);
    }

    /// <summary>
    /// The hard written weights per direction in ConnectDirectionBits, these alter the way
    /// in which the generation occurs on the map
    /// </summary>
    /// <param name="direction">The direction the current tile has orientation toward</param>
    /// <returns>The weight for the selected direction</returns>
    private float _GetTileWeightInDirection(ConnectDirectionBits direction)
    {
        float weight = 0.0f;

        // Higher weights make an orientation more likely in _ChooseTileOrientation and lower its
        // share in _CalculateEntropy. Single-opening dead ends weigh 0.075, and the four-way tile
        // weighs 0.95.
        switch(direction)
        {
            case ConnectDirectionBits.DIR_NORTH:
                weight = 0.075f;
                break;
            case ConnectDirectionBits.DIR_EAST:
                weight = 0.075f;
                break;
            case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_EAST:
                weight = 0.65f;
                break;
            case ConnectDirectionBits.DIR_SOUTH:
                weight = 0.075f;
                break;
            case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_SOUTH:
                weight = 0.8f;
                break;
            case ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_SOUTH:
                weight = 0.65f;
                break;
            case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_SOUTH:
                weight = 0.9f;
                break;
            case ConnectDirectionBits.DIR_WEST:
                weight = 0.075f;
                break;
            case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_WEST:
                weight = 0.65f;
                break;
            case ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_WEST:
                weight = 0.75f;
                break;
            case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_WEST:
                weight = 0.85f;
                break;
            case ConnectDirectionBits.DIR_SOUTH | ConnectDirectionBits.DIR_WEST:
                weight = 0.65f;
                break;
            case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_SOUTH | ConnectDirectionBits.DIR_WEST:
                weight = 0.9f;
                break;
            case ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_SOUTH | ConnectDirectionBits.DIR_WEST:
                weight = 0.5f;
                break;
            case ConnectDirectionBits.DIR_NORTH | ConnectDirectionBits.DIR_EAST | ConnectDirectionBits.DIR_SOUTH | ConnectDirectionBits.DIR_WEST:
                weight = 0.95f;
                break;
        }

        // Any combination not listed, including masks that contain other enum bits, keeps a weight
        // of 0.
        return weight;
    }
}
