using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
/// <summary>
/// Contains labour, mission and battle object. handles custom events.
/// </summary>
public class  LabourManager
{
	#region public methods
	
	
	public delegate void OnBattleCompleted(bool success);
	public OnBattleCompleted onBattleCompleted;
	
	public delegate void OnLabourChanges(bool success);
	public OnLabourChanges onLabourChages;
	
	public delegate void OnAllBattlesUnlocked(bool success);
	public OnAllBattlesUnlocked onAllBattlesUnlocked;
	
	public delegate void OnBattleReset(bool success);
	public OnBattleReset onBattleReset;

	/// <summary>
	/// Initializes a new instance of the labour manager.
	/// </summary>
	public LabourManager ()
	{
		mAllLabours = new List<Labour>();
		mLastUnlockedLabourIndex = -1;
		mSelectedLabourIndex = 0;
		mCurrentBattleData = null;
		mIgnoreRules = false;
		mEnableCinematics = false;
	}
	
	/// <summary>
	/// Loads from profile.
	/// </summary>
	/// <param name="node">Node.</param>
	public void LoadFromProfile (XmlNode node)
	{
		mAllLabours.Clear();
		if(node != null)
		{
			mLastUnlockedLabourIndex = HdXmlUtils.GetInt(node, "index", 0);
			
		}
		else
		{
			mLastUnlockedLabourIndex = 0;
		}
		
		mSelectedLabourIndex = mLastUnlockedLabourIndex;
		XmlNode dataNode = null;
		if(node != null && node["data"] != null)
		{
			dataNode = node["data"].FirstChild;
		}

		for(int i = 0; i< HdLabourPackageDataManager.Instance.DataList.Count;++i)
		{
			Labour labour = new Labour(HdLabourPackageDataManager.Instance.DataList[i], HdLabourDataManager.Instance.DataList[i], this);
			if(dataNode != null)
			{
				labour.CreateRunTimeData(dataNode);
				dataNode = dataNode.NextSibling;
			}
			else
			{
				labour.CreateRunTimeData(null);
			}
			mAllLabours.Add(labour);
		}

		//Loop through all the labours and check if they have the download state 
		//switched in error. Revert to NotStarted from Complete.

		for(int i=1 ; i<mAllLabours.Count ; ++i)
		{
			if(mAllLabours[i].BundleDownloadedState == Labour.eDownloadState.Completed &&
			   mAllLabours[i-1].BundleDownloadedState != Labour.eDownloadState.Completed)
			{
				mAllLabours[i].BundleDownloadedState = Labour.eDownloadState.NotStarted;
			}
		}
	}
	
	
	/// <summary>
	/// Creates the node.
	/// </summary>
	/// <returns>The node.</returns>
	/// <param name="doc">Document.</param>
	public XmlNode CreateNode(XmlDocument doc)
	{
		XmlNode labourNode = doc.CreateElement ("labours");
		
		
		XmlNode indexNode = doc.CreateElement("index");
		indexNode.InnerXml = mLastUnlockedLabourIndex.ToString();
		labourNode.AppendChild(indexNode);
		
		XmlNode dataNode = doc.CreateElement("data");
		
		for(int i=0; i < mAllLabours.Count; ++i)
		{
			dataNode.AppendChild(mAllLabours[i].CreateNode(doc));
		}
		
		labourNode.AppendChild(dataNode);
		
		return labourNode;
	}
	
	/// <summary>
	/// Dos the battle data exist.
	/// </summary>
	/// <returns><c>true</c>, if battle data exist was done, <c>false</c> otherwise.</returns>
	/// <param name="name">Name.</param>
	public bool DoesBattleDataExist(string name)
	{
		for(int i=0; i<mAllLabours.Count; ++i)
		{
			for(int j=0; j<mAllLabours[i].AllMission.Count; ++j)
			{
				for(int k=0; k<mAllLabours[i].AllMission[j].AllBattles.Count; ++k)
				{
					if(mAllLabours[i].AllMission[j].AllBattles[k].BattleData.Name == name)
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Checks for corrupt data.
	/// </summary>
	public void CheckForCorruptData()
	{
		for(int i = mLastUnlockedLabourIndex; i < mAllLabours.Count; i++)
		{
			Mission mission = mAllLabours[i].GetMission(eMissionType.StoryMission);
			if(mission.CurrentBattleIndex == mission.AllBattles.Count)
			{
				if(mLastUnlockedLabourIndex < mAllLabours.Count-1)
				{
					mLastUnlockedLabourIndex++;
				}
			}
			else
			{
				break;
			}
		}
		
		for(int i=0; i<mLastUnlockedLabourIndex; i++)
		{
			mAllLabours[i].MarkAllStoryMissionCompleted();
		}
		mSelectedLabourIndex = mLastUnlockedLabourIndex;
		
	}
	
	
	/// <summary>
	/// Marks the battle as completed and give reward.
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	public void MarkBattleAsCompletedAndGiveReward(bool success)
	{

		mAllLabours[mSelectedLabourIndex].MarkBattleAsCompletedAndGiveReward(success);
		
		if(success)
		{
			if(onBattleCompleted != null)
			{
				onBattleCompleted(success);
			}
			
			if(CurrentLabour.GetSelectedMission().CurrentMissionData.MissionType == eMissionType.StoryMission
			    && mAllLabours[mSelectedLabourIndex].IsLabourCompleted())
			{
				if(mSelectedLabourIndex < mAllLabours.Count-1)// if more lecture is here.
				{
					if(mLastUnlockedLabourIndex < mSelectedLabourIndex+1)
					{
						mLastUnlockedLabourIndex = mSelectedLabourIndex+1;
						HdEnergyManager.Instance.FullyReplenish();
					}
				}
			}
			
			if(CurrentLabour.GetSelectedMission().IsContractFight)
			{
				HdContractFightEventDataManager.Instance.StageCleared();
			}
		}
		
		Main.Instance.playerProfile.Save();
	}
	
	/// <summary>
	/// Gets the labour.
	/// </summary>
	/// <returns>The labour.</returns>
	/// <param name="index">Index.</param>
	public Labour GetLabour(int index)
	{
		return mAllLabours[index];
	}
	
	public int GetLabourIndexByPackage(string packageName)
	{
		for(int i=0; i<mAllLabours.Count; i++)
		{
			if(mAllLabours[i].LabourPackageData.PackageName.ToLower() == packageName.ToLower())
			{
				return i;
			}
		}
		return -1;
	}
		
	/// <summary>
	/// Sets the current mission.
	/// </summary>
	/// <param name="labourIndex">Labour index.</param>
	/// <param name="type">Type.</param>
	public void SetSelectedMission(int labourIndex,eMissionType type)
	{
		if(labourIndex == mAllLabours.Count)
		{
			labourIndex = mAllLabours.Count-1;
		}
		
		if(labourIndex < 0)
		{
			labourIndex = 0;
		}
		
		mSelectedLabourIndex = labourIndex;
		mAllLabours[labourIndex].SetSelectedMission(type);
	}
	
	
	public void ResetProgress()
	{
		for(int i=0; i<mAllLabours.Count; i++)
		{
			mAllLabours[i].ResetLabour();
		}
		mLastUnlockedLabourIndex = 0;
		mSelectedLabourIndex = 0;
	}


	/// <summary>
	/// Progresses the next group.
	/// </summary>
	public void ProgressNextGroup()
	{

		if(CurrentLabour.GetSelectedMission().CurrentMissionData.MissionType == eMissionType.FightingPit)
		{
			CurrentLabour.GetSelectedMission().GetLastOpenBattleData().ProgressToNextGroup();
		}
		else if(CurrentLabour.GetSelectedMission().CurrentMissionData.MissionType == eMissionType.ContractFight)
		{
			CurrentLabour.GetSelectedMission().GetLastOpenBattleData().PickEnemiesForContractFight();
		}
	}
	
	/// <summary>
	/// Gets the data of all battle
	/// </summary>
	/// <returns>The all battle data.</returns>
	public List<BattleData> GetAllBattleData(eMissionType missionType)
	{
		List<BattleData> dataList = new List<BattleData>();
		for(int i=0; i<mAllLabours.Count; i++)
		{
			for(int j=0; j<mAllLabours[i].AllMission.Count; j++)
			{
				if(mAllLabours[i].AllMission[j].CurrentMissionData.MissionType == missionType)
				{
					for(int k=0; k<mAllLabours[i].AllMission[j].AllBattles.Count; k++)
					{
						if(!dataList.Contains(mAllLabours[i].AllMission[j].AllBattles[k].BattleData))
						{
							dataList.Add(mAllLabours[i].AllMission[j].AllBattles[k].BattleData);
						}
					}
				}
			}			
		}
		return dataList;
	}
	
	/// <summary>
	/// Gets the data of all battle.
	/// </summary>
	/// <returns>The all battle data.</returns>
	public List<BattleData> GetAllBattleData()
	{

		List<BattleData> dataList = new List<BattleData>();
		for(int i=0; i<mAllLabours.Count; i++)
		{
			for(int j=0; j<mAllLabours[i].AllMission.Count; j++)
			{
		
				for(int k=0; k<mAllLabours[i].AllMission[j].AllBattles.Count; k++)
				{
					if(!dataList.Contains(mAllLabours[i].AllMission[j].AllBattles[k].BattleData))
					{

						dataList.Add(mAllLabours[i].AllMission[j].AllBattles[k].BattleData);
					}
				}
				
			}			
		}

		return dataList;
	}
	
	
	/// <summary>
	/// Sets the current battle according to battle name.
	/// </summary>
	/// <param name="name">Name.</param>
	public void SetCurrentBattleAccordingToBattleName(string name)
	{
		for(int i=0; i<mAllLabours.Count; i++)
		{
			for(int j=0; j<mAllLabours[i].AllMission.Count; j++)
			{
				for(int k=0; k<mAllLabours[i].AllMission[j].AllBattles.Count; k++)
				{
					if(mAllLabours[i].AllMission[j].AllBattles[k].BattleData.Name == name)
					{
						CurrentBattleData = mAllLabours[i].AllMission[j].AllBattles[k].BattleData;
						mSelectedLabourIndex = i;
						
						if(mLastUnlockedLabourIndex < mSelectedLabourIndex)
						{
							mLastUnlockedLabourIndex = mSelectedLabourIndex;	
						}
						
						return;
					}
				}
			}			
		}
	}
	
	
	/// <summary>
	/// Sets the current battle according to scene name.
	/// </summary>
	/// <param name="sceneName">Scene name.</param>
	public void SetCurrentBattleAccordingToSceneName(string sceneName)
	{
		for(int i=0; i<mAllLabours.Count; i++)
		{
			mAllLabours[i].SetSelectedMission(eMissionType.StoryMission);
			Mission story = mAllLabours[i].GetSelectedMission();
			List<Battle> battles = story.AllBattles;
			
			Battle battle = story.GetBossBattle();
			if(battle != null && battle.BattleData.SceneName == sceneName)
			{
				CurrentBattleData = battle.BattleData;
				mSelectedLabourIndex = i;
				if(mLastUnlockedLabourIndex < mSelectedLabourIndex)
				{
					mLastUnlockedLabourIndex = mSelectedLabourIndex;	
				}
				return;
			}
			
			for(int j=0; j<battles.Count; j++)
			{
				if(battles[j].BattleData.SceneName == sceneName)
				{
					CurrentBattleData = battles[j].BattleData;
					mSelectedLabourIndex = i;
					if(mLastUnlockedLabourIndex < mSelectedLabourIndex)
					{
						mLastUnlockedLabourIndex = mSelectedLabourIndex;	
					}
					return;
				}
			}
			
		}
	
		if(CurrentBattleData == null)
		{
			BattleData tempData = mAllLabours[0].AllMission[0].AllBattles[0].BattleData;
			CurrentBattleData = tempData.MakeShallowCopy();
			CurrentBattleData.SceneName = sceneName;
		}
	}
	
	/// <summary>
	/// Registers for custom events.
	/// </summary>
	/// <param name="del">Del.</param>
	public void RegisterForCustomEvents(OnCustomEvent del)
	{
		mCustomEventWatchers += del;
	}
	
	
	/// <summary>
	/// Unregisters the custom events.
	/// </summary>
	/// <param name="del">Del.</param>
	public void UnregisterForCustomEvents(OnCustomEvent del)
	{
		mCustomEventWatchers -= del;
	}
	
	
	/// <summary>
	/// Runs the custome events.
	/// </summary>
	/// <param name="events">Events.</param>
	public void RunCustomEvents(List<string> events)
	{
		if(mCustomEventWatchers == null)
		{
			return;
		}
		
		foreach(string eventName in events)
		{
			mCustomEventWatchers(eventName);
		}
	}
	
	#endregion
	
	#region public properties
	/// <summary>
	/// Gets all labours.
	/// </summary>
	/// <value>All labours.</value>
	public List<Labour> AllLabours
	{
		get { return mAllLabours;}
	}
	
	/// <summary>
	/// Gets the labour count.
	/// </summary>
	/// <value>The labour count.</value>
	public int LabourCount
	{
		get{ return mAllLabours.Count;}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is multiplayer event. So that we don't have to connect server now.
	/// </summary>
	/// <value><c>true</c> if this instance is multiplayer event; otherwise, <c>false</c>.</value>
	public bool IsMultiplayerEvent
	{
		get { return false; }
	}

	/// <summary>
	/// Gets the index of the current labour.
	/// </summary>
	/// <value>The index of the current labour.</value>
	public int CurrentLabourIndex
	{
		get { return mSelectedLabourIndex; }
	}
	
	/// <summary>
	/// Gets the index of the last unlocked labour.
	/// </summary>
	/// <value>The index of the last unlocked labour.</value>
	public int LastUnlockedLabourIndex
	{
		get{ return mLastUnlockedLabourIndex;}
	}
	
	/// <summary>
	/// Gets the last unlocked labour.
	/// </summary>
	/// <value>The last unlocked labour.</value>
	public Labour LastUnlockedLabour
	{
		get
		{
			if(mLastUnlockedLabourIndex < mAllLabours.Count)
			{
				return mAllLabours[mLastUnlockedLabourIndex];
			}
			return null;
		}
	}
	
	/// <summary>
	/// Gets or sets the current battle data. //current battle list that will be transfered from lebour scene to stage scene.
	/// </summary>
	/// <value>The current battle data.</value>
	public BattleData CurrentBattleData
	{
		get { return mCurrentBattleData; }
		set { mCurrentBattleData = value; }
	}
	
	/// <summary>
	/// Gets or sets the current location data.
	/// </summary>
	/// <value>The current location data.</value>
	public LocationData CurrentLocationData
	{
		get { return mSelectedLocationData; }
		set { mSelectedLocationData = value; }
	}

	/// <summary>
	/// Gets the current labour.
	/// </summary>
	/// <value>The current labour.</value>
	public Labour CurrentLabour
	{
		get 
		{ 
			if(mSelectedLabourIndex < mAllLabours.Count)
			{
				return mAllLabours[mSelectedLabourIndex];
			}
			return null;
		}
	}
	
	/// <summary>
	/// Gets the previous labour.
	/// </summary>
	/// <value>The previous.</value>
	public Labour PreviousLabour
	{
		get
		{ 
			if(mSelectedLabourIndex >= 1)
			{
				return mAllLabours[mSelectedLabourIndex-1];
			}
			return null;
		}
	}
	
	/// <summary>
	/// Gets the next labour.
	/// </summary>
	/// <value>The next.</value>
	public Labour NextLabour
	{
		
		get
		{
			if(mSelectedLabourIndex < mAllLabours.Count-1)
			{
				return mAllLabours[mSelectedLabourIndex+1];
			}
			return null;
		}
	}
	
	/// <summary>
	/// Gets or sets a value indicating whether this instance ignore rules.
	/// </summary>
	/// <value><c>true</c> if this instance ignore rules; otherwise, <c>false</c>.</value>
	public bool IgnoreRules
	{
		get{ return mIgnoreRules;}
		set{ mIgnoreRules = value;}
	}
	
	/// <summary>
	/// Gets or sets a value indicating whether this instance should enable cinematic.
	/// </summary>
	/// <value><c>true</c> if this instance should enable cinematic; otherwise, <c>false</c>.</value>
	public bool CinematicsEnabled
	{
		get{ return mEnableCinematics;}
		set{ mEnableCinematics = value;}
	}

	/// <summary>
	/// Determines whether this instance can move next.
	/// </summary>
	/// <returns><c>true</c> if this instance can move next; otherwise, <c>false</c>.</returns>
	public bool CanMoveNext(int index)
	{
		return index < mAllLabours.Count -1;
	}
	
	/// <summary>
	/// Determines whether this instance can move back.
	/// </summary>
	/// <returns><c>true</c> if this instance can move back; otherwise, <c>false</c>.</returns>
	public bool CanMoveBack(int index)
	{
		return index > 0;
	}
	#endregion
	
	#region public delegate
	public delegate void OnCustomEvent(string eventName);
	#endregion

	#region private fields
	private List<Labour> mAllLabours;
	private int mLastUnlockedLabourIndex;
	private int mSelectedLabourIndex;
	private LocationData mSelectedLocationData;
	private bool mIgnoreRules;
	private bool mEnableCinematics;
	private BattleData mCurrentBattleData;
	#endregion
	
	#region event
	private event OnCustomEvent mCustomEventWatchers;
	#endregion
}
