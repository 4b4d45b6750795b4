/*
 * Scores one run through a fighting pit. Hits, combo stages and completed combos earn points from
 * the Awards table while a stage is fought; a won stage adds the win, time, health and perfect
 * bonuses from the Bonuses table. Every value is the table's start points plus its step points for
 * each stage already won, so later stages pay more. The running total is the pit's leaderboard
 * score, and a total above the saved high score replaces it.
 */
using System.Xml;
using UnityEngine;

public class FightingPitScore
{
    /// <summary>
    /// The points of the last won stage and the total, as the result and leaderboard screens show
    /// them. LastStreakPoints is the total before that stage, so TotalPoints - LastStreakPoints is
    /// what the stage added.
    /// </summary>
    public class LeaderBoardScoreData
    {
        public int TotalPoints;
        public int LastStreakPoints;
        public int StreakBonus;
        public int HealthBonus;
        public int TimeBonus;
        public int EnemyHitPoints;
        public int ComboHitPoints;
        public bool NewHighScore;
    }

    private Awards mAwards;
    private Bonuses mBonuses;
    private int mStagesWon;
    private int mHighScore;
    private int mStageHitPoints;
    private int mStageComboPoints;
    private LeaderBoardScoreData mScore;

    public FightingPitScore(XmlNode node)
    {
        mAwards = new Awards(HdXmlUtils.GetChild(node, "awards"));
        mBonuses = new Bonuses(HdXmlUtils.GetChild(node, "bonuses"));
        Reset();
    }

    /// <summary>
    /// Starts a new run: no stage won, no points. The high score stays.
    /// </summary>
    public void Reset()
    {
        mStagesWon = 0;
        mStageHitPoints = 0;
        mStageComboPoints = 0;
        mScore = new LeaderBoardScoreData();
    }

    public void AddEnemySuccessfulHitAward()
    {
        mStageHitPoints += mAwards.GetSuccessfulHitStartPoints() + mAwards.GetSuccessfulHitStepPoints() * mStagesWon;
    }

    public void AddComboStageAward()
    {
        mStageComboPoints += mAwards.GetComboStageCompleteStartPoints() + mAwards.GetComboStageCompleteStepPoints() * mStagesWon;
    }

    public void AddComboCompleteAward()
    {
        mStageComboPoints += mAwards.GetComboCompleteStartPoints() + mAwards.GetComboCompleteStepPoints() * mStagesWon;
    }

    /// <summary>
    /// Closes a won stage: the hit and combo points of the stage plus its bonuses go to the total.
    /// timeTaken is in seconds; damageTakenPercent is the share of the hero's health lost (0-100).
    /// </summary>
    public void CompleteStage(float timeTaken, float damageTakenPercent)
    {
        int step = mStagesWon;
        LeaderBoardScoreData score = new LeaderBoardScoreData();
        score.LastStreakPoints = mScore.TotalPoints;
        score.EnemyHitPoints = mStageHitPoints;
        score.ComboHitPoints = mStageComboPoints;
        score.StreakBonus = mBonuses.GetWinBonusStartPoints() + mBonuses.GetWinBonusStepPoints() * step;

        float duration = mBonuses.GetTimeBonusDuration();
        int timeBonus = mBonuses.GetTimeBonusStartPoints() + mBonuses.GetTimeBonusStepPoints() * step;
        score.TimeBonus = duration > 0f ? Mathf.RoundToInt(timeBonus * Mathf.Clamp01(1f - timeTaken / duration)) : 0;

        float zeroBonusPercent = mBonuses.GetPerfectPercentageForDamageTaken();
        int healthBonus = mBonuses.GetDamageTakenBonusStartPoints() + mBonuses.GetDamageTakenBonusStepPoints() * step;
        score.HealthBonus = zeroBonusPercent > 0f ? Mathf.RoundToInt(healthBonus * Mathf.Clamp01(1f - damageTakenPercent / zeroBonusPercent)) : 0;
        if (damageTakenPercent <= 0f)
        {
            score.HealthBonus += mBonuses.GetPerfectBonusStartPoints() + mBonuses.GetPerfectBonusStepPoints() * step;
        }

        score.TotalPoints = score.LastStreakPoints + score.EnemyHitPoints + score.ComboHitPoints
            + score.StreakBonus + score.TimeBonus + score.HealthBonus;
        score.NewHighScore = score.TotalPoints > mHighScore;
        if (score.NewHighScore)
        {
            mHighScore = score.TotalPoints;
        }

        mScore = score;
        mStagesWon++;
        mStageHitPoints = 0;
        mStageComboPoints = 0;
        HdDebug.Log(string.Format("Fighting pit stage {0} won: {1} points, total {2}", mStagesWon, score.TotalPoints - score.LastStreakPoints, score.TotalPoints));
    }

    public LeaderBoardScoreData GetScoreForLeaderboard()
    {
        return mScore;
    }

    public int CurrentScore()
    {
        return mScore.TotalPoints;
    }

    /// <summary>
    /// The bonuses a perfect, instant win of that stage (1-based) would earn; hits and combos are
    /// not counted since they have no upper bound.
    /// </summary>
    public int GetBestPossibleScoreForStage(int stage)
    {
        int step = Mathf.Max(stage - 1, 0);
        return mBonuses.GetWinBonusStartPoints() + mBonuses.GetWinBonusStepPoints() * step
            + mBonuses.GetTimeBonusStartPoints() + mBonuses.GetTimeBonusStepPoints() * step
            + mBonuses.GetDamageTakenBonusStartPoints() + mBonuses.GetDamageTakenBonusStepPoints() * step
            + mBonuses.GetPerfectBonusStartPoints() + mBonuses.GetPerfectBonusStepPoints() * step;
    }

    public int HighScore
    {
        get { return mHighScore; }
        set { mHighScore = value; }
    }
}
