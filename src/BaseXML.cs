/*
 * Declares shared enums for fights, leaderboards, bonuses, UI tabs, upgrades, battles, generations
 * and item states. A Count member equals the number of members before it, since values count up
 * from zero.
 */
using UnityEngine;

public enum FightType
{
    Battle,
    BossBattle
}

public enum GameCenterLeaderboardTimeScope
{
    Today,
    Week,
    AllTime
}

public enum BonusType
{
	HealthPotion,
	StaminaPotion
}

public enum UIState
{
    ITEMS,
    BANK,
    POTIONS,
    Count
}

public enum UpgradeType
{
    Item,
    Stats,
    Visual,
    Count
}

public enum VisualUpgradeType
{
    Model,
    Color,
    Count
}

public enum ModelUpgradeType
{
    Base,
    ShoulderPads,
    ShinPads,
    ArmPads,
    Helmet,
	None
}

public enum BattleType
{
	TitanBattle,
	StoryBattle,
    FightingPit,
    None
}

public enum eGeneration
{
	Low,
	Medium,
	High
}

public enum ItemState
{
    Equipped,
    Equip,
    Buy,
    Upgrade,
    BeyondLevel,
    Count
}
