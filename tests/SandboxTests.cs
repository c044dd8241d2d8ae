using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SandboxTests
{
    static GameObject Area(string path) => GameObject.Find("SandboxArea/" + path);

    [Fact]
    public void TheOldControllerMovesFacesItsMoveDashesAndLosesWithItsJingle()
    {
        Play.Scene("Sandbox", "wait 0.5", "1 Move 1 0", "wait 1", "1 Move 0 0", "wait 0.5");
        Transform old = Area("OldPlayer").transform;
        Assert.True(old.position.x > -8);
        // A yaw of 90 degrees faces +x, the direction of the move.
        Assert.Equal(90, old.eulerAngles.y, 1);
        float x = old.position.x;
        Play.Lines("wait 1", "1 Dash", "wait 0.5");
        // Half a second of dash must cover more than 2 units.
        Assert.True(old.position.x - x > 2);
        Assert.Contains("Play_Fireball on AbilitySlot1", Play.Lines("1 UseAbility_Basic", "wait 0.1", "1 UseAbility_Basic up", "wait 0.1"));
        // One pad drives one controller: a press opens the pause menu, a second closes it.
        Play.Lines("1 Pause", "wait 0.1", "1 Pause up");
        Assert.True(Play.Active("UIManager/PauseMenu"));
        Play.Lines("1 Pause", "wait 0.1", "1 Pause up");
        Assert.False(Play.Active("UIManager/PauseMenu"));
        // The pad that paused drives the pause menu: Submit resumes.
        Play.Lines("1 Pause", "wait 0.1", "1 Pause up", "1 Submit", "wait 0.1", "1 Submit up");
        Assert.False(Play.Active("UIManager/PauseMenu"));
        // The damage of 500 is meant to kill. The wait lets the lose jingle and screen appear.
        string lost = Play.Output(() => old.GetComponent<EntityStats>().TakeDamage(500, true, Vector3.zero, 0, Element.none, null)) + Play.Lines("wait 1.5");
        Assert.Contains("AudioSource.Play LoseJingle on BackgroundMusic", lost);
        Assert.True(Play.Active("SandboxArea/OldLose"));
        Assert.Equal(0, Time.timeScale);
    }

    // Each of the sandbox's old controllers, on its own pad: TwinTick faces its Look, HoldToAim slows while an ability is held, AimKey while AimKey is.
    [Theory]
    [InlineData("OldPlayer", "1", "Move 1 0", 90, 10)]
    [InlineData("OldPlayerTwinTick", "2", "Look 0 1", 0, 10)]
    [InlineData("OldPlayerHoldToAim", "3", "UseAbility_Basic", 90, 5)]
    [InlineData("OldPlayerAimKey", "4", "AimKey", 90, 5)]
    public void EachOldControllerFacesAndMovesAsItsAimModeSays(string controller, string pad, string aim, float facing, float speed)
    {
        Play.Scene("Sandbox", "wait 0.2", pad + " " + aim, pad + " Move 1 0", "wait 0.5");
        Assert.Equal(facing, Area(controller).transform.eulerAngles.y, 1);
        // The range allows 0.2 below full speed while still accelerating, but no overshoot.
        Assert.InRange(Area(controller).GetComponent<Rigidbody>().velocity.magnitude, speed - 0.2f, speed + 0.01f);
    }

    [Fact]
    public void TheTestControllerMovesByMessagesUsesItsSlotsInteractsAndPauses()
    {
        Play.Scene("Sandbox", "wait 0.5");
        Transform test = Area("TestPlayer").transform;
        Play.Lines("5 Move 0 1", "wait 0.5", "5 Move 0 0");
        Assert.True(test.position.z > 1);
        // This spot is within reach of the Interactable. The interaction awards 5 points.
        string used = Play.Lines("place SandboxArea/TestPlayer 11 39 0", "5 UseAbility_Basic", "5 UseInteract");
        Assert.Contains("Hit : Interactable", used);
        Assert.Contains("Play_Interact on Interactable", used);
        Assert.DoesNotContain("Error:", used);
        Assert.Equal(5, Area("TestPlayer").GetComponent<PlayerScore>().playerScore);
        Assert.Contains("Play_Test_Bullet", Play.Lines("5 UseAbility_Special1", "wait 0.1"));
        Play.Lines("5 Pause", "wait 0.1");
        Assert.True(Play.Active("SandboxArea/TestPause"));
        Assert.Equal(0, Time.timeScale);
        // Pause left time frozen, so it is set back to 1 before Reset.
        Time.timeScale = 1;
        Assert.Contains("Loading scene Sandbox", Play.Lines("5 Reset", "wait 0.1"));
    }

    [Fact]
    public void TheTestEnemyWalksToItsGoalAndTheObstaclesComeAfterThreeSeconds()
    {
        // At 2.5 s there is no obstacle yet, and at 3.1 s there is one, bracketing the
        // three-second spawn.
        Play.Scene("Sandbox", "wait 2.5");
        Assert.Null(GameObject.Find("Obstacle(Clone)"));
        Play.Lines("wait 0.6");
        Assert.NotNull(GameObject.Find("Obstacle(Clone)"));
        Play.Lines("wait 2");
        Assert.Equal(Area("Goal").transform.position, Area("TestEnemy").transform.position);
    }

    [Fact]
    public void KeysCycleTheCatsEyesAndHatsAndTheSignsPulse()
    {
        Play.Scene("Sandbox", "wait 0.1", "key RightArrow down", "key RightArrow up", "key UpArrow down", "key UpArrow up", "wait 0.1");
        Assert.Equal("cat_02_eyes", Area("Cat/Head").GetComponent<Renderer>().sharedMaterials[0].name);
        Assert.False(Play.Active("SandboxArea/Cat/Hat1"));
        Assert.True(Play.Active("SandboxArea/Cat/Hat2"));
        float scale = Area("Pulse").transform.localScale.x, alpha = Area("Sign/Fading").GetComponent<UnityEngine.UI.Image>().color.a;
        Play.Lines("wait 0.5");
        // A change in scale and alpha after 0.5 s shows that both keep animating.
        Assert.NotEqual(scale, Area("Pulse").transform.localScale.x);
        Assert.NotEqual(alpha, Area("Sign/Fading").GetComponent<UnityEngine.UI.Image>().color.a);
    }

    [Fact]
    public void StandingOnTheSpikesHurtsOncePerInvulnerability()
    {
        Play.Scene("Sandbox", "wait 0.1", "place SandboxArea/OldPlayer -4 39 -3", "wait 0.3");
        var stats = Area("OldPlayer").GetComponent<EntityStats>();
        // One spike hit costs 10 health. Another 10 is lost only after 1.1 s more, not every
        // frame.
        Assert.Equal(90, stats.GetHealth());
        Play.Lines("wait 1.1");
        Assert.Equal(80, stats.GetHealth());
    }

    [Fact]
    public void TheGenerationTestWritesARowPerMapSizeAndCloses()
    {
        // The file count is taken before the run, and a missing folder counts as zero, so the run
        // must add exactly one log.
        var before = Directory.Exists("Logs/Levels") ? Directory.GetFiles("Logs/Levels").Length : 0;
        string run = Play.Scene("LevelGenTest", "wait 8");
        Assert.Contains("GENERATION UNIT TESTS COMPLETED", run);
        Assert.DoesNotContain("Error:", run);
        Assert.Equal(before + 1, Directory.GetFiles("Logs/Levels").Length);
        // The newest file by write time is the one this run wrote.
        string[] rows = File.ReadAllLines(Directory.GetFiles("Logs/Levels").OrderBy(File.GetLastWriteTime).Last());
        Assert.StartsWith("Map X Size", rows[0]);
        // The first two columns must give 70 distinct pairs across 70 rows, so each map-size pair
        // is written exactly once.
        Assert.Equal(7 * 10, rows.Skip(1).Select(r => string.Join(",", r.Split(',').Take(2))).Distinct().Count());
        Assert.Equal(7 * 10, rows.Length - 1);
        // The statistics run spawns no rooms, so the room prefabs keep their path arrows hidden.
        Assert.All(Resources.LoadAll<GameObject>("LevelAreas"), room => Assert.False(room.transform.Find("SigInfo")?.gameObject.activeSelf ?? false));
    }
}
