// Rewards and consolation of the story mission of labour 1 (MissionStats.xml): a won battle pays the reward and opens the
// next; a lost battle with a consolation reward of its own pays that (the share of the reward, where it has none, is
// ResultTests' loss).
using Xunit;

[Collection("engine")]
public class RewardTests
{
    [Fact]
    public void WinPaysRewardAndUnlocksTheNextBattleAndALossPaysItsOwnConsolation()
    {
        InProcessGame.Boot();
        PlayerClientProfile profile = Main.Instance.playerProfile;
        Labour labour = profile.LabourManager.CurrentLabour;
        Mission story = labour.GetMissionOfType(eMissionType.StoryMission);
        story.ResetBattle();
        int sc = profile.CurrentSoftCurrency;
        int xp = profile.CurrentXp;

        Battle first = story.CurrentBattle;
        story.MarkBattleAsCompletedAndGiveReward(true);
        Assert.Equal(sc + 100, profile.CurrentSoftCurrency);
        Assert.Equal(xp + 50, profile.CurrentXp);
        Assert.True(first.IsCompleted);
        Assert.True(labour.IsFightingPitUnlocked);
        Assert.False(story.CurrentBattle.IsLocked);

        story.MarkBattleAsCompletedAndGiveReward(false);
        Assert.Equal(sc + 120, profile.CurrentSoftCurrency);
        Assert.Equal(xp + 60, profile.CurrentXp);
        Assert.Equal(1, story.CurrentBattle.FailedAttempts);
        Assert.False(story.CurrentBattle.IsCompleted);
        story.MarkBattleAsCompletedAndGiveReward(true);
        Assert.Equal(sc + 270, profile.CurrentSoftCurrency);
        Assert.True(story.IsBossBattle);
        Assert.False(story.CurrentBattle.IsLocked);
    }
}
