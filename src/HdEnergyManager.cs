/*
 * Refills the player's energy from server UTC time, charges energy per mission type and saves
 * every energy change to the player profile. Initialize loads the stored energy and last refill
 * time from the profile. Update then runs each frame: it starts the refill timer when energy first
 * drops below the maximum and grants one energy for every whole interval that has passed. It keeps
 * the leftover part of an interval so the next unit is not delayed. Spending goes through
 * DeductEnergyCo, which can also play the top bar's consume animation.
 */
using UnityEngine;
using System;
using System.Collections;

/* In Hack and Slash the time (UTC) and date of the server is the time which is the time source for the
 	game. If we use time / date of the local machine, the user might choose another time to be able to
	refill energy faster. The local elapsed time is compared to the time when energy was last updated,
	and gives us the amount of energy we should hand back to the player. 
	*/

public class HdEnergyManager : Singleton<HdEnergyManager>
{
	
	/// <summary>
	/// Read from settings on every access, so a changed setting applies at once to clamping and
	/// refilling.
	/// </summary>
	public int MaxEnergy { get{ return Main.Instance.Settings.GetInt( "MaxEnergy" ).Value; } }
	public int CurrentEnergy { get{ return mEnergy; } }
	public Action OnFullyReplenished{ get; set; }
	
	/// <summary>
	/// A value with zero ticks means no refill timer has been started yet; Update sets it to the
	/// current server time when energy is below the maximum.
	/// </summary>
	System.DateTime mLastUpdateTime = new DateTime( 0 );
	/// <summary>
	/// -1 marks energy as not yet loaded, and Update does nothing until SetEnergy replaces it.
	/// </summary>
	Int32 mEnergy = -1;
	/// <summary>
	/// The energy seen at the end of the previous Update, used to notice the frame in which energy
	/// falls below the maximum.
	/// </summary>
	Int32 mEnergyLastUpdate = -1;
	
	public void Initialize()
	{
		// Energy is set before the timer is copied, because SetEnergy needs MaxEnergy and writes
		// the clamped value back to the profile.
		SetEnergy( Main.Instance.playerProfile.CurrentEnergy );
		mLastUpdateTime = Main.Instance.playerProfile.LastEnergyUpdateTime;
	}
	
	public void SetEnergy( Int32 energy )
	{
		// The clamp keeps energy within 0..MaxEnergy: adding to a full bar has no effect, and
		// spending more than is left leaves 0.
		mEnergy = Mathf.Clamp( energy, 0, MaxEnergy );
		
		// Write it to playerprofile and save it
		Main.Instance.playerProfile.SetEnergy( mEnergy );
		Main.Instance.playerProfile.Save();
	}
	
	public void AddEnergy( Int32 amount )
	{
		SetEnergy( mEnergy + amount );
	}
	
	public IEnumerator DeductEnergyCo( int amount, bool showEnergyConsumeAnimation = true )
	{
		// A zero cost skips both the profile save and the animation.
		if( amount == 0 )
		{
			yield break;
		}
		
		SetEnergy( mEnergy - amount );
		
		// Check if we should show the energy deduction animation
		if( showEnergyConsumeAnimation && Main.Instance.UITopBar != null )
		{
			// Passes the energy left after the deduction and the amount spent, and waits until the
			// animation coroutine ends.
			yield return Main.Instance.StartCoroutine( Main.Instance.UITopBar.ShowConsumedBlocksCo( mEnergy, amount ) );
		}
	}
	
	public void FullyReplenish()
	{
		SetEnergy( MaxEnergy );
		
		if( OnFullyReplenished != null )
		{ 
			OnFullyReplenished();
		}
	}
	
	// Return time until energy is fully refilled
	public TimeSpan GetTimeForFullRefill()
	{
		// DateTime.MinValue is treated as "server time not known yet", and zero is returned in
		// that case.
		if( ServerTime.GetCurrentUTCTime() != DateTime.MinValue )
		{
			TimeSpan refillTime = TimeSpan.FromSeconds( (Main.Instance.Settings.GetInt( "EnergyReplenishIntervalSeconds" )).Value );
			// Gives the time left in the current interval, counted from the last refill timestamp;
			// it is negative once the interval has passed but Update has not yet added the energy.
			TimeSpan timeLeft = refillTime - (ServerTime.GetCurrentUTCTime() - mLastUpdateTime);
			
			HdDebug.Log( "DDD: time to refill " + refillTime.ToString() + " " + ServerTime.GetCurrentUTCTime().ToString() + " " + mLastUpdateTime.ToString() );
			
			return timeLeft;
		}
		else
		{
			return new TimeSpan( 0 );
		}
	}

	/// <summary>
	/// Get the energy requirement based on the type of mission
	/// </summary>
	/// <param name="missionType">The type of mission: Story, Generic, Fighting Pit or Contract</param>
	/// <returns>The amount of energy required to proceed into this type of mission</returns>
	public static Int32 GetEnergyRequirementForMissionType(eMissionType missionType)
	{
		// Missions cost nothing until the tutorial is completed.
		if (!Singleton<TutorialManager>.Instance.IsCompleted)
		{
			return 0;
		}
		
		switch (missionType)
		{
		case eMissionType.StoryMission:
			return Main.Instance.Settings.GetInt("EnergyCostStoryMission").Value;
		case eMissionType.GenericMission:
			return Main.Instance.Settings.GetInt("EnergyCostGenericMission").Value;
		case eMissionType.FightingPit:
			return Main.Instance.Settings.GetInt("EnergyCostFightingPit").Value;
		case eMissionType.ContractFight:
			return Main.Instance.Settings.GetInt("EnergyCostContractFight").Value;
		default:
			// An unknown mission type is logged and costs nothing.
			HdDebug.Error(String.Format("Unexpected mission type {0} when trying to calculate energy requirements.", missionType.ToString()));
			return 0;
		}
	}
	
	public void Update()
	{
		// Wait until energy is set
		if( mEnergy == -1 )
		{
			return;
		}
		
		// No need to update timer if energy is at full
		if( mEnergy < MaxEnergy )
		{
			// Server time
			DateTime now = ServerTime.GetCurrentUTCTime();

			// This is firstTime in this session, set the Energy timer to start right away.
			if( mLastUpdateTime.Ticks == 0 )
			{
				mLastUpdateTime = now;
				Main.Instance.playerProfile.SetLastEnergyUpdateTime( now );
			}
			
			// Player Energy has dropped from full this frame, so reset last refill time.
			if( mEnergyLastUpdate == MaxEnergy )
			{
				// Restarts the interval from now, so time spent at full energy does not count
				// toward a refill.
				ResetEnergyRefillTimer( now );
			}
						
			// Time between each increment of energy, if any time has passed, add one energy for each interval.
			TimeSpan interval = TimeSpan.FromSeconds( (Main.Instance.Settings.GetInt( "EnergyReplenishIntervalSeconds" )).Value );
			TimeSpan elapsed = now - mLastUpdateTime;
			
			// Example: with a 300 s interval and 700 s elapsed, DivRem gives 2 energy and 100 s
			// left over. The timer is then set to now minus 100 s, so that progress carries into
			// the next unit.
			if( elapsed > interval )
			{
				long extraTime;
				long energy = Math.DivRem( elapsed.Ticks, interval.Ticks, out extraTime );
				AddEnergy( (Int32)energy );
				ResetEnergyRefillTimer( now - new TimeSpan( extraTime ) );
			}
		}
		
		// Keep track of last frame's Energy.
		mEnergyLastUpdate = mEnergy;
	}
	
	void ResetEnergyRefillTimer( DateTime serverTime )
	{
		mLastUpdateTime = serverTime;
		Main.Instance.playerProfile.SetLastEnergyUpdateTime( serverTime );
		Main.Instance.playerProfile.Save();
	}
}
