/*
 * Drives the pause menu. Start binds each listed button's release to ProcessButtons, keyed by the
 * button's GameObject name, hides Quit while the tutorial is enabled, and hides the debug
 * container. ProcessButtons plays a click and handles health and block refills, resume through
 * CombatController, and quit. Quitting a fighting pit mission first hides the gameplay stack top
 * and asks for confirmation in a two-button popup; its Ok and Cancel callbacks either quit or
 * restore the hidden panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class PauseUIScript : MonoBehaviour
{
    public List<UIImageButton> mAllButtons;

    public GameObject mDebugContainer;
    
    // Use this for initialization
    void Start()
    {	
        for (int i = 0; i < mAllButtons.Count; ++i)
        {
            mAllButtons[i].SetOnReleased(ProcessButtons, mAllButtons[i].gameObject.name);

            if (mAllButtons[i].gameObject.name == "Quit")
            {
                NGUITools.SetActive(mAllButtons[i].gameObject, !Singleton<TutorialManager>.Instance.IsEnabled);
            }
        }

        if (mDebugContainer != null)
        {
            mDebugContainer.SetActive( false );
        }
    }
    
    // Update is called once per frame
    void Update()
    {
    }

 	/// <summary>
 	/// Only the Resume key is forwarded; any other userData is ignored.
 	/// </summary>
 	public void ProcessAndroidButton(UIImageButton button, string userData)
    {
        switch (userData)
        {
        case "Resume":
            ProcessButtons(button, userData);
            break;
        }
    }


    private void ProcessButtons(UIImageButton button, string userData)
    {
        Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();

        CombatController combat = CombatController.Instance;

        switch (userData)
        {
            case "RefillHealth":
                // Every selected player is refilled, but only the current player's stats reach the
                // combat controller, with 0 as the second argument; the HUD's animated bars are
                // then reset.
                for (int i = 0; i < Main.Instance.playerProfile.PlayerManager.SelectedPlayers.Length; ++i)
                {
                    PlayerInfoData playerInfo = Main.Instance.playerProfile.PlayerManager.SelectedPlayers[i];
                    playerInfo.Config.Stats.CurrentHp = playerInfo.Config.Stats.TotalHp;
                }

                if (combat != null)
                {
                    var stats = Main.Instance.playerProfile.PlayerManager.CurrentPlayerConfig.Stats;
                    combat.PlayerHitPointsChanged(stats.CurrentHp, 0.0f, stats.TotalHp, null);
                }

                FightScene fightScene = Main.Instance.CurrentGameMode as FightScene;
                if (fightScene != null)
                {
                    Hud gameHud = fightScene.GameHud;
                    if (gameHud != null)
                    {
                        gameHud.ResetAnimatedBarValuesForPlayer();
                    }
                }
            break;

            case "RefillBlock":
                for (int i = 0; i < Main.Instance.playerProfile.PlayerManager.SelectedPlayers.Length; ++i)
                {
                    PlayerInfoData playerInfo = Main.Instance.playerProfile.PlayerManager.SelectedPlayers[i];
                    playerInfo.Config.Stats.CurrentFightStamina = playerInfo.Config.Stats.TotalFightStamina;
                }

                // Runs the stamina change delegates with a change of 0.0 once every selected
                // player's stamina is full.
                combat.PlayerControllerWrapper.ExecuteStaminaChangeDelegates(0.0f);

                FightScene fightScene2 = Main.Instance.CurrentGameMode as FightScene;
                if (fightScene2 != null)
                {
                    Hud gameHud = fightScene2.GameHud;
                    if (gameHud != null)
                    {
                        gameHud.ResetAnimatedBarValuesForPlayer();
                    }
                }
            break;

            case "Resume":
                if (combat != null)
                {
                    // Resume is handled by CombatController.PauseGame.
                    combat.PauseGame();
                }
            break;

            case "Quit":
                // Follows the chain from the profile's labour manager to the current labour's
                // selected mission to decide whether confirmation is needed.
                if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().IsFightingPit)
                {
                    // Hides the gameplay stack top before the popup appears; OnCancelPressed makes
                    // it visible again.
                    Main.Instance.GamePlayUIManager.SetVisibilityOfTOS(false);

                    PopUpTwoButton popupTwoButton = Main.Instance.PopUpUIManager.InitializePopUpTwoButton();
                    if (popupTwoButton != null)
                    {
                        popupTwoButton.SetTitle(LocaleManager.GetString("warning"));

                        string message = LocaleManager.GetString("fighting_pit_quit_confirmation");
                        popupTwoButton.SetUserText(message);

                        // The Ok and Cancel callbacks are given null user data.
                        popupTwoButton.SetDelegates(OnOkPressed, OnCancelPressed, null, null);
                    }
                    else
                    {
                        HdDebug.Log("Could not show PopUpTwoButton");
                    }
                }
                else
                {
                    QuitBattle();
                }
            break;
        }
    }

    private void OnOkPressed(object userData)
    {
        Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
        // Removes the confirmation popup from the popup stack before quitting.
        Main.Instance.PopUpUIManager.DestroyTOS();

        QuitBattle();
    }

    private void OnCancelPressed(object userData)
    {
        Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
        Main.Instance.PopUpUIManager.DestroyTOS();
        Main.Instance.GamePlayUIManager.SetVisibilityOfTOS(true);
    }

    private void QuitBattle()
    {
        // Order matters: combat ends first, then the gameplay UI stack is destroyed, then the
        // world map scene loads.
        CombatController.Instance.QuitBattle();

        Main.Instance.GamePlayUIManager.DestroyStack();
        Main.Instance.LoadWorldMapScene();
    }
}
