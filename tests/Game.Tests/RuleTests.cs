// Requirement rules (Rules.cs) against the booted default profile: Hercules (health 160) is in the selected team with
// armor_hercules equipped; Tydeus is owned but not selected.
using System.Xml;
using Xunit;

[Collection("engine")]
public class RuleTests
{
    static Rule Parse(string xml)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        return new Rule(doc.DocumentElement);
    }

    [Fact]
    public void HeroAndItemRulesAskForTheTeamAndTheEquipment()
    {
        InProcessGame.Boot();
        Assert.True(Parse("<rule property=\"Hero\" value=\"hero_hercules\" type=\"Required\"/>").IsValid(Condition.Required));
        Assert.False(Parse("<rule property=\"Hero\" value=\"hero_tydeus\" type=\"Required\"/>").IsValid(Condition.Required));
        Assert.True(Parse("<rule property=\"Item\" value=\"armor_hercules\" type=\"Required\"/>").IsValid(Condition.Required));
        Assert.False(Parse("<rule property=\"Item\" value=\"armor_hercules_bronze\" type=\"Required\"/>").IsValid(Condition.Required));
        Assert.True(Parse("<rule property=\"Item\" value=\"no_such_item\" type=\"Required\"/>").IsValid(Condition.Required));
    }

    [Fact]
    public void StatRulesCompareTheHerosStatsAndOnlyTheAskedConditionCounts()
    {
        InProcessGame.Boot();
        Rule rule = Parse("<rule property=\"Hero\" value=\"hero_hercules\" type=\"Required\"><rules>" +
            "<rule property=\"Health\" value=\"160\" type=\"Required\"/><rule property=\"Attack\" value=\"500\" type=\"Recommended\"/>" +
            "</rules></rule>");
        Assert.Equal("required_health_attack", rule.mText);
        Assert.True(rule.IsValid(Condition.Required));
        Assert.False(rule.IsValid(Condition.Recommended));
        Assert.False(Parse("<rule property=\"Hero\" value=\"hero_hercules\" type=\"Required\"><rules>" +
            "<rule property=\"Health\" value=\"161\" type=\"Required\"/></rules></rule>").IsValid(Condition.Required));

        Main.Instance.playerProfile.LabourManager.IgnoreRules = true;
        Assert.True(Parse("<rule property=\"Hero\" value=\"hero_tydeus\" type=\"Required\"/>").IsValid(Condition.Required));
        Main.Instance.playerProfile.LabourManager.IgnoreRules = false;
    }
}
