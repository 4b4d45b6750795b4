/*
 * Refund notification that, after the base "show" flag, reads refundId, type and amount in that
 * order. Parse stops at the first key that is missing or has the wrong type. The type string must
 * name an eRefundType member, and an unknown name makes Parse fail.
 */
using System.Collections.Generic;

public class ServerNotificationRefund : ServerNotificationBase
{
    public enum eRefundType
    {
        Invalid = 0,
        CC_HC = 1,
        CC_SC = 2,
    }

    public ServerNotificationRefund()
    {
        mId = 0;
        mAmount = 0;
        mRefundType = eRefundType.Invalid;
        // Setting the type here means the "refund" result of CreateFromType already reports Refund
        // before Parse runs.
        SetType(eType.Refund);
    }
    
    public override bool Parse(Dictionary<string, object> data)
    {
        if (!base.Parse(data))
        {
            return false;
        }
        if (!HdUtils.GetObjectDictValue<int>(data, "refundId", out mId))
        {
            return false;
        }
        string type;
        if (!HdUtils.GetObjectDictValue<string>(data, "type", out type))
        {
            return false;
        }
        if (!HdUtils.stringToEnum<eRefundType>(type, out mRefundType))
        {
            AddMessage(string.Format("Error: Unknown refund type '{0}'.", type));            
            return false;
        }
        if (!HdUtils.GetObjectDictValue<int>(data, "amount", out mAmount))
        {
            return false;
        }
        return true;
    }

	public eRefundType RefundType  { get { return mRefundType; } }
    public int Id { get { return mId; } }
    public int Amount { get { return mAmount; } }

    eRefundType mRefundType;
    int mId;
    int mAmount;
}
