/*
 * Builds one shop entry for an item: on Start it clones template objects for the thumbnail, name,
 * reward amount and bonus text, and places each clone on a named pivot child of this object. Data,
 * RootItemData and IsBank have to be set before Start runs, because SetItemData reads them only
 * then. IsBank selects which of two buttons is shown: the store-price button or the hard-currency
 * button. Pressing either button opens a confirmation popup. Confirming a currency pack starts an
 * in-app purchase whose result arrives in OnIAPBought, while any other item is paid for at once
 * and added to the inventory.
 */
using UnityEngine;

public class ItemButtonUI : MonoBehaviour
{

	public GameObject mItemTexture;
	public GameObject mText;
	public GameObject mBonusText;
	public GameObject mHeaderText;
	public GameObject mPriceButton;
	public GameObject mHCButton;
	public GameObject mButtonPivotPoint;
	
	private ItemData mItemData;
	/// <summary>
	/// For currency packs, this item's IAP price and reward are the baseline for the percentage
	/// shown in the bonus label.
	/// </summary>
	private ItemData mRootItemData;						//Root Item of set which contributes to this item

	private UISysFontLabel mItemName;
	private UISysFontLabel mEquippedLabel;
	private UISysFontLabel mItemDataText;
	private UISysFontLabel mItemBonusText;

	/// <summary>
	/// True shows the store-price (IAP) button and hides the hard-currency button; false does the
	/// reverse.
	/// </summary>
	private bool mIsBank = false;
	
	/// <summary>
	/// Both button instances are created lazily by SetPriceStatus and SetSCHCStatus. SetItemData
	/// calls both before it reparents them, so both exist by then.
	/// </summary>
	private GameObject mPriceButtonInstance;
	private GameObject mHCButtonInstance;
	/// <summary>
	/// A private copy of the shared image material, so that setting its mainTexture leaves the
	/// asset untouched; OnDestroy destroys it.
	/// </summary>
	private Material mImageMaterial;
	
	void Start()
	{
		// With no Data assigned, SetItemData returns at once and nothing is built.
		SetItemData();
	}
	
	void Update ()
	{
	}
	
	void OnDestroy()
	{
		if(mImageMaterial != null)
		{
			Destroy(mImageMaterial);
			mImageMaterial = null;
		}
	}
	
	public void SetItemData()
	{
		if(mItemData == null)
		{
			return;
		}
		
		//Create Item Inage
		Texture2D itemTexture = Resources.Load(mItemData.ThumbImagePath, typeof(Texture2D)) as Texture2D;
		
		if(itemTexture != null )
		{
			GameObject imageInstance = Instantiate(mItemTexture) as GameObject;
			imageInstance.SetActive(true);
			
			UITexture uiTexture = imageInstance.GetComponent<UITexture>();
			
			if(uiTexture!=null)
			{
				// Instantiating the loaded material gives this entry its own copy, which OnDestroy
				// later frees.
				mImageMaterial = Instantiate(Resources.Load("Material/Image",typeof(Material))) as Material;
				uiTexture.material = mImageMaterial;
				uiTexture.material.mainTexture = itemTexture;
			}
			
			GameObject imageSlot = HdGameObjectUtils.FindChildRecursively(gameObject,"TexturePivot");
			imageInstance.transform.parent = gameObject.transform;
			imageInstance.transform.localScale = mItemTexture.transform.localScale;
			imageInstance.transform.position = imageSlot.transform.position;
			uiTexture.MakePixelPerfect();
		}
		
		//create Text UI
		if(mText != null)
		{
			GameObject textSlot = HdGameObjectUtils.FindChildRecursively(gameObject,"NamePivot");
			
			GameObject textUIInstance = Instantiate(mHeaderText) as GameObject;
			textUIInstance.SetActive(true);
			
			float baseFontSize = 24;
			UISysFontLabelLocalizationOptions UIFontSizeOptions = textUIInstance.GetComponent<UISysFontLabelLocalizationOptions>();
			HdLocalizationManager localizationManager = Main.Instance.LocalizationManager;
			string language = localizationManager.GetLanguage();
			float currentFontSize = UIFontSizeOptions.GetFontSize(language);
	
			mItemName = textUIInstance.GetComponent<UISysFontLabel>();
			mItemName.pivot = UIWidget.Pivot.Center;
			
			// Scales the base size by the localized size over the base, falling back to 24 when
			// the result is not positive. For example, a localized size of 30 gives 24*(30/24) =
			// 30.
			int fontSize = (int)(baseFontSize*(currentFontSize/baseFontSize)) > 0 ? (int)(baseFontSize*(currentFontSize/baseFontSize)) : 24;
			mItemName.FontSize = fontSize;
	
			mItemName.Text = LocaleManager.GetString(mItemData.Name);
			mItemName.ForceUpdate = false;
			
			// Packs that give soft currency get a white name.
			if(ItemData.GetItemType(mItemData) == ItemData.ItemType.Currency)
			{
				if(((ItemCurrency)mItemData).RewardDueToIAP.SoftCurrency > 0)
				{
					mItemName.color = Color.white;
				}
			}
			
			textUIInstance.transform.parent = gameObject.transform;
			textUIInstance.transform.position = textSlot.transform.position;
		}
		
		//create Item data ui
		if(mText != null)
		{
			GameObject itemDataPivotPoint = HdGameObjectUtils.FindChildRecursively(gameObject,"ItemDataPivotPoint");
			
			GameObject itemDataTextInstance = Instantiate(mText) as GameObject;
			itemDataTextInstance.SetActive(true);
			
			mItemDataText = itemDataTextInstance.GetComponent<UISysFontLabel>();
			mItemDataText.pivot = UIWidget.Pivot.Center;
			
			string itemData = string.Empty;
			
			// The amount label shows the hard-currency reward when it is above zero, otherwise the
			// soft-currency reward in white. For any other item type the label stays empty.
			if(ItemData.GetItemType(mItemData) == ItemData.ItemType.Currency)
			{
				if(((ItemCurrency)mItemData).RewardDueToIAP.HardCurrency > 0)
				{
					itemData = HdUtils.GetStringForCostAmount(((ItemCurrency)mItemData).RewardDueToIAP.HardCurrency);
				}
				else
				{
					itemData = HdUtils.GetStringForCostAmount(((ItemCurrency)mItemData).RewardDueToIAP.SoftCurrency);
					mItemDataText.color = Color.white;
				}
			}
			
			mItemDataText.FontSize = 28;
			mItemDataText.Text = itemData;
			mItemDataText.ForceUpdate = false;

			itemDataTextInstance.transform.parent = gameObject.transform;
			itemDataTextInstance.transform.position = itemDataPivotPoint.transform.position;
			
			itemDataPivotPoint = HdGameObjectUtils.FindChildRecursively(gameObject,"ItemBonusInfoPivotPoint");
			
			itemDataTextInstance = Instantiate(mBonusText) as GameObject;
			itemDataTextInstance.SetActive(true);
			
			mItemBonusText = itemDataTextInstance.GetComponent<UISysFontLabel>();
			mItemBonusText.pivot = UIWidget.Pivot.Center;
			
			itemData = string.Empty;
			
			float CurrentSCAmount;
            float NewSCAmount;
            float CurrentIAPPrice;
			float NewIAPPrice;
			
			// Both store entries are looked up by IAPID; their prices in cents set the ratio used
			// for the bonus.
			IapItem rootittem = Singleton<PluginManager>.Instance.Iap.GetItem(((ItemCurrency)mRootItemData).IAPID);
        	IapItem item = Singleton<PluginManager>.Instance.Iap.GetItem(((ItemCurrency)mItemData).IAPID);
			
			CurrentIAPPrice = rootittem.PriceInCents;
			NewIAPPrice = item.PriceInCents;
			
			if(ItemData.GetItemType(mItemData) == ItemData.ItemType.Currency)
			{
				if(((ItemCurrency)mItemData).RewardDueToIAP.HardCurrency > 0)
				{
					CurrentSCAmount = ((ItemCurrency)mRootItemData).RewardDueToIAP.HardCurrency;
					NewSCAmount = ((ItemCurrency)mItemData).RewardDueToIAP.HardCurrency;
				}
				else
				{
					CurrentSCAmount = ((ItemCurrency)mRootItemData).RewardDueToIAP.SoftCurrency;
					NewSCAmount = ((ItemCurrency)mItemData).RewardDueToIAP.SoftCurrency;
					mItemDataText.color = Color.white;
				}
				
				// A bonus is computed only when both the reward and the price differ from the root
				// pack's.
				if(NewSCAmount != CurrentSCAmount && CurrentIAPPrice != NewIAPPrice)
				{
					// The root reward is scaled by the price ratio, and the bonus is how far the
					// new reward exceeds that, rounded up. Example: root gives 100 for 99 cents
					// and this pack 550 for 499 cents. The ratio is about 5.04 and the scaled
					// reward about 504.04. The difference is 45.96, which is about 9.12%, shown as
					// "10% more_free".
					float DoublePriceIAP = NewIAPPrice/CurrentIAPPrice;
					float DoubleSCAmount = CurrentSCAmount * DoublePriceIAP;
					float DifferenceSC = NewSCAmount-DoubleSCAmount;
					
					// A reward at or below the scaled amount leaves the bonus label empty.
					if(DifferenceSC > 0.0f)
					{
						float DiffPercent = DifferenceSC/DoubleSCAmount;
						DiffPercent = DiffPercent * 100;
						DiffPercent = Mathf.CeilToInt(DiffPercent);

						itemData = string.Format("{0}% {1}",DiffPercent,LocaleManager.GetString("more_free"));
					}
				}
			}
			
			mItemBonusText.Text = itemData;
			mItemBonusText.ForceUpdate = false;
			
			itemDataTextInstance.transform.parent = gameObject.transform;
			itemDataTextInstance.transform.position = itemDataPivotPoint.transform.position;
		}
		
		// These calls also create the button instances that the block below reparents.
		if(mIsBank)
		{
			SetSCHCStatus(false);
			SetPriceStatus(true);
		}
		else
		{
			SetSCHCStatus(true);
			SetPriceStatus(false);
		}
		
		//create Button UI
		if(mButtonPivotPoint != null)
		{
			// Both buttons sit at the same pivot with z -1 and unit scale; only the one activated
			// above is visible.
			mHCButtonInstance.transform.parent = mButtonPivotPoint.transform;
			mHCButtonInstance.transform.localPosition = new Vector3(0,0,-1);
			mHCButtonInstance.transform.localScale = new Vector3(1,1,1);
			
			UIImageButton imgButton  = mHCButtonInstance.GetComponentInChildren<UIImageButton>();
			if(imgButton != null)
			{
				// The string passed here reaches BuyItem through ProcessButton and selects how the
				// click is logged.
				imgButton.SetOnReleased(ProcessButton , "HC");
			}
			UIPanel uiPanel = mHCButtonInstance.GetComponent<UIPanel>();
			if(uiPanel != null)
			{
				Destroy(uiPanel);
			}
			
			mPriceButtonInstance.transform.parent = mButtonPivotPoint.transform;
			mPriceButtonInstance.transform.localPosition = new Vector3(0,0,-1);
			mPriceButtonInstance.transform.localScale = new Vector3(1,1,1);

			// This search covers this entry's whole hierarchy and takes the first UIImageButton it
			// finds.
			imgButton = gameObject.GetComponentInChildren<UIImageButton>();
			if(imgButton != null)
			{
				imgButton.isDragable = true;
				imgButton.SetOnReleased(ProcessButton , "IAP");
			}	
			uiPanel = mPriceButtonInstance.GetComponent<UIPanel>();
			if(uiPanel != null)
			{
				Destroy(uiPanel);
			}	
		}	
	}
	
	/// <summary>
	/// Creates the hard-currency button on first use and shows or hides it. When shown, its label
	/// gets the hard-currency cost at index 0. If that cost is 0, the soft-currency cost is
	/// converted to hard currency and shown instead.
	/// </summary>
	public void SetSCHCStatus(bool status)
	{
		if(mHCButtonInstance == null)
		{
			mHCButtonInstance = Instantiate(mHCButton) as GameObject;
		}
		mHCButtonInstance.SetActive(status);
		
		if(status == true)
		{
			GameObject content = HdGameObjectUtils.FindChildRecursively(mHCButtonInstance ,"Label" );
			if(content != null)
			{
				UISysFontLabel contentText = content.GetComponent<UISysFontLabel>();
				if(contentText != null)
				{
					contentText.Text = mItemData.GetCost(0).HardCurrency.ToString();
					
					if(mItemData.GetCost(0).HardCurrency == 0)
					{
						int hardCurrencyAmount = HdUtils.ConvertSCToHC(mItemData.GetCost(0).SoftCurrency); 
						contentText.Text = hardCurrencyAmount.ToString();
					}	
				}	
			}	
		}	
	}
	
	/// <summary>
	/// Creates the price button on first use and shows or hides it. When shown, its label takes the
	/// store's price string for this item's IAPID, or "?" if the store has no such item.
	/// </summary>
	public void SetPriceStatus(bool state)
	{
		if(mPriceButtonInstance == null)
		{
			mPriceButtonInstance = Instantiate(mPriceButton) as GameObject;
		}
		mPriceButtonInstance.SetActive(state);
		
		if(state == true)
		{
			GameObject content = HdGameObjectUtils.FindChildRecursively(mPriceButtonInstance,"Lable");
			if(content != null)
			{
				UISysFontLabel contentText = content.GetComponent<UISysFontLabel>();
				if(contentText != null)
				{
					IapItem item = Singleton<PluginManager>.Instance.Iap.GetItem(((ItemCurrency)mItemData).IAPID);
       	 			if(item != null)
					{
						contentText.Text = item.Price;
					}
					else
					{
						contentText.Text = "?";
					}
				}	
			}	
		}	
	}
	
	public ItemData Data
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
	
	public ItemData RootItemData
	{
		get
		{
			return mRootItemData;
		}
		set
		{
			mRootItemData = value;
		}
	}
	
	public bool IsBank
	{
		get
		{
			return mIsBank;
		}
		set
		{
			mIsBank = value;
		}
	}
	
	/// <summary>
	/// Release callback for both buttons; userData is "HC" or "IAP".
	/// </summary>
	void ProcessButton(UIImageButton button, string userData)
	{
		BuyItem(userData);	
	}
	
	/// <summary>
	/// Opens a yes/no confirmation naming the localized item, with OnYesButtonPressed and
	/// OnNoButtonPressed as its handlers. "IAP" clicks are logged by IAPID, and only for currency
	/// items; any other click is logged by ObjectID.
	/// </summary>
	void BuyItem(string itemType)
	{
		PopUpTwoButton popUpTwoButton = Main.Instance.PopUpUIManager.InitializePopUpTwoButton();
		popUpTwoButton.SetTitle(LocaleManager.GetString("buy_confirmation"));
		string userTextstring = LocaleManager.GetString("buy_user_data");
		userTextstring = string.Format(userTextstring,LocaleManager.GetString(mItemData.Name));
		popUpTwoButton.SetUserText(userTextstring);
		popUpTwoButton.SetDelegates(
					OnYesButtonPressed,
					OnNoButtonPressed, 
					null, 
					null);
		
		if(itemType == "IAP")
		{
			ItemCurrency iapItem = mItemData as ItemCurrency;
			if(iapItem != null)
			{
				AnalyticsEvents.PurchaseClicked(iapItem.IAPID);
			}
		}
		else
		{
			AnalyticsEvents.PurchaseClicked(mItemData.ObjectID);
		}
	}
	
	/// <summary>
	/// Closes the confirmation first. A currency pack then shows a popup with no buttons while the
	/// purchase runs, and OnIAPBought closes it. Any other item pays its index-0 cost and gets one
	/// unit added to the inventory before the profile is saved.
	/// </summary>
	void OnYesButtonPressed( object userData )
	{
			Main.Instance.PopUpUIManager.DestroyTOS();
		
			if(ItemData.GetItemType(mItemData) == ItemData.ItemType.Currency)
			{
				PopUpBase popUpZeroBtn = Main.Instance.PopUpUIManager.InitializePopUpZeroButton();
				popUpZeroBtn.SetTitle(LocaleManager.GetString("buy_confirmation"));
				string userTextstring = LocaleManager.GetString("wait_for_iap");
				popUpZeroBtn.SetUserText(userTextstring);

				Main.Instance.playerProfile.BuyIAP(((ItemCurrency)mItemData).IAPID ,OnIAPBought);
			}
			else
			{
				switch(ItemData.GetItemType(mItemData))
				{
					case ItemData.ItemType.Equippable:
					{
						// Equippable items report their equip type as the cost's category string;
						// others report AnalyticsCategory.
						ItemEquippable.EquipType equipType = ItemData.GetEquipType(mItemData);         
						Main.Instance.playerProfile.ApplyCost(mItemData.GetCost(0) , mItemData.ObjectID, equipType.ToString(), false, true, false);
						break;
					}
				default:
					{
						Main.Instance.playerProfile.ApplyCost(mItemData.GetCost(0) , mItemData.ObjectID , mItemData.AnalyticsCategory,false, true, false);
						break;
					}
				}
				
				Main.Instance.playerProfile.PlayerInventory.AddItem(new InventoryItem(mItemData,0,1));
				
				Main.Instance.playerProfile.Save();
			}
		}	
		
		/// <summary>
		/// Closes the result popup that OnIAPBought opened.
		/// </summary>
		void OnIapPopupOk(object userData)
		{
			Main.Instance.PopUpUIManager.DestroyTOS();
		}
	
		/// <summary>
		/// Closes the waiting popup and opens an OK popup with the result. On success the item is
		/// granted as a reward and the profile saved before the text is chosen.
		/// </summary>
		void OnIAPBought( string iapID, PluginIap.Result result )
		{
			Main.Instance.PopUpUIManager.DestroyTOS();
			PopUpTwoButton popUpOkBtn = Main.Instance.PopUpUIManager.InitializePopUpOkButton();
			popUpOkBtn.SetDelegates(OnIapPopupOk,null,null,null);
			popUpOkBtn.SetTitle(LocaleManager.GetString("iap_result"));
			
			if(result == PluginIap.Result.Success)
            {
                Main.Instance.playerProfile.AddRewardItem(new InventoryItem(mItemData, 0, 1));
                Main.Instance.playerProfile.Save();
				string text = string.Empty;
				
				if(ItemData.GetItemType(mItemData) == ItemData.ItemType.Currency)
				{
					ItemCurrency NewItem = mItemData as ItemCurrency;
					
					// Gold text takes priority over coins. A currency item with neither reward
					// leaves the text empty.
					if(NewItem.RewardDueToIAP.HardCurrency > 0)
					{
						text = string.Format(LocaleManager.GetString("iap_success_gold"),NewItem.RewardDueToIAP.HardCurrency);
					}
					else if(NewItem.RewardDueToIAP.SoftCurrency > 0)
					{
						text = string.Format(LocaleManager.GetString("iap_success_coins"),NewItem.RewardDueToIAP.SoftCurrency);
					}
				}
				else
				{
					text = string.Format(LocaleManager.GetString("iap_success_item") , LocaleManager.GetString(mItemData.Name));
				}
				
                popUpOkBtn.SetUserText(text);
			}
            else 
			{
				// Any result other than Success or Cancel is reported as a failure.
				if(result == PluginIap.Result.Cancel)
				{
					popUpOkBtn.SetUserText(LocaleManager.GetString("iap_cancel"));
				}
				else
				{
					popUpOkBtn.SetUserText(LocaleManager.GetString("iap_failed"));
				}
			}
		}	

		/// <summary>
		/// Closes the confirmation and logs the cancel by ObjectID.
		/// </summary>
		void OnNoButtonPressed( object userData )
		{
			Main.Instance.PopUpUIManager.DestroyTOS();
			AnalyticsEvents.PurchaseCancelClicked(mItemData.ObjectID);
		}
}
