/*
 * Drives two indicator objects that show whether a rule of a given property passes its required
 * and recommended conditions; ShowRuleStatus picks which indicator is lit and HideRuleStatus turns
 * both off.
 */
using UnityEngine;

public class StatusOfRule : MonoBehaviour
{
    public GameObject RuleRecommended;
    public GameObject RuleFailed;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The result depends only on the rule found for typeOfRule. If both conditions are valid, both
    /// indicators are hidden. A failed required condition shows RuleFailed, even if the recommended
    /// condition also fails. A passing required condition with a failing recommended one shows
    /// RuleRecommended.
    /// </summary>
    public void ShowRuleStatus(Rule parentRule,RuleProperty typeOfRule, bool consideChildren=true, bool useAttachedItem=false, bool hideIfValid=false)
    {
        if (parentRule != null)
        {
            // A null parent, or no rule of this property, hides both indicators instead of showing
            // a status.
            Rule rulePropertyTop = parentRule.GetRule(typeOfRule);
            if (rulePropertyTop != null)
            {
                // consideChildren and useAttachedItem are passed unchanged to each IsValid call.
                if (rulePropertyTop.IsValid(Condition.Required, consideChildren,useAttachedItem) && rulePropertyTop.IsValid(Condition.Recommended, consideChildren, useAttachedItem))
                {
                    RuleRecommended.SetActive(false);
                    RuleFailed.SetActive(false);
                }
                else if (!rulePropertyTop.IsValid(Condition.Required, consideChildren, useAttachedItem))
                {
                    RuleRecommended.SetActive(false);
                    RuleFailed.SetActive(true);
                }
                else if(!rulePropertyTop.IsValid(Condition.Recommended, consideChildren, useAttachedItem))
                {
                    RuleRecommended.SetActive(true);
                    RuleFailed.SetActive(false);
                }
                else if (rulePropertyTop.IsValid(Condition.Required, consideChildren, useAttachedItem))
                {
                    RuleRecommended.SetActive(false);
                    RuleFailed.SetActive(false);
                }
                else if (rulePropertyTop.IsValid(Condition.Recommended, consideChildren, useAttachedItem))
                {
                    RuleRecommended.SetActive(false);
                    RuleFailed.SetActive(false);
                }
                return;
            }
            else
            {
                RuleRecommended.SetActive(false);
                RuleFailed.SetActive(false);
                return;
            }
        }
        else
        {
            RuleRecommended.SetActive(false);
            RuleFailed.SetActive(false);
        }
    }

    public void HideRuleStatus()
    {
        RuleRecommended.SetActive(false);
        RuleFailed.SetActive(false);
    }
}
