/*
 * Plain holder of combat counters, hero and enemy team sizes, and a final-blow type; counters
 * start at zero and the type at Any.
 */
using UnityEngine;

public class ExtraStatsRegardingCombat{
	public int BlockCount = 0;
	public int ParryCount = 0;
	public int RageCount = 0;
	public int ScratchCount = 0;
	public int TagCount = 0;
	public int SlashCount = 0;
	
	public int HeroTeamSize = 0;
	public int EnemyTeamSize = 0;
	
	
	public HdAchievementData.FinalBlow FinalBlowType = HdAchievementData.FinalBlow.Any;
}
