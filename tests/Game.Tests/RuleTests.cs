// Requirement rules (Rules.cs) against the booted default profile: Hercules (health 160) is in the selected team with
// armor_hercules equipped; Tydeus is owned but not selected. A battle's hero rules stand in for the team until it ends.
using System.Collections.Generic;
using System.Linq;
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
        // Hercules is in the selected team, so naming him passes; Tydeus is owned but not
        // selected, so the next case fails.
        Assert.True(Parse("<rule property=\"Hero\" value=\"hero_hercules\" type=\"Required\"/>").IsValid(Condition.Required));
        Assert.False(Parse("<rule property=\"Hero\" value=\"hero_tydeus\" type=\"Required\"/>").IsValid(Condition.Required));
        // armor_hercules is equipped and passes, the bronze variant is not equipped and fails, and
        // an id with no item data is expected to pass.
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
        // The expected text is built from the rule type and the names of the two child properties,
        // in the order they appear.
        Assert.Equal("required_health_attack", rule.mText);
        // Hercules has 160 health, so the Required child passes; the Recommended attack of 500 is
        // left out of this check.
        Assert.True(rule.IsValid(Condition.Required));
        // Asking for Recommended checks only the attack of 500, which Hercules does not reach.
        Assert.False(rule.IsValid(Condition.Recommended));
        // 161 is one above Hercules's 160, so a stat rule fails as soon as the hero's stat is
        // below the asked value.
        Assert.False(Parse("<rule property=\"Hero\" value=\"hero_hercules\" type=\"Required\"><rules>" +
            "<rule property=\"Health\" value=\"161\" type=\"Required\"/></rules></rule>").IsValid(Condition.Required));

        // With IgnoreRules set, even the unselected Tydeus passes; the flag is cleared afterwards
        // because the profile is shared by every test in the engine collection.
        Main.Instance.playerProfile.LabourManager.IgnoreRules = true;
        Assert.True(Parse("<rule property=\"Hero\" value=\"hero_tydeus\" type=\"Required\"/>").IsValid(Condition.Required));
        Main.Instance.playerProfile.LabourManager.IgnoreRules = false;
    }

    [Fact]
    public void WithTheAttachedItemAHeroRulesStatRulesCompareTheHerosCurrentStats()
    {
        InProcessGame.Boot();
        PlayerInfoData hercules = Main.Instance.playerProfile.PlayerManager.GetPlayerById("hero_hercules");
        Rule rule = Parse("<rule property=\"Hero\" value=\"hero_hercules\" type=\"Required\"><rules>" +
            "<rule property=\"Health\" value=\"200\" type=\"Required\"/></rules></rule>");
        hercules.CreateDeepCopy();
        hercules.AttachItem(new InventoryItem(Singleton<HdItemDataManager>.Instance.GetDataById("armor_hercules"), 4), false);
        try
        {
            // With the default arguments, the 200 health check fails even though the item is
            // attached.
            Assert.False(rule.IsValid(Condition.Required));
            // With both flags set, the check reads the stats that include the attached armor and
            // reaches 200.
            Assert.True(rule.IsValid(Condition.Required, true, true));
        }
        finally
        {
            hercules.CreateDeepCopy();
        }
    }

    [Fact]
    public void TheTeamOfABattlesHeroRulesGivesWayToTheEarlierTeam()
    {
        InProcessGame.Boot();
        PlayerManager players = Main.Instance.playerProfile.PlayerManager;
        players.AddPlayer(Singleton<HdHeroDataManager>.Instance.GetDataById("hero_tydeus"), false);
        // Stacking puts the given list in place of the selected team, as a battle's hero rules do.
        players.StackCurrentPlayers(new List<string> { "hero_tydeus" });
        Assert.Equal("hero_tydeus", string.Join(",", players.SelectedPlayers.Select(p => p.ObjectId)));
        // Unstacking brings back the team that was selected before, which is Hercules alone.
        players.UnstackPlayersIfStacked();
        Assert.Equal("hero_hercules", string.Join(",", players.SelectedPlayers.Select(p => p.ObjectId)));
    }
}
