/*
 * Fills a store tile for one item: on Start it clones label templates into fixed pivot points,
 * then shows the lock, owned or equipped icons, the sale badge and the labour number. ItemData
 * must be assigned before Start, because the name label reads it without a null check. Lock state
 * depends on the profile's labour progress, ownership on the inventory, and equipped state on the
 * player selected in the menu.
 */
using UnityEngine;

public class PlayerStoreItemButtonUI : MonoBehaviour
{

	
	public GameObject mSaleBackground;
	public GameObject mLabourBackground;
	public GameObject mItemStatusBackground;
	public GameObject mName ;
	public GameObject mLaborText ;
	public GameObject mSaleText ;
	
	public GameObject mSaleData2PivotPoint ;
	public GameObject mSaleData1PivotPoint ;
	public GameObject mLabourNumberPivotPoint ;
	public GameObject mItemStatusTextPivotPoint ;
	
	public GameObject mLabourTitlePivot ;
	public GameObject mItemNamePivot ;
	
	public GameObject mLockIcon ;
	public GameObject mLockBg ;
	public GameObject mEquippedIcon ;
	public GameObject mOwnedicon ;
	
	private ItemData mItemData;
	private UISysFontLabel mSaleData2;
	private UISysFontLabel mSaleData1;
	private UISysFontLabel mLabourNumber;
	private UISysFontLabel mLabourTitle;
	private UISysFontLabel mItemName;
	
	void Start ()
	{
		InitializeTextElements();
		
		if(mItemData != null)
		{	
			SetItemStatus();
			SetSaleStatus();
			SetLabourData();
		}	
	}
	
	void Update ()
	{
	}
	
	public void InitializeTextElements()
	{
		mName .SetActive(true);
		// The template is switched on only while its localized font size is read, then switched
		// off again. The clones are activated separately.
		float baseFontSize = 16;
		UISysFontLabelLocalizationOptions UIFontSizeOptions = mName.GetComponent<UISysFontLabelLocalizationOptions>();
		HdLocalizationManager localizationManager = Main.Instance.LocalizationManager;
		string language = localizationManager.GetLanguage();
		float currentFontSize = UIFontSizeOptions.GetFontSize(language);
		mName .SetActive(false);
		
		GameObject nameTextInstance = Instantiate(mName) as GameObject ;
		nameTextInstance.SetActive(true);
	
		mItemName = nameTextInstance.GetComponentInChildren<UISysFontLabel>();
		// All sizes scale by the localized size over 16. For example, a localized 20 gives a name
		// size of 20, a labour number of 30, and a title of 22 (18 × 1.25 = 22.5, truncated).
		// Non-positive results fall back to 16, 24 and 16.
		int fontSize = (int)(16*(currentFontSize/baseFontSize)) > 0 ? (int)(16*(currentFontSize/baseFontSize)) : 16;
		mItemName.FontSize = fontSize;
		
		mItemName.Text = LocaleManager.GetString(mItemData.Name).ToUpper();
		mItemName.ForceUpdate = false;
		
		mItemName.transform.parent = mItemNamePivot.transform;
		mItemName.transform.localPosition = new Vector3(0,0,-1);
		
		GameObject saleData1TextInstance = Instantiate(mSaleText) as GameObject ;
		saleData1TextInstance.SetActive(true);
		
		mSaleData1 = saleData1TextInstance.GetComponent<UISysFontLabel>();
		
		saleData1TextInstance.transform.parent = mSaleData1PivotPoint.transform;
		saleData1TextInstance.transform.localPosition = new Vector3(0,0,-1);
		
		GameObject saleData2TextInstance = Instantiate(mSaleText) as GameObject ;
		saleData2TextInstance.SetActive(true);
	
		mSaleData2 = saleData2TextInstance.GetComponent<UISysFontLabel>();
		mSaleData2.Text = LocaleManager.GetString("optionsOff");
		mSaleData2.ForceUpdate = false;
		
		saleData2TextInstance.transform.parent = mSaleData2PivotPoint.transform;
		saleData2TextInstance.transform.localPosition = new Vector3(0,0,-1);
		
		// The labour number and title are also clones of the name template, given different sizes
		// and pivots.
		GameObject labourNumberTextInstance = Instantiate(mName) as GameObject ;
		labourNumberTextInstance.SetActive(true);
	
		mLabourNumber = labourNumberTextInstance.GetComponent<UISysFontLabel>();
		
		fontSize = (int)(24*(currentFontSize/baseFontSize)) > 0 ? (int)(24*(currentFontSize/baseFontSize)) : 24;
		mLabourNumber.FontSize = fontSize;
		mLabourNumber.pivot = UIWidget.Pivot.Center;
		
		labourNumberTextInstance.transform.parent = mLabourNumberPivotPoint.transform;
		labourNumberTextInstance.transform.localPosition = new Vector3(0,0,-1);
		
		GameObject labourTitleTextInstance = Instantiate(mName) as GameObject ;
		labourTitleTextInstance.SetActive(true);
	
		mLabourTitle = labourTitleTextInstance.GetComponent<UISysFontLabel>();
		
		fontSize = (int)(18*(currentFontSize/baseFontSize)) > 0 ? (int)(18*(currentFontSize/baseFontSize)) : 16;
		mLabourTitle.FontSize = fontSize;
		mLabourTitle.color = Color.white;
		mLabourTitle.pivot = UIWidget.Pivot.Right;
		
		labourTitleTextInstance.transform.parent = mLabourTitlePivot.transform;
		labourTitleTextInstance.transform.localPosition = new Vector3(0,0,-1);
	}
	
	public void SetItemStatus()
	{
		// Adding 1 turns the last unlocked index into the first locked level. With index 2 this
		// gives 3, so an item with UnlockedFromLabour 4 is locked and one with 3 is not.
		int lastUnlockedIndex = Main.Instance.playerProfile.LabourManager.LastUnlockedLabourIndex + 1;
		if(mItemData.UnlockedFromLabour > lastUnlockedIndex)
		{
			mItemStatusBackground.SetActive(false);
			mLockIcon.SetActive(true);
			mLockBg.SetActive(true);
			
			mEquippedIcon.SetActive(false);
			mOwnedicon.SetActive(false);
			mItemStatusBackground.SetActive(false);
		}
		else
		{
			mLockIcon.SetActive(false);
			mLockBg.SetActive(false);
			
			// An unlocked item shows the equipped icon if the menu player has it equipped, the
			// owned icon if it is only owned, and neither if the inventory count is below one.
			if(mItemData != null && Main.Instance.playerProfile.PlayerInventory.GetItemAmount(mItemData)>=1)
			{
				if(Main.Instance.playerProfile.PlayerManager.PlayerSelectedInMenu.IsEquipped(mItemData))
				{
					mEquippedIcon.SetActive(true);
					mOwnedicon.SetActive(false);
					
				}
				else
				{
					mEquippedIcon.SetActive(false);
					mOwnedicon.SetActive(true);
				}
				mItemStatusBackground.SetActive(true);
				
			}
			else
			{
				mItemStatusBackground.SetActive(false);
				
				mEquippedIcon.SetActive(false);
				mOwnedicon.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// The sale badge appears only when the item is on sale and the player owns none of it. Its
	/// first label shows the discount as a percentage.
	/// </summary>
	public void SetSaleStatus()
	{
		bool state = mItemData.IsSaleAvailable;
		state &= Main.Instance.playerProfile.PlayerInventory.GetItemAmount(mItemData) == 0? true:false;
		
		if(state)
		{
			SetSaleStatus(true);

			mSaleData1.Text = string.Format("{0}%" , mItemData.Stat.GetPercentageOfDiscount() );
			mSaleData1.ForceUpdate = false;
		}	
		else
		{
			SetSaleStatus(false);
		}	
	}
	
	/// <summary>
	/// Toggles the badge background and both sale labels together; the second label's text is set
	/// once during initialization.
	/// </summary>
	public void SetSaleStatus(bool status)
	{
		mSaleBackground.SetActive(status);
		mSaleData2.gameObject.SetActive(status);
		mSaleData1.gameObject.SetActive(status);
	}
	
	/// <summary>
	/// Always shows the labour background with the item's TargetLabour and the upper-cased
	/// localized "labor" title.
	/// </summary>
	public void SetLabourData()
	{
		mLabourBackground.SetActive(true);
		mLabourNumber.gameObject.SetActive(true);
		
		mLabourNumber.Text = mItemData.TargetLabour.ToString();
		mLabourNumber.ForceUpdate = false;
		
		string fullLabourText = LocaleManager.GetString("labor");
		
		mLabourTitle.Text = fullLabourText.ToUpper();
		mLabourTitle.ForceUpdate = false;
	}
	
	public ItemData ItemData
	{
		get
		{
			return mItemData;
		}
		set
		{
			mItemData = value;
		}
	}
}
