/*
 * Holds one active sales offer. It wraps a definition and records when the offer was created. The
 * offer becomes invalid once the definition's duration has passed, unless a purchase is in
 * progress; a zero duration never expires. Granting the items also invalidates it, so the
 * manager's next Update removes it.
 */
using UnityEngine;
using System;
using System.Xml;

public class SalesPack
{
	#region Member Variables
	
	private SalesPackData mData;
	private DateTime mTimeOfCreation;
	private bool mIsValid;
	private bool mIsBuying;
	
	private TimeSpan mZeroSpan;
	
	#endregion
	
	public SalesPack (SalesPackData data)
	{
		mData = data;
		mTimeOfCreation = DateTime.Now; 
		mIsValid = true;
		mIsBuying = false;
		mZeroSpan = new TimeSpan (0, 0, 0, 0, 0);
	}
	
	/// <summary>
	/// Writes only the creation time, as ticks.
	/// </summary>
	public XmlNode CreateNode (XmlDocument doc)
	{
		XmlNode lData = doc.CreateElement ("time");
		lData.InnerXml = mTimeOfCreation.Ticks.ToString ();
		return lData;
	}
	
	public void Update (float time)
	{
		// Uses the local clock. With a 24 hour duration and creation at 10:00, the offer becomes
		// invalid on the first Update more than 24 hours later. Once false, IsValid is never set
		// back to true.
		if (mData.PackValidDuration > mZeroSpan && (DateTime.Now - mTimeOfCreation) > mData.PackValidDuration && mIsBuying == false)
		{
			mIsValid = false;
		}
	}
	
	public void AssignPackItemsToPlayer ()
	{
		for(int i = 0; i < mData.ItemsId.Count; ++i)
		{
			// Unknown item ids are skipped. Each known item is granted once.
			ItemData lData = Singleton<HdItemDataManager>.Instance.GetDataById (mData.ItemsId[i]);
			if(lData != null)
			{
				Main.Instance.playerProfile.AddRewardItem(new InventoryItem (lData, 0, 1));
			}
		}

		mIsBuying = false;
		mIsValid = false;
	}

	#region Properties
	
	public SalesPackData Data
	{
		get
		{
			return mData;
		}
	}
	
	public DateTime TimeOfCreation
	{
		get
		{
			return mTimeOfCreation;
		}
		set
		{
			mTimeOfCreation = value;
		}
	}
	
	public bool IsValid
	{
		get
		{
			return mIsValid;
		}
	}
	
	public bool IsBuying
	{
		get
		{
			return mIsBuying;
		}
		set
		{
			mIsBuying = value;
		}
	}
	
	#endregion
}
