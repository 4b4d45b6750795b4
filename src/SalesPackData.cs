/*
 * Describes one sales pack read from XML: its pack id, an optional cost, an IAP id, a validity
 * duration in whole hours and a list of item ids. Values are read-only after construction. The
 * default constructor leaves the duration at zero, which SalesPack treats as never expiring.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;

public class SalesPackData
{
	#region Member Variables
	
	private string mSalesPackId;
	private Cost mCost;
	private List<string> mPackItems;
	private string mIAPId;
	private TimeSpan mDuration;
	
	#endregion
	
	public SalesPackData ()
	{
		mSalesPackId = string.Empty;
		mCost = null;
		mPackItems = new List<string> ();
		mIAPId = string.Empty;
	}
	
	public SalesPackData (XmlNode node)
	{
		mPackItems = new List<string> ();
		mSalesPackId = HdXmlUtils.GetString (node, "pack_id", string.Empty);
		
		if (node ["cost"] != null)
		{
			mCost = new Cost (node ["cost"]);
		}
		
		mIAPId = HdXmlUtils.GetString (node, "iap_id", string.Empty);
		// Reads the hour count from the "hr" value of the duration child. A value of 0 means the
		// offer never expires.
		int lHours = HdXmlUtils.GetInt (node ["duration"], "hr", 0);
		mDuration = new TimeSpan (lHours, 0, 0);

		// Needs an items child. Entries whose id is empty are skipped.
		for (XmlNode lItem = node ["items"].FirstChild; lItem != null; lItem = lItem.NextSibling)
		{
			string lItemIDStr = HdXmlUtils.GetString (lItem, "id", string.Empty);
			if (!string.IsNullOrEmpty (lItemIDStr))
			{
				mPackItems.Add (lItemIDStr);
			}
		}
	}
	
	/// <summary>
	/// MemberwiseClone copies field references, so the copy shares its item list and Cost object
	/// with the original.
	/// </summary>
	public SalesPackData ShallowCopy ()
	{
		return (SalesPackData)MemberwiseClone ();
	}
	
	#region Properties
	
	public string SalesPackId
	{
		get
		{
			return mSalesPackId;
		}
	}
	
	public Cost PackCost
	{
		get
		{
			return mCost;
		}
	}
	
	/// <summary>
	/// Returns the live list, so changes made by callers alter this definition.
	/// </summary>
	public List<string> ItemsId
	{
		get
		{
			return mPackItems;
		}
	}
	
	public string IAPId
	{
		get
		{
			return mIAPId;
		}
	}
	
	public TimeSpan PackValidDuration
	{
		get
		{
			return mDuration;
		}
	}
	
	#endregion
}
