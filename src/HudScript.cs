/*
 * Attaches four HUD panels to the main UI anchor for the matching screen side, and destroys them
 * on teardown. Init and Destroy are the only entry points; both work on the four
 * inspector-assigned panel references.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class HudScript : MonoBehaviour
{
    
    public UIPanel mHudTopPanel;
    public UIPanel mHudBottomPanel;
    public UIPanel mHudLeftPanel;
    public UIPanel mHudRightPanel;
    
    public void Init()
    {
		UIAnchor anchor;

		//Anchor panels to appropiate UIAnchors
		anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top);
		// AddChild places each panel under its anchor, so the panel follows that side of the
		// screen.
		HdGameObjectUtils.AddChild(anchor.gameObject,mHudTopPanel.gameObject);
		
		anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom);
		HdGameObjectUtils.AddChild(anchor.gameObject,mHudBottomPanel.gameObject);
		
		anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Left);
		HdGameObjectUtils.AddChild(anchor.gameObject,mHudLeftPanel.gameObject);
		
		anchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Right);
		HdGameObjectUtils.AddChild(anchor.gameObject,mHudRightPanel.gameObject);
    }

    public void Destroy()
    {
        Destroy(mHudTopPanel.gameObject);
        Destroy(mHudBottomPanel.gameObject);
		Destroy(mHudLeftPanel.gameObject);
		Destroy(mHudRightPanel.gameObject);

        // After this the fields are null, so Init needs new panel references before it can run
        // again.
        mHudTopPanel = null;
        mHudBottomPanel = null;
		mHudLeftPanel = null;
		mHudRightPanel = null;
    }
	
}
