/*
 * Keeps a catalogue of sales pack definitions and a list of active pack offers built from them.
 * The catalogue is filled from an XML asset. Offers are created from a definition found by pack id
 * or by IAP id. Update ticks each offer and drops any that report themselves invalid. The active
 * list is saved to player profile XML and read back from it, and reading keeps only packs whose id
 * is still in the catalogue, so the asset must be loaded first. BuyPack adds an offer, then starts
 * the store purchase. OnIAPBought grants the items on success and raises onPackBought for every
 * result.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;

public class HdSalesPackManager : Singleton<HdSalesPackManager>
{
	/// <summary>
	/// Callback signature raised after each store result, whether or not it succeeded.
	/// </summary>
	public delegate void OnPackBought (string packIAPId, PluginIap.Result result);
	
	#region Member Variables
	
	/// <summary>
	/// Definitions parsed from the asset; both lookups search it in order and return the first
	/// match.
	/// </summary>
	private List<SalesPackData> mAllSalesPack;
	/// <summary>
	/// Active offers. Adds never check for an existing entry, so the same definition can appear
	/// more than once.
	/// </summary>
	private List<SalesPack> mAllAvailablePacks;
	private bool mIsNewPackAvailable;
	
	#endregion

	public HdSalesPackManager ()
	{
		mAllSalesPack = new List<SalesPackData> ();
		mAllAvailablePacks = new List<SalesPack>();
	}

	#region Events

	public event OnPackBought onPackBought;
	
	#endregion
	
	#region Methods

	/// <summary>
	/// Expects the asset to be a TextAsset whose root is "salespacks". Each child is appended, so
	/// loading twice duplicates every definition.
	/// </summary>
	public void OnDataLoaded (object assetData, string assetPath, string assetID)
	{
		TextAsset xmlData = assetData as TextAsset;
		HdXmlReader lReader = new HdXmlReader (xmlData, assetPath);
		XmlDocument doc = lReader.GetDoc ();
		ParseObjects (doc ["salespacks"]);
	}
	
	/// <summary>
	/// Each child carries a pack_id and a time in DateTime ticks, as written by CreateNode. A
	/// missing time gives 0 ticks, which is DateTime.MinValue, so a pack with a nonzero duration
	/// expires on the next Update.
	/// </summary>
	public void LoadFromPlayerProfile (XmlNode node)
	{
		//Sale Pack
		for (XmlNode lElementsNode = node.FirstChild; lElementsNode != null; lElementsNode = lElementsNode.NextSibling)
		{
			string lPackID = HdXmlUtils.GetString (lElementsNode, "pack_id", string.Empty);
			long lTime = HdXmlUtils.GetLong (lElementsNode, "time", 0);
			
			// Saved packs whose id is no longer in the catalogue are dropped silently.
			if (GetDataAccordingToPackID (lPackID) != null) //check if pack still present
			{
				AddToPackListAccordingToPackID (lPackID);
				// Add appends at the end, so the last index is the offer just created. Overwriting
				// its time resumes the saved timer instead of restarting it.
				mAllAvailablePacks [mAllAvailablePacks.Count - 1].TimeOfCreation = new DateTime (lTime);
			}
		}
		
	}
	
	/// <summary>
	/// Writes one sale_pack per active offer. Storing ticks as text lets LoadFromPlayerProfile
	/// rebuild the exact creation time.
	/// </summary>
	public XmlNode CreateNode (XmlDocument doc)
	{
		XmlNode lElementsNode = doc.CreateElement ("sale_packs");
		
		for (int i = 0; i < mAllAvailablePacks.Count; ++i)
		{
			XmlNode saveNode = doc.CreateElement ("sale_pack");
			XmlNode lPackId = doc.CreateElement ("pack_id");

			lPackId.InnerXml = mAllAvailablePacks [i].Data.SalesPackId;
			saveNode.AppendChild (lPackId);
			
			XmlNode lTime = doc.CreateElement ("time");
			lTime.InnerXml = mAllAvailablePacks [i].TimeOfCreation.Ticks.ToString ();
			saveNode.AppendChild (lTime);
			
			lElementsNode.AppendChild (saveNode);
		}

		return lElementsNode;
	}
	
	public SalesPackData GetDataAccordingToPackID (string packId)
	{
		for (int i = 0; i < mAllSalesPack.Count; ++i)
		{
			if (mAllSalesPack [i].SalesPackId == packId)
			{
				return mAllSalesPack [i];
			}
		}
		
		return null;
	}
	
	public SalesPackData GetDataAccordingToIAPID (string IAPId)
	{
		for (int i = 0; i < mAllSalesPack.Count; ++i)
		{
			if (mAllSalesPack [i].IAPId == IAPId)
			{
				return mAllSalesPack [i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Does nothing if the id is unknown. Each successful call adds a fresh offer with its timer
	/// starting now.
	/// </summary>
	public void AddToPackListAccordingToPackID (string packID)
	{
		SalesPackData lData = GetDataAccordingToPackID (packID);
		
		if (lData != null)
		{
			SalesPack lPack = new SalesPack (lData);
			mAllAvailablePacks.Add (lPack);
		}
	}
	
	public void AddToPackListAccordingToIAPID (string IAPId)
	{
		SalesPackData lData = GetDataAccordingToIAPID (IAPId);
		
		if (lData != null)
		{
			SalesPack lPack = new SalesPack (lData);
			mAllAvailablePacks.Add (lPack);
		}
	}
	
	/// <summary>
	/// Walks backwards so that RemoveAt does not shift an unvisited element into the current index.
	/// </summary>
	public void Update (float deltaTime)
	{
		for (int i = mAllAvailablePacks.Count - 1; i >= 0; --i)
		{
			mAllAvailablePacks [i].Update (deltaTime);
			if (mAllAvailablePacks [i].IsValid == false)
			{
				mAllAvailablePacks.RemoveAt (i);
			}
		}
	}
	
	public void BuyPack (string iapId)
	{
		// The offer must exist before the purchase finishes, because OnIAPBought finds it through
		// GetSalePack. Without it, a successful purchase would grant nothing.
		AddToPackListAccordingToIAPID (iapId); //add to available pack
		Main.Instance.playerProfile.BuyIAP (iapId, OnIAPBought);
	}
	
	/// <summary>
	/// Returns the first active offer with this IAP id, or null if there is none.
	/// </summary>
	public SalesPack GetSalePack (string iapID)
	{
		for (int i = 0; i < mAllAvailablePacks.Count; ++i)
		{
			if (mAllAvailablePacks [i].Data.IAPId == iapID)
			{
				return mAllAvailablePacks [i];
			}
		}
		
		return null;
	}
	
	#endregion
	
	#region Properties
	
	public List<SalesPack> AllPacks
	{
		get
		{
			return mAllAvailablePacks;
		}
	}
	
	public bool IsNewPackAvailable
	{
		get
		{
			return mIsNewPackAvailable;
		}
		
		set
		{
			mIsNewPackAvailable = value;
		}
	}
	
	#endregion
	
	private void ParseObjects (XmlNode node)
	{
		for (XmlNode lPack = node.FirstChild; lPack != null; lPack = lPack.NextSibling)
		{
			SalesPackData lData = new SalesPackData (lPack);
			mAllSalesPack.Add (lData);
		}
	}
	
	/// <summary>
	/// Only a successful result grants items and saves the profile. Listeners are told of every
	/// result.
	/// </summary>
	private void OnIAPBought (string iapID, PluginIap.Result result)
	{
		if (result == PluginIap.Result.Success)
		{
			SalesPack lSalePack = Singleton<HdSalesPackManager>.Instance.GetSalePack (iapID);
			if (lSalePack != null)
			{
				lSalePack.AssignPackItemsToPlayer ();
				Main.Instance.playerProfile.Save ();
			}
		}
		
		if (onPackBought != null)
		{
			onPackBought (iapID, result);
		}
	}
}
