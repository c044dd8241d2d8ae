using System.Linq;
using NPC;
using UnityEngine;
using Xunit;

public class MenuTests
{
    static string Selected => UnityEngine.EventSystems.EventSystem.current.selected.name;

    [Fact]
    public void MainMenuFadesInThenLoadsTheChosenCardAfterFadingOut()
    {
        string start = Play.Scene("MainMenu", "wait 1");
        Assert.Contains("RGBA(0.000, 0.000, 0.000, 0.000)", Play.Lines("show FadePanel"));
        Assert.Equal("PlayButton", Selected);
        Assert.Contains("Play_UI_Button_Hover", start);

        Assert.Contains("Play_UI_Button_Select", Play.Lines("1 Submit", "wait 0.1"));
        Assert.False(Play.Active("MainPanel"));
        var cards = Object.FindObjectsOfType<UnityEngine.UI.Button>().Select(b => b.transform.parent.Find("Name").GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal(new[] { "Play", "Hub", "Sandbox" }, cards);

        Play.Lines("1 Navigate 0 -1");
        Assert.Equal("Hub", Object.FindObjectsOfType<UnityEngine.UI.Button>()[1].transform.parent.Find("Name").GetComponent<TMPro.TMP_Text>().text);
        Assert.DoesNotContain("Loading scene", Play.Lines("1 Submit", "wait 0.5"));
        Assert.Contains("Loading scene Hub", Play.Lines("wait 0.6"));
    }

    [Fact]
    public void QuitAsksFirstAndCancelReturnsToTheMenu()
    {
        Play.Scene("MainMenu", "wait 0.2", "1 Navigate 0 -1", "1 Navigate 0 -1", "1 Submit", "wait 0.1");
        Assert.True(Play.Active("CODA"));
        Assert.Equal("YesButton", Selected);
        Play.Lines("1 Cancel", "wait 0.1");
        Assert.False(Play.Active("CODA"));
        Assert.Equal("PlayButton", Selected);
        Assert.Contains("Application.Quit", Play.Lines("1 Navigate 0 -1", "1 Navigate 0 -1", "1 Submit", "wait 0.1", "1 Submit"));
    }

    [Fact]
    public void CreditsScrollFasterWhileSubmitIsHeldAndCancelReturns()
    {
        Play.Scene("Credits", "wait 3.5");
        float y = GameObject.Find("Credits").transform.position.y;
        Play.Lines("wait 1");
        float slow = GameObject.Find("Credits").transform.position.y - y;
        Play.Lines("1 Submit", "wait 1", "1 Submit up");
        float fast = GameObject.Find("Credits").transform.position.y - y - slow;
        Assert.Equal(5 * slow, fast, 0);
        Assert.Contains("Loading scene MainMenu", Play.Lines("1 Cancel", "wait 0.1"));
    }

    [Fact]
    public void CreditsWaitAtStartAndEndThenSetTheMenuMusic()
    {
        Play.Scene("Credits", "wait 2.9");
        Assert.Equal(0, GameObject.Find("Credits").transform.position.y);
        Play.Lines("wait 10.5");
        Assert.True(GameObject.Find("Credits").transform.localPosition.y > 1000);
        Assert.DoesNotContain("Loading scene", Play.Lines("wait 2.5"));
        string end = Play.Lines("wait 0.6");
        Assert.Contains("Wwise SetSwitch GameState Menu", end);
        Assert.Contains("Loading scene MainMenu", end);
    }

    [Fact]
    public void LoadingShowsAMessageAndOneTipThenLoadsTheLevelAfterItsExtraTime()
    {
        Play.Scene("Loading", "wait 2");
        Assert.Contains(GameObject.Find("LoadingMessage").GetComponent<TMPro.TMP_Text>().text,
            new[] { "Setting sail...", "Kittin' around...", "Playing with yarn...", "Considering\npawsibilities...", "Creating the\npurrfect run...", "Licking paws...", "Laying in the sun..." });
        Assert.Single(Enumerable.Range(1, 3), i => Play.Active("Canvas/Tips/Tip" + i));
        float early = GameObject.Find("ProgressBar").GetComponent<UnityEngine.UI.Image>().fillAmount;
        Assert.InRange(early, 0.4f, 0.5f);
        Assert.DoesNotContain("Loading scene Level", Play.Lines("wait 2.9"));
        Assert.Contains("Loading scene Level", Play.Lines("wait 0.2"));
    }

    [Fact]
    public void MusicTurnsToCombatPastTheAggroThresholdAndBackWhenNoneAreLeft()
    {
        Play.Scene("Level", "join", "wait 1");
        Object.Instantiate(Resources.Load<GameObject>("Prefabs/Enemies/Melee"), GameObject.Find("Player1").transform.position + new Vector3(0, 0, 10), Quaternion.Euler(0, 180, 0));
        Assert.Contains("CombatState Combat", Play.Lines("wait 2"));
        string menu = Play.Lines("1 Pause", "wait 0.1", "1 Pause up", "1 Navigate 0 -1", "1 Submit", "wait 0.1", "1 Submit", "wait 0.1");
        Assert.Contains("Loading scene MainMenu", menu);
        Assert.EndsWith("Nombat", menu.Split('\n').Last(l => l.Contains("CombatState")).Trim());
        Assert.Equal(0, EnemyInfo.GetAggroedEnemies());
        MusicController.Instance.SetCombatThreshold(1);
        EnemyInfo.ChangeAggroedEnemies(1);
        Assert.DoesNotContain("CombatState Combat", Play.Lines("wait 0.1"));
        EnemyInfo.ChangeAggroedEnemies(1);
        Assert.Contains("Wwise SetState CombatState Combat", Play.Lines("wait 0.1"));
        MusicController.Instance.SetCombatState(MusicController.CombatStates.Boss);
        EnemyInfo.ChangeAggroedEnemies(-2);
        Assert.DoesNotContain("Nombat", Play.Lines("wait 0.1"));
        MusicController.Instance.SetBossPhase(MusicController.BossPhases.Phase3);
        Assert.Equal(MusicController.BossPhases.Phase3, MusicController.Instance.GetBossPhase());
    }
}
