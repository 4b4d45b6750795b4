using System;
using System.Xml;

public class ItemStat
{
	public const int kMaxUpgradeCount = 5;
		
	private ItemData		mItemData;
	private string			mId;
	
	// How much Labour the player needs before he can research the item (and get the unlock chance)
	private int 			mTargetLabour;
	
	#region REMOTE_DISTRIBUTION
	// If the system runs behind 
	private int				mUnlockedLabour;
	private int				mVisibleLabour;
	#endregion
	
	private	ItemStatUpgrade[]	mUpgrades;
	
	//Values < 0 means there is no sale
	private int				mSalesSoftCurrency = 0;
	private int 			mSalesHardCurrency = 0;
	
	public ItemStat()
	{
		mUpgrades = new ItemStatUpgrade[kMaxUpgradeCount];		
	}
	
	public bool Parse(XmlNode node)
	{
		mId = HdXmlUtils.GetString(node, "id", null);
		mId	= mId.ToLower();
		
		mTargetLabour = Math.Max(HdXmlUtils.GetInt(node, "target_labour", 1),1);
		
		mUnlockedLabour = Math.Max(mTargetLabour - Main.Instance.Settings.GetInt("ItemsUnlockedAheadOfTargetLabour").Value, 1);
		mVisibleLabour = Math.Max(mTargetLabour - Main.Instance.Settings.GetInt("ItemsVisibleAheadOfTargetLabour").Value, 1);

		int softCurrency =  HdXmlUtils.GetInt(node,"soft_currency_sale_price",0);
		int hardCurrency =  HdXmlUtils.GetInt(node,"hard_currency_sale_price",0);
		mSalesSoftCurrency = softCurrency;
		mSalesHardCurrency = hardCurrency;
		
		XmlNode upgradesNode = node["upgrades"];
		int index = 0;
		for(XmlNode upgradeNode = upgradesNode.FirstChild; upgradeNode != null; upgradeNode = upgradeNode.NextSibling)
		{
			ItemStatUpgrade upgrade = new ItemStatUpgrade();
			if( upgrade.Parse(upgradeNode) == false )
			{
				return false;
			}
			mUpgrades[index++] = upgrade;
		}
		
		// Hack to mark items that do not unlock by drop rate
		if( mUpgrades.Length > 0 )
		{
			bool hasUpgradeCost = 
				(mUpgrades[0].Cost.SoftCurrency > 0) &&
					(!(mUpgrades[0].Cost.HardCurrency > 0));
			
			if( hasUpgradeCost )
			{
				mUnlockedLabour = mTargetLabour;
			}
		}
		
		return true;
	}
	
	// Returns the stat for a specific upgrade level.  Level is zero based with zero being the base stat
	public ItemStatUpgrade GetUpgrade(int level)
	{
		return mUpgrades[level];
	}
	
	public void SetData(ItemData itemData)
	{
		mItemData = itemData;
	}
	
	public float GetUpgradeStat(int upgradeLevel, ItemStatUpgrade.eStat stat)
	{
		ItemStatUpgrade upgrade = mUpgrades[upgradeLevel];
		float statValue = upgrade.GetStat(stat);
		return statValue;
	}
	
	public float GetUpgradeMaxStat(ItemStatUpgrade.eStat stat)
	{
		ItemStatUpgrade upgrade = mUpgrades[kMaxUpgradeCount - 1];
		float statValue = upgrade.GetStat(stat);
		return statValue;
	}
	
	public Cost GetCost(int upgradeLevel)
	{
		ItemStatUpgrade upgrade = mUpgrades[upgradeLevel];
		return upgrade.Cost;
	}
	
	#region SHOP_MODEL_REFACTORY
	public bool IsSaleAvailable()
	{			
		if( mSalesHardCurrency > 0 || mSalesSoftCurrency > 0 )
		{
			return true;
		}
		
		return false;
	}
	#endregion
	
	//Returs the discount in integer percentage
	public int GetPercentageOfDiscount()
	{
		float discount = 0.0f;
		
		if( mSalesHardCurrency > 0 || mSalesSoftCurrency > 0 )
		{
			Cost itemCost = mUpgrades[0].Cost;
			
			if( mSalesSoftCurrency > 0 && itemCost.SoftCurrency > 0 )
			{
				discount = (float)(itemCost.SoftCurrency - mSalesSoftCurrency)/(float)itemCost.SoftCurrency;
				discount *= 100.0f;
			}
			
			if( mSalesHardCurrency > 0 && itemCost.HardCurrency > 0 )
			{
				discount = (float)(itemCost.HardCurrency - mSalesHardCurrency)/(float)itemCost.HardCurrency;
				discount *= 100.0f;
			}			
		}
		
		return (int)discount;
	}
	
	#region PROPERTIES
	public string Id
	{
		get
		{
			return mId;
		}
	}
	
	public int TargetLabour
	{
		get
		{
			return mTargetLabour;
		}
	}
	
	public int UnlockedFromLabour
	{
		get
		{
			return mUnlockedLabour;
		}
	}
	
	public int VisibleFromLabour
	{
		get
		{
			return mVisibleLabour;
		}
	}
	
	public ItemData Data
	{
		get
		{
			return mItemData;
		}
	}
	
	public int SalesSoftCurrency 
	{
		get 
		{
			return mSalesSoftCurrency;
		}
	}
	
	public int SalesHardCurrency
	{
	 	get 
		{
			return mSalesHardCurrency;
		}
	}
	#endregion
}

// Handles the stats for one upgrade level for an item.
public class ItemStatUpgrade
{
	// N.b. The order of the element must match the order they appear in the XML, and in the HUD
	// When counting the stats in the upgrade/item screen
	public enum eStat
	{
		SoftCurrency,
		HardCurrency,
		Health,
		Stamina,
		Accuracy,
		Attack,
		Mitigation,
		MaxCount,
	};

	private static readonly string[] msXmlKeys = new string[] 
	{
		"soft_currency",
		"hard_currency",
		"health",
		"stamina",
		"accuracy",
		"attack",
		"mitigation"
	};
	
	private float[]	mStats;
	private Cost	mCost;
	
	public ItemStatUpgrade()
	{
		mStats = new float[(int)eStat.MaxCount];
		mCost = new Cost();
	}
	
	public bool Parse(XmlNode node)
	{
		for( int i = 0; i < (int) eStat.MaxCount; ++i )			
		{
			string statName = msXmlKeys[i];
			
			float value = HdXmlUtils.GetFloat(node, statName, 0.0f);
			mStats[i] = value;
		}
		
		mCost.SoftCurrency = (int)GetStat(eStat.SoftCurrency);
		mCost.HardCurrency = (int)GetStat(eStat.HardCurrency);
		return true;
	}
	
	public float GetStat(eStat stat)
	{
		return mStats[(int)stat];
	}
	
	#region properties
	public Cost Cost
	{
		get
		{
			return mCost;
		}
	}
	#endregion
}
