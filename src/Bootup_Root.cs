using System.Collections;
using UnityEngine;

// The boot sequence Main leaves to the boot scene's root object: once the save file check is
// done, the content cache is brought up to date and the settings, every config and the profiles
// are loaded, each step waiting until BundleManager has finished the previous one's jobs; then
// the start scene (the world map) is loaded.
public class Bootup_Root : MonoBehaviour
{
	public static string StartScene = "worldmapScene";
	public static bool _isSaveFileCheckRunning = false;
	public static bool _saveFileCheckDone = false;

	private void Start()
	{
		StartCoroutine(Boot());
	}

	private IEnumerator Boot()
	{
		Main main = Main.Instance;
		while (!_saveFileCheckDone)
		{
			if (!_isSaveFileCheckRunning && !Main._pauseForGoogleSignIn)
			{
				main.CheckForSaveFile();
			}
			yield return null;
		}

		Singleton<CacheManager>.Instance.Initialize();

		BundleManager bundleManager = BundleManager.Instance;
		bundleManager.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/Settings.xml"), main.OnSettingsLoaded, BundleJob.AssetType.Config);
		while (bundleManager.IsBusy())
		{
			yield return null;
		}

		main.LoadXmlData();
		while (bundleManager.IsBusy())
		{
			yield return null;
		}

		main.PostConfigLoad();
		while (bundleManager.IsBusy())
		{
			yield return null;
		}

		main.PostProfileLoad();
		main.LoadScene(StartScene);
	}
}
