using System.Globalization;
using System.Xml;

// One mission type's table of enemy combo probabilities: ten values per combo rarity, from the
// easiest difficulty step (index 0) to the hardest (index 9), e.g.
// <story common="0.1,0.1,..." uncommon="0,0.05,..." rare="0,0,..."/>.
public class EnemyAttackComboProbability
{
	public enum eType
	{
		Common,
		UnCommon,
		Rare,
	}

	public const int kSteps = 10;

	private float[][] mProbabilities;

	public EnemyAttackComboProbability(XmlNode node)
	{
		mProbabilities = new float[3][];
		mProbabilities[(int)eType.Common] = ReadSteps(node, "common");
		mProbabilities[(int)eType.UnCommon] = ReadSteps(node, "uncommon");
		mProbabilities[(int)eType.Rare] = ReadSteps(node, "rare");
	}

	// A list shorter than ten repeats its last value.
	private static float[] ReadSteps(XmlNode node, string key)
	{
		float[] steps = new float[kSteps];
		string text = HdXmlUtils.GetString(node, key, string.Empty);
		if (string.IsNullOrEmpty(text))
		{
			return steps;
		}
		string[] values = text.Split(',');
		for (int i = 0; i < kSteps; i++)
		{
			string value = values[System.Math.Min(i, values.Length - 1)].Trim();
			steps[i] = float.Parse(value, CultureInfo.InvariantCulture);
		}
		return steps;
	}

	public float GetProbability(eType type, int index)
	{
		if (index < 0)
		{
			index = 0;
		}
		else if (index >= kSteps)
		{
			index = kSteps - 1;
		}
		return mProbabilities[(int)type][index];
	}
}
