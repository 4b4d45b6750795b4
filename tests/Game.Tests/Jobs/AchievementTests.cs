using Xunit;

public class AchievementTests
{
    [Fact]
    public void ChallengeScreenListsTheChallengesWithTheirProgressAndRewards()
    {
        using (GameRun game = new GameRun())
        {
            string screen = game.Play("frames 200;click NextButton;frames 30;click ChallengeButton;frames 30;screen");
            Assert.Contains("Top/HardCurrency/Text text \"Complete all 3 challenges to win 1 gold\"", screen);
            Assert.Contains("Old/Old0/data text \"Defeat 2 swordsmen\"", screen);
            Assert.Contains("Old/Old0/auxData text \"0/2\"", screen);
            Assert.Contains("Old/Old1/auxData text \"0/10\"", screen);
            Assert.Contains("Old/Old2/RewardText text \"100\"", screen);
        }
    }
}
