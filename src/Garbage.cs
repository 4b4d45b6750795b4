/*
 * Forces garbage collections on a frame schedule read from settings. Init looks up two integer
 * settings and resets both counters. Update must be called once per frame, and does nothing until
 * Init has run. Each setting is a period in frames, and zero or less turns that kind of collection
 * off.
 */
using System;


public class Garbage : Singleton<Garbage>
{
	
	private SettingsInt mSettingOptimizedCollectionFrequency;
	private SettingsInt mSettingFullCollectionFrequency;
	
	private int mFullCollFrameCounter;
	private int mOptimizedCollFrameCounter;
	
	private bool mInitialised = false;

	
	public Garbage()
	{
	}

	
	public void Init()
	{
		Settings settings = Main.Instance.Settings;
		mSettingOptimizedCollectionFrequency = settings.GetInt("GcOptmizedCollFreq");
		mSettingFullCollectionFrequency = settings.GetInt("GcFullCollFreq");
		
		mFullCollFrameCounter = 0;
		mOptimizedCollFrameCounter = 0;

		mInitialised = true;
	}

	
	public void Update()
	{
		if (!mInitialised)
		{
			return;
		}
		
		// optimized collections

		if (mSettingOptimizedCollectionFrequency.Value > 0)
		{
			mOptimizedCollFrameCounter ++;

			// With a period of 3 the counter goes 1, 2, 3, so a collection runs on every third
			// Update and the counter restarts at zero.
			if (mOptimizedCollFrameCounter >= mSettingOptimizedCollectionFrequency.Value)
			{
				// Collects generation 0 only; Optimized lets the runtime skip the collection when
				// it judges it not worthwhile.
				GC.Collect(0, GCCollectionMode.Optimized);

				mOptimizedCollFrameCounter = 0;
			}
		}

		// full collections

		if (mSettingFullCollectionFrequency.Value > 0)
		{
			mFullCollFrameCounter ++;
			
			if (mFullCollFrameCounter >= mSettingFullCollectionFrequency.Value)
			{
				GC.Collect();

				mFullCollFrameCounter = 0;
			}
		}
	}

	
	public void Collect()
	{	
		GC.Collect();
	}

	
	public void DebugPrint()
	{
		for (int gen = 0; gen <= GC.MaxGeneration; gen++)
		{
			AddMessage(string.Format("Collection Count {0} = {1}.",
				gen, GC.CollectionCount(gen)));
		}

		AddMessage(string.Format("Max Generation = {0}.", GC.MaxGeneration));

		uint byteSize = (uint)GC.GetTotalMemory(false);
		// 2097152 bytes shows as 2MB.
		float megaByteSize = byteSize / 1048576.0f;
		AddMessage(string.Format("Total Memory = {0}B ({1}MB).",
			byteSize, megaByteSize));
	}

	
	private void AddMessage(string text)
	{
	}
}
