/*
 * A popup with three buttons. SetDelegates stores one callback and one user-data object per
 * button. ProcessButtons, bound by PopUpBase.Start to each button's GameObject name, plays a click
 * and invokes the callback for Button1, Button2 or Button3 with that button's data. Any other name
 * goes to ProcessDefaultData for subclasses.
 */
using UnityEngine;

/// <summary>
/// Pop up with three text buttons.
/// </summary>
public class PopUpThreeButton : PopUpBase
{
    [SerializeField]
    private UISysFontLabel mText1;

    [SerializeField]
    private UISysFontLabel mText2;

    [SerializeField]
    private UISysFontLabel mText3;

	protected OnButtonPressed onFirstButtonPressed = null;
    protected OnButtonPressed onSecondButtonPressed = null;
    protected OnButtonPressed onThirdButtonPressed = null;

    protected object mUserData1 = null;
    protected object mUserData2 = null;
    protected object mUserData3 = null;
	
    /// <summary>
    /// Replaces all six values at once; a null callback leaves that button doing nothing beyond the
    /// click sound.
    /// </summary>
    public void SetDelegates(OnButtonPressed firstButton, OnButtonPressed secondButton, OnButtonPressed thirdButton, object userDataForFirstButton, object userDataForSecondButton, object userDataForThirdButton)
    {
        onFirstButtonPressed = firstButton;
        onSecondButtonPressed = secondButton;
        onThirdButtonPressed = thirdButton;
        mUserData1 = userDataForFirstButton;
        mUserData2 = userDataForSecondButton;
        mUserData3 = userDataForThirdButton;
    }

    public void SetFirstButtonText(string text)
    {
        mText1.Text = text;
    }

    public void SetSecondButtonText(string text)
    {
        mText2.Text = text;
    }

    public void SetThirdButtonText(string text)
    {
        mText3.Text = text;
    }

    public override void ProcessButtons(UIImageButton button, string userData)
    {
        // Both sound objects are checked, so the click is skipped when sounds are not loaded.
        if ( Main.Instance.PreLoadedSounds != null && Main.Instance.PreLoadedSounds.GameplaySounds != null )
        {
            Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
        }
        switch(userData)
        {
            case "Button1":
                if (onFirstButtonPressed != null)
                {
                    onFirstButtonPressed(mUserData1);
                }
                break;
            case "Button2":
                if (onSecondButtonPressed != null)
                {
                    onSecondButtonPressed(mUserData2);
                }
                break;
            case "Button3":
                if (onThirdButtonPressed != null)
                {
                    onThirdButtonPressed(mUserData3);
                }
                break;
            default:
                ProcessDefaultData(userData);
                break;
        }
    }

    /// <summary>
    /// Hook for buttons not named Button1 to Button3; it does nothing unless overridden.
    /// </summary>
    public virtual void ProcessDefaultData(string userData)
    {
    }
}
