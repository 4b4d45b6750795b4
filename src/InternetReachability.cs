/*
 * Whether the device can reach the internet, as Application.internetReachability reports it.
 * Checked when created, every kCheckIntervalSeconds from Update, and at once by ForceUpdate.
 */
using UnityEngine;

public class InternetReachability
{
	private const float kCheckIntervalSeconds = 5.0f;

	private bool mReachable;
	private float mLastCheckTime;

	public InternetReachability()
	{
		ForceUpdate();
	}

	public bool Reachable
	{
		get { return mReachable; }
	}

	public void Update()
	{
		if (Time.realtimeSinceStartup - mLastCheckTime >= kCheckIntervalSeconds)
		{
			ForceUpdate();
		}
	}

	public void ForceUpdate()
	{
		bool reachable = Application.internetReachability != NetworkReachability.NotReachable;
		if (reachable != mReachable)
		{
			HdDebug.Log(string.Format("Internet reachable: {0}", reachable));
		}
		mReachable = reachable;
		mLastCheckTime = Time.realtimeSinceStartup;
	}
}
