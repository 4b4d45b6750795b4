using UnityEngine;

// The fight's clock. DeltaTime follows the engine's time scale, so slow motion slows it down;
// RealDeltaTime is the same frame in real seconds. Both stop while the fight is paused.
public class CombatTime
{
	private float mDeltaTime;
	private float mRealDeltaTime;
	private bool mPaused;

	public float DeltaTime
	{
		get { return mDeltaTime; }
	}

	public float RealDeltaTime
	{
		get { return mRealDeltaTime; }
	}

	public bool Paused
	{
		get { return mPaused; }
		set { mPaused = value; }
	}

	// frameDeltaTime is the scaled frame time the game mode receives.
	public void Update(float frameDeltaTime)
	{
		if (mPaused)
		{
			mDeltaTime = 0f;
			mRealDeltaTime = 0f;
			return;
		}
		mDeltaTime = frameDeltaTime;
		mRealDeltaTime = Time.timeScale > 0f ? frameDeltaTime / Time.timeScale : 0f;
	}
}
