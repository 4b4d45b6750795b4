/*
 * Generic tree in which each node stores its own parent, first child, last child, previous sibling
 * and next sibling links. T is the derived node type, so the links come back typed. A node's
 * children form a doubly linked sibling list, and the parent holds both ends of it. AddChildToEnd
 * appends a child, AddChildToPosition inserts before the child at a zero-based index, and
 * RemoveFromParent unlinks a node and moves the parent's end pointers when needed. GroupData, in
 * the same file, is a read-only record filled from an XML node through HdXmlUtils.
 */
using System;
using System.Xml;

[System.Serializable]
public class BasicTree<T> where T : BasicTree<T>
{
    /// <summary>
    /// The parent keeps both the first and the last child, so appending a child takes constant time
    /// without walking the sibling list.
    /// </summary>
    private T mParent;
    private T mFirstChild;
    private T mLastChild;
    private T mPrevSibling;
    private T mNextSibling;

    public BasicTree()
    {
        mParent = (T)null;
        mFirstChild = (T)null;
        mLastChild = (T)null;
        mPrevSibling = (T)null;
        mNextSibling = (T)null;
    }

    public void AddChildToPosition(T node, int position)
    {
        int count = 0;
        // Counts children until it reaches the requested index and inserts the new node before
        // that child. For example, with children A, B, C and position 1, the loop stops at B and
        // links the result as A, node, B, C.
        for (T child = mFirstChild; child != null; child = child.NextSibling)
        {
            if (count == position)
            {
                if (count == 0)
                {
                    node.NextSibling = child;
                    child.PrevSibling = node;
                    mFirstChild = node;
                }
                else
                {
                    T previousChild = child.PrevSibling;

                    previousChild.NextSibling = node;
                    node.PrevSibling = child.PrevSibling;

                    node.NextSibling = child;
                    child.PrevSibling = node;

                    
                }
                // The cast of this to T succeeds at runtime only when the object really is a T,
                // which the self-referencing constraint is there to ensure.
                node.Parent = (T)this;
                return;
            }
            count++;
        }
        // After the loop, count equals the number of children. Position 3 with three children
        // appends the node, while position 5 or any negative position adds nothing.
        if (count == position)
        {
            AddChildToEnd(node);
        }
    }


    public void AddChildToEnd(T child)
    {
        // When there is no last child the list is empty, so the new child also becomes the first
        // child.
        if (mLastChild != null)
        {
            mLastChild.NextSibling = child;
        }
        else
        {
            mFirstChild = child;
        }
        child.PrevSibling = mLastChild;

        mLastChild = child;
        child.mParent = (T)this;
    }

    /// <summary>
    /// Calling this on a node with no parent does nothing. Otherwise it rewires the neighbours to
    /// point at each other, or moves the parent's first or last pointer when this node sits at an
    /// end.
    /// </summary>
    public void RemoveFromParent()
    {
        if (mParent == null)
            return;

        // setup double links
        T prev = mPrevSibling;
        T next = mNextSibling;
        if (prev != null)
        {
            prev.NextSibling = next;
        }
        else
        {
            mParent.FirstChild = next;
        }
        if (next != null)
        {
            next.PrevSibling = prev;
        }
        else
        {
            mParent.LastChild = prev;
        }

        // Clear my parent and sibling links
        mParent = (T)null;
        mPrevSibling = (T)null;
        mNextSibling = (T)null;
    }

    /// <summary>
    /// Counts only direct children, by walking the sibling chain.
    /// </summary>
    public int TotalNumberOfChildren()
    {
        int totalChild = 0;
        for (T child = mFirstChild; child != null; child = child.NextSibling)
        {
            totalChild++;
        }

        return totalChild;
    }

    /// <summary>
    /// These setters write one link only. Callers must keep the matching link on the other node in
    /// step, as the methods above do.
    /// </summary>
    public T Parent
    {
        get { return mParent; }
        set { mParent = value; }
    }

    public T FirstChild
    {
        get { return mFirstChild; }
        set { mFirstChild = value; }
    }

    public T LastChild
    {
        get { return mLastChild; }
        set { mLastChild = value; }
    }

    public T PrevSibling
    {
        get { return mPrevSibling; }
        set { mPrevSibling = value; }
    }

    public T NextSibling
    {
        get { return mNextSibling; }
        set { mNextSibling = value; }
    }


}

public class GroupData
{
    public GroupData(XmlNode node)
    {
        mName = HdXmlUtils.GetString(node, "name", string.Empty);
        mDescription = HdXmlUtils.GetString(node, "description", string.Empty);
        mCFID = HdXmlUtils.GetString(node , "cf_id" , string.Empty);
        mPitID = HdXmlUtils.GetString(node, "pit_id", string.Empty);
        mShowDeflectHelper = HdXmlUtils.GetBool(node, "show_deflect_helper", true);

        mPlayerComboList = string.Empty;

        // Every child of player_combos overwrites the string, so only the last child's inner XML
        // is kept. If the element is absent the value stays empty.
        XmlNode p_node = node["player_combos"];
        
        if (p_node != null)
        {
            for (XmlNode child = p_node.FirstChild; child != null; child = child.NextSibling)
            {
                mPlayerComboList = child.InnerXml;
            }
        }
    }

    public string Name
    {
        get { return mName; }
    }

    public string Description
    {
        get { return mDescription; }
    }

    public string CFID
    {
        get { return mCFID; }
    }


    public string PitID
    {
        get { return mPitID; }
    }

    public string PlayerComboList
    {
        get { return mPlayerComboList; }
    }

    public bool ShowDeflectHelper
    {
        get { return mShowDeflectHelper; }
    }

    private string mName;
    private string mDescription;
    private string mCFID;
    private string mPitID;
    private string mPlayerComboList;
    private bool mShowDeflectHelper;
}
