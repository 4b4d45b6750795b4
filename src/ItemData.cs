/*
 * Holds one item's definition read from an XML node; its per-level stats are attached afterwards
 * through SetStat. Most stat, labour and sale accessors fall back to a neutral value (0, 1, false
 * or an empty Cost) while no ItemStat is attached. Static helpers classify an item by its runtime
 * subclass and pick the more important of two equippables by a priority table. Validate and
 * OnAllItemsParsed are virtual, so subclasses can add checks or links once every item is loaded.
 */
using UnityEngine;
using System;
using System.Xml;

public class ItemData
{
	public enum ItemType
	{
		Equippable,
		Potion,
		ConsumablePack,
		Currency,
		Set,
		NONE
	}
	
	protected string mObjectId;
	protected string mAnalyticsCategory;
	protected string mThumbImagePath;
	protected string mHero;
	protected Vector3 mUIScale;
	protected bool mIgnoreInStore;
	
	// helper member for sorting after loading
	protected int mCountInInventory;
	
	public ItemStat Stat
	{
		get
		{
			return mItemStat;
		}
	}
	
	public string ObjectID
	{
		get
		{
			return mObjectId;
		}
	}
	
	public string Name
	{
		get
		{
			// The object id doubles as the localization key, so the display name changes with the
			// language while the id stays fixed.
			return LocaleManager.GetString(mObjectId);
		}
	}
	
	public string AnalyticsCategory
	{
		get
		{
			return mAnalyticsCategory;
		}
	}

	public int TargetLabour
	{
		get
		{			
			if( mItemStat == null )
			{
				return 1;
			}
			
			return mItemStat.TargetLabour;
		}
	}
	
	#region REMOTE_DISTRIBUTION
	public int UnlockedFromLabour
	{
		get
		{
			if( mItemStat == null )
			{
				return 1;
			}
			// Comes from ItemStat.Parse as target labour minus the
			// ItemsUnlockedAheadOfTargetLabour setting, floored at 1; for example, target 10 and
			// setting 3 give 7. When the first upgrade costs soft currency but no hard currency,
			// it is set back to the target itself.
			return mItemStat.UnlockedFromLabour;					
		}
	}
	
	public int VisibileFromLabour
	{
		get
		{
			if( mItemStat == null )
			{
				return 1;
			}
			
			return mItemStat.VisibleFromLabour;
		}
	}
	
	public string ThumbImagePath
	{
		get
		{
			return mThumbImagePath;
		}
	}
	#endregion
	
	#region PROPERTIES_ADDED_ON_SHOP_MODEL_REFACTORY
	public string Id
	{
		get
		{
			return mObjectId;
		}
	}
	
	public Vector3 UIScale
	{
		get
		{
			return mUIScale;
		}
	}
	
	public string Hero
	{
		get
		{
			return mHero;
		}
	}
	
	public bool IgnoreInStore
	{
		get
		{
			return mIgnoreInStore;
		}
	}
	
	public bool IsSaleAvailable
	{
		get
		{
			if( mItemStat != null )
			{
				return mItemStat.IsSaleAvailable();
			}
			
			return false;
		}
	}
	#endregion
	
	public int CountInInventory
	{
		get
		{
			return mCountInInventory;
		}
		
		set
		{
			mCountInInventory = value;
		}
	}
	
	private ItemStat mItemStat;
	
	public ItemData(XmlNode node)
	{
		// Missing keys fall back to an empty id and analytics category, a null thumbnail and hero,
		// a unit UI scale and store visibility.
		mObjectId = HdXmlUtils.GetString(node, "id",  string.Empty);
		mAnalyticsCategory = HdXmlUtils.GetString(node, "analytics_category",  string.Empty);
		mThumbImagePath = HdXmlUtils.GetString(node, "thumb_image",  null);
		mUIScale = HdXmlUtils.GetVector3(node,"ui_scale",Vector3.one);
		mIgnoreInStore = HdXmlUtils.GetBool(node,"ignore_in_store",false);		
		mHero = HdXmlUtils.GetString(node,"hero",null);
	}
	
	public void SetStat(ItemStat stat)
	{
		mItemStat = stat;
	}
	
	
	public bool IsValidHero(string id)
	{		
		// Plain string equality, so an item with no hero matches only a null id.
		return (mHero == id);		
	}
	
	public virtual void OnAllItemsParsed()
	{
	}
	
	public virtual bool Validate()
	{
		// A failed check returns false with a warning rather than throwing.
		if(string.IsNullOrEmpty(mObjectId))
		{
			Debug.LogWarning("Item disabled: Empty Id: ");
			return false;
		}
		
		if(mObjectId.Contains(" "))
		{
			Debug.LogWarning("Item disabled: Id cannot contain spaces: " + mObjectId);
			return false;
		}
		
		return true;
	}
	
	public static	ItemType GetItemType(ItemData item)
	{
		// The type tests run in this order and the first match wins; any other subclass, or null,
		// gives NONE.
		if( item is ItemEquippable )
		{
			return ItemType.Equippable;
		}
		else if( item is ItemPotion )
		{
			return ItemType.Potion;
		}
		else if( item is ItemCurrency )
		{
			return ItemType.Currency;
		}
		else if (item is ItemSet)
		{
			return ItemType.Set;
		}
		else if (item is ItemConsumablePack)
		{
			return ItemType.ConsumablePack;
		}
		return ItemType.NONE;
	}
	public static	ItemEquippable.EquipType GetEquipType(ItemData item)
	{
		if( item is ItemWeapon )
		{
			return ItemEquippable.EquipType.Weapon;
		}
		else if( item is ItemArmor )
		{
			return ItemEquippable.EquipType.Armor;
		}
		else if( item is ItemShield )
		{
			return ItemEquippable.EquipType.Shield;
		}
		else if (item is ItemDefender)
		{
			return ItemEquippable.EquipType.Defender;
		}
		return ItemEquippable.EquipType.NONE;
	}
	
	public static ItemEquippable SelectHigherPriorityBetween(ItemEquippable item1, ItemEquippable item2, EquippableItensPriority priorityHolder)
	{
		ItemEquippable.EquipType equipmentType1, equipmentType2;
		equipmentType1 = GetEquipType(item1);
		equipmentType2 = GetEquipType(item2);
		
		int priority1 = priorityHolder.GetEquippamentPriority(equipmentType1);
		int priority2 = priorityHolder.GetEquippamentPriority(equipmentType2);
		
		ItemEquippable returnItem = null;
		// Ties go to item2: with priorities 3 and 3, the second item is returned.
		if(priority1 > priority2)
			returnItem = item1;
		else
			returnItem = item2;
		
		return returnItem;
	}
	
	public float GetHealth(int upgradeLevel)
	{
		if( mItemStat == null )
		{
			return 0.0f;
		}
				
		return mItemStat.GetUpgradeStat(upgradeLevel, ItemStatUpgrade.eStat.Health);
	}

	public float GetStamina(int upgradeLevel)
	{
		if( mItemStat == null )
		{
			return 0.0f;
		}
		
		return mItemStat.GetUpgradeStat(upgradeLevel, ItemStatUpgrade.eStat.Stamina);
	}
	
	public float GetAccuracy(int upgradeLevel)
	{		
		if( mItemStat == null )
		{
			return 0.0f;
		}
		
		return mItemStat.GetUpgradeStat(upgradeLevel, ItemStatUpgrade.eStat.Accuracy);
	}

	public float GetAttack(int upgradeLevel)
	{
		if( mItemStat == null )
		{
			return 0.0f;
		}		
		return mItemStat.GetUpgradeStat(upgradeLevel, ItemStatUpgrade.eStat.Attack);
	}
	
	public Cost GetCost(int upgradeLevel)
	{
		if( mItemStat == null )
		{
			return new Cost();
		}
		// The level indexes the five-slot upgrade array, so it must be 0 to 4.
		var statUpgrade = mItemStat.GetUpgrade(upgradeLevel);
		return statUpgrade.Cost;
	}
}
