/*
 * Records one battle's outcome when it is built: the won and time-out flags, plus the XP and soft
 * currency of the current battle's reward read from the LabourManager. TotalSC scales that soft
 * currency by StreakMultiplier, which starts at 1 and can be set later.
 */
using UnityEngine;

public class ResultData
{
	private bool mIsWon;
	private bool mIsTimeOut;
	private int mBattleXP;
	private int mBattleSC;
	private int mStreakMultiplier;

	public ResultData (bool isBattleWon, bool isTimeOut)
	{
		BattleData currentBattleData = Main.Instance.playerProfile.LabourManager.CurrentBattleData;
		
		// With no reward, XP and soft currency stay at 0, and so does TotalSC.
		if(currentBattleData.Reward != null)
		{
			mBattleSC = currentBattleData.Reward.SoftCurrency;
			mBattleXP = currentBattleData.Reward.RewardXp;
		}
		
		mIsWon = isBattleWon;
		mIsTimeOut = isTimeOut;
		mStreakMultiplier = 1;
	}
	
	public bool IsWon
	{
		get{ return mIsWon;}
	}
	
	public int BattleXP
	{
		get{ return mBattleXP;}
	}
	
	public int BattleSC
	{
		get{ return mBattleSC;}
	}
	
	/// <summary>
	/// A BattleSC of 50 with a StreakMultiplier of 3 gives a TotalSC of 150.
	/// </summary>
	public int TotalSC
	{
		get{ return mStreakMultiplier * mBattleSC;}
	}
	
	public int StreakMultiplier
	{
		set{ mStreakMultiplier = value;}
		get{ return mStreakMultiplier;}
	}
	
	public bool IsTimeOut
	{
		set{ mIsTimeOut = value;}
		get{ return mIsTimeOut;}
	}
}
