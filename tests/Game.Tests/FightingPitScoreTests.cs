// Fighting-pit scoring with the shipped Awards/Bonuses tables (FightingPitEventData.xml, pit_1).
using System;
using System.IO;
using System.Xml;
using Xunit;

public class FightingPitScoreTests
{
    static FightingPitScore LoadPit()
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(Path.Combine(AppContext.BaseDirectory, "Resources/BundleData/Config/ConfigCore/FightingPitEventData.xml"));
        return new FightingPitScore(doc.SelectSingleNode("/fighting_pits/fighting_pit/score"));
    }

    [Fact]
    public void StagesAddAwardsAndBonusesThatGrowWithEachStageWon()
    {
        FightingPitScore score = LoadPit();
        score.HighScore = 900;

        // Stage 1: two hits (5 each), a combo stage (20), a full combo (50); won in half the time with
        // half the zero-bonus damage: win 100, time 100 * 0.5, health 100 * 0.5, no perfect bonus.
        score.AddEnemySuccessfulHitAward();
        score.AddEnemySuccessfulHitAward();
        score.AddComboStageAward();
        score.AddComboCompleteAward();
        score.CompleteStage(45f, 40f);
        Assert.Equal(280, score.CurrentScore());
        Assert.False(score.GetScoreForLeaderboard().NewHighScore);

        // Stage 2 pays one step more: a hit 6, win 150, time 125, health 125 and a perfect 250.
        score.AddEnemySuccessfulHitAward();
        score.CompleteStage(0f, 0f);
        FightingPitScore.LeaderBoardScoreData data = score.GetScoreForLeaderboard();
        Assert.Equal(280, data.LastStreakPoints);
        Assert.Equal(6, data.EnemyHitPoints);
        Assert.Equal(150, data.StreakBonus);
        Assert.Equal(125, data.TimeBonus);
        Assert.Equal(375, data.HealthBonus);
        Assert.Equal(936, data.TotalPoints);
        Assert.True(data.NewHighScore);
        Assert.Equal(936, score.HighScore);

        // A slow, badly hurt win earns no time or health bonus; a new run starts at stage 1 and keeps the high score.
        score.Reset();
        score.CompleteStage(200f, 90f);
        Assert.Equal(100, score.CurrentScore());
        Assert.Equal(936, score.HighScore);
    }
}
