// Job 3: the first story battle fought from the Runner: a held block, pause, resume and quit; a defeat at time-out
// with its consolation. Job 19: the fight's camera, effects and sounds run without an error in the log.
using System.Text.RegularExpressions;
using Xunit;

public class FightTests
{
    const string ToFight = "frames 200;click NextButton;click HeroSelection;click Tap;click Fight;frames 150;" +
        "click SkipButton;frames 100;click FightButton;frames 30;";

    static string Timer(string screen)
    {
        return Regex.Match(screen, "TimeText text \"(\\d+)\"").Groups[1].Value;
    }

    [Fact]
    public void BlockHeldThenPauseStopsTheClockResumeRestartsItAndQuitLeaves()
    {
        using (GameRun game = new GameRun())
        {
            string output = game.Play(ToFight + "click BlockButton;hold 3;screen;click PauseButton;tap;screen;wait 3;screen;" +
                "click Resume;tap;wait 2;screen;click PauseButton;tap;click Quit;frames 60");
            string fight = output.Substring(output.IndexOf("> click FightButton"));
            Assert.Contains("feedbackBlockSucessful/Label text \"Blocked!\"", Screens.At(output, 1));
            string paused = Screens.At(output, 2);
            Assert.Contains("PausePanel(Clone)/Buttons/Resume [button]", paused);
            Assert.Equal(Timer(paused), Timer(Screens.At(output, 3)));
            string resumed = Screens.At(output, 4);
            Assert.DoesNotContain("PausePanel", resumed);
            Assert.True(int.Parse(Timer(resumed)) < int.Parse(Timer(paused)));
            Assert.Contains("PROG.MISSION_QUIT. story", fight);
            Assert.Contains("Created GameMode : WorldMap", fight);
            Assert.DoesNotContain("Exception", fight);
        }
    }

    [Fact]
    public void TimeOutIsADefeatThatPaysTheConsolation()
    {
        using (GameRun game = new GameRun())
        {
            string output = game.Play(ToFight + "wait 95;screen");
            string result = Screens.At(output, 1);
            Assert.Contains("ResultScreenDefeat(Clone)/Center/DefeatTitle text \"Defeat\"", result);
            Assert.Contains("ResultScreenDefeat(Clone)/Right/Reward/SC/Amount text \"25\"", result);
            Assert.Contains("PROG.MISSION_FAILED. story", output);
            Assert.Contains("ECO.SC_SOURCE.Mission Reward value:25", output);
            Assert.DoesNotContain("Exception", output.Substring(output.IndexOf("> click FightButton")));
        }
    }
}
