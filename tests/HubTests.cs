/*
 * Play-mode tests for the hub's interactables and puzzles. Each test loads the Hub scene, moves
 * players with place commands, and checks objects under HubArea, sounds in the returned output and
 * player components. Interact puts player one at a point, waits for the nearby interactable to
 * register, presses interact and returns what was printed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HubTests
{
    static GameObject Player(int n) => GameObject.Find("Player" + n);
    static GameObject Hub(string path) => GameObject.Find("HubArea/" + path);

    static string Interact(float x, float z) => Play.Lines($"place Player1 {x} 39 {z}", "wait 0.3", "1 UseInteract", "wait 0.3");

    [Fact]
    public void InteractablesOpenMoveRevealAndRerollWhenUsed()
    {
        Play.Scene("Hub", "join", "wait 1");
        Assert.False(Play.Active("HubArea/Barrel/Teleporter"));
        string barrel = Interact(-10, 19);
        Assert.Contains("Play_Interactable_Ready on Barrel", barrel);
        Assert.Contains("Play_Barrel_Open", barrel);
        // Opening the barrel awards 10 points, shows its teleporter and leaves two Ability-tagged
        // objects in the scene.
        Assert.Equal(10, Player(1).GetComponent<PlayerScore>().playerScore);
        Assert.True(Play.Active("HubArea/Barrel/Teleporter"));
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Ability").Length);
        // A second press on the opened barrel plays no open sound, so it opens only once.
        Assert.DoesNotContain("Play_Barrel_Open", Play.Lines("1 UseInteract", "wait 0.3"));

        Interact(10, 19);
        Play.Lines("wait 1.5");
        // The lever at (10, 19) toggles the door between y 36.6 and 40.6, with each move taking up
        // to 1.5 s.
        Assert.Equal(36.6f, Hub("Door").transform.position.y, 2);
        Play.Lines("1 UseInteract", "wait 1.5");
        Assert.Equal(40.6f, Hub("Door").transform.position.y, 2);

        // A player that goes down in range and is carried off takes the popup with it.
        Assert.True(Play.Active("HubArea/Lever/Popup"));
        Player(1).GetComponent<PlayerController>().State = PlayerController.PlayerState.dead;
        Play.Lines("place Player1 0 39 -10", "wait 0.3");
        // The popup hides when its dead player is carried out of range.
        Assert.False(Play.Active("HubArea/Lever/Popup"));
        Player(1).GetComponent<PlayerController>().State = PlayerController.PlayerState.canInput;

        var before = Player(1).GetComponent<PlayerStats>().acc1;
        Interact(-10, -1);
        // The interactable at (-10, -1) rerolls the first accessory to a different mesh.
        Assert.NotEqual(before.mesh, Player(1).GetComponent<PlayerStats>().acc1.mesh);

        Play.Lines("place Player1 10 39 10", "wait 0.3");
        Assert.True(Play.Active("HubArea/Secret"));
        // An interaction at (0, -5) is expected to fail.
        Assert.Contains("Play_Interact_Fail", Interact(0, -5));
    }

    [Fact]
    public void TheCustomizerPicksOnlyAccessoriesNoOneWears()
    {
        Play.Scene("Hub", "join", "join", "join", "join", "wait 1");
        var customizer = Object.FindObjectOfType<Customizer>();
        for (int i = 0; i < 10; i++)
        {
            // Ten rerolls in a row, each checked against all four players' first accessories for
            // duplicates.
            customizer.OnObjectInteracted(Player(1));
            var worn = Enumerable.Range(1, 4).Select(n => Player(n).GetComponent<PlayerStats>().acc1.mesh).ToList();
            Assert.Equal(4, worn.Distinct().Count());
        }
    }

    [Fact]
    public void TheLeverMovesItsDoorByItsOffsetWhenOneIsSet()
    {
        Play.Scene("Hub");
        // The offset is set before the player joins, so the door moves 3.05 along x, from 10 to
        // 13.05, without its particles playing.
        Play.Set(Hub("Lever").GetComponent<LeverDoor>(), "toggledPosition", new Vector3(3.05f, 0, 0));
        Play.Lines("join", "wait 1");
        Interact(10, 19);
        Play.Lines("wait 1.5");
        Assert.Equal(13.05f, Hub("Door").transform.position.x, 2);
        Assert.False(Hub("Door").GetComponentInChildren<ParticleSystem>(true).isPlaying);
    }

    [Fact]
    public void ThePlatformRisesWhenEnoughPlayersStandOnItAndSinksWhenOneLeaves()
    {
        Play.Scene("Hub", "join", "join", "wait 1");
        Play.Lines("place Player1 -1 40 20", "wait 1");
        // With two players in the scene the counter needs 2, and the platform stays at floor
        // height 38.6 while only one stands on it.
        Assert.Equal("1/2", Hub("Platform/Count/Text").GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal(38.6f, Hub("Platform").transform.position.y, 2);
        Play.Lines("place Player2 1 40 20", "wait 3");
        Assert.Equal("2/2", Hub("Platform/Count/Text").GetComponent<TMPro.TMP_Text>().text);
        // Enough riders lift the platform 8 units to 46.6, carrying player one up with it; one
        // rider leaving sinks it back.
        Assert.Equal(46.6f, Hub("Platform").transform.position.y, 2);
        Assert.True(Player(1).transform.position.y > 46);
        Play.Lines("place Player2 0 39 -10", "wait 3");
        Assert.Equal(38.6f, Hub("Platform").transform.position.y, 2);
    }

    [Fact]
    public void ThreeOfFourPlayersAreEnoughToLiftThePlatform()
    {
        Play.Scene("Hub", "join", "join", "join", "join", "wait 1");
        Play.Lines("place Player1 -1 40 19", "place Player2 1 40 19", "place Player3 0 40 21", "wait 2");
        // With four players joined only three are needed, so three on the platform read 3/3 and
        // lift it.
        Assert.Equal("3/3", Hub("Platform/Count/Text").GetComponent<TMPro.TMP_Text>().text);
        Assert.True(Hub("Platform").transform.position.y > 39);
    }

    [Fact]
    public void AGoalOpensTheTrapDoorOnceAndABallLeavingTheFieldReturns()
    {
        Play.Scene("Hub", "join", "wait 1");
        Assert.False(Play.Active("HubArea/TrapDoor"));
        Assert.True(Play.Active("HubArea/Blocker"));
        // Pushing the ball north into the goal opens the trap door and removes the blocker.
        Play.Lines("place HubArea/Ball 20 39.1 8", "place Player1 20 39 5", "1 Move 0 1", "wait 1", "1 Move 0 0");
        Assert.True(Play.Active("HubArea/TrapDoor"));
        Assert.False(Play.Active("HubArea/Blocker"));
        // Moving the ball out of the goal and back in gives no second goal sound.
        Assert.DoesNotContain("Play_Soccer_Goal", Play.Lines("place HubArea/Ball 20 39.1 0", "wait 0.2", "place HubArea/Ball 20 39.1 10", "wait 0.2"));
        Play.Lines("place HubArea/Ball 40 39.1 0", "wait 0.1");
        // A ball placed outside the field returns to within 2 units of (20, 39.1, 0).
        Assert.InRange(Vector3.Distance(new Vector3(20, 39.1f, 0), Hub("Ball").transform.position), 0, 2);
    }
}
