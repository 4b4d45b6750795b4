/*
 * Models a server notification. CreateFromType maps a type string to a subclass instance; only
 * "refund" is known, and any other string yields null. Parse then fills the instance from a
 * decoded dictionary. Subclasses call SetType in their constructor and chain to this Parse, which
 * reads the shared "show" flag first.
 */
using System;
using System.Collections.Generic;

public class ServerNotificationBase
{
    public enum eType
    {
        Invalid = -1,
        Refund = 0,
        Count
    }

    public ServerNotificationBase()
    {
        // The type stays Invalid until a subclass calls SetType, so a bare base instance reports
        // no real type.
        mType = eType.Invalid;
        mShow = true;
    }
    
    public static ServerNotificationBase CreateFromType(string type)
    {
        ServerNotificationBase ret = null;
        switch (type)
        {
            case "refund" : ret = new ServerNotificationRefund(); break;
            default: break;
        }

        if (ret == null)
        {
            // Unknown type
            return null;
        }

        return ret;
    }
    
    public virtual bool Parse(Dictionary<string, object> data)
    {
        if (!HdUtils.GetObjectDictValue<bool>(data, "show", out mShow))
        {
            return false;
        }        
        return true;
    }

    public eType Type  { get { return mType; } }
    public bool Show { get { return mShow; } }

    protected void AddMessage(string text)
    {
    }

    protected void SetType(eType type)
    {
        mType = type;
    }

    private eType mType;
    private bool mShow;
}
