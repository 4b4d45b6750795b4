/*
 * Holds an opponent's stamina for one fight, starting both the current and total values at the
 * given EnemyStamina's BaseStamina.
 */
using UnityEngine;

public class EnemyRunTimeData 
{
	private float mCurrentFightStamina;
	private float mTotalBaseStamina;
	
	public EnemyRunTimeData(EnemyStamina staminaData)
	{
		mCurrentFightStamina = staminaData.BaseStamina;
		mTotalBaseStamina = staminaData.BaseStamina;
	}
	
	/**
	 * Reset the enemy stamina back to max.
	 * 
	 */
	public void ResetCurrentStamina()
	{
		// Copies the current total, so if TotalBaseStamina was changed earlier, the reset uses the
		// new value.
		CurrentFightStamina = TotalBaseStamina;
	}
	
	//GETERS
	public float CurrentFightStamina
	{
		get{ return mCurrentFightStamina; }
		set{ mCurrentFightStamina = value; }
	}
	
	public float TotalBaseStamina
	{
		get{ return mTotalBaseStamina; }
		set{ mTotalBaseStamina = value; }
	}
}
