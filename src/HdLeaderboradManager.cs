/*
 * The leaderboards: score and streak trackers read from Leaderboards.xml, kept, saved and hooked to
 * combat exactly as the achievements are, so it is an HdAchievementManager over its own file. The
 * trackers post their values to the board named by each entry's name.
 */
using System.Collections.Generic;

public class HdLeaderboradManager : HdAchievementManager
{
    public List<HdAchievementRunTimeData> LeaderboardList
    {
        get { return AchievementList; }
    }
}
