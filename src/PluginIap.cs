using System;
using System.Collections.Generic;
using System.Xml;

/*
 * The game's in-app purchase plugin: the items named in Plugins.xml, their store prices, and purchases
 * whose outcome is handed back as a Result with the product, transaction and receipt.
 */
public class PluginIap : PluginBase
{
	public enum Result
	{
		Success,
		Fail,
		Cancel
	}

	private Dictionary<string, IapItem> mItems = new Dictionary<string, IapItem>();

	public PluginIap()
		: base(DebugLog.Type.Network, "Iap")
	{
	}

	public IapItem GetItem(string iapId)
	{
		IapItem item;
		if (iapId == null || !mItems.TryGetValue(iapId, out item))
		{
			item = new IapItem();
			if (iapId != null)
			{
				mItems[iapId] = item;
			}
		}
		return item;
	}

	public override void Initialize()
	{
		if (!Enabled)
			return;

		Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.Init();
		AddMessage("Initialized.");
	}

	public void Purchase(string iapId, Action<Result, string, string, string> onDone)
	{
		if (!Enabled)
		{
			onDone(Result.Fail, iapId, null, null);
			return;
		}
		Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.Purchase(iapId, delegate(bool paid, string transactionId, string receipt)
		{
			AddMessage(string.Format("Purchase {0}: {1}", iapId, paid ? "paid" : "cancelled"));
			onDone(paid ? Result.Success : Result.Cancel, iapId, transactionId, receipt);
		});
	}

	// Items bought earlier and not consumed would be restored here; the store keeps none.
	public void QueryOwnedItems()
	{
		AddMessage("Query owned items: none.");
	}
}
