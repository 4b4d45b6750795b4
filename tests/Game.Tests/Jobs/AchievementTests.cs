// The challenge screen lists the set with its progress and rewards; a won story battle completes the kill
// challenge, which posts its notification and shows ticked off on the challenge screen after the fight. Once the set's
// time runs out (a one-second window in the user settings, the clock from the server stand-in), the completed
// challenge's reward is collected and a new set is dealt.
using System.IO;
using Xunit;

public class AchievementTests
{
    [Fact]
    public void AWonBattleCompletesTheKillChallengeWithANotification()
    {
        using (FightTests.LiveRun game = new FightTests.LiveRun())
        {
            string before = game.Send("frames 200;click NextButton;frames 30;click ChallengeButton;frames 30;screen;click Close;" +
                "frames 30;click HeroSelection;click Tap;click Fight;frames 150;click SkipButton;frames 100;click FightButton;frames 30");
            Assert.Contains("Top/HardCurrency/Text text \"Complete all 3 challenges to win 1 gold\"", before);
            Assert.Contains("Old/Old0/data text \"Defeat 1 swordsmen\"", before);
            Assert.Contains("Old/Old0/auxData text \"0/1\"", before);
            Assert.Contains("Old/Old1/auxData text \"0/10\"", before);
            Assert.Contains("Old/Old2/RewardText text \"100\"", before);
            game.Win();
            string after = game.Send("wait 2;screen");
            Assert.Contains("NotificationPanel(Clone)/Text text \"Defeat 1 swordsmen\"", game.Log.ToString());
            Assert.Contains("PreResultChallengeScreen(Clone)/Center/Old/Old0/auxData text \"1/1\"", after);
            Assert.Contains("PreResultChallengeScreen(Clone)/Center/Old/Old0/status sprite", after);
            Assert.DoesNotContain("Old/Old1/status", after);
        }
    }

    [Fact]
    public void WhenTheSetsTimeRunsOutTheCompletedChallengesRewardIsCollected()
    {
        using (ServerStandIn server = new ServerStandIn())
        using (GameRun data = new GameRun())
        {
            File.WriteAllText(Path.Combine(data.DataPath, "user_debugsettings.xml"), "<settings><item><id>server_discovery_url</id><value>" +
                server.Url("/discovery") + "</value></item></settings>");
            File.WriteAllText(Path.Combine(data.DataPath, "user_settings.xml"), "<settings><item><id>ResetChallengeHr</id><value>0</value>" +
                "</item><item><id>ResetChallengeSec</id><value>1</value></item></settings>");
            using (FightTests.LiveRun game = new FightTests.LiveRun(data))
            {
                game.SendUntil("frames 30", "HdServer: server time");
                game.Send(FightTests.ToFight);
                game.Win();
                string collected = game.Send("wait 4;click PreResultChallengeScreen(Clone)/Bottom/Collect;frames 120;screen");
                Assert.Contains("ECO.SC_SOURCE.Mission Reward value:50", collected);
                Assert.Contains("NotificationPanel(Clone)/Text text \"New challenges are available!\"", collected);
                Assert.DoesNotContain("Center/New/New0/data text \"\"", collected);
            }
        }
    }
}
