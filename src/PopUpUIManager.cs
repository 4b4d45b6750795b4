/*
 * Creates modal popups from prefabs and tracks them on the manager's stack. Each Initialize method
 * follows the same order. It calls SetVisibilityOfTOS(false), instantiates a prefab, parents it
 * under the center UIAnchor, resets scale to 1 and sets a local position. It then appends it to
 * mStack, increments mTopOfStack, sets mIsUIActive and returns the controller component found in
 * the new hierarchy. Callers configure the returned controller and close the popup through
 * DestroyTOS. The methods differ only in prefab, returned controller type, y offset, and, in two
 * of them, label alignment.
 */
using UnityEngine;

public class PopUpUIManager : BasicUIManager
{
public PopUpUIManager()
{
}


/// <summary>
/// The returned controller is filled by its CreatePanel, which adds hero rows and overrides the y
/// position set here when one to three heroes fail.
/// </summary>
public RequirementPopUp InitializeRequirementPopUp()
{
	// Called before the new popup is pushed, so it acts on whatever was top of stack until now;
	// after the push it would act on the new popup.
	SetVisibilityOfTOS(false);

	// The prefab is loaded by resource path on every call; nothing is cached here.
	GameObject pop_up = GameObject.Instantiate( Resources.Load("Core/Prefabs/Popups/PopUpRequirementFailed") ) as GameObject;
	UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
	Utils.SetParent( pop_up.transform, uiAnchor.transform );

	// Scale and position are set after parenting, so they are fixed relative to the anchor
	// whatever SetParent did to the transform.
	pop_up.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	pop_up.transform.localPosition = new Vector3(0.0f, 0.0f, -20.0f);

	// Each Initialize method pairs this Add with the increment of mTopOfStack.
	mStack.Add(pop_up);
	mTopOfStack++;

	mIsUIActive = true;

	// GetComponentInChildren also checks the root object itself and returns null if no active
	// RequirementPopUp is found.
	RequirementPopUp popUpController = pop_up.GetComponentInChildren<RequirementPopUp>() as RequirementPopUp;
	return popUpController;
}


/// <summary>
/// A generic two-button dialog placed 50 units above center, as in the buy-energy, revive and
/// fighting-pit variants.
/// </summary>
public PopUpTwoButton InitializePopUpTwoButton()
{
	SetVisibilityOfTOS(false);

	GameObject pop_up = GameObject.Instantiate( Resources.Load("Core/Prefabs/Popups/PopUpTwoButton") ) as GameObject;
	UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
	Utils.SetParent( pop_up.transform, uiAnchor.transform );

	pop_up.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	pop_up.transform.localPosition = new Vector3(0.0f, 50.0f, -20.0f);

	mStack.Add(pop_up);
	mTopOfStack++;

	mIsUIActive = true;

	PopUpTwoButton popUpController = pop_up.GetComponentInChildren<PopUpTwoButton>() as PopUpTwoButton;
	return popUpController;
}

public PopUpTwoButton InitializePopUpBuyEnergy()
{
	SetVisibilityOfTOS(false);

    // Uses HdResources.Instantiate instead of Resources.Load plus GameObject.Instantiate.
    GameObject pop_up = HdResources.Instantiate<GameObject>("Core/Prefabs/Popups/BuyEnergyPopUp");
    UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
	Utils.SetParent( pop_up.transform, uiAnchor.transform );

	pop_up.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	pop_up.transform.localPosition = new Vector3(0.0f, 50.0f, -20.0f);

	mStack.Add(pop_up);
	mTopOfStack++;

	mIsUIActive = true;

	PopUpTwoButton popUpController = pop_up.GetComponentInChildren<PopUpTwoButton>() as PopUpTwoButton;

    // Labels are matched by their current text, so only a label whose text contains the literal,
    // case-sensitive "Will refill" is centered. Other labels keep the prefab alignment.
    UISysFontLabel[] labels = pop_up.GetComponentsInChildren<UISysFontLabel>();
    foreach( UISysFontLabel label in labels )
    {
        string text = label.Text;

        if( text.Contains("Will refill") )
        {
            label.Alignment = SysFont.Alignment.Center;
        }
    }

    return popUpController;
}

public PopUpTwoButton InitializePopUpRevive()
{
	SetVisibilityOfTOS(false);

    GameObject pop_up = HdResources.Instantiate<GameObject>("Core/Prefabs/Popups/RevivePopUp");
    UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
    Utils.SetParent(pop_up.transform, uiAnchor.transform);

    pop_up.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    pop_up.transform.localPosition = new Vector3(0.0f, 50.0f, -20.0f);

    mStack.Add(pop_up);
    mTopOfStack++;

    mIsUIActive = true;

    PopUpTwoButton popUpController = pop_up.GetComponentInChildren<PopUpTwoButton>() as PopUpTwoButton;
    return popUpController;
}


public PopUpTwoButton InitializeChronosPopup()
{
	SetVisibilityOfTOS(false);

	GameObject pop_up = GameObject.Instantiate( Resources.Load("Core/Prefabs/Popups/ChronosPopup") ) as GameObject;
	UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
	Utils.SetParent( pop_up.transform, uiAnchor.transform );

	pop_up.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	pop_up.transform.localPosition = new Vector3(0.0f, 0.0f, -20.0f);

	mStack.Add(pop_up);
	mTopOfStack++;

	mIsUIActive = true;

	PopUpTwoButton popUpController = pop_up.GetComponentInChildren<PopUpTwoButton>() as PopUpTwoButton;
	return popUpController;
}

/// <summary>
/// Loads the single-button prefab but looks up a PopUpTwoButton controller in it.
/// </summary>
public PopUpTwoButton InitializePopUpOkButton()
{
	SetVisibilityOfTOS(false);

	GameObject pop_up = GameObject.Instantiate( Resources.Load("Core/Prefabs/Popups/PopUpSingleButton") ) as GameObject;
	UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
	Utils.SetParent( pop_up.transform, uiAnchor.transform );

	pop_up.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	pop_up.transform.localPosition = new Vector3(0.0f, 0.0f, -20.0f);

	mStack.Add(pop_up);
	mTopOfStack++;

	mIsUIActive = true;

	PopUpTwoButton popUpController = pop_up.GetComponentInChildren<PopUpTwoButton>() as PopUpTwoButton;
	return popUpController;
}


public PopUpTwoButton InitializePopUpUnlockHero()
{
	SetVisibilityOfTOS(false);

	GameObject pop_up = GameObject.Instantiate( Resources.Load("Core/Prefabs/Popups/PopUpUnlockHero") ) as GameObject;
	UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
	Utils.SetParent( pop_up.transform, uiAnchor.transform );

	pop_up.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	pop_up.transform.localPosition = new Vector3(0.0f, 0.0f, -20.0f);

	mStack.Add(pop_up);
	mTopOfStack++;

	mIsUIActive = true;

	PopUpTwoButton popUpController = pop_up.GetComponentInChildren<PopUpTwoButton>() as PopUpTwoButton;

    // Centers every label whose current text contains "UserData". All other labels keep the prefab
    // alignment.
    UISysFontLabel[] labels = pop_up.GetComponentsInChildren<UISysFontLabel>();
    foreach (UISysFontLabel label in labels)
    {
        string text = label.Text;

        if (text.Contains("UserData"))
        {
            label.Alignment = SysFont.Alignment.Center;
        }
    }

	return popUpController;
}

public PopUpTwoButton InitializePopUpCancelButton()
{
	SetVisibilityOfTOS(false);

	GameObject pop_up = GameObject.Instantiate( Resources.Load("Core/Prefabs/Popups/PopUpCancelButton") ) as GameObject;
	UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
	Utils.SetParent( pop_up.transform, uiAnchor.transform );

	pop_up.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	pop_up.transform.localPosition = new Vector3(0.0f, 0.0f, -20.0f);

	mStack.Add(pop_up);
	mTopOfStack++;

	mIsUIActive = true;

	PopUpTwoButton popUpController = pop_up.GetComponentInChildren<PopUpTwoButton>() as PopUpTwoButton;
	return popUpController;
}

public PopUpBase InitializePopUpZeroButton()
{
	SetVisibilityOfTOS(false);

	GameObject pop_up = GameObject.Instantiate( Resources.Load("Core/Prefabs/Popups/PopUpZeroButton") ) as GameObject;
	UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
	Utils.SetParent( pop_up.transform, uiAnchor.transform );

	pop_up.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	pop_up.transform.localPosition = new Vector3(0.0f, 0.0f, -20.0f);

	mStack.Add(pop_up);
	mTopOfStack++;

	mIsUIActive = true;

	PopUpBase popUpController = pop_up.GetComponentInChildren<PopUpTwoButton>() as PopUpTwoButton;
	return popUpController;
}

/// <summary>
/// Loads the single-button image prefab but returns a PopUpTwoButtonWithImage controller.
/// </summary>
public PopUpTwoButtonWithImage InitializePopUpSingleButtonWithImage()
{
	SetVisibilityOfTOS(false);

	GameObject pop_up = GameObject.Instantiate( Resources.Load("Core/Prefabs/Popups/PopUpSingleButtonImage") ) as GameObject;
	UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
	Utils.SetParent( pop_up.transform, uiAnchor.transform );

	pop_up.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	pop_up.transform.localPosition = new Vector3(0.0f, 0.0f, -20.0f);

	mStack.Add(pop_up);
	mTopOfStack++;

	mIsUIActive = true;

	PopUpTwoButtonWithImage popUpController = pop_up.GetComponentInChildren<PopUpTwoButtonWithImage>() as PopUpTwoButtonWithImage;
	return popUpController;
}

public PopUpTwoButtonWithImage InitializePopUpTwoButtonWithImage()
{
	SetVisibilityOfTOS(false);

	GameObject pop_up = GameObject.Instantiate( Resources.Load("Core/Prefabs/Popups/PopUpTwoButtonImage") ) as GameObject;
	UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
	Utils.SetParent( pop_up.transform, uiAnchor.transform );

	pop_up.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	pop_up.transform.localPosition = new Vector3(0.0f, 0.0f, -20.0f);

	mStack.Add(pop_up);
	mTopOfStack++;

	mIsUIActive = true;

	PopUpTwoButtonWithImage popUpController = pop_up.GetComponentInChildren<PopUpTwoButtonWithImage>() as PopUpTwoButtonWithImage;
	return popUpController;
}

/// <summary>
/// Placed 50 units above center like the other two-button variants.
/// </summary>
public PopUpTwoButton InitializeFightingPitPopUpCostConfirmation()
{
	SetVisibilityOfTOS(false);

	GameObject pop_up = GameObject.Instantiate( Resources.Load("Core/Prefabs/Popups/FightingPitPopUpCostConfirm") ) as GameObject;
	UIAnchor uiAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
	Utils.SetParent( pop_up.transform, uiAnchor.transform );

	pop_up.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	pop_up.transform.localPosition = new Vector3(0.0f, 50.0f, -20.0f);

	mStack.Add(pop_up);
	mTopOfStack++;

	mIsUIActive = true;

	PopUpTwoButton popUpController = pop_up.GetComponentInChildren<PopUpTwoButton>() as PopUpTwoButton;
	return popUpController;
}

} // end PopUpUIManager
