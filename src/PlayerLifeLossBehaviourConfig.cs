/*
 * Reads from XML which health-loss profile applies and a life percentage. HdUtils.stringToEnum
 * turns the profile text into the nested HealthLossProfile enum.
 */
using System.Xml;

[System.Serializable]
public class PlayerLifeLossBehaviourConfig
{
    public HealthLossProfile _selectedProfile;
    public float _percentageLifeAfterDeath;

    public PlayerLifeLossBehaviourConfig(XmlNode node)
    {
        HdUtils.stringToEnum(HdXmlUtils.GetString(node, "selected_profile", string.Empty), out _selectedProfile);
        _percentageLifeAfterDeath = HdXmlUtils.GetFloat(node, "percentage_life_after_death", 0);
    }

    public HealthLossProfile SelectedProfile
    {
        get { return _selectedProfile; }
    }

    public float PercentageLifeAfterDeath
    {
        get { return _percentageLifeAfterDeath; }
    }

    /// <summary>
    /// Underlying integer values follow declaration order starting at 0, so inserting or reordering
    /// members changes the value each name maps to.
    /// </summary>
    public enum HealthLossProfile
    {
        LoseLifeByExitButtonOrWinAndRestoreLastIfDied,
        LoseLifeByExitButtonOrWinAndFixedLifeIfDied,
        StartAlwaysWith100Percent,
        LoseLifeIfExitingBattleByVictoryAndRestoreInitialLifeByQuitButtonOrDeath
    }
}
