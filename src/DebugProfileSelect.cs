using UnityEngine;

// Debug mode that lists the debug profiles (Config/Debug/DebugProfiles.xml) as buttons; pressing
// one loads that profile file into the player's profile, saves it and returns to the world map.
public class DebugProfileSelect : GameMode
{
	GameObject mCenterList;
	DebugProfileManager mProfileManager;

	public DebugProfileSelect()
	{
		mMode = eMode.DebugProfileSelect;
		mProfileManager = new DebugProfileManager();
		BundleManager.Instance.LoadTextAsync(GameUtils.getConfigPath("Debug/DebugProfiles.xml"), mProfileManager.OnDataLoaded, BundleJob.AssetType.Config);
	}

	public override void Destroy()
	{
		if (mCenterList != null)
		{
			GameObject.DestroyImmediate(mCenterList);
		}
		mCenterList = null;
	}

	public override void OnAllAssetsLoaded()
	{
		mCenterList = GameObject.Instantiate(Resources.Load("Core/Prefabs/ModelViewer/CenterList")) as GameObject;
		Utils.SetParent(mCenterList.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);

		GameObject items = GameObject.Instantiate(Resources.Load("Core/Prefabs/ModelViewer/Items")) as GameObject;
		Utils.SetParent(items.transform, GameObjectUtils.FindChildRecursively(mCenterList, "CenterListBg").transform);
		items.transform.localPosition = Vector3.zero;

		GameObject buttonPrefab = Resources.Load("Core/Prefabs/ModelViewer/BattleSelectButton") as GameObject;
		foreach (DebugProfileData profile in mProfileManager.DataList)
		{
			GameObject button = GameObject.Instantiate(buttonPrefab) as GameObject;
			Utils.SetParent(button.transform, items.transform);
			UILabel label = button.GetComponentInChildren(typeof(UILabel)) as UILabel;
			label.text = profile.Name + "   " + profile.Description;
			button.GetComponentInChildren<UIButton>().SetDelegate(OnPressProfileButton, profile.Name);
		}
		items.GetComponent<UIGrid>().Reposition();
		AllAssetLoaded = true;
	}

	void OnPressProfileButton(UIButton button, string buttonID, string profileName)
	{
		DebugProfileData profile = mProfileManager.GetDataById(profileName);
		BundleManager.Instance.LoadTextAsync(profile.FilePath, OnProfileLoaded, BundleJob.AssetType.Config);
	}

	void OnProfileLoaded(object asset, string path, string assetId)
	{
		Main.Instance.playerProfile.OnDebugProfileLoaded(asset, path, assetId);
		Main.Instance.LoadWorldMapScene();
	}
}
