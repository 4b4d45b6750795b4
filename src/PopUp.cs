/*
 * Fills a popup's title, data text and button captions, and routes all of its buttons to one
 * delegate. Start and SetButtonTitle both rename each button's GameObject to its caption, so the
 * name stays equal to the label text.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopUp : MonoBehaviour {

	public UILabel	mTitle;
	public UILabel	mUserData;
	public List<UIButton> mAllButtons = new List<UIButton>();
	
	// Use this for initialization
	void Start () {
	
		for (int sIndex = 0; sIndex < mAllButtons.Count; sIndex++)
		{
			UILabel uiLabel = mAllButtons[sIndex].gameObject.GetComponentInChildren<UILabel>();
			if (uiLabel != null)
			{
				mAllButtons[sIndex].name = uiLabel.text;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void SetUserData(string data)
	{
		mUserData.text = data;
	}
	
	public void SetTitle(string title)
	{
		mTitle.text = title;
	}

	public void SetButtonTitle(int index,string title)
	{
		// An index at or past the end of the list is ignored. The name is set even when the button
		// has no child label.
		if (index < mAllButtons.Count)
		{
			UILabel uiLabel = mAllButtons[index].gameObject.GetComponentInChildren<UILabel>();
			if (uiLabel != null)
			{
				uiLabel.text = title;
			}
			mAllButtons[index].name = title;
		}

	}
 
	public void SetButtonDelegate(UIButton.OnButtonPressed buttonDelegate)
	{
		for (int sIndex = 0; sIndex < mAllButtons.Count; sIndex++)
		{
			mAllButtons[sIndex].SetDelegate(buttonDelegate,string.Empty);
		}
	}
}
