/*
 * Play-mode tests for level generation, joining and leaving, player movement, pausing and the
 * camera. Each test loads the Level scene through Play and steers generation with Unity's random
 * seed or the map size where needed. It drives players with numbered input commands such as "1
 * Move 0 1", then checks generated objects, component state and printed output. Tiles reads the
 * generator's private tile map by reflection for the connectivity test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Dir = TileData.ConnectDirectionBits;

public class LevelTests
{
    static GameObject Player(int n) => GameObject.Find("Player" + n);
    static float Health(int n) => Player(n).GetComponent<PlayerStats>().GetHealth();

    static TileData[] Tiles() => (TileData[])typeof(LevelGeneration).GetField("tileMap", BindingFlags.NonPublic | BindingFlags.Instance)
        .GetValue(Object.FindObjectOfType<LevelGeneration>());

    [Fact]
    public void TheLevelGeneratesRoomsFromTheAssetsWithPathArrowsAndANavMesh()
    {
        string output = Play.Scene("Level", "wait 0.1");
        var names = Object.FindObjectsOfType<RoomData>().Select(r => r.name).ToList();
        // Names carry Unity's (Clone) suffix from instantiation, so each generated room is matched
        // by its prefab name plus that suffix.
        Assert.Single(names, "StartRoom(Clone)");
        Assert.Single(names, "BossRoom(Clone)");
        Assert.Equal(2, names.Count(n => n == "Room_NS_Bridge(Clone)"));
        Assert.Contains(names, n => n == "EdgeDecor(Clone)");
        Assert.True(names.Count(n => n.StartsWith("Room_")) > 20);
        // The generator's seed must match the one stored on the party.
        Assert.Equal(Object.FindObjectOfType<LevelGeneration>()._GetSeed(), PartyInfo.instance._seed);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "SigInfo");
        Assert.True(UnityEngine.AI.NavMesh.SamplePosition(new Vector3(120, 40, -40), out _, 2, UnityEngine.AI.NavMesh.AllAreas));
        Assert.DoesNotContain("Error:", output);
        Assert.Single(GameObject.FindObjectsOfType<UnityEngine.VFX.VisualEffect>());

        // A layout thrown away for another leaves no boss pointer behind, and the default 7 x 7 map, whose middle
        // phase holds one row between its rivers, generates.
        Play.Scene("Level");
        // Seeding before the first wait fixes the layout, and seed 2 produces one the generator
        // rejects and replaces.
        UnityEngine.Random.InitState(2);
        Assert.Contains("Impossible Level Generated!", Play.Lines("wait 0.05"));
        Assert.Single(GameObject.FindObjectsOfType<UnityEngine.VFX.VisualEffect>());
        Play.Scene("Level");
        // The 7 x 7 size is set before the first generation frame.
        Object.FindObjectOfType<LevelGeneration>()._SetMapData(7, 7);
        Play.Lines("wait 0.05");
        Assert.Single(Object.FindObjectsOfType<RoomData>(), r => r.name == "BossRoom(Clone)");
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void EveryMapJoinsStartToEndOverOneBridgeAcrossEachRiver(int seed)
    {
        Play.Scene("Level");
        UnityEngine.Random.InitState(seed);
        Play.Lines("wait 0.05");
        TileData[] tiles = Tiles();
        // A linear lookup by tile position that returns null where no tile exists, which ends that
        // step of the search.
        TileData At(int x, int z) => tiles.FirstOrDefault(t => t.tilePos == new Vector2Int(x, z));
        var offsets = new Dictionary<Dir, Vector2Int> { [Dir.DIR_NORTH] = new Vector2Int(0, 1), [Dir.DIR_EAST] = new Vector2Int(1, 0), [Dir.DIR_SOUTH] = new Vector2Int(0, -1), [Dir.DIR_WEST] = new Vector2Int(-1, 0) };
        // A breadth-first search from the start tile at (3, 0) steps only through sides that a
        // tile's orientation flags open and never onto river tiles; the end tile at (3, 11) must
        // be reached.
        var reached = new HashSet<TileData> { At(3, 0) };
        var queue = new Queue<TileData>(reached);
        while (queue.Count > 0)
        {
            TileData tile = queue.Dequeue();
            foreach (var pair in offsets.Where(p => tile.tileOrientation.HasFlag(p.Key)))
            {
                TileData next = At(tile.tilePos.x + pair.Value.x, tile.tilePos.y + pair.Value.y);
                // HashSet.Add returns false for a tile seen before, so each tile is queued at most
                // once.
                if (next != null && !next.isRiver && reached.Add(next)) queue.Enqueue(next);
            }
        }
        Assert.Contains(At(3, 11), reached);
        List<TileData> bridges = tiles.Where(t => t.isBridge).ToList();
        // There must be two bridges, one per river, and both must lie on the walkable path.
        Assert.Equal(2, bridges.Count);
        Assert.All(bridges, b => Assert.Contains(b, reached));
        // Each bridge is entered from the south, so the tile below it must open north.
        Assert.All(bridges, b => Assert.True(At(b.tilePos.x, b.tilePos.y - 1).tileOrientation.HasFlag(Dir.DIR_NORTH)));
    }

    [Fact]
    public void JoiningPlayersGetColoursMarkersPanelsAndThePartyAndUnpluggingPauses()
    {
        Assert.DoesNotContain("Error:", Play.Scene("Level", "join", "wait 0.2", "join", "wait 0.5"));
        Color one = Player(1).transform.Find("PlayerBody/CatBase").GetComponent<Renderer>().material.color;
        Color two = Player(2).transform.Find("PlayerBody/CatBase").GetComponent<Renderer>().material.color;
        Assert.NotEqual(one, two);
        Assert.Equal("P2", Player(2).transform.Find("InfoMarker/PlayerNumber").GetComponent<TMPro.TMP_Text>().text);
        Assert.True(Play.Active("UIManager/HUD/PlayerPanel2/HUD"));
        Assert.False(Play.Active("UIManager/HUD/PlayerPanel3/HUD"));
        Assert.Equal(2, Object.FindObjectOfType<CinemachineTargetGroup>().members.Count);
        Assert.Equal(2, PartyInfo.instance.numPlayers);
        Assert.Contains(PartyInfo.instance.outputEvents, e => e.Contains("Player 2 joined"));

        // Unplugging a player's device pauses the game, and Submit from player one resumes it.
        Play.Lines("unplug 2", "wait 0.1");
        Assert.True(PauseManager.isPaused);
        Assert.True(Play.Active("UIManager/PauseMenu"));
        Play.Lines("1 Submit", "wait 0.1");
        Assert.False(PauseManager.isPaused);

        // A scene loaded anew leaves no handler of the old one to pause with its gone players.
        Play.Lines("unplug 1", "1 Submit", "wait 0.1");
        // Output wraps the load call so anything printed during it is checked too. After the
        // reload, a join, an unplug and a Submit must print no error and leave the game unpaused.
        string again = Play.Output(() => UnityEngine.SceneManagement.SceneManager.LoadScene("Level")) + Play.Lines("wait 0.2", "join", "wait 0.5", "unplug 3", "wait 0.1", "3 Submit", "wait 0.1");
        Assert.DoesNotContain("Error:", again);
        Assert.False(PauseManager.isPaused);
    }

    [Fact]
    public void FourPlayersWearAccessoriesNoOtherPlayerWears()
    {
        Play.Scene("Level");
        new GameObject("Customizer").AddComponent<Customizer>();
        // A fifth join is refused with a printed message, and no Player5 object is made.
        Assert.Contains("No player joins", Play.Lines("join", "join", "join", "join", "join", "wait 0.2"));
        Assert.Null(Player(5));
        var stats = Enumerable.Range(1, 4).Select(n => Player(n).GetComponent<PlayerStats>()).ToList();
        Assert.Equal(4, stats.Select(s => s.acc1.mesh).Distinct().Count());
        Assert.Equal(4, stats.Select(s => s.acc2.mesh).Distinct().Count());
    }

    [Fact]
    public void APlayerMovesDashesOnceUntilItsCooldownAndIsPutBackFromTheWater()
    {
        Play.Scene("Level", "join", "wait 1", "1 Move 0 1", "wait 1");
        // Holding forward for a second reaches a top speed of about 10.
        Assert.InRange(Player(1).GetComponent<Rigidbody>().velocity.magnitude, 9.8f, 10.01f);
        Play.Lines("1 Move 0 -1", "wait 1");
        Assert.True(Player(1).GetComponent<Rigidbody>().velocity.z < -9.8f);
        Play.Lines("1 Move 0 0", "wait 0.3");
        Assert.Equal(Vector3.zero, Player(1).GetComponent<Rigidbody>().velocity);
        Vector3 before = Player(1).transform.position;
        Assert.InRange(before.y, 38.5f, 38.7f);
        // Looking right turns the player to a yaw of 90; looking up then turns it back to face
        // north before dashing.
        Play.Lines("1 Look 1 0", "wait 0.1", "1 Look 0 0");
        Assert.Equal(90, Player(1).transform.eulerAngles.y, 1);
        Play.Lines("1 Look 0 1", "wait 0.1", "1 Look 0 0");

        // The second dash, 0.1 s after the first, falls inside the cooldown and plays the fail
        // sound. One dash carries the player 5 to 8 units forward.
        string dashes = Play.Lines("1 Dash", "wait 0.1", "1 Dash", "wait 0.5");
        Assert.Contains("Play_Dash on Player1", dashes);
        Assert.Contains("Play_Dash_Fail on Player1", dashes);
        Assert.InRange(Player(1).transform.position.z - before.z, 5, 8);

        Play.Lines("wait 1");
        Vector3 stored = Player(1).GetComponent<PlayerController>().StoredPos;
        // Placing the player at (100, 60, -40) drops it into water. The fall costs 20 of 100
        // health and returns the player to within a unit of its stored position.
        string splash = Play.Lines("place Player1 100 60 -40", "wait 6");
        Assert.Contains("Play_Water_Splash", splash);
        Assert.Equal(80, Health(1));
        Assert.InRange(Vector3.Distance(Player(1).transform.position, stored), 0, 1);
    }

    [Fact]
    public void ADashStopsShortOfAWall()
    {
        // A brief move south turns the player toward the start room's pillar before the dash.
        Play.Scene("Level", "join", "wait 1", "1 Move 0 -1", "wait 0.05", "1 Move 0 0", "wait 0.3", "1 Dash", "wait 0.5");
        Transform pillar = GameObject.Find("StartRoom(Clone)/Pillar").transform;
        // This is the pillar's north face, its centre z plus half its depth. The dash must stop
        // between it and one unit past it.
        float wall = pillar.position.z + pillar.lossyScale.z / 2;
        Assert.InRange(Player(1).transform.position.z, wall, wall + 1);
    }

    [Fact]
    public void TheGroundDetectorCountsFloorsUnderThePlayer()
    {
        Play.Scene("Level", "join", "wait 1");
        var detector = Player(1).GetComponentInChildren<PlayerGroundDetector>();
        Assert.True(detector.IsGrounded());
        Play.Lines("place Player1 120 45 -40", "wait 0.1");
        // Placed six units above the floor, the player is in the air and not unsafely grounded;
        // two seconds later it has landed.
        Assert.False(detector.IsUnsafeGrounded());
        Play.Lines("wait 2");
        Assert.True(detector.IsGrounded());
    }

    [Fact]
    public void PauseStopsTheGameAndItsMenuResumesOrAsksBeforeQuitting()
    {
        Play.Scene("Level", "join", "wait 1", "1 Pause", "wait 0.1");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("UI", Player(1).GetComponent<PlayerInput>().currentActionMap.name);
        Play.Lines("1 Submit", "wait 0.1");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("Player", Player(1).GetComponent<PlayerInput>().currentActionMap.name);
        // Pressing, releasing and pressing again toggles pause twice, so the game ends unpaused
        // with the menu closed.
        Play.Lines("1 Pause", "wait 0.1", "1 Pause up", "1 Pause", "wait 0.1");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Play.Active("UIManager/PauseMenu"));

        // Three steps down the menu reach quit, which opens a confirmation before Application.Quit
        // is called.
        Play.Lines("1 Pause", "wait 0.1", "1 Navigate 0 -1", "1 Navigate 0 -1", "1 Navigate 0 -1", "1 Submit", "wait 0.1");
        Assert.True(Play.Active("UIManager/CODA"));
        Assert.Contains("Application.Quit", Play.Lines("1 Submit"));

        Play.Scene("Level", "join", "wait 1");
        // Losing focus pauses the game, and the quick return followed by a second loss must leave
        // it paused.
        Play.Lines("focus off", "wait 0.1", "focus on", "focus off", "wait 0.1");
        Assert.True(PauseManager.isPaused);
        Assert.True(Play.Active("UIManager/PauseMenu"));
        // One step down and two submits lead back to the main menu and its music switch.
        string menu = Play.Lines("1 Navigate 0 -1", "1 Submit", "wait 0.1", "1 Submit", "wait 0.1");
        Assert.Contains("Wwise SetSwitch GameState Menu", menu);
        Assert.Contains("Loading scene MainMenu", menu);
    }

    [Fact]
    public void TheCameraFramesThePartyAndFadesWhatHidesAPlayer()
    {
        Play.Scene("Level", "join", "wait 1");
        Transform cam = Camera.main.transform, vcam = GameObject.Find("CMVCam").transform;
        Assert.Equal(vcam.position, cam.position);
        Vector3 toGroup = GameObject.Find("PlayerManager").transform.position - cam.position;
        // The camera looks within a degree of the PlayerManager object, and the info marker faces
        // the camera.
        Assert.True(Vector3.Angle(cam.forward, toGroup) < 1);
        Assert.True(GameObject.Find("StartRoom(Clone)/Pillar").GetComponent<ObjectOcclusionFade>().doFade);
        Assert.Equal("Transparent", GameObject.Find("StartRoom(Clone)/Pillar").GetComponent<Renderer>().sharedMaterials[0].name);
        Transform marker = Player(1).transform.Find("InfoMarker");
        Assert.True(Vector3.Angle(marker.forward, cam.position - marker.position) < 1);

        // Walking right for 1.5 s takes the pillar out of the line of sight, so it stops fading
        // and gets its stone material back.
        Play.Lines("1 Move 1 0", "wait 1.5", "1 Move 0 0", "wait 0.5");
        Assert.False(GameObject.Find("StartRoom(Clone)/Pillar").GetComponent<ObjectOcclusionFade>().doFade);
        Assert.Equal("Stone", GameObject.Find("StartRoom(Clone)/Pillar").GetComponent<Renderer>().sharedMaterials[0].name);
    }
}
