/*
 * Turns a player's experience total into a level using thresholds read from XML, saves every XP
 * change to the player profile and rewards level gains. OnDataLoaded must fill the thresholds
 * before Initialize, which loads the saved XP and records the starting level.
 */
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class XpManager : Singleton<XpManager>
{
	private int mLevel;

	/// <summary>
	/// Entry i is the XP needed to reach level i + 2; GetLevel relies on ascending order.
	/// </summary>
	private List<int> mLevelUpXps = new List<int>();

	public event System.Action<int> onXpAdded, onLevelUp;

	public void OnDataLoaded(object data, string assetPath, string assetID)
	{
		TextAsset dataAsset = data as TextAsset;
		
		HdXmlReader reader = new HdXmlReader(dataAsset, assetPath);
		
		XmlDocument doc = reader.GetDoc();
		
		XmlNode levelsNode = HdXmlUtils.GetChild(doc, "levels");
		
		for (XmlNode node = levelsNode.FirstChild; node != null; node = node.NextSibling)
		{
			mLevelUpXps.Add(int.Parse(node.InnerText));
		}
	}
	public void Initialize()
	{
		SetXp(Main.Instance.playerProfile.CurrentXp);
		
		mLevel = GetLevel(Xp);
	}
	
	private void SetXp(int xp)
	{
		Xp = xp;
		
		Main.Instance.playerProfile.SetXp(xp);
		Main.Instance.playerProfile.Save();
		
		int level = GetLevel(xp);
		
		// The mLevel > 0 test skips the reward during Initialize, where mLevel is still 0; a jump
		// of several levels still grants only one reward.
		if(mLevel > 0 && level > mLevel)
		{
			Main.Instance.PreResultScreenUIManager.LevelledUpTo = level;
			Main.Instance.playerProfile.AddHardCurrency(1, PlayerClientProfile.EconomyType.Mission, "XP", "LevelUp", false);
			HdEnergyManager.Instance.FullyReplenish();
			Main.Instance.playerProfile.Save();
		}
		
		if (level > mLevel && onLevelUp != null) onLevelUp(level);
		mLevel = level;
	}

	public void AddXp(int amount)
	{
		SetXp(Xp + amount);
		if (onXpAdded != null) onXpAdded(amount);

		HdDebug.Log(string.Format("Added {0}Xp Current Xp:{1} CurrentLevel:{2}", amount, Xp, mLevel));
	}

	/// <summary>
	/// Returns 1 plus the number of thresholds reached; with [100, 250], 120 XP gives 2, and 250 XP
	/// gives 3 and also logs the error because no threshold is left.
	/// </summary>
	public int GetLevel(int xp)
	{
		int level = 1;
		foreach (int levelUpXp in mLevelUpXps)
		{
			if (xp < levelUpXp) return level;
			
			level++;
		}
		
		HdDebug.Error(string.Format("XP {0} is beyond even the requirment for the max level {1}.", xp, mLevelUpXps.Count() - 1));
		
		return level;
	}

	public int GetStartingXpForLevel(int level)
	{
		// Level 2 maps to index 0.
		if (level == 1) return 0;

		return mLevelUpXps[level - 2];
	}

	public int GetCurrentLevel()
	{
		return mLevel;
	}

	public int Xp
	{
		get;
		private set;
	}
}
