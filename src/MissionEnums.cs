/// <summary>
/// Mission kinds, mission states and custom event codes; eMissionType selects which combo
/// probability table is used.
/// </summary>
public enum eMissionType
{
    StoryMission,
    GenericMission,
    FightingPit,
    ContractFight,
    MultiplayerEvent
}

public enum eMissionState
{
    Open,
    Finished
}

public enum eCustomEvent
{
    Invalid = -1,
    MissionStarted = 0,
    MissionCompleted = 1
}
