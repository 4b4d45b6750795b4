using System.Collections.Generic;

// Counts what the player did during one battle (attempts, successes, potions, revives, tags) for
// the mission analytics.
public class CombatStatTracker
{
	public enum StatType
	{
		RevivesUsed,
		HealthPotionsUsed,
		DefencePotionsUsed,
		BlockAttempts,
		BlockSuccess,
		ParryAttempts,
		ParrySuccess,
		FailedParryDueToDirection,
		FailedParryDueToTiming,
		FailedParries,
		Tagging,
		ComboAttempts,
		ComboSucess,
	}

	private Dictionary<StatType, int> mStats;

	public CombatStatTracker()
	{
		mStats = new Dictionary<StatType, int>();
	}

	public void UpdateMissionStat(StatType type, int amount)
	{
		mStats[type] = GetMissionStat(type) + amount;
	}

	public int GetMissionStat(StatType type)
	{
		int value;
		return mStats.TryGetValue(type, out value) ? value : 0;
	}

	public void Reset()
	{
		mStats.Clear();
	}
}
