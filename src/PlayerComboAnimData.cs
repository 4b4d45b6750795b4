/*
 * Reads one attack type and its combo animation entries from an XML node, then hands out one of
 * those entries at random on request.
 */
using System.Collections.Generic;
using System.Xml;

public class PlayerComboAnimData 
{
    private List<ComboAnimData> mComboDataList;
    private CombatEnums.ComboAttackType mAttackType;

	public PlayerComboAnimData(XmlNode node)
    {
        this.mComboDataList = new List<ComboAnimData>();
        string type = HdXmlUtils.GetString(node, "attack_type", string.Empty);
        HdUtils.stringToEnum<CombatEnums.ComboAttackType>(type, out this.mAttackType);

        for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
        {
            if (child.Name == "combo")
            {
                ComboAnimData animData = new ComboAnimData(child);
                this.mComboDataList.Add(animData);
            }
        }
    }

    public ComboAnimData GetRandomComboAnimdata()
    {
        // Integer Range excludes its upper bound, so indices run from 0 to Count-1. With no combo
        // children the index is 0 and the list access throws.
        int randomIndex = UnityEngine.Random.Range(0, this.mComboDataList.Count);
        return this.mComboDataList[randomIndex];
    }

    public CombatEnums.ComboAttackType AttackType
    {
        get { return this.mAttackType; }
    }
}
