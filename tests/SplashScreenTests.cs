using Xunit;

public class SplashScreenTests
{
    static string[] Logos = { "MireRelLogo", "WwiseLogo", "MelroRixLogo", "ControllerPreferred" };

    static void OnlyShown(string logo)
    {
        // Exactly one logo is active at a time.
        foreach (string l in Logos) Assert.Equal(l == logo, Play.Active(l));
    }

    [Fact]
    public void LogosTakeTurnsThenTheMainMenuLoads()
    {
        Play.Scene("SplashScreen", "wait 0.5");
        OnlyShown("MireRelLogo");
        Play.Lines("wait 3");
        OnlyShown("WwiseLogo");
        Play.Lines("wait 3");
        OnlyShown("MelroRixLogo");
        // MainMenu loads only after the fourth logo's turn.
        Assert.DoesNotContain("Loading scene MainMenu", Play.Lines("wait 3"));
        OnlyShown("ControllerPreferred");
        Assert.Contains("Loading scene MainMenu", Play.Lines("wait 3"));
    }

    [Fact]
    public void SubmitSkipsTheShownLogo()
    {
        // Submit skips the shown logo, so the second logo appears long before its 3 s turn.
        Play.Scene("SplashScreen", "wait 0.5", "1 Submit", "wait 0.1");
        OnlyShown("WwiseLogo");
        Play.Lines("1 Submit", "wait 0.1");
        OnlyShown("MelroRixLogo");
    }
}
