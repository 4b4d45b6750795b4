/// <summary>
/// Pairs an item definition with an upgrade level and a stack amount, and reads per-level stats and
/// costs through the definition's ItemStat. Stat lookups return 0 when the definition or its
/// ItemStat is missing. Otherwise the level indexes a five-slot upgrade array, so it must be 0 to
/// 4.
/// </summary>
public class InventoryItem
{
	private ItemData	mItemData;
	private int			mUpgradeLevel;
	private int			mAmount;
	
	/// <summary>
	/// mAmount is left at 0 here, while the other constructor defaults it to 1.
	/// </summary>
	public InventoryItem()
	{
		mItemData = null;
		mUpgradeLevel = 0;
	}
	
	public InventoryItem(ItemData itemData, int upgradeLevel, int amount = 1)
	{
		mItemData = itemData;
		mUpgradeLevel = upgradeLevel;
		mAmount = amount;
	}
	
	public InventoryItem(InventoryItem other)
	{
		// A null source yields an empty item with no data, level 0 and amount 0.
		if( other == null )
		{
			return;
		}
		
		mItemData = other.mItemData;
		mUpgradeLevel = other.mUpgradeLevel;
		mAmount = other.mAmount;
	}
	
	public void SetData(ItemData itemData)
	{
		mItemData = itemData;
	}
	
	public void SetUpgrade(int level)
	{
		mUpgradeLevel = level;
	}
	
	public void SetAmount(int amount)
	{
		mAmount = amount;
	}
	
	public float GetStat(ItemStatUpgrade.eStat stat)
	{
		if( mItemData == null )
		{
			return 0.0f;
		}
		
		ItemStat itemStat = mItemData.Stat;
		if( itemStat == null )
		{
			return 0.0f;
		}
		
		return itemStat.GetUpgradeStat(mUpgradeLevel, stat);
	}
	
	public float GetMaxStat(ItemStatUpgrade.eStat stat)
	{
		if( mItemData == null )
		{
			return 0.0f;
		}
		
		ItemStat itemStat = mItemData.Stat;
		if( itemStat == null )
		{
			return 0.0f;
		}
		
		return itemStat.GetUpgradeMaxStat(stat);
	}
	
	public bool IsUpgradable()
	{
		// True only for levels below 5: level 4 gives true, level 5 gives false.
		return mUpgradeLevel < ItemStat.kMaxUpgradeCount;
	}
	
	#region PROPERTIES
	public string Id
	{
		get
		{
			if( mItemData == null )
			{
				return null;
			}
			return mItemData.Id;
		}
	}
	
	public ItemData Data
	{
		get
		{
			return mItemData;
		}
	}
	
	public int UpgradeLevel
	{
		get
		{
			return mUpgradeLevel;
		}
	}
	
	public int Amount
	{
		get
		{
			return mAmount;
		}
	}
	
	public float Health
	{
		get
		{
			return GetStat(ItemStatUpgrade.eStat.Health);
		}
	}
	
	public float Stamina
	{
		get
		{
			return GetStat(ItemStatUpgrade.eStat.Stamina);
		}
	}
	
	public float Accuracy
	{
		get
		{
			return GetStat(ItemStatUpgrade.eStat.Accuracy);
		}
	}
	
	public float Attack
	{
		get
		{
			return GetStat(ItemStatUpgrade.eStat.Attack);
		}
	}
	
	public Cost Cost
	{
		get
		{
			// Unlike GetStat, this needs both the data and its ItemStat to be set.
			return mItemData.Stat.GetCost(mUpgradeLevel);
		}
	}
	#endregion
}
