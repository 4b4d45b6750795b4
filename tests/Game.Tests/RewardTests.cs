// Rewards and consolation of the story mission of labour 1 (MissionStats.xml): a lost battle pays its consolation
// reward, or a share of the reward (SCConsolation 0.25) where it has none; a won battle pays the reward and opens the next.
using Xunit;

[Collection("engine")]
public class RewardTests
{
    [Fact]
    public void LossPaysConsolationAndWinPaysRewardAndUnlocksTheNextBattle()
    {
        InProcessGame.Boot();
        PlayerClientProfile profile = Main.Instance.playerProfile;
        Labour labour = profile.LabourManager.CurrentLabour;
        Mission story = labour.GetMissionOfType(eMissionType.StoryMission);
        story.ResetBattle();
        int sc = profile.CurrentSoftCurrency;
        int xp = profile.CurrentXp;

        story.MarkBattleAsCompletedAndGiveReward(false);
        Assert.Equal(sc + 25, profile.CurrentSoftCurrency);
        Assert.Equal(1, story.CurrentBattle.FailedAttempts);
        Assert.False(story.CurrentBattle.IsCompleted);

        Battle first = story.CurrentBattle;
        story.MarkBattleAsCompletedAndGiveReward(true);
        Assert.Equal(sc + 125, profile.CurrentSoftCurrency);
        Assert.Equal(xp + 50, profile.CurrentXp);
        Assert.True(first.IsCompleted);
        Assert.True(labour.IsFightingPitUnlocked);
        Assert.False(story.CurrentBattle.IsLocked);

        story.MarkBattleAsCompletedAndGiveReward(false);
        Assert.Equal(sc + 145, profile.CurrentSoftCurrency);
        Assert.Equal(xp + 60, profile.CurrentXp);
        story.MarkBattleAsCompletedAndGiveReward(true);
        Assert.Equal(sc + 295, profile.CurrentSoftCurrency);
        Assert.True(story.IsBossBattle);
        Assert.False(story.CurrentBattle.IsLocked);
    }
}
