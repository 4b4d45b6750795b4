/*
 * Rule is a tree of hero, item and stat requirements built recursively from XML. Each node has a
 * property, a Recommended or Required condition, and a target string. Nested rules elements become
 * children, which are given locale keys as they are built, and the parent chooses a summary key
 * from the stat kinds its children cover. IsValid checks the tree against the player profile, with
 * stat rules reading the player named by their parent's target. GetText fills the summary string
 * with required values, shortfalls and icon strings.
 */
using System.Text;
using System.Xml;

/// <summary>
/// Parsed from the property attribute, which defaults to None when missing.
/// </summary>
public enum RuleProperty
{
    Hero,
    Item,
    Attack,
    Health,
    Accuracy,
    Stamina,
    None
}

public enum Condition
{
    Recommended,
    Required,
    None
}

public class Rule : BasicTree<Rule>
{
    public Rule()
    {
    }

    public Rule(Rule rule)
    {
    }

    public Rule(XmlNode node)
    {
        string propertyTypeStr = HdXmlUtils.GetString(node, "property", "None");
        // The result is written straight into the public field through the out parameter.
        HdUtils.stringToEnum<RuleProperty>(propertyTypeStr, out PropertyType);
        // Holds a hero or item id for those properties, and an integer threshold for stat
        // properties that is parsed later with int.Parse.
        TargetData = HdXmlUtils.GetString(node, "value", "0");
        string conditionTypeStr = HdXmlUtils.GetString(node, "type", "None");
        HdUtils.stringToEnum<Condition>(conditionTypeStr, out ConditionType);

        // Children exist only under a rules element. Each child goes through this same
        // constructor, so deeper levels build their own children and summary text.
        if (node["rules"] != null)
        {
            // These flags record which stat kinds appear among the direct children with a
            // Recommended or Required condition.
            bool hasAccuracyRule = false;
            bool hasAttackRule = false;
            bool hasHealthRule = false;
            bool hasStaminaRule = false;

            for (XmlNode child = node["rules"].FirstChild; child != null; child = child.NextSibling)
            {
                Rule rule = new Rule(child);

                // Gives each stat child a key that matches its condition. Hero, Item and None
                // children, and stat children with condition None, keep whatever mText their own
                // constructor set.
                switch (rule.PropertyType)
                {
                    case RuleProperty.Accuracy:
                        if (rule.ConditionType == Condition.Recommended)
                        {
                            rule.mText = "recommend_accuracy";
                            hasAccuracyRule = true;
                        }
                        else if (rule.ConditionType == Condition.Required)
                        {
                            rule.mText = "required_accuracy";
                            hasAccuracyRule = true;
                        }
                        break;
                    case RuleProperty.Attack:
                        if (rule.ConditionType == Condition.Recommended)
                        {
                            rule.mText = "recommend_attack";
                            hasAttackRule = true;
                        }
                        else if (rule.ConditionType == Condition.Required)
                        {
                            rule.mText = "required_attack";
                            hasAttackRule = true;
                        }
                        break;
                    case RuleProperty.Health:
                        if (rule.ConditionType == Condition.Recommended)
                        {
                            rule.mText = "recommend_health";
                            hasHealthRule = true;
                        }
                        else if (rule.ConditionType == Condition.Required)
                        {
                            rule.mText = "required_health";
                            hasHealthRule = true;
                        }
                        break;
                    case RuleProperty.Stamina:
                        if (rule.ConditionType == Condition.Recommended)
                        {
                            rule.mText = "recommend_stamina";
                            hasStaminaRule = true;
                        }
                        else if (rule.ConditionType == Condition.Required)
                        {
                            rule.mText = "required_stamina";
                            hasStaminaRule = true;
                        }
                        break;
                    default:
                        break;
                }

                // Children keep XML order. AddChildToEnd sets Parent, which the stat checks in
                // IsValid and the hero lookup in GetText rely on.
                AddChildToEnd(rule);
            }

            // Accuracy together with any other stat gives all, and accuracy alone gives accuracy.
            // Without accuracy, attack, health and stamina together give all, two stats give their
            // combined key, and one stat gives its own key. The prefix follows this node's
            // condition, and anything other than Required uses recommend.
            if (hasAccuracyRule)
            {
                if (hasAttackRule)
                {
                    if (hasHealthRule)
                    {
                        if (hasStaminaRule)
                        {
							mText = (ConditionType == Condition.Required ? "required_all" : "recommend_all");
                        }
                        else
                        {
							mText = (ConditionType == Condition.Required ? "required_all" : "recommend_all");
                        }
                    }
                    else
                    {
                        if (hasStaminaRule)
                        {
							mText = (ConditionType == Condition.Required ? "required_all" : "recommend_all");
                        }
                        else
                        {
							mText = (ConditionType == Condition.Required ? "required_all" : "recommend_all");
                        }
                    }
                }
                else
                {
                    if (hasHealthRule)
                    {
                        if (hasStaminaRule)
                        {
							mText = (ConditionType == Condition.Required ? "required_all" : "recommend_all");
                        }
                        else
                        {
							mText = (ConditionType == Condition.Required ? "required_all" : "recommend_all");
                        }
                    }
                    else
                    {
                        if (hasStaminaRule)
                        {
							mText = (ConditionType == Condition.Required ? "required_all" : "recommend_all");
                        }
                        else
                        {
							mText = (ConditionType == Condition.Required ? "required_accuracy" : "recommend_accuracy");
                        }
                    }
                }
            }
            else
            {
                if (hasAttackRule)
                {
                    if (hasHealthRule)
                    {
                        if (hasStaminaRule)
                        {
							mText = (ConditionType == Condition.Required ? "required_all" : "recommend_all");
                        }
                        else
                        {
							mText = (ConditionType == Condition.Required ? "required_health_attack" : "recommend_health_attack");
                        }
                    }
                    else
                    {
                        if (hasStaminaRule)
                        {
                            mText = (ConditionType == Condition.Required ? "required_stamina_attack" : "recommend_stamina_attack");
                        }
                        else
                        {
							mText = (ConditionType == Condition.Required ? "required_attack" : "recommend_attack");
                        }
                    }
                }
                else
                {
                    if (hasHealthRule)
                    {
                        if (hasStaminaRule)
                        {
                            mText = (ConditionType == Condition.Required ? "required_health_stamina" : "recommend_health_stamina");
                        }
                        else
                        {
							mText = (ConditionType == Condition.Required ? "required_health" : "recommend_health");
                        }
                    }
                    else
                    {
                        if (hasStaminaRule)
                        {
							mText = (ConditionType == Condition.Required ? "required_stamina" : "recommend_stamina");
                        }
                        else
                        {
							// Both branches give an empty string, so a rules element without stat
							// children leaves an empty key. A node with no rules element at all
							// never assigns mText here.
							mText = (ConditionType == Condition.Required ? "" : "");
                        }
                    }
                }
            }
        }
    }

    public bool IsValid(Condition condition, bool considerChildren = true, bool useAttachedItem = false)
    {
        // When the labour manager's IgnoreRules flag is set, every rule passes.
        if (Main.Instance.playerProfile.LabourManager.IgnoreRules == true)
        {
            return true;
        }

        bool result = false;

        // A node with a different condition is not judged itself. It starts at true and ANDs its
        // children, even when considerChildren is false. For example, a Required root asked about
        // Recommended depends only on its children, and with no children it returns true.
        if (condition != ConditionType)
        {
            result = true;
            for (Rule child = FirstChild; child != null; child = child.NextSibling)
            {
                result &= child.IsValid(condition, considerChildren, useAttachedItem);
            }
            return result;
        }

        // An empty hero id passes. Otherwise the hero must have a config in the selected team.
        if (PropertyType == RuleProperty.Hero)
        {
            if (string.IsNullOrEmpty(TargetData))
            {
                result = true;
            }
            else if (Main.Instance.playerProfile.PlayerManager.GetPlayerConfigByIdFromSelectedTeam(TargetData) != null)
            {
                result = true;
            }
        }
        else if (PropertyType == RuleProperty.Item)
        {
            // An empty id or an item unknown to the item manager passes. Otherwise the current
            // player must have the item equipped.
            if (string.IsNullOrEmpty(TargetData))
            {
                result = true;
            }
            else
            {
                ItemData item = Singleton<HdItemDataManager>.Instance.GetDataById(TargetData);

                if (item == null)
                {
                    result = true;
                }
                else
                {
                    result = Main.Instance.playerProfile.PlayerManager.CurrentPlayer.IsEquipped(item);
                }
            }
        }
        else if (PropertyType == RuleProperty.Health)
        {
            // Stat rules check the player whose id is the parent's target, so they are meant to
            // sit under a hero rule. With no parent the result stays false, and a missing player
            // also gives false.
            if (Parent != null)
            {
                PlayerInfoData playerInfo = Main.Instance.playerProfile.PlayerManager.GetPlayerById(Parent.TargetData);

                if (playerInfo != null)
                {
                    // Throws FormatException when the target is not an integer. The comparison is
                    // inclusive, so required 50 with 50 health passes.
                    int requiredHealth = int.Parse(TargetData);
                    // useAttachedItem switches from the precalculated value to the current one.
                    if (!useAttachedItem)
                        result = playerInfo.GetPreCalculatedHealth() >= requiredHealth;
                    else
                        result = playerInfo.GetCurrentHealth() >= requiredHealth;
                }
                else
                {
                    result = false;
                }
            }
        }
        else if (PropertyType == RuleProperty.Stamina)
        {
            if (Parent != null)
            {
                PlayerInfoData playerInfo = Main.Instance.playerProfile.PlayerManager.GetPlayerById(Parent.TargetData);

                if (playerInfo != null)
                {
                    int requiredStamina = int.Parse(TargetData);
                    if (!useAttachedItem)
                        result = playerInfo.GetPreCalculatedStamina() >= requiredStamina;
                    else
                        result = playerInfo.GetCurrentStamina() >= requiredStamina;
                }
                else
                {
                    result = false;
                }
            }
        }
        else if (PropertyType == RuleProperty.Attack)
        {
            if (Parent != null)
            {
                PlayerInfoData playerInfo = Main.Instance.playerProfile.PlayerManager.GetPlayerById(Parent.TargetData);

                if (playerInfo != null)
                {
                    int requiredAttack = int.Parse(TargetData);
                    if (!useAttachedItem)
                        result = playerInfo.GetPreCalculatedAttack() >= requiredAttack;
                    else
                        result = playerInfo.GetCurrentAttack() >= requiredAttack;
                }
                else
                {
                    result = false;
                }
            }
        }
        else if (PropertyType == RuleProperty.Accuracy)
        {
            if (Parent != null)
            {
                PlayerInfoData playerInfo = Main.Instance.playerProfile.PlayerManager.GetPlayerById(Parent.TargetData);

                if (playerInfo != null)
                {
                    int requiredAccuracy = int.Parse(TargetData);
                    if (!useAttachedItem)
                        result = playerInfo.GetPreCalculatedAccuracy() >= requiredAccuracy;
                    else
                        result = playerInfo.GetCurrentAccuracy() >= requiredAccuracy;

                }
                else
                {
                    result = false;
                }
            }
        }

        // Children are ANDed in, so one failing descendant fails this node. A matching node whose
        // property is None starts false and stays false whatever its children give.
        if (considerChildren)
        {
            for (Rule child = FirstChild; child != null; child = child.NextSibling)
            {
                result &= child.IsValid(condition, considerChildren, useAttachedItem);
            }
        }

        return result;
    }

    /// <summary>
    /// Depth-first search that returns this node if its property matches, otherwise the first match
    /// found in the children's subtrees in order, or null.
    /// </summary>
    public Rule GetRule(RuleProperty propertyType)
    {
        if (PropertyType == propertyType)
        {
            return this;
        }

        for (Rule child = FirstChild; child != null; child = child.NextSibling)
        {
            if (child.GetRule(propertyType) != null)
            {
                return child.GetRule(propertyType);
            }
        }

        return null;
    }

    public string GetText(int currentHealth, int currentAttackPower, int currentStamina, int currentAccuracy)
    {
        string requiredText = LocaleManager.GetString(mText);
        // Looks for the hero rule in this subtree first, then in the parent's subtree, which
        // includes the parent itself and this node's siblings.
        Rule rule = GetRule(RuleProperty.Hero);

        if (rule == null && Parent != null)
        {
            rule = Parent.GetRule(RuleProperty.Hero);
        }

        Rule healthRule = GetRule(RuleProperty.Health);
        Rule attackRule = GetRule(RuleProperty.Attack);
        Rule staminaRule = GetRule(RuleProperty.Stamina);
        Rule accuracyRule = GetRule(RuleProperty.Accuracy);

        // A value of -1 marks a stat with no rule and is passed into the format string as it is.
        int requiredAttack = -1;
        int requiredHealth = -1;
        int requiredStamina = -1;
        int requiredAccuracy = -1;

        string currentHeroName = LocaleManager.GetString("current_hero");
        // Dual weapon and pole arm heroes use the block icon string, and any other hero or no hero
        // uses the shield one.
        string blockIconID = "characterShield";

        if (rule != null)
        {
            HeroData data = Singleton<HdHeroDataManager>.Instance.GetDataById(rule.TargetData);
            if (data != null)
            {
                currentHeroName = LocaleManager.GetString(data.DisplayName);

                if ((data.FightStyle == CombatEnums.FightStyles.DualWeapon) || (data.FightStyle == CombatEnums.FightStyles.PoleArm))
                {
                    blockIconID = "characterBlock";
                }
            }
        }

        if (healthRule != null)
        {
            // Each int.Parse throws FormatException on a non-integer target.
            requiredHealth = int.Parse(healthRule.TargetData);
        }

        if (attackRule != null)
        {
            requiredAttack = int.Parse(attackRule.TargetData);
        }

        if (staminaRule != null)
        {
            requiredStamina = int.Parse(staminaRule.TargetData);
        }

        if (accuracyRule != null)
        {
            requiredAccuracy = int.Parse(accuracyRule.TargetData);
        }

        // The placeholders are {0} the hero name, {1} to {4} the required health, attack, stamina
        // and accuracy, {5} to {8} each required value minus the current one, and {9} to {11} the
        // armor, weapon and block icon strings. For example, required health 120 with current 95
        // gives {5} = 25.
        string hintText = string.Format(requiredText, currentHeroName, requiredHealth, requiredAttack,
                                requiredStamina, requiredAccuracy,
                                requiredHealth - currentHealth, requiredAttack - currentAttackPower, requiredStamina - currentStamina, requiredAccuracy - currentAccuracy,
                                LocaleManager.GetString("characterArmor"),
                                LocaleManager.GetString ("characterWeapon"),
								LocaleManager.GetString (blockIconID));

        return hintText;

    }

    public RuleProperty PropertyType;
    public Condition ConditionType;
    public string TargetData;
    /// <summary>
    /// Locale key for this node's text. A parent overwrites it for stat children, and this node
    /// sets it itself from its own children's summary.
    /// </summary>
    public string mText;
}
