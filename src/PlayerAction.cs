/*
 * Holds one action definition read from an XML node: a type string, hero success and fail costs
 * and a stamina cost multiplier. Missing values fall back to empty, 0, 0 and 1.0. PlayerStamina
 * builds one per action child and looks them up by type.
 */
using System.Text;
using System.Xml;

public class PlayerAction
{
    public PlayerAction( XmlNode node )
    {
        mActionType = HdXmlUtils.GetString( node, "type", string.Empty );
        mHeroSuccessCost = HdXmlUtils.GetInt( node, "success_cost", 0 );
        mHeroFailCost = HdXmlUtils.GetInt( node, "fail_cost", 0 );
        mStaminaCostMultiplier = HdXmlUtils.GetFloat( node, "stamina_cost_multiplier", 1.0f );
    }

    public string ActionType
    {
        get
        {
            return mActionType;
        }
    }

    public int HeroSuccessCost
    {
        get
        {
            return mHeroSuccessCost;
        }
    }

    public int HeroFailCost
    {
        get
        {
            return mHeroFailCost;
        }
    }

    public float StaminaCostMultiplier
    {
        get
        {
            return mStaminaCostMultiplier;
        }
    }

    private string mActionType;

    private int mHeroSuccessCost;

    private int mHeroFailCost;

    private float mStaminaCostMultiplier;
}
