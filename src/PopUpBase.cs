/*
 * Base for popups. On Start, each listed button's release goes to ProcessButtons with the button's
 * GameObject name as its key, and ProcessButtons does nothing unless a subclass overrides it.
 * SetTitle, SetTitleColor and SetUserText write straight to the two assigned labels.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopUpBase : MonoBehaviour
{	
	public List<UIImageButton> mAllButtons;

	public UISysFontLabel mTitle;
	public UISysFontLabel mUserText;

	public delegate void OnButtonPressed(object userData);

	// Use this for initialization
	void Start ()
    {
        for(int i = 0; i < mAllButtons.Count; ++i)
        {
            mAllButtons[i].SetOnReleased(ProcessButtons, mAllButtons[i].gameObject.name);	
        }
	}

    public void SetTitle( string title )
    {
        mTitle.Text = title;
    }

    public void SetTitleColor( Color color )
    {
        mTitle.color = color;
    }
	
    public void SetUserText( string userData )
    {
        mUserText.Text = userData;
    }

	// Update is called once per frame
	void Update ()
    {
	
	}
		
	public virtual void ProcessButtons(UIImageButton button, string userData)
	{
	}
}
