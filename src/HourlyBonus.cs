/*
 * Base for a timed bonus. It keeps a start time, a target duration and a reward type, and its
 * virtual XML and inventory members return null or false unless a subclass overrides them.
 */
using System;
using System.Xml;

public class HourlyBonus
{
	protected DateTime mPrevoiusTime;

	protected DateTime mCurrentTime;

	protected TimeSpan mTargetTime;

	protected bool mIgnoreSystem;

	protected BonusType mRewardType;

	public DateTime PreviousTime
	{
		get
		{
			return this.mPrevoiusTime;
		}
	}

	public TimeSpan TargetTime
	{
		get
		{
			return this.mTargetTime;
		}
	}

	public BonusType RewardType
	{
		get
		{
			return this.mRewardType;
		}
	}

	/// <summary>
	/// Target minus the time elapsed from previous to current. For example, a 1 h target with
	/// previous 10:00 and current 10:45 gives 15 min, and the result goes negative once elapsed
	/// time passes the target.
	/// </summary>
	public TimeSpan RemainingTime
	{
		get
		{
			TimeSpan timeSpan = this.mCurrentTime - this.mPrevoiusTime;
			return this.mTargetTime - timeSpan;
		}
	}

	public bool IgnoreSystem
	{
		get
		{
			return this.mIgnoreSystem;
		}
	}

	public HourlyBonus()
	{
		this.mTargetTime = new TimeSpan(0L);
		this.mPrevoiusTime = DateTime.UtcNow;
	}

	public virtual void LoadFromPlayerProfile(XmlNode node)
	{
	}

	public virtual XmlNode createXmlNode(XmlDocument xmlDoc)
	{
		return null;
	}

	public virtual bool CanAccumulate()
	{
		return false;
	}

	public virtual bool CanAddToInventory()
	{
		return false;
	}

	public virtual bool IsZeroAvailable()
	{
		return false;
	}

	public virtual bool IsMaxReached()
	{
		return false;
	}

	public void SetStartTime()
	{
		this.mPrevoiusTime = this.mCurrentTime;
	}
}
