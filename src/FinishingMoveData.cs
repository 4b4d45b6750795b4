/*
 * Reads one finishing-move definition from XML: the attack type it belongs to and a list of
 * animation sets. Each set names the player, enemy, female-enemy and camera clips that play
 * together, and GetRandomSet picks one set uniformly for each finisher.
 */
using System.Collections.Generic;
using System.Xml;

public class FinishingMoveData
{
    public struct AnimSet
    {
        public string playerAnim;
        public string enemyAnim;
        public string femaleEnemyAnim;
        public string cameraAnim;
    };

    //Configurable
    private List<AnimSet> mAnimSetList;
    private CombatEnums.ComboAttackType mAttackType;

    public FinishingMoveData(XmlNode node)
    {
        mAnimSetList = new List<AnimSet>();
        string attackTypeString = HdXmlUtils.GetString(node, "type", string.Empty);
        if (!HdUtils.stringToEnum(attackTypeString, out mAttackType))
        {
        }

        // Only finish_move children become sets, and they are kept in document order.
        for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
        {
            if (child.Name == "finish_move")
            {
                AnimSet set;

                set.playerAnim = HdXmlUtils.GetString(child, "player", string.Empty);
                set.enemyAnim = HdXmlUtils.GetString(child, "enemy", string.Empty);
                set.femaleEnemyAnim = HdXmlUtils.GetString(child, "female_enemy", string.Empty);
                set.cameraAnim = HdXmlUtils.GetString(child, "camera", string.Empty);

                mAnimSetList.Add(set);
            }
        }
    }
    public AnimSet GetRandomSet()
    {
        // The int overload of Random.Range excludes its upper bound, so with three sets the index
        // is 0, 1 or 2. At least one finish_move must exist for the lookup to succeed.
        int index = UnityEngine.Random.Range(0, mAnimSetList.Count);
        return mAnimSetList[index];
    }

    public CombatEnums.ComboAttackType AttackType
    {
        get { return mAttackType; }
    }
}
