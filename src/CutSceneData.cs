/*
 * Reads one cut_scene XML entry into a sequence id and a trigger type, which
 * BattleData.GetCutSceneByType matches on.
 */
using System.Xml;

public class CutSceneData
{
    public enum CutSceneType
    {
        Intro,
        PreFight,
        HeroUnlock,
        BattleLost,
        BattleVictory,
        Invalid
    }

    private string mCutSceneSequenceId;
    private CutSceneType mType;

    /// <summary>
    /// Missing values fall back to fixed defaults, so an entry with neither id nor type becomes a
    /// PreFight cut scene.
    /// </summary>
    public CutSceneData(XmlNode node)
    {
        mCutSceneSequenceId = HdXmlUtils.GetString(node, "id", "labour1_intro");
        
        string type = HdXmlUtils.GetString(node, "type", "PreFight");
        HdUtils.stringToEnum<CutSceneType>(type, out mType);
    }

    public string SequenceId
    {
        get
        {
            return mCutSceneSequenceId;
        }
    }

    public CutSceneType SceneType
    {
        get
        {
            return mType;
        }
    }
}
