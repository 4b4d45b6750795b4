/*
 * The running mean of the last N values added (N from Init). Before any value is added the
 * average is 0.
 */
public class AverageValue
{
	private float[] mSamples;
	private int mCount;
	private int mNext;
	private float mSum;

	public AverageValue()
	{
		Init(1);
	}

	public void Init(int sampleCount)
	{
		mSamples = new float[sampleCount > 0 ? sampleCount : 1];
		mCount = 0;
		mNext = 0;
		mSum = 0.0f;
	}

	public void AddValue(float value)
	{
		if (mCount == mSamples.Length)
		{
			mSum -= mSamples[mNext];
		}
		else
		{
			mCount++;
		}
		mSamples[mNext] = value;
		mSum += value;
		mNext = (mNext + 1) % mSamples.Length;
	}

	public float Average
	{
		get { return mCount > 0 ? mSum / mCount : 0.0f; }
	}
}
