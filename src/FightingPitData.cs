/*
 * One fighting pit from FightingPitEventData.xml: its scene, entry cost, enemy pool, combo
 * probabilities and a list of stages. The pit is fought as a streak of stages; the stage the hero
 * fights is the number of streaks completed so far (the last stage repeats once the list runs
 * out) and gives the enemies' difficulty, hit points, extra damage and animation speed. Raising
 * StreaksCompleted closes the won stage in the score and keeps the best streak.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class FightingPitData
{
    private class Stage
    {
        public float Difficulty;
        public float HitPoints;
        public float Damage;
        public float AnimSpeedGain;
    }

    private string mPitId;
    private string mSceneDataId;
    private int mPitCost;
    private int mEnemyCount;
    private List<string> mEnemyPool;
    private List<Stage> mStages;
    private float mCommonComboProbability;
    private float mUnCommonComboProbability;
    private float mRareComboProbability;
    private float mCounterAttackProbability;
    private int mStreaksCompleted;
    private int mBestStreakFinish;
    private FightingPitScore mScoreData;

    public FightingPitData(XmlNode node)
    {
        mPitId = HdXmlUtils.GetString(node, "pit_id", string.Empty);
        mSceneDataId = HdXmlUtils.GetString(node, "scene", string.Empty);
        mPitCost = HdXmlUtils.GetInt(node, "pit_cost", 0);
        mEnemyCount = HdXmlUtils.GetInt(node, "enemy_count", 1);
        mEnemyPool = new List<string>(HdXmlUtils.GetStringArray(node, "enemies"));
        mCommonComboProbability = HdXmlUtils.GetFloat(node, "common_combo_probability", 0.6f);
        mUnCommonComboProbability = HdXmlUtils.GetFloat(node, "uncommon_combo_probability", 0.3f);
        mRareComboProbability = HdXmlUtils.GetFloat(node, "rare_combo_probability", 0.1f);
        mCounterAttackProbability = HdXmlUtils.GetFloat(node, "counter_attack_probability", 0.5f);

        mStages = new List<Stage>();
        XmlNode stagesNode = HdXmlUtils.GetChild(node, "stages");
        for (XmlNode stageNode = stagesNode != null ? stagesNode.FirstChild : null; stageNode != null; stageNode = stageNode.NextSibling)
        {
            if (stageNode.Name == "stage")
            {
                Stage stage = new Stage();
                stage.Difficulty = HdXmlUtils.GetFloat(stageNode, "difficulty", 0.1f);
                stage.HitPoints = HdXmlUtils.GetFloat(stageNode, "hit_points", 100f);
                stage.Damage = HdXmlUtils.GetFloat(stageNode, "damage", 0f);
                stage.AnimSpeedGain = HdXmlUtils.GetFloat(stageNode, "anim_speed_gain", 0f);
                mStages.Add(stage);
            }
        }
        if (mStages.Count == 0)
        {
            mStages.Add(new Stage { Difficulty = 0.1f, HitPoints = 100f });
        }

        mScoreData = new FightingPitScore(HdXmlUtils.GetChild(node, "score"));
    }

    /// <summary>
    /// Draws the enemies of one stage at random from the pool; an enemy is drawn at most once per
    /// stage while the pool allows.
    /// </summary>
    public List<string> PickEnemies()
    {
        List<string> left = new List<string>(mEnemyPool);
        List<string> picked = new List<string>();
        for (int i = 0; i < mEnemyCount && mEnemyPool.Count > 0; i++)
        {
            if (left.Count == 0)
            {
                left.AddRange(mEnemyPool);
            }
            int index = Random.Range(0, left.Count);
            picked.Add(left[index]);
            left.RemoveAt(index);
        }
        return picked;
    }

    public float GetCurrentDifficultyLevel()
    {
        return CurrentStage.Difficulty;
    }

    public float GetHealthPoint()
    {
        return CurrentStage.HitPoints;
    }

    /// <summary>
    /// A new run: no streak, no points; the best streak and the high score stay.
    /// </summary>
    public void ResetFightingPitData()
    {
        mStreaksCompleted = 0;
        mScoreData.Reset();
    }

    public void Clear()
    {
        ResetFightingPitData();
    }

    private Stage CurrentStage
    {
        get { return mStages[Mathf.Min(mStreaksCompleted, mStages.Count - 1)]; }
    }

    public string PitId
    {
        get { return mPitId; }
    }

    public string SceneDataId
    {
        get { return mSceneDataId; }
    }

    public int PitCost
    {
        get { return mPitCost; }
    }

    public float DamageMultiplier
    {
        get { return CurrentStage.Damage; }
    }

    public float AnimSpeedGain
    {
        get { return CurrentStage.AnimSpeedGain; }
    }

    public float CommonComboProbability
    {
        get { return mCommonComboProbability; }
    }

    public float UnCommonComboProbability
    {
        get { return mUnCommonComboProbability; }
    }

    public float RareComboProbability
    {
        get { return mRareComboProbability; }
    }

    public float CounterAttackProbability
    {
        get { return mCounterAttackProbability; }
    }

    /// <summary>
    /// Raised by one when a stage is won: the stage's time and the hero's health go into the score.
    /// </summary>
    public int StreaksCompleted
    {
        get { return mStreaksCompleted; }
        set
        {
            if (value > mStreaksCompleted)
            {
                float timeTaken = 0f;
                float damageTakenPercent = 0f;
                CombatController combat = CombatController.Instance;
                if (combat != null)
                {
                    BattleData battle = Main.Instance.playerProfile.LabourManager.CurrentBattleData;
                    timeTaken = (battle != null ? battle.TotalMissionTime : 0f) - combat.CombatTimer;
                    damageTakenPercent = (1f - combat.PlayerControllerWrapper.GetHitPointsFactor()) * 100f;
                }
                mScoreData.CompleteStage(timeTaken, damageTakenPercent);
            }
            mStreaksCompleted = value;
            mBestStreakFinish = Mathf.Max(mBestStreakFinish, mStreaksCompleted);
        }
    }

    public int BestStreakFinish
    {
        get { return mBestStreakFinish; }
        set { mBestStreakFinish = value; }
    }

    public FightingPitScore ScoreData
    {
        get { return mScoreData; }
    }
}
