/*
 * Holds an enemy's stamina tuning read from XML: regeneration rates, floor factors and the stamina
 * cost of blocking, parrying and dodging. EnemyStaminaStatSets parses each stamina_set element
 * into an EnemyStamina keyed by its id, and each EnemyStamina parses its actions child into
 * EnemyAction entries. The cost getters find an action by its type string, so the XML type values
 * must match "block", "parry" and "dodge" exactly.
 */
using System.Collections.Generic;
using System.Xml;

public class EnemyStamina
{
    private float mBaseStamina;
    private float mStaminaRegenerationRate;
    private float mInactiveStaminaRegenerationRate;
    private float mStaminaMinFactor;
    private float mPlayerStaminaReductionFactor;
    private float mSafeStamina;
    private float mSafeStaminaRegenFactor;
    /// <summary>
    /// Filled only when the constructor gets an XML node, with one EnemyAction per action element
    /// in document order.
    /// </summary>
    private List<EnemyAction> mActionList;

    /// <summary>
    /// Attributes missing from the node take the defaults passed to HdXmlUtils. With no node at
    /// all, a separate hard-coded set is used.
    /// </summary>
    public EnemyStamina(XmlNode node)
    {
        if (node != null)
        {
            mBaseStamina = HdXmlUtils.GetFloat(node, "base_stamina", 20.0f);
            mStaminaRegenerationRate = HdXmlUtils.GetFloat(node, "stamina_regen_factor", 0.04f);
            mInactiveStaminaRegenerationRate = HdXmlUtils.GetFloat(node, "inactive_stamina_regen_factor", 0.2f);
            mStaminaMinFactor = HdXmlUtils.GetFloat(node, "stamina_min_factor", 0.1f);
            mPlayerStaminaReductionFactor = HdXmlUtils.GetFloat(node, "player_stamina_reduction", 0.0f);
            mSafeStamina = HdXmlUtils.GetFloat(node, "safe_stamina_min", 0.5f);
            mSafeStaminaRegenFactor = HdXmlUtils.GetFloat(node, "safe_stamina_regen_factor", 0.1f);

            mActionList = new List<EnemyAction>();
            var actionListNode = HdXmlUtils.GetChild(node, "actions");

            for (var child = actionListNode.FirstChild; child != null; child = child.NextSibling)
            {
                if (child.Name == "action")
                {
                    mActionList.Add(new EnemyAction(child));
                }
            }
        }
        else
        {
            // These fallbacks differ from the XML defaults above: base stamina is 10 instead of
            // 20, and regeneration is 0.02 instead of 0.04. The player stamina reduction is not
            // set here, so it keeps its field default of zero.
            mBaseStamina = 10.0f;
            mStaminaRegenerationRate = 0.02f;
            mStaminaMinFactor = 0.1f;
            mInactiveStaminaRegenerationRate = 0.04f;
            mSafeStamina = 0.5f;
            mSafeStaminaRegenFactor = 0.1f;
        }
    }

    public float BaseStamina
    {
        get { return mBaseStamina; }
    }

    public float StaminaRegenrationRate
    {
        get { return mStaminaRegenerationRate; }
    }

    public float InactiveStaminaRegenerationRate
    {
        get { return mInactiveStaminaRegenerationRate; }
    }

    public float StaminaMinFactor
    {
        get { return mStaminaMinFactor; }
    }

    public float SafeStaminaFactor
    {
        get { return mSafeStamina; }
    }

    public float SafeStaminaRegenFactor
    {
        get { return mSafeStaminaRegenFactor; }
    }

    public float PlayerStaminaReductionFactor
    {
        get { return mPlayerStaminaReductionFactor; }
    }

    /// <summary>
    /// EnemyAction stores the cost as an int, and it is widened to float here, so a success_cost of
    /// 3 comes back as 3.0.
    /// </summary>
    public float GetSuccessfulBlockCost()
    {
        return GetActionFor("block").EnemySuccessCost;
    }

    public float GetFailedBlockCost()
    {
        return GetActionFor("block").EnemyFailCost;
    }

    public float GetSuccessfulParryCost()
    {
        return GetActionFor("parry").EnemySuccessCost;
    }

    public float GetFailedParryCost()
    {
        return GetActionFor("parry").EnemyFailCost;
    }

    public float GetSuccessfulDodgeCost()
    {
        return GetActionFor("dodge").EnemySuccessCost;
    }

    public float GetFailedDodgeCost()
    {
        return GetActionFor("dodge").EnemyFailCost;
    }

    /// <summary>
    /// A linear search returns the first action whose type matches exactly, case included, or null
    /// when none matches. If two actions share a type, the later one is never returned.
    /// </summary>
    private EnemyAction GetActionFor(string actionType)
    {
        foreach (var action in mActionList)
        {
            if (action.ActionType == actionType)
            {
                return action;
            }
        }

        return null;
    }
}

/// <summary>
/// One entry under actions: a type string and the stamina the enemy spends when that action
/// succeeds or fails. Missing attributes give an empty type and zero costs.
/// </summary>
public class EnemyAction
{
    private string mActionType;
    private int mEnemySuccessCost;
    private int mEnemyFailCost;

    public EnemyAction(XmlNode node)
    {
        mActionType = HdXmlUtils.GetString(node, "type", string.Empty);
        mEnemySuccessCost = HdXmlUtils.GetInt(node, "success_cost", 0);
        mEnemyFailCost = HdXmlUtils.GetInt(node, "fail_cost", 0);
    }

    public string ActionType
    {
        get { return mActionType; }
    }

    public int EnemySuccessCost
    {
        get { return mEnemySuccessCost; }
    }

    public int EnemyFailCost
    {
        get { return mEnemyFailCost; }
    }
}

public class EnemyStaminaStatSets
{
    private Dictionary<string, EnemyStamina> mStaminaStatSets;

    public EnemyStaminaStatSets(XmlNode node)
    {
        mStaminaStatSets = new Dictionary<string, EnemyStamina>();
        // The walk starts from the node GetChild returns for stamina_set, follows its siblings and
        // skips any sibling with another name. Each id becomes a dictionary key, so a repeated id
        // makes Add throw ArgumentException and stops the parse.
        var staminaSets = HdXmlUtils.GetChild(node, "stamina_set");
        for (var staminaSet = staminaSets; staminaSet != null; staminaSet = staminaSet.NextSibling)
        {
            if (staminaSet.Name == "stamina_set")
            {
                var id = HdXmlUtils.GetString(staminaSet, "id", string.Empty);
                mStaminaStatSets.Add(id, new EnemyStamina(staminaSet));
            }
        }
    }

    /// <summary>
    /// An unknown id returns null instead of throwing.
    /// </summary>
    public EnemyStamina GetStaminaSet(string id)
    {
        EnemyStamina stamina;
        if (mStaminaStatSets.TryGetValue(id, out stamina))
            return stamina;
        return null;
    }
}
