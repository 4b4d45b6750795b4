using System.Collections.Generic;
using System.Xml;

// A player combo as a battle names it (ComboData.xml): how fast the combo meter fills from each
// action, how long the enemy stays open, the damage growth per hit, and the gesture steps the
// player must swipe, each with its difficulty (or a fixed pattern id) and response time.
public class ComboData
{
	private class Step
	{
		public string PatternId;
		public GesturePattern.eDifficulty Difficulty;
		public float ResponseTime;
	}

	private string mId;
	private float mComboGainPercentageScratch;
	private float mComboGainPercentageAttack;
	private float mComboGainPercentageBlock;
	private float mComboGainPercentageParry;
	private float mAttackBreakTime;
	private float mDamageMultiplierInc;
	private List<Step> mSteps;
	private float[] mResponseTimes;

	// <combo id="..." combo_gain_percentage_scratch="5" ... attack_break_time="3" damage_multiplier_inc="0.1">
	//     <step difficulty="Simple" response_time="1.5"/> or <step pattern="Up" response_time="1.5"/>
	// </combo>
	public ComboData(XmlNode node)
	{
		mId = HdXmlUtils.GetString(node, "id", string.Empty);
		mComboGainPercentageScratch = HdXmlUtils.GetFloat(node, "combo_gain_percentage_scratch", 0f);
		mComboGainPercentageAttack = HdXmlUtils.GetFloat(node, "combo_gain_percentage_attack", 0f);
		mComboGainPercentageBlock = HdXmlUtils.GetFloat(node, "combo_gain_percentage_block", 0f);
		mComboGainPercentageParry = HdXmlUtils.GetFloat(node, "combo_gain_percentage_parry", 0f);
		mAttackBreakTime = HdXmlUtils.GetFloat(node, "attack_break_time", 0f);
		mDamageMultiplierInc = HdXmlUtils.GetFloat(node, "damage_multiplier_inc", 0f);

		mSteps = new List<Step>();
		foreach (XmlNode child in node.ChildNodes)
		{
			if (child.NodeType != XmlNodeType.Element || child.Name != "step")
			{
				continue;
			}
			Step step = new Step();
			step.PatternId = HdXmlUtils.GetString(child, "pattern", string.Empty);
			if (!HdUtils.stringToEnum<GesturePattern.eDifficulty>(HdXmlUtils.GetString(child, "difficulty", string.Empty), out step.Difficulty))
			{
				step.Difficulty = GesturePattern.eDifficulty.Simple;
			}
			step.ResponseTime = HdXmlUtils.GetFloat(child, "response_time", 1f);
			mSteps.Add(step);
		}
		mResponseTimes = mSteps.ConvertAll(s => s.ResponseTime).ToArray();
	}

	public string Id
	{
		get { return mId; }
	}

	public float ComboGainPercentageScratch
	{
		get { return mComboGainPercentageScratch; }
	}

	public float ComboGainPercentageAttack
	{
		get { return mComboGainPercentageAttack; }
	}

	public float ComboGainPercentageBlock
	{
		get { return mComboGainPercentageBlock; }
	}

	public float ComboGainPercentageParry
	{
		get { return mComboGainPercentageParry; }
	}

	public float AttackBreakTime
	{
		get { return mAttackBreakTime; }
	}

	public float DamageMultiplierInc
	{
		get { return mDamageMultiplierInc; }
	}

	// One response time per gesture step, in the order of GetRandomGesturePatterns.
	public float[] ResponseTimes
	{
		get { return mResponseTimes; }
	}

	// A gesture pattern per step, drawn from the fight's gesture data: the step's own pattern, or a
	// random one of the step's difficulty.
	public List<GesturePattern> GetRandomGesturePatterns()
	{
		List<GesturePattern> patterns = new List<GesturePattern>();
		FightScene fightScene = Main.Instance.CurrentGameMode as FightScene;
		if (fightScene == null)
		{
			return patterns;
		}
		GestureController gestures = fightScene.GestureController;
		foreach (Step step in mSteps)
		{
			GesturePattern pattern = string.IsNullOrEmpty(step.PatternId)
				? gestures.GetRandomGesturePattern(step.Difficulty)
				: gestures.GetGesturePatternById(step.PatternId, step.Difficulty);
			if (pattern != null)
			{
				patterns.Add(pattern);
			}
		}
		return patterns;
	}
}
