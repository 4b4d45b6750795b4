// The native alerts answered from the Runner (`alert yes|no`): the rate-the-game prompt that the second story win brings
// saves "rated" and opens the store page with yes, kept after a restart, and leaves it unset with later; the back key's
// exit prompt on the main menu goes on with no and ends the game with yes.
using System.IO;
using System.Text;
using Xunit;

public class AlertTests
{
    // The first two story battles won with the debug menu's kill, then the screen with the rate prompt.
    const string TwoWins = FightTests.KilledToMapWithTydeus + "click HeroSelection;frames 30;click Tap;frames 30;click Fight;frames 150;" +
        "click FightButton;frames 30;" + FightTests.DebugKill + "screen;";

    static bool Rated(GameRun game)
    {
        byte[] saved = File.ReadAllBytes(Path.Combine(game.DataPath, "auto.bin"));
        HdSwizzle.decode(saved, saved.Length);
        return Encoding.UTF8.GetString(saved).Contains("<HasUserRatedTheGame>1</HasUserRatedTheGame>");
    }

    [Fact]
    public void TheRatePromptIsAnsweredAndTheExitPromptGoesOnOrEndsTheGame()
    {
        using (GameRun later = new GameRun())
        {
            string output = later.Play(TwoWins + "alert no;frames 5");
            Assert.Contains("alert \"Rate the game\" \"Do you enjoy the game? Please rate it!\" [Yes|Later|]", Screens.At(output, 1));
            Assert.DoesNotContain("LaunchRateTheGame", output);
            Assert.False(Rated(later));
        }
        using (GameRun game = new GameRun())
        {
            Assert.Contains("[Marketplace] LaunchRateTheGame", game.Play(TwoWins + "alert yes;frames 5"));
            string exit = game.Play("frames 200;key escape;frames 5;screen;alert no;frames 5;screen;key escape;frames 5;alert yes;screen");
            Assert.Contains("alert \"Exit\"", Screens.At(exit, 1));
            Assert.DoesNotContain("alert \"", Screens.At(exit, 2));
            Assert.Contains("FrontEndMain(Clone)/BottomAnchorObjects/Option/OptionButton [button]", Screens.At(exit, 2));
            Assert.Contains("Application.Quit", exit);
            Assert.DoesNotContain("> screen", exit.Substring(exit.IndexOf("> alert yes")));
            Assert.True(Rated(game));
        }
    }
}
