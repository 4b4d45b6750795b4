/*
 * A hero's skill cards: one SkillCardData per type, the None card holding the cards not yet
 * spent. Level-ups add unspent cards; the cards are saved with the hero as skill_cards.
 */
using System.Collections.Generic;
using System.Xml;

public class SkillCardManager
{
    private List<SkillCardData> mCards;

    public SkillCardManager()
    {
        mCards = new List<SkillCardData>();
        foreach (SkillCardData.eType type in System.Enum.GetValues(typeof(SkillCardData.eType)))
        {
            mCards.Add(new SkillCardData(type));
        }
    }

    public void LoadFromXml(XmlNode node)
    {
        for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
        {
            SkillCardData saved = new SkillCardData(child);
            GetCard(saved.Type).Count = saved.Count;
        }
    }

    public void AddSkillCards(int count)
    {
        GetCard(SkillCardData.eType.None).Count += count;
    }

    public XmlNode GetXmlNode(XmlDocument xmlDoc)
    {
        XmlNode root = xmlDoc.CreateElement("skill_cards");
        foreach (SkillCardData card in mCards)
        {
            XmlNode cardNode = xmlDoc.CreateElement("skill_card");
            HdXmlUtils.AddItem(cardNode, xmlDoc, "type", card.Type.ToString());
            HdXmlUtils.AddItem(cardNode, xmlDoc, "Count", card.Count);
            root.AppendChild(cardNode);
        }
        return root;
    }

    private SkillCardData GetCard(SkillCardData.eType type)
    {
        return mCards[(int)type];
    }
}
