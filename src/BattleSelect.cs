/*
 * Debug menu mode that lists every story and generic mission battle as a button and jumps straight
 * into the chosen fight. OnAllAssetsLoaded builds a scroll list from prefabs under the centre UI
 * anchor. Each button carries its battle's name, and pressing it selects that battle with rules
 * ignored and loads the battle's scene. Destroy removes the list root, which holds the grid and
 * the buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleSelect : GameMode
{
    GameObject mCenterList;
    UIGrid mScrollList;

    public BattleSelect()
    {
        mMode = eMode.BattleSelect;
    }

    ~BattleSelect()
    {

    }

    public override void Destroy()
    {
        if (mCenterList != null)
        {
            // DestroyImmediate removes the list and its children at once, not at the end of the
            // frame.
            GameObject.DestroyImmediate(mCenterList);
        }
        mCenterList = null;
        mScrollList = null;
    }

    public override void Update(float deltaTime)
    {

    }
    public override void LateUpdate()
    {

    }

    public override void OnAllAssetsLoaded()
    {
        CreateBattleButtons();
    }

    void CreateBattleButtons()
    {
        mCenterList = GameObject.Instantiate(Resources.Load("Core/Prefabs/ModelViewer/CenterList")) as GameObject;

        Utils.SetParent(mCenterList.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);

        GameObject centerListBg = GameObjectUtils.FindChildRecursively(mCenterList, "CenterListBg");

        // Add right arrow button
        GameObject tempGO = GameObjectUtils.FindChildRecursively(mCenterList, "Sprite");
        // Adds 100 to the arrow sprite's x scale, which stretches it horizontally.
        tempGO.GetComponent<UISprite>().transform.localScale += Vector3.right * 100f;

        // Create items to be placed in the list
        GameObject items = GameObject.Instantiate(Resources.Load("Core/Prefabs/ModelViewer/Items")) as GameObject;

        Utils.SetParent(items.transform, centerListBg.transform);
        items.transform.localPosition = Vector3.zero;

        // get center grid
        mScrollList = items.GetComponent<UIGrid>();

        // create buttons
        GameObject buttonPrefab = Resources.Load("Core/Prefabs/ModelViewer/BattleSelectButton") as GameObject;
        
        List<BattleData> battleData = Main.Instance.playerProfile.LabourManager.GetAllBattleData(eMissionType.StoryMission);
        battleData.AddRange(Main.Instance.playerProfile.LabourManager.GetAllBattleData(eMissionType.GenericMission));

        foreach (BattleData eachBattleData in battleData)
        {
            // The battle name and scene name are joined by three spaces, so a battle X in scene Y
            // shows as "X   Y".
            string buttonTitle = eachBattleData.Name + "   " + eachBattleData.SceneName;
            GameObject button = GameObject.Instantiate(buttonPrefab) as GameObject;
            Utils.SetParent(button.transform, items.transform);

            UIButton uiButton = button.GetComponentInChildren<UIButton>();
            UILabel label = button.GetComponentInChildren(typeof(UILabel)) as UILabel;
            label.text = buttonTitle;

            // The battle name is passed as the id argument, and OnPressBattleButton uses it to
            // select the battle.
            uiButton.SetDelegate(OnPressBattleButton, eachBattleData.Name);
        }

        // Runs once, after every button is added, so the grid lays them all out together.
        mScrollList.Reposition();
    }

    void OnPressBattleButton(UIButton button, string buttonID, string id)
    {
        // IgnoreRules is set before the battle is selected and stays on when the fight scene
        // starts.
        Main.Instance.playerProfile.LabourManager.IgnoreRules = true;
        Main.Instance.playerProfile.LabourManager.SetCurrentBattleAccordingToBattleName(id);
        Main.Instance.CreateFightScene(Main.Instance.playerProfile.LabourManager.CurrentBattleData.SceneName);
    }

}
