/*
 * Shows one package download entry with a label and a lock icon. Pressing download asks the
 * package manager to fetch the package stored by SetData; when that returns true, the labour
 * currently shown on the world map is marked as downloading and the map refreshes, and the entry
 * always destroys itself and saves the profile.
 */
using UnityEngine;

public class PackageDownload_GUI : MonoBehaviour
{
	public UISysFontLabel mText;
	public GameObject mLock;
	private string mPackageName;

	/// <summary>
	/// Keeps only the package name that OnDownloadPressed later uses.
	/// </summary>
	public void SetData(Labour labour, int labourIndex)
	{
		mPackageName = labour.LabourPackageData.PackageName;
	}

	public void SetText(string text)
	{
		mText.Text = text;
		mText.ForceUpdate = false;
	}

	public void SetLocked(Labour labour, bool status = true)
	{
		NGUITools.SetActive(mLock, status);
	}
	
	public void OnDownloadPressed ()
	{
		FrontEndWorldMap frontEnd = Main.Instance.CurrentGameMode as FrontEndWorldMap;

		if(Main.Instance.PackageDataManager.DownloadPackage(mPackageName))
		{ // this bit only happens if the bundles don't entirely exist in some form or another...

			// The labour comes from the world map's showing index, not from SetData.
			Labour labour = Main.Instance.playerProfile.LabourManager.AllLabours[frontEnd.WorldMapController.ShowingLabourIndex];
			labour.BundleDownloadedState = Labour.eDownloadState.Downloading;

			frontEnd.WorldMapController.ShowDownloadProgress(labour);
			frontEnd.WorldMapController.UpdatePackageDownloadInfo();
		}

		// Runs whether or not a download started.
		NGUITools.Destroy(gameObject);
		Main.Instance.playerProfile.Save();
	}
}
