/*
 * Keeps one player's persistent profile: identity fields, currencies, energy, settings, inventory,
 * roster and the state of several game subsystems, written to and read from an XML document stored
 * in a single file under the app root. Save builds that document with SaveToBuffer, applies
 * HdSwizzle.encode, and writes it. Load reads the file, applies HdSwizzle.decode, and hands the
 * parsed XML to LoadProfile, which spreads it back into each subsystem in a fixed order. If the
 * file is missing or unreadable, a default profile is read from config asynchronously and saved at
 * once. Purchases run as a chain: BuyIAP, then the plugin result, then IapValidator, then
 * RunIapCallbacks, which fires a one-shot callback plus a persistent event.
 */
using UnityEngine;

using System;
using System.Text;
using System.Collections.Generic;
using System.Xml;
using System.IO;


//Client Profile
public class PlayerClientProfile
{
// ************************************************
	public enum EconomyType {IAP, Mission, TrialPay, VideoAd, CustomerCareRefund, Invalid};
	/// <summary>
	/// Signature for purchase completion: the product id and the final result, which is reported as
	/// Fail when the store succeeds but validation rejects it.
	/// </summary>
	public delegate void OnIAPCompleted(string packIAPId, PluginIap.Result result);
	public delegate void OnPotionConsumed(ItemPotion.GiveAwayType costType);
	
	/// <summary>
	/// Raised by CosumePotion only after the inventory removal succeeds, with the potion's cost
	/// type.
	/// </summary>
	public event OnPotionConsumed onPotionConsumed;
	/// <summary>
	/// Persistent subscribers; unlike the one-shot callback passed to BuyIAP, they are never
	/// cleared and hear every purchase result.
	/// </summary>
	public event OnIAPCompleted eventOnIAPCompleted;

// ************************************************

	public PlayerClientProfile()
	{
		// mIsActive guards Load, SaveToBuffer, SaveLocal and LoadFromBuffer; the constructor
		// starts it as true.
		mIsActive = true;
		// Stays false until Load succeeds or the default profile callback runs.
		mIsLoaded = false;

		mParentScreenName = "main";
		mReasonForStorePop = string.Empty;;

		// Subsystems are created empty here and filled only when a profile is loaded, so their
		// state before Load or Reset is the default.
		mPlayerData = new PublicPlayerData();
		mPlayerInventory = new PlayerInventory();
		mPlayerManager = new PlayerManager();
		mLabourManager = new LabourManager();
		mAchievementManager = new HdAchievementManager();
		mLeaderboardManager = new HdLeaderboradManager();
		mChallengeSystem = new HdChallengeSystem();
		// The validator gets this profile so it can work with it during validation.
		mIapValidator = new IapValidator(this);
	}

    ~PlayerClientProfile()
    {
    }

 	/// <summary>
 	/// Meant to be called every frame; deltaTime builds up in mTimeActive, which is saved as
 	/// time_active, and drives the validator's own timing.
 	/// </summary>
 	public void Update(float deltaTime)
	{
		mTimeActive += deltaTime;

		mChallengeSystem.Update();

		mIapValidator.Update(deltaTime);
	}

	public void DebugPrint(string which)
	{
		// Only "public" prints anything; "stats" and "private" are accepted and do nothing.
		switch (which)
		{
		case "stats":
			break;
		case "public":
			mPlayerData.debugPrint("Player");
			break;
		case "private":
			break;
		}
	}

	public static bool IsPlayerProfilePresent()
	{
		// Same path as Load and Save, so this reports whether a saved profile exists before any
		// Load is tried.
		string filepath = OutputFile.getAppRoot() + kFileName;

		if (System.IO.File.Exists(filepath))
		{
			return true;
		}

		Debug.Log(" Player profile not found ");
		return false;
	}

	/// <summary>
	/// Ignores the file on disk; the default profile loads asynchronously and is saved over the
	/// existing file once it arrives.
	/// </summary>
	public void Reset()
	{
		AddMessage("Loading default profile...");
		StartLoadingDefaultProfile();
	}

	public bool Load()
	{
		HdVersion version;
		return Load(out version);
	}

	/// <summary>
	/// Entry point with the asset loader's callback signature, so a debug profile asset can be
	/// loaded the same way as the default one.
	/// </summary>
	public void OnDebugProfileLoaded(object assetData, string assetPath, string assetID)
	{ 
		OnDefaultProfileLoaded(assetData, assetPath, assetID);
	}

	/// <summary>
	/// Returns true only when the saved file was read and parsed. On any failure it starts the
	/// async default load and returns false, and IsLoaded becomes true later in
	/// OnDefaultProfileLoaded. version is only filled in on the file path.
	/// </summary>
	public bool Load(out HdVersion version)
	{
		version = new HdVersion();

		if (!mIsActive)
		{
			AddNotActiveMessage();
			return false;
		}

		AddMessage("Loading profile...");

		string filepath = OutputFile.getAppRoot() + kFileName;

		// useDefault collects every failure (missing file, short read, bad data) so a single
		// branch at the end falls back to the default profile.
		bool useDefault = false;
		FileStream file = null;
		
		try
		{
			// FileMode.Open throws when the file does not exist; only the two exception types
			// caught below switch to the default, and any other exception leaves this method.
			file = System.IO.File.Open(filepath, System.IO.FileMode.Open);

		}
		catch (FileNotFoundException exc)
		{
			HdDebug.Log(string.Format("Caught exception {0}.", exc.ToString()));
			useDefault = true;
		}
		catch (System.IO.IsolatedStorage.IsolatedStorageException exc)
		{
			HdDebug.Log(string.Format("Caught exception {0}.", exc.ToString()));
			useDefault = true;
		}

		if (!useDefault)
		{
			try
			{
			// The whole file is read in one call; for example, a 4,096-byte file needs readSize ==
			// 4096 or the default profile is used.
			int size = (int)file.Length;
			byte [] buffer = new byte[size];

			if (buffer != null)
			{
				int readSize = file.Read(buffer, 0, size);
				if (readSize == size)
				{
					// LoadFromBuffer returns false on decode, XML or version failure, and that
					// failure turns into a fallback to the default.
					useDefault = !LoadFromBuffer(buffer, out version);
				}
				else
				{
					useDefault = true;
				}
			}
			else
			{
				useDefault = true;
			}

			}
			finally
			{
				// The stream is closed on every path after it opens, including when parsing
				// throws.
				file.Close();
			}
		}

		if (useDefault)
		{
			StartLoadingDefaultProfile();
			return false;
		}
		// Only a fully parsed file marks the profile loaded synchronously.
		mIsLoaded = true;
		return true;
		
	}

// Saving
	public byte [] SaveToBuffer()
	{
		
		// Returning null here makes Save report failure without touching the file.
		if (!mIsActive)
		{
			AddNotActiveMessage();
			return null;
		}

		// The static lock makes building the document on one instance wait while another thread
		// builds or writes.
		lock (SaveLoadLock)
		{
			XmlDocument doc = new XmlDocument();
			// The declaration is inserted before the root so the saved XML starts with a UTF-8,
			// standalone header.
			XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", null, null);
			xmldecl.Encoding = "UTF-8";
			xmldecl.Standalone = "yes";
			XmlElement root = doc.DocumentElement;
			doc.InsertBefore(xmldecl, root);

			//using xml to save
			XmlNode profileNode = doc.CreateElement("profile");
			doc.AppendChild(profileNode);
			
			XmlNode versionTag = doc.CreateElement("version");
			// The current build's version is always written; LoadProfile compares it with the
			// constants and runs the labour data check when any part differs.
			versionTag.InnerText = string.Format("{0}.{1}.{2}", kVersionMajor, kVersionMinor, kVersionMicro);
			profileNode.AppendChild(versionTag);
			
			XmlNode timeTag = doc.CreateElement("time_active");
			timeTag.InnerText = string.Format("{0}", mTimeActive);
			profileNode.AppendChild(timeTag);

			XmlNode nameTag = doc.CreateElement("name");
			nameTag.InnerText = mPlayerName;
			profileNode.AppendChild(nameTag);

			XmlNode fbNameTag = doc.CreateElement("fb_name");
			fbNameTag.InnerText = mPlayerFacebookName;
			profileNode.AppendChild(fbNameTag);

			XmlNode genderTag = doc.CreateElement("gender");
			genderTag.InnerText = mGender;
			profileNode.AppendChild(genderTag);

			XmlNode ageTag = doc.CreateElement("age");
			ageTag.InnerText = mAge.ToString();
			profileNode.AppendChild(ageTag);

			XmlNode locationTag = doc.CreateElement("location");
			locationTag.InnerText = mLocation;
			profileNode.AppendChild(locationTag);

			XmlNode descriptionTag = doc.CreateElement("description");
			descriptionTag.InnerText = mDescription;
			profileNode.AppendChild(descriptionTag);

			// The save timestamp is refreshed each time a buffer is built, and Save's log message
			// reads it after this call.
			mSavedTime = System.DateTime.Now;
			long dateTicks = mSavedTime.Ticks;
			XmlNode dateTag = doc.CreateElement("date_ticks");
			dateTag.InnerText = dateTicks.ToString();
			profileNode.AppendChild(dateTag);

			// Child order follows the calls below; LoadProfile finds children by element name, so
			// the order is not what matters on reading.
			XmlNode dataTag = mPlayerData.createXmlNode(doc);
			profileNode.AppendChild(dataTag);

			profileNode.AppendChild(mLabourManager.CreateNode(doc));
			profileNode.AppendChild(Singleton<TutorialManager>.Instance.CreateNode(doc));

			// Notifications and validated IAPs are appended only when their builders return a
			// node, so either element can be missing from a file.
			XmlNode notifications = Main.Instance.NotificationManager.CreateNode(doc);
			if (notifications != null)
			{
				profileNode.AppendChild(notifications);
			}

			profileNode.AppendChild(mChallengeSystem.CreateXmlNode(doc));

			profileNode.AppendChild(mPlayerInventory.CreateXmlNode(doc));

			profileNode.AppendChild(mPlayerManager.CreateXmlNode(doc));
			profileNode.AppendChild(Singleton<HdFightingPitEventDataManager>.Instance.SaveData(doc));
			profileNode.AppendChild(Singleton<HdContractFightEventDataManager>.Instance.SaveData(doc));

			XmlNode achievements = doc.CreateElement("achievements");
			// Every achievement, and below every leaderboard, gets its own node under one wrapper
			// element that LoadProfile looks up by name.
			for (int ii = 0; ii < mAchievementManager.AchievementList.Count; ii++)
			{
				XmlNode achievementNode = mAchievementManager.AchievementList[ii].CreateNode(doc);
				achievements.AppendChild(achievementNode);
			}
			profileNode.AppendChild(achievements);

			XmlNode leaderboards = doc.CreateElement("leaderboards");
			for (int ii = 0; ii < mLeaderboardManager.LeaderboardList.Count; ii++)
			{
				XmlNode leaderboardNode = mLeaderboardManager.LeaderboardList[ii].CreateNode(doc);
				leaderboards.AppendChild(leaderboardNode);
			}
			profileNode.AppendChild(leaderboards);

			XmlNode validatedIaps = mIapValidator.CreateXmlNode(doc);
			if (validatedIaps != null)
			{
				profileNode.AppendChild(validatedIaps);
			}
		
			System.IO.MemoryStream stream = new System.IO.MemoryStream();

			doc.Save(stream);

			// GetBuffer returns the stream's whole backing array, which can be longer than the
			// data; for example, a 512-byte capacity holding 430 bytes is cut to 430 by the
			// resize.
			byte [] buffer = stream.GetBuffer();
			int length = (int)stream.Length;
			
			Array.Resize(ref buffer, length);

			// Encoding is applied to the trimmed buffer, which is then returned; LoadFromBuffer
			// applies HdSwizzle.decode before parsing.
			HdSwizzle.encode(buffer, length);

			return buffer;
		}
	}

	/// <summary>
	/// Returns true whenever a buffer was built, even when local saving is turned off and nothing
	/// is written.
	/// </summary>
	public bool Save()
	{
		AddMessage("Saving Client profile...");

		byte [] buffer = SaveToBuffer();

		if (buffer == null || buffer.Length == 0)
		{
			return false;
		}

		// Taken after SaveToBuffer has released the same lock, so building and writing are two
		// separate critical sections.
		lock(SaveLoadLock)
		{	
			HdDebug.Log("DDD: _allowLocalSave = " + Main._allowLocalSave);
			if (Main._allowLocalSave == true)
			{
				string filepath = OutputFile.getAppRoot() + kFileName;
				// FileMode.Create replaces any existing file, so each save writes the whole
				// profile rather than appending.
				System.IO.FileStream file = System.IO.File.Open(filepath, System.IO.FileMode.Create);

				file.Write(buffer, 0, buffer.Length);
				file.Close();

				AddMessage(string.Format("Saved profile: {0:00}:{1:00} {2:00}/{3:00}/{4}.",
				                         mSavedTime.Hour,
				                         mSavedTime.Minute,
				                         mSavedTime.Day,
				                         mSavedTime.Month,
				                         mSavedTime.Year));
				// Tells the platform backup service that data changed, only after a local write.
				AJavaTools.Backup.DataChanged();

				// Auto-save runs only inside the local-save branch, so turning off local saving
				// also turns it off.
				if (Main._autoSave == true)
				{
					Main.Instance.performAutoSave();
				}
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Checks the active flag and logs; no data is written here.
	/// </summary>
	public void SaveLocal()
	{
		if (!mIsActive)
		{
			AddNotActiveMessage();
			return;
		}

		AddMessage("Saving local profile...");
	}
	
// Achievements
	public bool IsAchievementFinished(string name)
	{
		// An unknown name gives null and counts as not finished.
		HdAchievementRunTimeData achievement = AchievementManager.GetAchievement(name);
		if (achievement != null)
		{
			return achievement.AchievementCompleted;
		}
		return false;
	}

	public bool CosumePotion(ItemPotion potion)
	{
		if (potion != null)
		{
			// A zero count returns false before removal, so the event never fires for a potion the
			// player does not own.
			int count = mPlayerInventory.GetItemAmount(potion);
			if (count == 0)
			{
				return false;
			}

			bool result = mPlayerInventory.RemoveItem(potion);
			if (result && onPotionConsumed != null)
			{
				onPotionConsumed(potion.CostType);
			}

			return result;
		}

		return false;
	}

	/// <summary>
	/// Only one pending callback is kept; a second BuyIAP before the first finishes replaces it,
	/// and the first caller is never called back.
	/// </summary>
	public void BuyIAP(string iapID, OnIAPCompleted onIAPCompleted)
	{
		mOnIapCompleted = onIAPCompleted;

		// The plugin reports back to OnIapPurchase, which either validates or finishes the
		// purchase.
		Singleton<PluginManager>.Instance.Iap.Purchase(iapID, OnIapPurchase);
	}

	public void SetXp(int xp)
	{
		// The int is cast to uint for storage, and CurrentXp casts it back.
		mPlayerData.setUint(PublicPlayerData.eUint.Xp, (uint)xp);

		//	do ui updates
		if (Main.Instance.UITopBar != null)
		{
			Main.Instance.UITopBar.SetXp(xp);
		}
	}

	public void IncrementDefeatedTimesTutorial()
	{
		mPlayerData.addToUint(PublicPlayerData.eUint.DefeatedTimesTutorial, 1);
	}
	public int CurrentXp
	{
		get
		{
			// The getters below read unsigned stored values and cast them to int for callers.
			return (int)mPlayerData.getUint(PublicPlayerData.eUint.Xp);
		}
	}

	public int CurrentLevel
	{
		get
		{
			return (int)mPlayerData.getUint(PublicPlayerData.eUint.Level);
		}
	}
	public int CurrentSoftCurrency
	{ 
		get
		{
			return (int)mPlayerData.getUint(PublicPlayerData.eUint.SoftCurrency);
		}
	}

	public int PlayerScore
	{
		get
		{
			return (int)mPlayerData.getUint(PublicPlayerData.eUint.BattleScore);
		}
	}

	public int CurrentHardCurrency
	{
		get
		{
			return (int)mPlayerData.getUint(PublicPlayerData.eUint.HardCurrency);
		}
	}

	public int CurrentEnergy
	{ 
		get
		{
			return (int)mPlayerData.getUint(PublicPlayerData.eUint.Energy);
		}
	}

	public DateTime LastEnergyUpdateTime
	{ 
		get
		{
			string str = mPlayerData.getStr(PublicPlayerData.eStr.LastEnergyUpdateTime);
			// The value is stored as a tick count string by SetLastEnergyUpdateTime; long.Parse
			// throws if the stored string is not a number.
			return new DateTime(long.Parse(str));
		}
	}

	public int SessionId
	{ 
		get
		{
			return (int)mPlayerData.getUint(PublicPlayerData.eUint.SessionId);
		}
	}

	/// <summary>
	/// A delta, not a new total: negative values spend. If the sum would fall below zero nothing
	/// changes; for example, 10 held and -15 asked gives -5, so the call returns with the balance
	/// still 10. Every accepted call, zero included, saves the global profile.
	/// </summary>
	public void AddHardCurrency(int hardCurrency, EconomyType ecoType = EconomyType.Mission, string itemPurchased = "Reward", string itemType = "MissionReward", bool upgrade = false)
	{
		// Check for 0 CurrentHardcurrency and non-negative hardcurrency to be added
		int total = CurrentHardCurrency + hardCurrency;
		if (total <  0)
		{
			return;
		}

		mPlayerData.addToUint(PublicPlayerData.eUint.HardCurrency, (uint)hardCurrency);

		//	do ui updates
		if (Main.Instance.UITopBar != null)	
		{
			// Analytics run only when the top bar exists; a negative delta is logged as a sink
			// with item details, a positive one as a source with the economy type, and zero is not
			// logged.
			if (hardCurrency < 0)
			{
				AnalyticsEvents.HCSink(itemType, itemPurchased, hardCurrency, upgrade);
			}
			else if (hardCurrency > 0)
			{
				AnalyticsEvents.HCSource(ecoType, itemPurchased, hardCurrency);
			}
			Main.Instance.UITopBar.HCValue = HdUtils.GetStringForCostAmount(CurrentHardCurrency);
		}
		// Saves through Main.Instance.playerProfile rather than this, so the global profile is
		// what gets written.
		Main.Instance.playerProfile.Save();
	}

	/// <summary>
	/// Same rules as AddHardCurrency for the soft balance: a delta that would go below zero is
	/// dropped, otherwise the amount is applied, logged when the top bar exists, and saved.
	/// </summary>
	public void AddSoftCurrency(int softCurrency, EconomyType ecoType = EconomyType.Mission, string itemPurchased = "Reward", string itemType = "MissionReward", bool upgrade = false)
	{
		// Check for 0 CurrentSoftcurrency and non-negative softcurrency to be added
		int total = CurrentSoftCurrency + softCurrency;
		if (total <  0)
		{
			return;
		}
		
		mPlayerData.addToUint(PublicPlayerData.eUint.SoftCurrency, (uint)softCurrency);

	 	//	do ui updates
		if (Main.Instance.UITopBar != null)	
		{
			if (softCurrency < 0)
			{
				AnalyticsEvents.SCSink(itemType, itemPurchased, softCurrency, upgrade);
			}
			else if (softCurrency > 0)
			{
				AnalyticsEvents.SCSource(ecoType, itemPurchased, softCurrency);
			}
			Main.Instance.UITopBar.SCValue = HdUtils.GetStringForCostAmount(CurrentSoftCurrency);
		}
		Main.Instance.playerProfile.Save();
	}

	public void AddScore(uint amount)
	{
		// Score, session and the Set methods below write straight to player data with no UI
		// update, analytics or save.
		mPlayerData.addToUint(PublicPlayerData.eUint.BattleScore, amount);
	}
	
	public void IncrementSession()
	{
		mPlayerData.addToUint(PublicPlayerData.eUint.SessionId, 1);
	}
	
	public void SetHardCurrency(uint amount)
	{
		mPlayerData.setUint(PublicPlayerData.eUint.HardCurrency, amount);
	}

	public void SetSoftCurrency(uint amount)
	{
		mPlayerData.setUint(PublicPlayerData.eUint.SoftCurrency, amount);
	}

	/// <summary>
	/// Charges a cost in whichever currencies are flagged; if both flags are set, both amounts are
	/// taken. When hard currency is flagged but the cost has no positive hard price, the price
	/// comes from converting the soft price; for example, soft 500 and hard 0 charges
	/// ConvertSCToHC(500) in hard currency.
	/// </summary>
	public void ApplyCost(Cost cost, string itemName, string itemType, bool useSoftcurrency, bool useHardCurrency, bool upgrade = false)
	{
		int softCurrencyToPay = cost.SoftCurrency;
		int hardCurrencyToPay = cost.HardCurrency;

		//if flagged to use hardcurrency then pay through hard currency
		if (useHardCurrency && hardCurrencyToPay <= 0) {
			hardCurrencyToPay = HdUtils.ConvertSCToHC (softCurrencyToPay);//in case cost doesn't cost hard currency, so cost of upgrade in hard would be calculated dynamically
		}

		//we need to send values to analytics with no spaces, hence replacing type and name with no spaces
		string cleanType = itemType.Replace(" ", string.Empty);
		string cleanName = itemName.Replace(" ", string.Empty);

		if (useHardCurrency)
		{
			// Each deduction goes through AddHardCurrency or AddSoftCurrency, so each can be
			// refused for low funds and each saves on its own.
			AddHardCurrency(-hardCurrencyToPay, EconomyType.Mission, cleanName, cleanType, upgrade);
		}

		if (useSoftcurrency)
		{
			AddSoftCurrency(-softCurrencyToPay, EconomyType.Mission, cleanName, cleanType, upgrade);
		}
	
		//this is to avoid rounding off errors , if values are added incorrectly
		if (CurrentHardCurrency < 0)
		{
			mPlayerData.setUint(PublicPlayerData.eUint.HardCurrency, 0);
		}
		
		if (CurrentSoftCurrency < 0)
		{
			mPlayerData.setUint(PublicPlayerData.eUint.SoftCurrency, 0);
		}
	}

	/// <summary>
	/// Clamps to the energy manager's maximum before storing; with a maximum of 10, 14 is stored as
	/// 10 and -3 as 0, and the UI gets the clamped value.
	/// </summary>
	public void SetEnergy(int energy)
	{
		// Check for 0 TotalEnergy and non-negative energy to be added
		energy = Mathf.Clamp(energy, 0, Singleton<HdEnergyManager>.Instance.MaxEnergy);
		
		mPlayerData.setUint(PublicPlayerData.eUint.Energy, (uint)energy);
		if(Main.Instance.UITopBar != null) //	do ui updates
		{
			Main.Instance.UITopBar.SetEnergy(energy);
		}
	}

	public void SetLastEnergyUpdateTime(DateTime time)
	{
		// Stored as a tick count string so LastEnergyUpdateTime can rebuild the exact DateTime.
		mPlayerData.setStr(PublicPlayerData.eStr.LastEnergyUpdateTime, time.Ticks.ToString());
	}

	public ItemData AddRewardItem(string iapId)
	{
		// Looks up the item by its store product id and grants it at upgrade level 0.
		ItemData item = Singleton<HdItemDataManager>.Instance.GetDataByIapId(iapId);
		AddRewardItem(new InventoryItem(item, 0));

		return item;
	}

	public void AddRewardItem(InventoryItem item)
	{
		AddMessage(string.Format("Adding reward:{0} type:{1}.", item.Data.Name, item.Data.GetType()));

		// Equippables, potions and packs go into inventory; a currency item instead credits both
		// soft and hard amounts from its IAP reward, each credit saving the profile. Any other
		// item type is only logged.
		switch (ItemData.GetItemType(item.Data))
		{
		case ItemData.ItemType.Equippable:
			mPlayerInventory.AddItem(item);
			break;

		case ItemData.ItemType.Potion:
			mPlayerInventory.AddItem(item);
			break;

		case ItemData.ItemType.ConsumablePack:
			mPlayerInventory.AddItem(item);
			break;

		case ItemData.ItemType.Currency:
			ItemCurrency currencyPromo = item.Data as ItemCurrency;

			AddMessage(string.Format("Adding currency reward."));
			AddSoftCurrency(currencyPromo.RewardDueToIAP.SoftCurrency, EconomyType.IAP, item.Id);
			AddHardCurrency(currencyPromo.RewardDueToIAP.HardCurrency, EconomyType.IAP, item.Id);
			break;
		}

		//	do ui updates
		if(Main.Instance.UITopBar != null)
		{
			// Both balance labels are refreshed for every item type, not only currency.
			Main.Instance.UITopBar.HCValue = HdUtils.GetStringForCostAmount(CurrentHardCurrency);
			Main.Instance.UITopBar.SCValue = HdUtils.GetStringForCostAmount(CurrentSoftCurrency);
		}
	}

	/// <summary>
	/// Returns the first prize the player can still use: any non-equippable, or an equippable not
	/// yet owned. For example, [owned sword, potion] gives the potion; an empty array or only owned
	/// equippables gives null.
	/// </summary>
	public ItemData ValidatePrize(ItemData[] prizes)
    {
       	for (int i = 0; i < prizes.Length; i++)
		{
			ItemData item = prizes[i];

			switch (ItemData.GetItemType(item))
			{
			case ItemData.ItemType.Equippable:
				if (mPlayerInventory.GetItemAmount(item) == 0)
				{
					return item;
				}
				break;

			default:
				return item;
			}
		}

		return null;
	}

	public bool UserHasMonetised()
	{
		// Only the exact stored value 1 counts as monetised, while hasUserRatedTheGame below
		// treats any nonzero value as true.
		return mPlayerData.getUint(PublicPlayerData.eUint.UserMonetised) == (uint)1;
	}

	public void SetUserMonetised(bool value)
	{
		mPlayerData.setUint(PublicPlayerData.eUint.UserMonetised, (uint)(value ? 1:0));
	}

	/// <summary>
	/// Social flags keep the raw uint the caller passes, whereas music, audio and rating flags are
	/// stored as 0 or 1.
	/// </summary>
	public void setFaceBookActive(uint option)
	{
		mPlayerData.setUint(PublicPlayerData.eUint.FaceBookActive, option);
	}
	public void setTwitterActive(uint option)
	{
		mPlayerData.setUint(PublicPlayerData.eUint.TwitterActive, option);
	}
	public void SetMusicActive(bool option)
	{
		uint newValue = (uint)(option ? 1 : 0);
		mPlayerData.setUint(PublicPlayerData.eUint.MusicEnable, newValue);
	}

	public void SetAudioActive(bool option)
	{
		uint newValue = (uint)(option ? 1 : 0);
		mPlayerData.setUint(PublicPlayerData.eUint.AudioEnable, newValue);
	}

	public void SetHasUserRatedTheGame(bool hasRated)
	{
		uint value = (uint)(hasRated ? 1 : 0);
		mPlayerData.setUint(PublicPlayerData.eUint.HasUserRatedTheGame, value);
	}

	public uint faceBookActive
	{
		get{return mPlayerData.getUint(PublicPlayerData.eUint.FaceBookActive);}

	}
	public uint twitterActive
	{
		get{return mPlayerData.getUint(PublicPlayerData.eUint.TwitterActive);}
		
	}
	public uint musicEnable
	{
		get{return mPlayerData.getUint(PublicPlayerData.eUint.MusicEnable);}
	}
	
	public uint audioEnable
	{
		get{return mPlayerData.getUint(PublicPlayerData.eUint.AudioEnable);}
	}

	public bool hasUserRatedTheGame
	{
		get { return mPlayerData.getUint(PublicPlayerData.eUint.HasUserRatedTheGame) > 0 ? true : false; }
	}

	/// <summary>
	/// Going to the background triggers a full save so progress lasts if the app is killed.
	/// </summary>
	public void onApplicationEnterBackground()
	{
		Save();
	}

	public void onApplicationEnterForeground()
	{	
	}

	public uint getPlayerDataUint(PublicPlayerData.eUint id)
	{
		return mPlayerData.getUint(id);
	}

	public DateTime savedTime
	{
		get {return mSavedTime;}
	}
	
	public string Name
	{
		get	{return mPlayerName;}
		set {mPlayerName = value;}
	}

	public string FBName
	{
		get	{ return mPlayerFacebookName; }
		set { mPlayerFacebookName = value; }
	}
	
	public float TimeActive
	{
		get {return mTimeActive;}
	}

	public string Gender
	{
		get {return mGender;}
	}
	
	public string Location
	{
		get {return mLocation;}
	}
	
	public int Age
	{
		get {return mAge;}
	}
	
	public string Description
	{
		get {return mDescription;}
	}
	
	public PlayerInfoData[] SelectedPlayers
	{
		get {return mPlayerManager.SelectedPlayers;}
	}
	
	public PlayerInfoData[] AllPlayers
	{
		get {return mPlayerManager.AllPlayers;}
	}
	
	public PlayerManager PlayerManager    
	{
		get {return mPlayerManager;}
	}
	
	public PlayerInfoData CurrentPlayer
	{
		get {return mPlayerManager.CurrentPlayer;}
	}
	
	public PlayerEquipment CurrentPlayerEquipment
	{
		get {return mPlayerManager.CurrentPlayerEquipment;}
	}
	
	public PlayerConfig CurrentPlayerConfig
	{
		get {return mPlayerManager.CurrentPlayerConfig;}
	}
	
	public LabourManager LabourManager
	{
		get {return mLabourManager;}
	}
	
	public HdChallengeSystem ChallengeSystem
	{
		get {return mChallengeSystem;}
	}
	
	public HdAchievementManager AchievementManager
	{
		get { return mAchievementManager; }
	}
	
	public HdLeaderboradManager LeaderboardManager
	{
		get { return mLeaderboardManager; }
	}
	
	public IapValidator IapValidator
	{
		get	{ return mIapValidator; }
	}
	
	public PlayerConfig GetPlayerConfigByIndex(int id)
	{
		return mPlayerManager.GetPlayerConfigByIndex(id);
	}
	
	public PlayerConfig GetPlayerConfigByIndexFromSelectedTeam(int id)
	{
		return mPlayerManager.GetPlayerConfigByIndexFromSelectedTeam(id);
	}

	public PlayerConfig GetPlayerConfigById(string id)
	{
		return mPlayerManager.GetPlayerConfigById(id);
	}
	
	public PlayerInventory PlayerInventory
	{
		get { return mPlayerInventory; }
	}

	/// <summary>
	/// Passes through the player manager's result for the index.
	/// </summary>
	public bool SetCurrentPlayer(int index)
	{
		if (!mPlayerManager.SetCurrentPlayer(index))
		{
			return false;
		}
		return true;
	}

	public static string FileName
	{
		get { return kFileName; }
	}

	public bool IsLoaded
	{
		get { return mIsLoaded; }
	}

// Tag stuff

	public Dictionary<string, int> Tags
	{
		// The live dictionary is returned, so callers change it directly; tags are not written by
		// SaveToBuffer or read by LoadProfile, so they last only for the session.
		get 
		{
			return mTags;
		}
	}

    public string GetVersionString()
    {
        // Builds the same major.minor.micro string that SaveToBuffer writes into the version
        // element.
        return string.Format("{0}.{1}.{2}", kVersionMajor, kVersionMinor, kVersionMicro);
	}

	public string ParentScreenName
	{
		get
		{
			return mParentScreenName;
		}
		set
		{
			mParentScreenName = value;
		}
	}
	
	public string ReasonForStorePop
	{
		get
		{
			return mReasonForStorePop;
		}
		set
		{
			mReasonForStorePop = value;
		}
	}

	/// <summary>
	/// A store success is not final: it waits for receipt validation. Every other result finishes
	/// at once, and a cancel also shows the "iap_cancelled_in_store" placement after the callbacks.
	/// </summary>
	private void OnIapPurchase(PluginIap.Result result, string productId, string transactionId, string receipt)
	{
		if (result == PluginIap.Result.Success)
		{
			mIapValidator.Validate(productId, transactionId, receipt, OnIapValidated);
			return;
		}
		RunIapCallbacks(result, productId, transactionId, receipt);

		if (result == PluginIap.Result.Cancel)
		{
			PluginUtils.ShowPlacement("iap_cancelled_in_store");
		}
	}

	/// <summary>
	/// Validation decides the reported result: a rejected receipt is reported as Fail even though
	/// the store charged successfully.
	/// </summary>
	private void OnIapValidated(bool success, string productId, string transactionId, string receipt)
	{
		if (success)
		{
			RunIapCallbacks(PluginIap.Result.Success, productId, transactionId, receipt);
		}
		else
		{
			RunIapCallbacks(PluginIap.Result.Fail, productId, transactionId, receipt);
		}
	}

	/// <summary>
	/// The BuyIAP callback fires once and is cleared before the event subscribers run; tracking and
	/// analytics follow for every result, with a success also playing the purchase sound.
	/// </summary>
	private void RunIapCallbacks(PluginIap.Result result, string productId, string transactionId, string receipt)
	{
		if (mOnIapCompleted != null)
		{
			mOnIapCompleted(productId, result);
			mOnIapCompleted = null;
		}

		if (eventOnIAPCompleted != null)
		{
			eventOnIAPCompleted(productId, result);
		}

		PluginUtils.TrackPurchase(productId, transactionId, receipt, result);

		if (result == PluginIap.Result.Success)
		{
			AnalyticsEvents.PurchaseSuccess(productId);
			Main.Instance.PreLoadedSounds.GameplaySounds.OnPurchaseSuccess();
		}
		else if (result == PluginIap.Result.Cancel)
		{	
			AnalyticsEvents.PurchaseCancelClicked(productId);
		}
		else
		{	
			AnalyticsEvents.PurchaseFail(productId);
		}
	}

	/// <summary>
	/// Fills the profile from a parsed document; returns false only when the version element is
	/// missing or does not parse, and leaves every field untouched in that case. Missing optional
	/// fields fall back to the defaults given in each call.
	/// </summary>
	private bool LoadProfile(XmlDocument xmlDoc, out HdVersion version)
	{
		version = new HdVersion();

//  --------------------- Check version, eg. XMLREADERS --------------------- 
		XmlNode profileNode = xmlDoc["profile"];

		XmlNode versionNode = profileNode["version"];
		if (versionNode == null)
		{
			return false;
		}

		if (!version.setFromString(versionNode.InnerText))
		{
			return false;
		}

		AddMessage(string.Format("Loaded Version:  {0}.{1}.{2}", version.major, version.minor, version.micro));
		AddMessage(string.Format("Current Version: {0}.{1}.{2}", kVersionMajor, kVersionMinor, kVersionMicro));


//  --------------------- Begin --------------------- 
		mPlayerName = HdXmlUtils.GetString(profileNode, "name", string.Empty);

		mPlayerFacebookName = HdXmlUtils.GetString(profileNode, "fb_name", string.Empty);

		mGender = HdXmlUtils.GetString(profileNode, "gender", "male");
		mAge = HdXmlUtils.GetInt(profileNode, "age", 25);
		mLocation = HdXmlUtils.GetString(profileNode, "location", "India");
		mDescription = HdXmlUtils.GetString(profileNode, "description", "Missing");

		mTimeActive = HdXmlUtils.GetFloat(profileNode, "time_active", 0.0f);

		// The save time defaults to now and is replaced only when date_ticks exists and parses as
		// a long.
		mSavedTime = DateTime.Now;
		XmlNode dateTag = profileNode["date_ticks"];
		long dateTicks;
		if (dateTag != null && long.TryParse(dateTag.InnerText, out dateTicks))
		{
			mSavedTime = new DateTime(dateTicks);
		}

		// Player data must load before the sound settings below, because musicEnable and
		// audioEnable read from it.
		mPlayerData.loadFromXml(xmlDoc);

		if(Singleton<SoundManager>.Exists)
		{
			// Only the exact value 1 turns music or effects on; the settings apply only if a
			// SoundManager already exists.
			bool audioToggle = musicEnable == 1 ? true : false;
			Singleton<SoundManager>.Instance.EnableBGM = audioToggle;

			audioToggle = audioEnable == 1 ? true : false;
			Singleton<SoundManager>.Instance.EnableSFX = audioToggle;
		}

		mPlayerInventory.Load(profileNode["Inventory"]);
		Singleton<TutorialManager>.Instance.LoadFromProfile(profileNode["tutorials"]);

		mLabourManager.LoadFromProfile(profileNode["labours"]);

		// Any difference in the three version parts runs the labour data check; for example, a
		// file saved as 1.0.3 loaded by this 1.0.4 build triggers it.
		if ((version.major != kVersionMajor) ||
			(version.minor != kVersionMinor) ||
			(version.micro != kVersionMicro))
		{
			mLabourManager.CheckForCorruptData();
		}

		if (profileNode["ingame_achievements"] != null)
		{
			mChallengeSystem.LoadFromPlayerProfile(profileNode["ingame_achievements"]);
		}
		else
		{
			// Files without challenge data get the default challenge list instead.
			mChallengeSystem.LoadDefaultList();
		}

		mPlayerManager.Load(profileNode["players"]);
		
		// Runs after both inventory and players are loaded, so heroes' default gear is added only
		// when it is not already owned.
		UpdatePlayerInventoryItems();

		if (profileNode["notifications"] != null)
		{
			Main.Instance.NotificationManager.Load(profileNode["notifications"]);
		}

		XmlNode achievementNode = profileNode["achievements"];
		if (achievementNode != null)
		{
			mAchievementManager.LoadFromPlayerProfile(achievementNode);
		}

		XmlNode leaderboard = profileNode["leaderboards"];
		if (leaderboard != null)
		{
			mLeaderboardManager.LoadFromPlayerProfile(leaderboard);
		}
		Singleton<HdFightingPitEventDataManager>.Instance.LoadData(profileNode["fighting_pit_high_scores"]);
		Singleton<HdContractFightEventDataManager>.Instance.LoadData(profileNode["contract_fight_high_scores"]);
		
		// The validator is given the whole profile node and finds its own element.
		mIapValidator.LoadFromXml(profileNode);

		AddMessage(string.Format("Loaded profile: {0:00}:{1:00} {2:00}/{3:00}/{4}.",
		                         mSavedTime.Hour,
		                         mSavedTime.Minute,
		                         mSavedTime.Day,
		                         mSavedTime.Month,
		                         mSavedTime.Year));

		return true;
	}
	
	private void UpdatePlayerInventoryItems()
	{
		PlayerInfoData[] allPlayers = mPlayerManager.AllPlayers;
		
		foreach (PlayerInfoData player in allPlayers)
		{
			UpdateInventoryItems(player);
		}
	}

	/// <summary>
	/// For an unlocked hero, each of the four default slots (armour, block, defender, weapon) whose
	/// id is set and not already in inventory gets an item at that slot's default upgrade level.
	/// Locked heroes are skipped.
	/// </summary>
	public void UpdateInventoryItems(PlayerInfoData player)
	{
		if(player.IsUnlocked)
		{
			if (!string.IsNullOrEmpty(player.HeroData.Armor) && !mPlayerInventory.HasEquippableItem(player.HeroData.Armor))
			{
				mPlayerInventory.AddItem(new InventoryItem(Singleton<HdItemDataManager>.Instance.GetDataById(player.HeroData.Armor), player.HeroData.ArmourDefaultUpgradeLevel));
			}
			if (!string.IsNullOrEmpty(player.HeroData.Block) && !mPlayerInventory.HasEquippableItem(player.HeroData.Block))
			{
				mPlayerInventory.AddItem(new InventoryItem(Singleton<HdItemDataManager>.Instance.GetDataById(player.HeroData.Block), player.HeroData.BlockDefaultUpgradeLevel));
			}
			if (!string.IsNullOrEmpty(player.HeroData.Defender) && !mPlayerInventory.HasEquippableItem(player.HeroData.Defender))
			{
				mPlayerInventory.AddItem(new InventoryItem(Singleton<HdItemDataManager>.Instance.GetDataById(player.HeroData.Defender), player.HeroData.DefenderDefaultUpgradeLevel));
			}
			if (!string.IsNullOrEmpty(player.HeroData.Weapon) && !mPlayerInventory.HasEquippableItem(player.HeroData.Weapon))
			{
				mPlayerInventory.AddItem(new InventoryItem(Singleton<HdItemDataManager>.Instance.GetDataById(player.HeroData.Weapon), player.HeroData.WeaponDefaultUpgradeLevel));
			}
		}
	}
	
	private void StartLoadingDefaultProfile()
	{
		BundleManager manager = BundleManager.Instance;
		// Asynchronous: the result arrives later in OnDefaultProfileLoaded, so callers see
		// IsLoaded false until then.
		manager.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/DefaultPlayerProfile.xml"), OnDefaultProfileLoaded, BundleJob.AssetType.Config);
	}

	private void OnDefaultProfileLoaded(object assetData, string assetPath, string assetID)
	{
		TextAsset asset = assetData as TextAsset;
		HdXmlReader reader = new HdXmlReader(asset, assetPath);

		XmlDocument doc = reader.GetDoc();

		if (doc != null)
		{
			HdVersion version;
			// The default document's version result is ignored here.
			LoadProfile(doc, out version);
			
			// Saving right away writes the default profile to disk so the next Load finds a file.
			Save();
		}
		// Set even when the asset gives no document, so IsLoaded can be true while the profile
		// still holds constructor defaults.
		mIsLoaded = true;
	}

	private void AddNotActiveMessage()
	{
		AddMessage("Not active.");
	}

	private void AddMessage(string text)
	{
	}


	private void onPlayerLevelChanged(uint level)
	{
	}

	private bool LoadFromBuffer(byte [] buffer, out HdVersion version)
	{
		version = new HdVersion();

		if (!mIsActive)
		{
			AddNotActiveMessage();
			return false;
		}
		
		if (buffer == null)
		{
			return false;
		}
		
		XmlDocument doc = new XmlDocument();
		// MemoryStream wraps this array without copying, so the decode on the next line changes
		// the bytes the stream will read.
		System.IO.MemoryStream stream = new System.IO.MemoryStream(buffer, 0, buffer.Length);
		
		// Reverses the encode applied in SaveToBuffer; the caller's buffer is modified.
		HdSwizzle.decode(buffer, buffer.Length);
		try
		{
			doc.Load(stream);
		}
		catch (XmlException exc)
		{
			HdDebug.Log(string.Format("Caught exception {0}.", exc.ToString()));
			// Malformed XML is caught here and turned into a false return, which Load treats as a
			// reason to use the default profile.
			return false;
		}
		
		return LoadProfile(doc, out version);
	}
	
	
	private const string kFileName = "auto.bin";
	private const int kVersionMajor = 1;
	private const int kVersionMinor = 0;
	/// <summary>
	/// Written into every save and compared with the loaded version; changing any part makes older
	/// files run the labour data check on load.
	/// </summary>
	private const int kVersionMicro = 4;

	private string mPlayerFacebookName = string.Empty;

	private DateTime mSavedTime;
	private bool mIsActive;

	private PublicPlayerData mPlayerData;

	private string mPlayerName;
	private string mGender;
	private int mAge;
	private string mLocation;
	private string mDescription;

	private EquippableItensPriority mEquipmentPriority;
	private PlayerInventory mPlayerInventory;
	private PlayerManager mPlayerManager;
	
	private PlayerInfoData mPlayer;
	private float mTimeActive;
	private bool mIsLoaded;
	private LabourManager mLabourManager;

	private HdChallengeSystem mChallengeSystem;
	private HdAchievementManager mAchievementManager;
	private HdLeaderboradManager mLeaderboardManager;
	private IapValidator mIapValidator;

	// Tag array
	private Dictionary<string, int> mTags = new Dictionary<string, int>();

	private OnIAPCompleted mOnIapCompleted;

	/// <summary>
	/// Static, so every profile instance shares one lock for building save buffers and writing the
	/// file.
	/// </summary>
	private static string SaveLoadLock = "AndroidSaveLoadLock";

	private string mParentScreenName;
	private string mReasonForStorePop;
}
