/*
 * Reads stamina tuning values from one XML node, each with a default when absent, such as regen
 * 0.02, inactive regen 0.2, minimum factor 0.1 and depletion 0.08. It also builds a PlayerAction
 * for every action child of the actions element. The getters return these values unchanged, and
 * GetActionFor finds an action by its type string.
 */
using System.Collections.Generic;
using System.Xml;

public class PlayerStamina
{
    public PlayerStamina( XmlNode node )
    {
        mStaminaRegenFactor = HdXmlUtils.GetFloat( node, "stamina_regen_factor", 0.02f );
        mInactiveStaminaRegenFactor = HdXmlUtils.GetFloat( node, "inactive_stamina_regen_factor", 0.2f );
        mStaminaMinFactor = HdXmlUtils.GetFloat( node, "stamina_min_factor", 0.1f );
        mBaseStamina = HdXmlUtils.GetFloat( node, "base_stamina", 0.0f );
        mSafeStamina = HdXmlUtils.GetFloat( node, "safe_stamina_min", 0.5f );
        mSafeStaminaRegenFactor = HdXmlUtils.GetFloat( node, "safe_stamina_regen_factor", 0.2f );
        mStaminaDepletionRate = HdXmlUtils.GetFloat( node, "stamina_depletion_rate", 0.08f );

        mActionList = new List< PlayerAction >();

        XmlNode actionsNode = HdXmlUtils.GetChild( node, "actions" );
        // Children with any other name are skipped.
        for ( XmlNode child = actionsNode.FirstChild; child != null; child = child.NextSibling )
        {
            if ( child.Name == "action" )
            {
                mActionList.Add( new PlayerAction( child ) );
            }
        }

    }

    ~PlayerStamina()
    {
    }

    public float GetStaminaRegenFactor( )
    {
        return mStaminaRegenFactor;
    }

    public float GetInactiveStaminaRegenFactor( )
    {
        return mInactiveStaminaRegenFactor;
    }

    public float GetStaminaMinFactor( )
    {
        return mStaminaMinFactor;
    }

    public float GetBaseStamina( )
    {
        return mBaseStamina;
    }

    public float GetSafeStaminaFactor( )
    {
        return mSafeStamina;
    }

    public float GetSafeStaminaRegenFactor()
    {
        return mSafeStaminaRegenFactor;
    }

    public float GetStaminaDepletionRate( )
    {
        return mStaminaDepletionRate;
    }

    /// <summary>
    /// Returns the first action whose type matches exactly, so a later action with the same type is
    /// never found; returns null when none match.
    /// </summary>
    private PlayerAction GetActionFor( string actionType )
    {
        foreach ( PlayerAction action in mActionList )
        {
            if ( action.ActionType == actionType )
            {
                return action;
            }
        }

        return null;
    }

    List< PlayerAction > mActionList; 

    float mStaminaRegenFactor;

    float mInactiveStaminaRegenFactor;

    float mStaminaMinFactor;

    float mBaseStamina;

    /// <summary>
    /// Read from safe_stamina_min and returned by GetSafeStaminaFactor.
    /// </summary>
    float mSafeStamina;

    float mSafeStaminaRegenFactor;

    float mStaminaDepletionRate;
}
