/*
 * Queues in-app purchase receipts and drives each one through server validation and then
 * consumption, keeping the queue in the player profile XML so a purchase survives a restart.
 * Validate appends an item and saves. Update acts only on the head of the list and only once the
 * server is logged in and plugins and item data are ready, sending a validate request from Idle
 * and a consume request from Validated. The HdServer callbacks find the item by transaction id and
 * either advance its state or hand it to RetryOrSkipItem. A consumed item is removed on the next
 * Update.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class IapValidator
{
	private class Item
	{
		/// <summary>
		/// Update sends a request only from Idle and Validated. Validating and Consuming mean a
		/// request is in flight, and Consumed items are removed by Update.
		/// </summary>
		public enum eState
		{
			Idle,
			Validating,
			Validated,
			Consuming,
			Consumed
		}

		public string mProductId;

		public string mTransactionId;

		public string mReceipt;

		public IapValidator.ValidatedDelegate mValidatedDelegate;

		public IapValidator.Item.eState mState;

		public float mStartTimer;

		/// <summary>
		/// Counted failures left. Starting from 5, the sixth counted failure takes it to -1, which
		/// is where RetryOrSkipItem gives up on the item or moves it to the back.
		/// </summary>
		public int mRetryCount;

		public Item()
		{
			this.mState = IapValidator.Item.eState.Idle;
			this.mStartTimer = 0f;
			this.mRetryCount = 5;
		}
	}

	public delegate void ValidatedDelegate(bool success, string productId, string transactionId, string receipt);

	private const float kRetryStartTimer = 10f;

	private PlayerClientProfile mPlayerProfile;

	private List<IapValidator.Item> mItems;

	public IapValidator(PlayerClientProfile playerProfile)
	{
		this.mPlayerProfile = playerProfile;
		this.mItems = new List<IapValidator.Item>();
	}

	/// <summary>
	/// Replaces the whole list with saved items. Only children named item are read, and one missing
	/// its product id, transaction id or receipt is logged and dropped. No save is made, because
	/// the data has just come from the profile.
	/// </summary>
	public void LoadFromXml(XmlNode rootNode)
	{
		this.mItems.Clear();
		XmlNode xmlNode = rootNode["iap_validator"];
		if (xmlNode == null)
		{
			this.AddMessage("Can't find root node so no data.");
			return;
		}
		XmlNode xmlNode2 = HdXmlUtils.GetChild(xmlNode, "items");
		for (XmlNode xmlNode3 = xmlNode2.FirstChild; xmlNode3 != null; xmlNode3 = xmlNode3.NextSibling)
		{
			if (xmlNode3.Name == "item")
			{
				IapValidator.Item item = new IapValidator.Item();
				item.mProductId = HdXmlUtils.GetString(xmlNode3, "productId", null);
				item.mTransactionId = HdXmlUtils.GetString(xmlNode3, "transactionId", null);
				item.mReceipt = HdXmlUtils.GetString(xmlNode3, "receipt", null);
				item.mState = HdUtils.stringToEnum<IapValidator.Item.eState>(HdXmlUtils.GetString(xmlNode3, "state", IapValidator.Item.eState.Idle.ToString()));
				if (string.IsNullOrEmpty(item.mProductId) || string.IsNullOrEmpty(item.mTransactionId) || string.IsNullOrEmpty(item.mReceipt))
				{
					this.AddMessage(string.Format("Error - Invalid item iap:'{0}' transaction:'{1}' receipt:'{2}'.", item.mProductId, item.mTransactionId, item.mReceipt));
				}
				else
				{
					// Rewinds in-flight states because Update has no case for Validating or
					// Consuming, so an item loaded in either state would never be sent again.
					if (item.mState == IapValidator.Item.eState.Validating)
					{
						item.mState = IapValidator.Item.eState.Idle;
					}
					else if (item.mState == IapValidator.Item.eState.Consuming)
					{
						item.mState = IapValidator.Item.eState.Validated;
					}
					// Loaded items have no delegate, so a later successful validation rewards the
					// product through the profile instead.
					this.AddItem(item, false);
				}
			}
		}
		this.AddMessage(string.Format("Loaded {0} items.", this.mItems.Count));
	}

	/// <summary>
	/// Returns null when nothing is queued. The delegate, timer and retry count are not written, so
	/// a reloaded item starts again with 5 retries and no delay.
	/// </summary>
	public XmlNode CreateXmlNode(XmlDocument xmlDoc)
	{
		if (this.mItems.Count == 0)
		{
			return null;
		}
		XmlNode xmlNode = xmlDoc.CreateElement("iap_validator");
		XmlNode xmlNode2 = xmlDoc.CreateElement("items");
		xmlNode.AppendChild(xmlNode2);
		foreach (IapValidator.Item current in this.mItems)
		{
			XmlNode xmlNode3 = xmlDoc.CreateElement("item");
			HdXmlUtils.AddItem(xmlNode3, xmlDoc, "productId", current.mProductId);
			HdXmlUtils.AddItem(xmlNode3, xmlDoc, "transactionId", current.mTransactionId);
			HdXmlUtils.AddItem(xmlNode3, xmlDoc, "receipt", current.mReceipt);
			HdXmlUtils.AddItem(xmlNode3, xmlDoc, "state", current.mState.ToString());
			xmlNode2.AppendChild(xmlNode3);
		}
		return xmlNode;
	}

	/// <summary>
	/// Saves right after queuing so the receipt is kept even if the app stops before the server
	/// answers. The delegate runs only on successful validation, and at most once.
	/// </summary>
	public void Validate(string productId, string transactionId, string receipt, IapValidator.ValidatedDelegate validatedDelegate)
	{
		IapValidator.Item item = new IapValidator.Item();
		item.mProductId = productId;
		item.mTransactionId = transactionId;
		item.mReceipt = receipt;
		item.mValidatedDelegate = validatedDelegate;
		this.AddItem(item, true);
	}

	public void DebugPrint()
	{
	}

	public void Update(float deltaTime)
	{
		if (this.mItems.Count == 0)
		{
			return;
		}
		HdServer instance = Singleton<HdServer>.Instance;
		if (!instance.IsLoggedIn())
		{
			return;
		}
		if (!Singleton<PluginManager>.Instance.IsInitialized)
		{
			return;
		}
		if (!Singleton<HdItemDataManager>.Exists || !Singleton<HdItemDataManager>.Instance.IsInitialised())
		{
			return;
		}
		// Only the head item is processed. Its timer is counted down by deltaTime, and nothing
		// happens until it reaches 0; for example, a 10 s retry delay at 60 frames per second
		// takes about 600 calls.
		IapValidator.Item item = this.mItems[0];
		item.mStartTimer -= deltaTime;
		if (item.mStartTimer > 0f)
		{
			return;
		}
		// Validating and Consuming have no case, so the item waits at the head until its server
		// callback moves it on.
		switch (item.mState)
		{
		case IapValidator.Item.eState.Idle:
			item.mState = IapValidator.Item.eState.Validating;
			Singleton<HdServer>.Instance.IapValidateReceipt(item.mTransactionId, item.mReceipt, new HdServer.OnIapValidateReceipt(this.OnIapValidateReceipt));
			break;
		case IapValidator.Item.eState.Validated:
			item.mState = IapValidator.Item.eState.Consuming;
			Singleton<HdServer>.Instance.IapConsumeTransaction(item.mTransactionId, new HdServer.OnIapConsumeTransaction(this.OnIapConsumeTransaction));
			break;
		case IapValidator.Item.eState.Consumed:
			this.RemoveItem(item, true);
			break;
		}
	}

	/// <summary>
	/// An empty id falls back to the head item, the only item Update sends requests for.
	/// </summary>
	private IapValidator.Item FindItemByTransactionId(string transactionId)
	{
		if (string.IsNullOrEmpty(transactionId))
		{
			IapValidator.Item firstItem = this.GetFirstItem();
			if (firstItem == null)
			{
				return null;
			}
			this.AddMessage(string.Format("No transaction ID specified so using first item with transaction ID:{0}.", firstItem.mTransactionId));
			return firstItem;
		}
		else
		{
			foreach (IapValidator.Item current in this.mItems)
			{
				if (current.mTransactionId == transactionId)
				{
					this.AddMessage(string.Format("Found iap:{0} transaction:{1} retry count:{2}.", current.mProductId, transactionId, current.mRetryCount));
					return current;
				}
			}
			this.AddMessage(string.Format("Failed to find item with transaction:{0}.", transactionId));
			return null;
		}
	}

	/// <summary>
	/// A transport failure or an unlisted non-zero status uses up a retry, while status 1111
	/// retries without using one. Statuses 1112 and 1113 fail the purchase with the iap_consumed or
	/// iap_invalid text and remove it. Status 0 runs the success callback, marks the item Validated
	/// for consumption and flags the player as monetised.
	/// </summary>
	private void OnIapValidateReceipt(bool success, int status, string transactionId, string receipt, string error)
	{
		IapValidator.Item item = this.FindItemByTransactionId(transactionId);
		if (item == null)
		{
			this.AddMessage("Error - Failed to find item so ignoring.");
			return;
		}
		if (!success)
		{
			this.RetryOrSkipItem(item, true);
			return;
		}
		if (status != 0)
		{
			this.AddMessage(string.Format("OnIapValidateReceipt Failed. Status:{0} Error:{1}", status, error));
			int num = status;
			if (num == 1111)
			{
				this.RetryOrSkipItem(item, false);
			}
			else if (num != 1112)
			{
				if (num != 1113)
				{
					this.RetryOrSkipItem(item, true);
				}
				else
				{
					this.RunValidatedCallback(false, item, LocaleManager.GetString("iap_invalid"));
					this.RemoveItem(item, true);
				}
			}
			else
			{
				this.RunValidatedCallback(false, item, LocaleManager.GetString("iap_consumed"));
				this.RemoveItem(item, true);
			}
			return;
		}
		this.RunValidatedCallback(true, item, string.Empty);
		item.mState = IapValidator.Item.eState.Validated;
		Main.Instance.playerProfile.SetUserMonetised(true);
	}

	/// <summary>
	/// Status 0 marks the item Consumed so that Update removes it, and 1114 removes it at once
	/// without any callback. Status 1111 retries without using up a retry, while other non-zero
	/// statuses and transport failures use one up.
	/// </summary>
	private void OnIapConsumeTransaction(bool success, int status, string transactionId, string error)
	{
		IapValidator.Item item = this.FindItemByTransactionId(transactionId);
		if (item == null)
		{
			this.AddMessage("Error - Failed to find item so ignoring.");
			return;
		}
		if (!success)
		{
			this.RetryOrSkipItem(item, true);
			return;
		}
		if (status != 0)
		{
			this.AddMessage(string.Format("OnIapConsumeTransaction Failed. Status:{0} Error:{1}", status, error));
			int num = status;
			if (num != 1111)
			{
				if (num != 1114)
				{
					this.RetryOrSkipItem(item, true);
				}
				else
				{
					this.RemoveItem(item, true);
				}
			}
			else
			{
				this.RetryOrSkipItem(item, false);
			}
			return;
		}
		item.mState = IapValidator.Item.eState.Consumed;
	}

	private IapValidator.Item GetFirstItem()
	{
		if (this.mItems.Count == 0)
		{
			return null;
		}
		return this.mItems[0];
	}

	/// <summary>
	/// On success the purchase is delivered once: either through the caller's delegate, which is
	/// then cleared, or, when there is no delegate, by rewarding the product in the profile and
	/// tracking it. On failure the delegate is not called. A Fail purchase is tracked only for
	/// items without a delegate, the top pop-up is destroyed, and an error pop-up shows
	/// errorMessage.
	/// </summary>
	private void RunValidatedCallback(bool success, IapValidator.Item item, string errorMessage = "")
	{
		if (item == null)
		{
			this.AddMessage(string.Format("Error - Item is null!. RunValidatedCallback success:{0} error:{1}.", success, errorMessage));
		}
		else if (success)
		{
			this.AddMessage(string.Format("RunValidatedCallback success:{0} iap:{1} transaction:{2} error:{3}.", new object[]
			{
				success,
				item.mProductId,
				item.mTransactionId,
				errorMessage
			}));
			if (item.mValidatedDelegate != null)
			{
				this.AddMessage(string.Format("RunValidatedCallback running delegate...", new object[0]));
				item.mValidatedDelegate(success, item.mProductId, item.mTransactionId, item.mReceipt);
				this.AddMessage(string.Format("RunValidatedCallback ran delegate.", new object[0]));
				item.mValidatedDelegate = null;
			}
			else
			{
				this.AddMessage(string.Format("RunValidatedCallback rewarding item...", new object[0]));
				Main.Instance.playerProfile.AddRewardItem(item.mProductId);
				this.AddMessage(string.Format("RunValidatedCallback rewarded item.", new object[0]));
				PluginUtils.TrackPurchase(item.mProductId, item.mTransactionId, item.mReceipt, PluginIap.Result.Success);
			}
		}
		if (!success)
		{
			if (item != null && item.mValidatedDelegate == null)
			{
				PluginUtils.TrackPurchase(item.mProductId, item.mTransactionId, item.mReceipt, PluginIap.Result.Fail);
			}
			Main.Instance.PopUpUIManager.DestroyTOS();
			this.ShowErrorPopUp(LocaleManager.GetString("iap_error"), errorMessage);
		}
	}

	/// <summary>
	/// Rewinds the in-flight state so Update resends the same request after 10 seconds. Once the
	/// count drops below 0, an item back in Idle has never validated, so it fails and is removed.
	/// An item in any other state goes to the back of the list, and because its count stays below 0
	/// it moves back again at every later failure.
	/// </summary>
	private void RetryOrSkipItem(IapValidator.Item item, bool decrementRetry)
	{
		if (item == null)
		{
			return;
		}
		this.AddMessage(string.Format("Retrying product:{0} Transaction:{1}.", item.mProductId, item.mTransactionId));
		switch (item.mState)
		{
		case IapValidator.Item.eState.Validating:
			item.mState = IapValidator.Item.eState.Idle;
			break;
		case IapValidator.Item.eState.Consuming:
			item.mState = IapValidator.Item.eState.Validated;
			break;
		}
		item.mStartTimer = 10f;
		if (decrementRetry)
		{
			item.mRetryCount--;
		}
		if (item.mRetryCount < 0)
		{
			switch (item.mState)
			{
			case IapValidator.Item.eState.Idle:
				this.RunValidatedCallback(false, item, string.Empty);
				this.RemoveItem(item, true);
				return;
			}
			this.mItems.Remove(item);
			this.mItems.Add(item);
		}
	}

	private void ShowErrorPopUp(string title, string data)
	{
		PopUpTwoButton popUpTwoButton = Main.Instance.PopUpUIManager.InitializePopUpOkButton();
		popUpTwoButton.SetTitle(title);
		popUpTwoButton.SetUserText(data);
		popUpTwoButton.SetDelegates(new PopUpBase.OnButtonPressed(this.OnOkButtonPressed), null, null, null);
	}

	/// <summary>
	/// Appends to the end of the queue, so a new purchase waits behind any items already there.
	/// </summary>
	private void AddItem(IapValidator.Item item, bool requireSave)
	{
		this.mItems.Add(item);
		if (requireSave)
		{
			this.mPlayerProfile.Save();
		}
		this.AddMessage(string.Format("Added item iap:{0} transaction:{1} state:{2} callback:{3}", new object[]
		{
			item.mProductId,
			item.mTransactionId,
			item.mState,
			item.mValidatedDelegate
		}));
	}

	private void RemoveItem(IapValidator.Item item, bool requireSave)
	{
		this.mItems.Remove(item);
		if (requireSave)
		{
			this.mPlayerProfile.Save();
		}
		this.AddMessage(string.Format("Removed item. iap:{0} transaction:{1} state:{2}", item.mProductId, item.mTransactionId, item.mState));
	}

	private void OnOkButtonPressed(object userData)
	{
		Main.Instance.PopUpUIManager.DestroyTOS();
	}

	private void AddMessage(string message)
	{
	}
}
