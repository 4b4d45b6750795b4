/*
 * Holds the buy-energy popup's cost, icon, overlay and purchase widgets. Each frame it calls the
 * delegate given to SetUpdateDelegate with its stored popup, and does nothing until one is set.
 */
using UnityEngine;
using System;

public class PopUpBuyEnergyComponents : MonoBehaviour
{
	public UISysFontLabel mCost;
	public UISprite mGoldIcon;
    public UISprite mOverlay;
    public UIImageButton mPurchaseEnabled;
    public UIImageButton mPurchaseDisabled;
	public UISysFontLabel mPurchaseDisabledText;

    private Action<PopUpTwoButton> mOnUpdate;
    private PopUpTwoButton mPopUp;

    public void SetUpdateDelegate( Action<PopUpTwoButton> OnUpdate, PopUpTwoButton popUp )
    {
        mOnUpdate = OnUpdate;
        mPopUp = popUp;
    }

    void Update ()
    {
        if ( mOnUpdate != null )
        {
            mOnUpdate(mPopUp);
        }
    }
}
