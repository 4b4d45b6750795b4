/*
 * A Yes/No popup. SetDelegates stores callbacks and data for the buttons named Yes and No, and
 * ProcessButtons plays a click when the sounds exist and invokes the matching callback with its
 * data.
 */
using UnityEngine;

public class PopUpTwoButton : PopUpBase
{
    [SerializeField]
    private UISysFontLabel mYesText;

    [SerializeField]
    private UISysFontLabel mNoText;

	protected OnButtonPressed onYesButtonPressed = null;
    protected OnButtonPressed onNoButtonPressed = null;

    protected object mYesUserData = null;
    protected object mNoUserData = null;
	
    /// <summary>
    /// Only the Yes callback is required; the others default to null, so an unset No button just
    /// plays the click.
    /// </summary>
    public void SetDelegates(OnButtonPressed yesButton, OnButtonPressed noButton = null, object userDataForYes = null, object userDataForNo = null)
    {
        onYesButtonPressed = yesButton;
        onNoButtonPressed = noButton;
        mYesUserData = userDataForYes;
        mNoUserData = userDataForNo;
    }

    public void SetYesText(string yesText)
    {
        mYesText.Text = yesText;
    }

    public void SetNoText(string noText)
    {
        mNoText.Text = noText;
    }

    public override void ProcessButtons(UIImageButton button, string userData)
    {
        if ( Main.Instance.PreLoadedSounds != null && Main.Instance.PreLoadedSounds.GameplaySounds != null )
        {
            Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
        }
        // Names other than Yes and No are ignored after the click sound.
        switch(userData)
        {
            case "Yes":
                if (onYesButtonPressed != null)
                {
                    onYesButtonPressed(mYesUserData);
                }
                break;
            case "No":
                if (onNoButtonPressed != null)
                {
                    onNoButtonPressed(mNoUserData);
                }
                break;
        }
    }
}
