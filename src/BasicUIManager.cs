/*
 * Keeps a stack of menu objects in which only the top one counts as current. mTopOfStack indexes
 * the last entry and is -1 when the stack is empty, so any code that adds to mStack must move it
 * too. Destroying the top reveals the entry below, and IsActive turns false once the stack is
 * empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

#region Description
/// this class keeps track of UI currently on the screen : Last In 
#endregion
public class BasicUIManager {

    protected int mTopOfStack;
    protected List<GameObject> mStack;
    protected bool mIsUIActive;
    public BasicUIManager()
    {
        mStack = new List<GameObject>();
        mTopOfStack = -1;
    }

    #region Enable/Diable-Add/Remove
    public void DestroyTOS()
    {
        if (mTopOfStack >= 0)
        {
            // Unparenting first removes the object from its hierarchy at once, because Destroy
            // only takes effect at the end of the frame.
            mStack[mTopOfStack].transform.parent = null;
            UnityEngine.Object.Destroy(mStack[mTopOfStack]);
            mStack.RemoveAt(mTopOfStack);
            mTopOfStack--;
        }

        if (mTopOfStack >= 0 && !mStack[mTopOfStack].activeSelf)
        {
            mStack[mTopOfStack].SetActive(true);
        }

        if (mTopOfStack == -1)
            mIsUIActive = false;
        // Runs on every call, even when the stack was already empty.
        Singleton<ResourceManager>.Instance.ClearAll();
    }    

    public void SetVisibilityOfTOS(bool visible)
    {
        if (mTopOfStack >= 0)
            mStack[mTopOfStack].SetActive(visible);
    }

    public void DestroyStack()
    {
        for(int i = mTopOfStack; i>=0 ; i--)
        {
            mStack[i].transform.parent = null;
            UnityEngine.Object.Destroy(mStack[i]);
        }

        mStack.Clear() ;
        mTopOfStack = -1;
        mIsUIActive = false;
    }
    #endregion
    public bool IsTopOfStack(GameObject gameObject)
    {
        // An empty stack treats any object as the top; otherwise names are compared, so two
        // objects with the same name both match.
        if (mTopOfStack < 0)
            return true;
        if (gameObject.name == mStack[mTopOfStack].name)
            return true;
        return false;
    }
    public bool IsActive
    {
        get { return mIsUIActive; }
    }
}
