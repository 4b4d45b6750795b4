// Stand-in for the AdColony video-ad plugin: no ad network on this machine, so no rewarded video is ever
// available, and a request to show one ends at once without a reward.
using System;

public static class AdColony
{
	public delegate void V4VCResultDelegate(bool success, string name, int amount);

	public static event V4VCResultDelegate OnV4VCResult;
	public static event Action OnVideoStarted;
	public static event Action OnVideoFinished;

	public static void SetCustomID(string customId)
	{
		UnityEngine.Debug.Log("[AdColony] SetCustomID " + customId);
	}

	public static void Configure(string appVersion, string appId, string[] zoneIds)
	{
		UnityEngine.Debug.Log("[AdColony] Configure " + appId + " (no ads)");
	}

	public static bool IsV4VCAvailable()
	{
		return false;
	}

	public static int GetV4VCAmount()
	{
		return 0;
	}

	public static void ShowV4VC(bool showPopups)
	{
		UnityEngine.Debug.Log("[AdColony] ShowV4VC: no video");
		if (OnV4VCResult != null)
		{
			OnV4VCResult(false, string.Empty, 0);
		}
	}
}
