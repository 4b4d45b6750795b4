// After two fighting-pit stages won on iOS with the debug menu's kill (Game Center signed in on a start after the
// tutorial), the pit's score is reported to the Game Center stand-in, and the pre-result leaderboard screen shows the
// player's world rank from it; its Next fights the next stage with the streak kept, and its CashOut pays the winnings
// once, kept after a restart.
using System.Text.RegularExpressions;
using Xunit;

public class LeaderboardTests
{
    static int SoftCurrency(string screen)
    {
        return int.Parse(Regex.Match(screen, "ValueSC text \"([0-9,]+)\"").Groups[1].Value.Replace(",", ""));
    }

    [Fact]
    public void APitWinIsReportedToGameCenterAndRanksThePlayerFirstAndTheCashOutPaysOnce()
    {
        using (GameRun data = new GameRun())
        {
            using (FightTests.LiveRun story = new FightTests.LiveRun(data))
            {
                story.Send(FightTests.ToFight);
                story.Win();
                story.Send("wait 8");
            }
            int before, cost, total;
            using (FightTests.LiveRun pit = new FightTests.LiveRun(data, "IPhonePlayer"))
            {
                before = SoftCurrency(pit.Send("frames 200;click NextButton;frames 30;screen"));
                pit.Send("click FightingPitButton;frames 30;click HeroSelection;frames 30;" +
                    "click Fight;frames 60;click Fight;frames 60;click FightingPitPopUpCostConfirm(Clone)/Yes;frames 150;" +
                    "click FightButton;frames 30");
                pit.Send(FightTests.DebugKill);
                pit.Send("wait 2;click PreResultChallengeScreen(Clone)/Bottom/Next;frames 60;" +
                    "click PreResultLeaderboardScreen(Clone)/Bottom/Next;frames 200;click FightButton;frames 30");
                pit.Send(FightTests.DebugKill);
                string screen = pit.Send("wait 2;click PreResultChallengeScreen(Clone)/Bottom/Next;frames 60;wait 3;screen");
                string paid = pit.Send("click PreResultLeaderboardScreen(Clone)/Bottom/CashOut;frames 30;click PopUpTwoButton(Clone)/Yes;frames 200");
                string log = pit.Log.ToString();
                Assert.Contains("[GameCenter] local player authenticated", log);
                Assert.Contains("PROG.MISSION_COMPLETED. endless", log);
                Assert.Matches("Current score of HERCULES_FIGHTING_PIT_1 is [1-9]", log);
                Assert.Contains("PreResultLeaderboardScreen(Clone)/Left/PlayerRank/Rank text \"1\"", screen);
                Assert.DoesNotContain("Failed to hide items", log);
                total = int.Parse(Regex.Match(log, "Fighting pit stage 2 won: [0-9]+ points, total ([0-9]+)").Groups[1].Value);
                Assert.Contains("PreResultLeaderboardScreen(Clone)/Right/NextStreak text \"Next Streak: 3\"", screen);
                Assert.Single(Regex.Matches(paid, "Kontagent: Event ECO.SC_SOURCE.Mission Reward value:" + total + " "));
                cost = int.Parse(Regex.Match(log, "SC_SINK.FightingPitCost FightingPitCost value:([0-9]+)").Groups[1].Value);
            }
            Assert.Equal(before - cost + total, SoftCurrency(data.Play("frames 200;click NextButton;frames 30;screen", "IPhonePlayer")));
        }
    }
}
