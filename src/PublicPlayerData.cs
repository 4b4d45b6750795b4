/// <summary>
/// Supplies the two key enums for the generic PlayerData base, naming the unsigned integer and
/// string values the profile stores, such as experience, level, currencies and world map act and
/// event.
/// </summary>
public class PublicPlayerData : PlayerData<PublicPlayerData.eUint, PublicPlayerData.eStr>
{
    public enum eUint
    {
        Xp,
        Level,
        SoftCurrency,
        HardCurrency,
        Energy,
        DefeatedTimesTutorial,
        Likes,
        FaceBookActive,
        TwitterActive,
        ScheduledNotifications,
        WorldMapActId,
        MusicEnable,
        AudioEnable,
        UserMonetised,
        SessionId,
        BattleScore,
        HasUserRatedTheGame,
    }

    public enum eStr
    {
        SkeletonType,
        SkinType,
        WorldMapEventId,
        LastEnergyUpdateTime,
    }
}
