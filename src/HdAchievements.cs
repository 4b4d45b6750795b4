/*
 * Queues and records the earning of achievements identified by eType. An earn of 100 percent or
 * more is applied at once. A partial earn waits in a queue that keeps only the highest percentage
 * per type, and update releases one queued job each time a 20-unit timer runs down. The
 * constructor resets state and then loads "SavedAchievementData.xml", restoring the per-type flag
 * in mFlurryEventLogged. Only RiteOfPassage (index 0) has a slot in that one-entry array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using UnityEngine;

public class HdAchievements : Singleton<HdAchievements>
{
	public delegate void OnAchievementCompleted(string achievementName);
	
	private struct AchievementJob
	{
		private HdAchievements.eType mType;
		private float mPercentage;

		public HdAchievements.eType type
		{
			get
			{
				return mType;
			}
			set
			{
				mType = value;
			}
		}
		public float percentage
		{
			get
			{
				return mPercentage;
			}
			set
			{
				mPercentage = value;
			}
		}
	}

	public enum eType
	{
		Internal = -2,
		Invalid = -1,
		RiteOfPassage,
		Count
	}
	/// <summary>
	/// Holds at most one job per type, because earn raises an existing job's percentage instead of
	/// adding a second job.
	/// </summary>
	private List<AchievementJob> mJobQueue;
	private float mJobTimer;
	private static float kJobTimerMinTimeBetweenJobs = 20f;
	private bool[] mFlurryEventLogged;
	private static readonly string kFileName = "SavedAchievementData.xml";

	public HdAchievements()
	{
		mJobQueue = new List<AchievementJob>();
		reset();
		load();
	}
	
	/// <summary>
	/// The timer counts down only while jobs are waiting, and it starts at 0, so the first job runs
	/// on the first call. After each job the timer resets to 20. With deltaTime 1 and two jobs
	/// queued, the first runs on call 1 and the second on call 21. An empty queue freezes the
	/// timer, so a later job still waits out the time that was left.
	/// </summary>
	public void update(float deltaTime)
	{
		if (this.mJobQueue.Count == 0){}
		else
		{
			this.mJobTimer -= deltaTime;
			if (this.mJobTimer > 0f){}
			else
			{
				AchievementJob job = this.mJobQueue[0];
				this.mJobQueue.RemoveAt(0);
				this.internalEarn(job.type, job.percentage);
				this.mJobTimer = HdAchievements.kJobTimerMinTimeBetweenJobs;
			}
		}
	}
	
	/// <summary>
	/// The result is "ach:" plus the enum name, for example "ach:RiteOfPassage".
	/// </summary>
	public string getAchievementName(HdAchievements.eType type)
	{
		return "ach:" + type.ToString();
	}
	
	public void earn(HdAchievements.eType type)
	{
		this.earn(type, 100f);
	}
	
	/// <summary>
	/// If RiteOfPassage is queued at 40, earn(RiteOfPassage, 60) raises that job to 60 and
	/// earn(RiteOfPassage, 30) leaves it at 40. Neither call adds a job.
	/// </summary>
	public void earn(HdAchievements.eType type, float percent)
	{
		if (percent >= 100f)
		{
			this.internalEarn(type, percent);
		}
		else
		{
			for (int i = 0; i < this.mJobQueue.Count; i++)
			{
				AchievementJob job = this.mJobQueue[i];
				if (job.type == type)
				{
					if (job.percentage < percent)
					{
						job.percentage = percent;
						// AchievementJob is a struct, so the changed copy must be written back
						// into the list, or the new percentage is lost.
						this.mJobQueue[i] = job;
					}
					return;
				}
			}
			AchievementJob achievementJob = default(AchievementJob);
			achievementJob.type = type;
			achievementJob.percentage = percent;
			this.mJobQueue.Add(achievementJob);
		}
	}
	
	public bool load()
	{
		byte[] buffer = HdUtils.loadFile(HdAchievements.kFileName);
		if (buffer == null)
		{
			return false;
		}
		return this.loadFromBuffer(buffer);
	}
	
	/// <summary>
	/// Reset runs first, so a buffer that fails to parse leaves every flag false and returns false.
	/// The null resolver keeps the parser from resolving external references named in the document.
	/// </summary>
	public bool loadFromBuffer(byte[] buffer)
	{
		this.reset();
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.XmlResolver = null;
		MemoryStream memoryStream = new MemoryStream(buffer, 0, buffer.Length);
		bool parsed = true;
		try
		{
			xmlDocument.Load(memoryStream);
		}
		catch (XmlException ex)
		{
			HdDebug.Log(string.Format("Exception: {0}", ex.ToString()));
			parsed = false;
		}
		if (!parsed)
		{
			return false;
		}
		// The expected layout is an <Achievements> root with <AchievementSaveData> children, each
		// holding <type> and <flurryLogged>. Other children, unknown type names and indices
		// outside the array are skipped.
		XmlNode achievementsNode = xmlDocument["Achievements"];
		if (achievementsNode != null)
		{
			foreach (XmlNode saveDataNode in achievementsNode.ChildNodes)
			{
				if (saveDataNode.Name == "AchievementSaveData")
				{
					XmlNode typeNode = saveDataNode["type"];
					XmlNode flurryLoggedNode = saveDataNode["flurryLogged"];
					HdAchievements.eType type;
					if (typeNode != null && HdUtils.stringToEnum<HdAchievements.eType>(typeNode.InnerXml, out type))
					{
						int index = (int)type;
						// This range matches the one-slot array made in reset; a type at index 1
						// or more would index past it.
						if (index >= 0 && index < (int)HdAchievements.eType.Count)
						{
							this.mFlurryEventLogged[index] = bool.Parse(flurryLoggedNode.InnerXml);
						}
					}
				}
			}
		}
		return true;
	}

	~HdAchievements()
	{
	}

	public static string fileName
	{
		get
		{
			return HdAchievements.kFileName;
		}
	}

	private void addMessage(string text)
	{
	}

	/// <summary>
	/// Invalid, Internal and any index outside the one-slot array are ignored. A percentage above
	/// 100 is clamped to 100, and the flag for the type is set the first time it reaches 100.
	/// </summary>
	private void internalEarn(HdAchievements.eType type, float percent)
	{
		if (type != HdAchievements.eType.Invalid)
		{
			if (type != HdAchievements.eType.Internal)
			{
				int index = (int)type;
				if (index < 0 || index >= (int)HdAchievements.eType.Count){}
				else
				{
					if (percent > 100f)
					{
						percent = 100f;
					}
					if (percent >= 100f && !this.mFlurryEventLogged[index])
					{
						this.mFlurryEventLogged[index] = true;
					}
				}
				return;
			}
		}
	}

	/// <summary>
	/// The array length of 1 equals eType.Count, giving one slot to each non-negative type.
	/// </summary>
	private void reset()
	{
		this.mFlurryEventLogged = new bool[(int)HdAchievements.eType.Count];
	}
}
