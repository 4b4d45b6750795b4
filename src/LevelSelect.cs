/*
 * OnAllAssetsLoaded builds the whole list under the centre UI anchor and then sets AllAssetLoaded;
 * Destroy removes it again. The items container and every button sit beneath mCenterList, so
 * destroying that one object takes all of them with it. Each button carries its scene name as the
 * delegate argument, and OnPressSceneButton looks the scene up again in HdSceneDataManager by that
 * name.
 */
using UnityEngine;

// Debug mode that lists every scene of SceneData marked level_select as a button; pressing one
// loads that scene (a fight scene with its battle selected, rules ignored).
public class LevelSelect : GameMode
{
	/// <summary>
	/// Root of everything this mode creates; it is null until the assets have loaded and again
	/// after Destroy.
	/// </summary>
	GameObject mCenterList;

	public LevelSelect()
	{
		mMode = eMode.LevelSelect;
	}

	public override void Destroy()
	{
		if (mCenterList != null)
		{
			GameObject.DestroyImmediate(mCenterList);
		}
		// Cleared so that a second Destroy call skips the destroy step.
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
		foreach (SceneData data in Singleton<HdSceneDataManager>.Instance.DataList)
		{
			// Unflagged scenes get no button, and neither does any scene whose mode is
			// LevelSelect.
			if (!data.ShowInLevelSelect || data.Mode == eMode.LevelSelect)
			{
				continue;
			}
			GameObject button = GameObject.Instantiate(buttonPrefab) as GameObject;
			Utils.SetParent(button.transform, items.transform);
			UILabel label = button.GetComponentInChildren(typeof(UILabel)) as UILabel;
			// Label reads the scene name, three spaces, then the mode.
			label.text = data.Scene + "   " + data.Mode;
			button.GetComponentInChildren<UIButton>().SetDelegate(OnPressSceneButton, data.Scene);
		}
		// Runs once, after all buttons are parented, so the grid lays them all out in a single
		// pass.
		items.GetComponent<UIGrid>().Reposition();
		AllAssetLoaded = true;
	}

	void OnPressSceneButton(UIButton button, string buttonID, string sceneName)
	{
		SceneData data = Singleton<HdSceneDataManager>.Instance.GetDataById(sceneName);
		if (data.Mode == eMode.FightScene)
		{
			LabourManager labourManager = Main.Instance.playerProfile.LabourManager;
			// Rules are switched off on the profile's labour manager before the battle is set from
			// the scene name and the scene is created.
			labourManager.IgnoreRules = true;
			labourManager.SetCurrentBattleAccordingToSceneName(sceneName);
			Main.Instance.CreateFightScene(sceneName);
		}
		else
		{
			Main.Instance.LoadScene(sceneName);
		}
	}
}
