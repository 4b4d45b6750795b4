/*
 * Drives tutorial steps by testing lists of conditions and running lists of events, each held as a
 * type plus a comma-separated args string. Condition checks and event execution both first look at
 * Main.Instance.CurrentGameMode: a fight scene routes to the fight variant, the world map to the
 * menu variant, and any other or missing mode yields false. The mode-specific condition checkers
 * handle their own types and fall back to TryCheckingGenericCondition for the rest, while
 * IsUserEventValid separately matches button and scratch input. Several args lists are indexed by
 * the current tutorial's StepPlayCount, so one entry can carry a different value for each play of
 * a step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;


/// <summary>
/// Utility methods realting to tutorials.
/// </summary>
public class TutorialUtils
{
	public TutorialUtils()
	{
	}
	
	/// <summary>
	/// Check if the user event is valid for the given conditions.
	/// </summary>
	/// <param name='conditions'>
	///  list of conditions
	/// </param>
	/// <param name='type'>
	/// the type of condition to compare
	/// </param>
	/// <param name='arg'>
	/// Arg.
	/// </param>
	public static bool IsUserEventValid(List<TutorialData.Condition> conditions, TutorialData.eCondition type, string arg)
	{
		// Returns true on the first condition that matches. Conditions of other types, or whose
		// type differs from the requested one, are passed over, so an empty list gives false.
		foreach (TutorialData.Condition condition in conditions) {
			if (condition.type == TutorialData.eCondition.ButtonPressed) {
				// args is a string here, so Contains is a substring test: args "btnPlay,btnShop"
				// with arg "btnShop" matches.
				if (condition.type == type && condition.args.Contains(arg)) {
					return true;
				}
			} else if (condition.type == TutorialData.eCondition.ButtonReleased) {
				if (condition.type == type && condition.args.Contains(arg)) {
					return true;
				}
			} else if (condition.type == TutorialData.eCondition.Scratch) {
				// With empty args, any event of the requested Scratch type passes; otherwise args
				// lists one expected value per play of the step.
				if (string.IsNullOrEmpty(condition.args)) {
                    // no args to check, just any scratch is okay
					if (condition.type == type) {
						return true;
					}
				} else {
                    // multiple args, check for the current step counter
					string[] conditionArgs = condition.args.Split(',');
					// Picks the entry for the current play, with StepPlayCount used as a 1-based
					// index: args "up,down" with StepPlayCount 2 expects arg "down".
					if (condition.type == type && arg == conditionArgs[Singleton<TutorialManager>.Instance.CurrentTutorial.StepPlayCount - 1]) {
						return true;
					}
				}
			}
		}
		
		return false;
	}

    /// <summary>
    /// Executes the events based on the current game mode
    /// </summary>
    /// <returns><c>true</c>, if all events or executed, <c>false</c> otherwise.</returns>
    public static bool TryExecuteEvents(List<TutorialData.EventItem> events)
    {
        // Dispatches on the active game mode. A null mode, or one that is neither fight nor world
        // map, returns false without running any event.
        GameMode currentGameMode = Main.Instance.CurrentGameMode;
        if (currentGameMode != null) {
            if (currentGameMode.Mode == GameMode.eMode.FightScene) {
                FightScene fightScene = currentGameMode as FightScene;
                return TryExecuteFightEvents(events, fightScene);
            } else if (currentGameMode.Mode == GameMode.eMode.WorldMap) {
                FrontEndWorldMap worldMap = currentGameMode as FrontEndWorldMap;
                return TryExecuteMenuEvents(events, worldMap);
            }
        }
        return false;
    }
	/// <summary>
	/// Executes the events in menu state.
	/// </summary>
	/// <returns><c>true</c>, if all events or executed, <c>false</c> otherwise.</returns>
	/// <param name='events'>
	/// the list of events.
	/// </param>
	private static bool TryExecuteMenuEvents(List<TutorialData.EventItem> events, FrontEndWorldMap worlmapMode)
	{
		// An empty list counts as fully executed.
		if (events.Count == 0) {
			return true;
		}

		// Stays true unless an event type has no branch below. Every handled event is run
		// regardless of the ones before it.
		bool result = true;
		foreach (TutorialData.EventItem eventItem in events) {
			// EnableButtons and DisableButtons pass the comma-split names to the same helper under
			// the NGUI camera and differ only in the final flag.
			if (eventItem.type == TutorialData.eEventType.EnableButtons) {
                // enable buttons
				GameUtils.EnableButtonsForTutorial(Main.Instance.NGuiCamera.transform, 
				                                   eventItem.args.Split(','), 
				                                   true);
			} else if (eventItem.type == TutorialData.eEventType.DisableButtons) {
                // disable buttons
				GameUtils.EnableButtonsForTutorial(Main.Instance.NGuiCamera.transform, 
				                                   eventItem.args.Split(','), 
				                                   false);
			} else if (eventItem.type == TutorialData.eEventType.EnableStoreItemButtons) {
                // Store buttons are matched by their item's ObjectID rather than by name. Each
                // match gets its collider switched on and its GameObject renamed to that ID.
                string[] storeItemIDs = eventItem.args.Split(',');
                List<string> enableItemIDs = new List<string>(storeItemIDs);
                PlayerStoreItemButtonUI[] playerStoreItemUIList = Main.Instance.NGuiCamera.GetComponentsInChildren<PlayerStoreItemButtonUI>();
                foreach (PlayerStoreItemButtonUI playerStoreItemUI in playerStoreItemUIList) {
                    if (enableItemIDs.Contains(playerStoreItemUI.ItemData.ObjectID)) {
                        playerStoreItemUI.gameObject.collider.enabled = true;
                        playerStoreItemUI.name = playerStoreItemUI.ItemData.ObjectID;
                    }
                }
			} else if (eventItem.type == TutorialData.eEventType.ShowButtons) {
                // show buttons
				Singleton<TutorialManager>.Instance.CurrentTutorial.ShowUIButtons(eventItem.args.Split(','));
			} else if (eventItem.type == TutorialData.eEventType.ShowHint) {
                // show nudge hint
                Singleton<TutorialManager>.Instance.ShowTextHint(eventItem.args, false);
			} else if (eventItem.type == TutorialData.eEventType.ShowHintOkButton) {
                // show nudge text and okay button
                Singleton<TutorialManager>.Instance.ShowTextHint(eventItem.args, true);
			} else if (eventItem.type == TutorialData.eEventType.HideHint) {
				// hide nudge hint and tutorial icon
                Main.Instance.GamePlayUIManager.DestroyTOS();
				// HideHint removes both the hint popup and the hand icon, so it also clears a hand
				// hint shown by ShowHandHint.
				Singleton<TutorialManager>.Instance.HideHandIcon();
			} else if (eventItem.type == TutorialData.eEventType.ShowHandHint) {
                // show the hand hint to point to a UI element e.g btn#### (for stores)
				Singleton<TutorialManager>.Instance.ShowHandIcon(eventItem.args, Main.Instance.NGuiCamera.transform, string.Empty);
			} else if (eventItem.type == TutorialData.eEventType.HideHandHint) {
				// HideHandHint removes only the hand icon and leaves any text hint in place.
				Singleton<TutorialManager>.Instance.HideHandIcon();
			} else if (eventItem.type == TutorialData.eEventType.ShowHandHintDrag) {
                // show the hand hint to point to a UI element e.g btn#### and drag it to portrait
                Singleton<TutorialManager>.Instance.ShowHandIcon(eventItem.args, Main.Instance.NGuiCamera.transform, "PlayerIconDrag");
			} else if (eventItem.type == TutorialData.eEventType.GoToMenuState) {
				// goto some state automatically
				if (eventItem.args == "HeroSelection") {
					// Only "HeroSelection" is acted on; other args do nothing and still count as
					// executed. The back button delegate is cleared and the UI stack destroyed
					// before the hero selection screen is loaded.
					Main.Instance.UITopBar.SetBackButtonDelegate(null);
					worlmapMode.WorldMapUIManager.DestroyStack();
					worlmapMode.LoadHeroSelectionScreen(false);
				}
			} else if (eventItem.type == TutorialData.eEventType.ForceFinishStep) {
                // Passes args straight to CheckAndFinishStep on the current tutorial.
                Singleton<TutorialManager>.Instance.CurrentTutorial.CheckAndFinishStep(eventItem.args);
            } else if (eventItem.type == TutorialData.eEventType.SkipHeroSelection) {
                // Boolean.Parse accepts only "true" or "false", in any case and with surrounding
                // whitespace; any other text throws FormatException.
                Singleton<TutorialManager>.Instance.SkipHeroSelction = Boolean.Parse(eventItem.args);
            } else if (eventItem.type == TutorialData.eEventType.GiveRequiredCurrencyForItem) {
                // args is "itemId" or "itemId,level". With only one entry, the level-0 cost set on
                // the next line stays in use.
                string[] arguments = eventItem.args.Split(',');
                // item id, stat level
                ItemData data = Singleton<HdItemDataManager>.Instance.GetDataById(arguments[0]);
                Cost purchaseCost = data.GetCost(0); // default is level 0 (if no argument)
                if (arguments.Length == 2) {
                    int upgradeLevel = Int32.Parse(arguments[1]);
                    purchaseCost = data.GetCost(upgradeLevel);
                }
                // get the required amount of currency for this purchase
                PlayerClientProfile playerProfile = Main.Instance.playerProfile;
                // hard currency
                if (playerProfile.CurrentHardCurrency < purchaseCost.HardCurrency) {
                    // Tops the balance up to the cost instead of adding the whole cost: a hard
                    // cost of 50 with 30 held adds 20, and holding 60 adds nothing.
                    playerProfile.AddHardCurrency(purchaseCost.HardCurrency - playerProfile.CurrentHardCurrency, 
                        PlayerClientProfile.EconomyType.Mission, "Reward", "MissionReward", false);
                }
                // soft currency
                if (playerProfile.CurrentSoftCurrency < purchaseCost.SoftCurrency) {
                    // Soft currency is topped up the same way, independently of the hard-currency
                    // check.
                    playerProfile.AddSoftCurrency(purchaseCost.SoftCurrency - playerProfile.CurrentSoftCurrency, 
                        PlayerClientProfile.EconomyType.Mission, "Reward", "MissionReward", false);
                }
            } else if (eventItem.type == TutorialData.eEventType.InitGameCenter) {
                Singleton<HdGameCenter>.Instance.Init();
            } else if (eventItem.type == TutorialData.eEventType.TutorialFinished) {
                // analytics and GC stats
                PluginUtils.TrackTutorialComplete();
                // TutorialFinished reports completion both through PluginUtils and through
                // AnalyticsEvents.
                AnalyticsEvents.TutorialFinished();
            } else if (eventItem.type == TutorialData.eEventType.StartIntroCutScene) {
                // Reads the mode again from Main.Instance instead of using the worlmapMode
                // parameter. When this is reached through TryExecuteEvents, both come from the
                // same CurrentGameMode.
                FrontEndWorldMap worldMapMode = Main.Instance.CurrentGameMode as FrontEndWorldMap;
                worldMapMode.WorldMapController.ShowIntroCutScene(true);
            } else if (eventItem.type == TutorialData.eEventType.SetSelectedHero) {
                PlayerManager playerManager = Main.Instance.playerProfile.PlayerManager;
                // Selects the first hero whose ObjectId equals args; if none matches, the current
                // player is left unchanged.
                PlayerInfoData[] allPlayers = playerManager.AllPlayers;
                for (int i = 0; i < allPlayers.Length; i++) {
                    if (allPlayers[i].HeroData.ObjectId == eventItem.args) {
                        playerManager.SetCurrentPlayer(i);
                        break;
                    }
                }
            } else {
                // An unrecognised event type marks the list as not fully executed, but the loop
                // still runs the events after it.
                result = false;
            }
		}
		
		return result;
	}

	/// <summary>
	/// Executes the events in fight.
	/// </summary>
	/// <returns><c>true</c>, if all events or executed, <c>false</c> otherwise.</returns>
	/// <param name='events'>
	/// the list of events.
	/// </param>
	/// <param name='fightMode'>
	/// the fight screen
	/// </param>
	private static bool TryExecuteFightEvents(List<TutorialData.EventItem> events, FightScene fightMode)
	{
		// An empty list counts as fully executed.
		if (events.Count == 0) {
			return true;
		}
		
		// Besides unknown types, combat-only events that arrive while no combat is in progress set
		// this to false. Those events are skipped and the remaining ones still run.
		bool result = true;
        foreach (TutorialData.EventItem eventItem in events) {
			// In a fight, buttons are searched under the HUD root transform instead of the NGUI
			// camera used in menus.
			if (eventItem.type == TutorialData.eEventType.EnableButtons) {
                // enable buttons
	            GameUtils.EnableButtonsForTutorial(fightMode.GameHud.RootHUDTransform, 
	                                               eventItem.args.Split(','), 
	                                               true);
			} else if (eventItem.type == TutorialData.eEventType.DisableButtons) {
                // disable buttons
	            GameUtils.EnableButtonsForTutorial(fightMode.GameHud.RootHUDTransform, 
	                                               eventItem.args.Split(','), 
	                                               false);
			} else if (eventItem.type == TutorialData.eEventType.ShowButtons) {
                // show buttons
	            Singleton<TutorialManager>.Instance.CurrentTutorial.ShowUIButtons(eventItem.args.Split(','));
			} else if (eventItem.type == TutorialData.eEventType.EnableScratch) {
                // enable or disable scratch
                if (CombatController.Instance.IsCombatInProgress()) {
	                // args "true" or "false" switches whether the player controller handles
	                // gestures.
	                CombatController.Instance.PlayerControllerWrapper.CanHandleGesture = Boolean.Parse(eventItem.args);
                } else {
                    result = false;
                }
			} else if (eventItem.type == TutorialData.eEventType.ShowHint) {
                // show nudge hint
                Singleton<TutorialManager>.Instance.ShowTextHint(eventItem.args, false);
			} else if (eventItem.type == TutorialData.eEventType.ShowHintOkButton) {
                // show nudge text and okay button
                Singleton<TutorialManager>.Instance.ShowTextHint(eventItem.args, true);
			} else if (eventItem.type == TutorialData.eEventType.ShowAttackHint) {
                // pick the right attack hint string from enemy stages
                string[] attackStrings = eventItem.args.Split(',');
                // args has the form "nameA#nameB,hint1,hint2". The first entry holds attack names
                // split on '#' and is indexed with StepPlayCount - 1, while the hint is entry
                // StepPlayCount; with StepPlayCount 1 that gives nameA and hint1.
                string[] attackNames = attackStrings[0].Split('#');
	            Main.Instance.GamePlayUIManager.ShowAttackHint(attackNames[Singleton<TutorialManager>.Instance.CurrentTutorial.StepPlayCount - 1], attackStrings[Singleton<TutorialManager>.Instance.CurrentTutorial.StepPlayCount]);
			} else if (eventItem.type == TutorialData.eEventType.HideHint || eventItem.type == TutorialData.eEventType.HideAttackHint) {
                // hide nudge hint, top bar attack hint and tutorial icon
                Main.Instance.GamePlayUIManager.DestroyTOS();
	            // HideHint and HideAttackHint share this branch, which removes the popup and the
	            // hand icon together.
	            Singleton<TutorialManager>.Instance.HideHandIcon();
			} else if (eventItem.type == TutorialData.eEventType.HideHandHint) {
                // hide hand/mouse icon
	            Singleton<TutorialManager>.Instance.HideHandIcon();
			} else if (eventItem.type == TutorialData.eEventType.PauseFight) {
                // pause co-ordination controller
                if (CombatController.Instance.IsCombatInProgress()) {
                    // Pause and resume act only during combat; otherwise the event is counted as
                    // not executed.
                    CombatController.Instance.PausePlayerEnemyControllers();
                } else {
                    result = false;
                }
			} else if (eventItem.type == TutorialData.eEventType.ResumeFight) {
                // resume co-ordination controller
                if (CombatController.Instance.IsCombatInProgress()) {
                    CombatController.Instance.ResumePlayerEnemyControllers();
                } else {
                    result = false;
                }
			} else if (eventItem.type == TutorialData.eEventType.EnemyChangeStageCombo) {
                // forcefully change enemy combo
                if (CombatController.Instance.IsCombatInProgress()) {
                    CombatController.Instance.EnemyControllerWrapper.VerifyStageChange(true);
                } else {
                    result = false;
                }
			} else if (eventItem.type == TutorialData.eEventType.SetEnemyStamina) {
                // set enemy's stamina to a fixed value
                if (CombatController.Instance.IsCombatInProgress()) {
                    // Parsed with the invariant culture, so a value such as "0.5" reads the same
                    // under every device locale.
                    CombatController.Instance.EnemyControllerWrapper.EnemyRunTimeData.CurrentFightStamina = Single.Parse(eventItem.args, CultureInfo.InvariantCulture);
                } else {
                    result = false;
                }
			} else if (eventItem.type == TutorialData.eEventType.SetEnemyState) {
                // set enemy's state to specific state
                if (CombatController.Instance.IsCombatInProgress()) {
                    // Only "StateVulnerable" and "StateIdle" are acted on; any other args leave
                    // the enemy unchanged and still count as executed. For vulnerable, the Block
                    // cause and DontExitState are set on the state before SetVulnerable is called.
                    if (eventItem.args == "StateVulnerable") {
                        CombatController.Instance.EnemyControllerWrapper.StateVulnerable.SetVulnerableCause(CombatEnums.VulnerableCause.Block);
	                    CombatController.Instance.EnemyControllerWrapper.StateVulnerable.DontExitState = true;
	                    CombatController.Instance.EnemyControllerWrapper.SetVulnerable();
                    } else if (eventItem.args == "StateIdle") {
                        CombatController.Instance.EnemyControllerWrapper.ForceIdle();
                    }
                } else {
                    result = false;
                }
			} else if (eventItem.type == TutorialData.eEventType.SetPlayerState) {
                // set player's state to specif state
                if (CombatController.Instance.IsCombatInProgress()) {
                    if (eventItem.args == "StateIdle") {
                        // A blocking player is taken out through the block state's own
                        // InterruptState; otherwise ForceIdle is used.
                        if (CombatController.Instance.PlayerControllerWrapper.IsBlocking()) {
                            CombatController.Instance.PlayerControllerWrapper.StateBlock.InterruptState();
                        } else {
                            CombatController.Instance.PlayerControllerWrapper.ForceIdle();
                        }
                    }
                } else {
                    result = false;
                }
			} else if (eventItem.type == TutorialData.eEventType.FillCombo) {
                // fill combo based on current scratch count
                if (CombatController.Instance.IsCombatInProgress()) {
	                // The value passed is StepPlayCount divided by the current step's RepeatCount,
	                // tying the bar to how many of the step's plays have happened.
	                CombatController.Instance.TutorialFillComboBar(Singleton<TutorialManager>.Instance.CurrentTutorial.StepPlayCount / 
	                                                               Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.RepeatCount);
                } else {
                    result = false;
                }
			} else if (eventItem.type == TutorialData.eEventType.EnableStageVariation) {
                // enable enemy stage variation
                if (CombatController.Instance.IsCombatInProgress()) {
	                // args "true" or "false" decides whether the enemy may vary its attack stages.
	                // CheckForParryTutorialSuccess below resets those variations.
	                CombatController.Instance.EnemyControllerWrapper.CanChangeAttackStage = Boolean.Parse(eventItem.args);
                } else {
                    result = false;
                }
			} else if (eventItem.type == TutorialData.eEventType.ShowHandHint) {
                // show the hand hint to point to a UI element e.g btnparry
				Singleton<TutorialManager>.Instance.ShowHandIcon(eventItem.args, fightMode.GameHud.RootHUDTransform, string.Empty);
			} else if (eventItem.type == TutorialData.eEventType.ForceFinishStep) {
                Singleton<TutorialManager>.Instance.CurrentTutorial.CheckAndFinishStep(eventItem.args);
            } else if (eventItem.type == TutorialData.eEventType.CheckForParryTutorialSuccess) {
                if (CombatController.Instance.IsCombatInProgress()) {
                    // The required parry count comes from the tutorial_parry_success_count
                    // setting, the same one the CheckParryCount condition reads.
                    int parryCount = Main.Instance.Settings.GetInt("tutorial_parry_success_count").Value;
                    if (Singleton<TutorialManager>.Instance.CurrentTutorial.ParryCount < parryCount) {
                        // player wasn't able to make parry attempt after a number of covered enemy attacks
	                    Singleton<TutorialManager>.Instance.CurrentTutorial.GotoStep(1);
                        CombatController.Instance.EnemyControllerWrapper.ResetStageVariations();
                        Singleton<TutorialManager>.Instance.ShowPauseHint("TT5");
                    }
                } else {
                    result = false;
                }
			} else if (eventItem.type == TutorialData.eEventType.SetEnemyGodMode) {
                // Enable/Disable enemy's immortality
                if (CombatController.Instance.IsCombatInProgress()) {
                    CombatController.Instance.EnemyControllerWrapper.EnemyImmortal = Boolean.Parse(eventItem.args);
                } else {
                    result = false;
                }
            } else if (eventItem.type == TutorialData.eEventType.StartHeliosEffect) {
                // vignetting effect
                if (CombatController.Instance.IsCombatInProgress()) {
                    // Switches on the vignetting settings component found on the loaded scene's
                    // post-process config.
                    Main.Instance.LoadedSceneData.PostProcessConfig.GetComponent<VignettingPostEffectSettings>().enabled = true;
                } else {
                    result = false;
                }
            } else if(eventItem.type == TutorialData.eEventType.InitGameCenter){
				Singleton<HdGameCenter>.Instance.Init();
			} else if (eventItem.type == TutorialData.eEventType.TutorialFinished) {
                // analytics and GC stats
                PluginUtils.TrackTutorialComplete();
                AnalyticsEvents.TutorialFinished();
            } else {
                // An unrecognised event type marks the list as not fully executed, but the loop
                // still runs the events after it.
                result = false;
            }
		}
		
		return result;
	}
	
	/// <summary>
	/// Checks the generic conditions.
	/// </summary>
	/// <returns><c>true</c> if generic conditions are true <c>false</c> otherwise.</returns>
	/// <param name='conditions'>
	/// list of conditions
	/// </param>
    public static bool TryCheckingGenericConditions(List<TutorialData.Condition> conditions)
	{
		// An empty list passes. Otherwise every condition must pass, and checking stops at the
		// first failure.
		if (conditions.Count == 0) {
            return true;
		}
		
		foreach (TutorialData.Condition condition in conditions) {
			if (!TryCheckingGenericCondition(condition)) {
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Check for valid generic conditions.
	/// </summary>
	/// <param name='cond'>
	///  the Condition to check validity
	/// </param>
	public static bool TryCheckingGenericCondition(TutorialData.Condition cond)
	{
		// args is "MissionType,count". It passes once the current labour's mission of that type
		// has CurrentBattleIndex strictly above count; for example, count 2 needs index 3 or more.
		if (cond.type == TutorialData.eCondition.CompletedBattle) {
			string[] conditionArgs = cond.args.Split(',');
			eMissionType missionType;
			HdUtils.stringToEnum<eMissionType>(conditionArgs[0], out missionType);
			int minCount = int.Parse(conditionArgs[1]);
			Mission currentMission = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetMissionOfType(missionType);
			if (currentMission.CurrentBattleIndex > minCount) {
				return true;
			}
		} else if (cond.type == TutorialData.eCondition.ItemPurchased) {
            // Passes when the player owns at least one of the item whose id is the whole args
            // string.
            InventoryItem item = Main.Instance.playerProfile.PlayerInventory.GetItem(cond.args);
            if (item != null && item.Amount > 0) {
                return true;
            }
		} else if (cond.type == TutorialData.eCondition.ItemUpgradePurchased) {
			string[] conditionArgs = cond.args.Split(',');
			// conditionArgs[0] - item bought
			InventoryItem item = Main.Instance.playerProfile.PlayerInventory.GetItem(conditionArgs[0]);
			// conditionArgs[1] - upgrade level
			int upgradeLevel = Int32.Parse(conditionArgs[1]);
			// args is "itemId,level". The item must be owned and upgraded to at least that level,
			// so level 2 passes for UpgradeLevel 2 or 3.
			if (item != null && item.Amount > 0 && item.UpgradeLevel >= upgradeLevel) {
				return true;
			}
		} else  if (cond.type == TutorialData.eCondition.WaitTime) {
			// wait for certain time after the tutorial steps finish executing
			// args - time
			string[] waitTimes = cond.args.Split(',');
			// Holds one wait time per play of the step, parsed with the invariant culture: args
			// "1.5,3" with StepPlayCount 2 waits until StepTimer reaches 3.
			float waitTime = Single.Parse(waitTimes[Singleton<TutorialManager>.Instance.CurrentTutorial.StepPlayCount - 1], CultureInfo.InvariantCulture);
			if (Singleton<TutorialManager>.Instance.CurrentTutorial.StepTimer >= waitTime) {
				return true;
			}
		} else if (cond.type == TutorialData.eCondition.IsPlayerSwapped) {
            if (Singleton<TutorialManager>.Instance.CurrentTutorial.IsPlayerSwapped) {
                return true;
            }
        } else if (cond.type == TutorialData.eCondition.IsShowingCutScene) {
            // args - true/false
            if (Main.Instance.CutSceneUI.IsShowing == Boolean.Parse(cond.args)) {
                return true;
            }
        } else if (cond.type == TutorialData.eCondition.IsPopupPresent) {
            // args - true/false
            if (Main.Instance.GamePlayUIManager.IsActive == Boolean.Parse(cond.args)) {
                return true;
            }
        } else if (cond.type == TutorialData.eCondition.IsSelectedPlayer) {
            // args - heroID
            PlayerInfoData currentPlayer = Main.Instance.playerProfile.PlayerManager.SelectedPlayers[0];
            // The generic check looks only at the first entry of SelectedPlayers, while the menu
            // variant below compares PlayerManager.CurrentPlayer instead.
            if (currentPlayer != null && currentPlayer.HeroData.ObjectId == cond.args) {
                return true;
            }
		} else if (cond.type == TutorialData.eCondition.MultipleHeroesUnlocked) {
            // args - true/false
            if (Main.Instance.playerProfile.AllPlayers.Length > 1) {
                // MultipleHeroesUnlocked and MultipleHeroesSelected ignore args and pass whenever
                // more than one hero is unlocked or selected.
                return true;
            }
		} else if (cond.type == TutorialData.eCondition.MultipleHeroesSelected) {
            // args - true/false
            if (Main.Instance.playerProfile.SelectedPlayers.Length > 1) {
                return true;
            }
        } else if (cond.type == TutorialData.eCondition.GameMode) {
            // args: TO, WorldMap etc.
            if (Main.Instance.CurrentGameMode != null) {
                // args names a GameMode.eMode value. Without a current game mode this condition
                // fails.
                GameMode.eMode gameMode;
                HdUtils.stringToEnum<GameMode.eMode>(cond.args, out gameMode);
                if (gameMode == Main.Instance.CurrentGameMode.Mode) {
                    return true;
                }
            }
		} else if (cond.type == TutorialData.eCondition.MissionType) {
            // check if the current mission is of specific type
			eMissionType missionType;
			HdUtils.stringToEnum<eMissionType>(cond.args, out missionType);
			// Compares against the current labour's selected mission, whereas CompletedBattle
			// looks up a mission by its type.
			if (Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentMissionData.MissionType == missionType) {
                return true;
            }
		} else if (cond.type == TutorialData.eCondition.IsAnyUpgradeDone) {
            // check if a fresh upgrade is done by the player
            if (Singleton<TutorialManager>.Instance.IsAnyUpgradeDone) {
                return true;
            }
		} else {
		}

		// Every failed test and every type without a branch ends here, so unknown condition types
		// never pass.
		return false;
	}
	
	/// <summary>
	/// Checks the conditions.
	/// </summary>
	/// <returns><c>true</c> if conditions are true <c>false</c> otherwise.</returns>
	/// <param name='conditions'>
	/// conditions.
	/// </param>
    public static bool TryCheckingConditions(List<TutorialData.Condition> conditions)
	{
		// An empty list passes before the game mode is read, so it is true even with no current
		// mode. A non-empty list outside the fight scene or world map fails.
		if (conditions.Count == 0) {
            return true;
		}
		
		GameMode currentGameMode = Main.Instance.CurrentGameMode;
		if (currentGameMode != null) {
			if (currentGameMode.Mode == GameMode.eMode.FightScene) {
				FightScene fightScene = currentGameMode as FightScene;
				return TryCheckingFightConditions(conditions, fightScene);
			} else if (currentGameMode.Mode == GameMode.eMode.WorldMap) {
				FrontEndWorldMap worldMap = currentGameMode as FrontEndWorldMap;
				return TryCheckingMenuConditions(conditions, worldMap);
			}
		}
		
		return false;
	}

	/// <summary>
	/// Checks the fight conditions.
	/// </summary>
	/// <returns><c>true</c> if fight conditions are true <c>false</c> otherwise.</returns>
	/// <param name='conditions'>
	/// list of conditions
	/// </param>
	/// <param name='fightMode'>
	/// fight screen
	/// </param>
    private static bool TryCheckingFightConditions(List<TutorialData.Condition> conditions, FightScene fightMode)
	{
		// An empty list passes. Otherwise all conditions must pass: conditionUsed records whether
		// the current one did, and the first that did not ends the check.
		if (conditions.Count == 0) {
            return true;
		}
		
		foreach (TutorialData.Condition condition in conditions) {
            bool conditionUsed = false;
			if (condition.type == TutorialData.eCondition.CombatInProgress) {
                // wait for combat controller to be initialized
                if (CombatController.Instance.IsCombatInProgress()) {
                    conditionUsed = true;
                }
            } else if (condition.type == TutorialData.eCondition.CombatState) {
                // Compared by enum name, so args must spell the eCombatState member exactly as
                // ToString prints it.
                CombatController.eCombatState controllerState = CombatController.Instance.CombatState;
                string conditionState = controllerState.ToString();
                if (conditionState == condition.args) {
                    conditionUsed = true;
                }
			} else if (condition.type == TutorialData.eCondition.EnemyAttackAnimState) {
                if (CombatController.Instance.IsCombatInProgress()) {
                    if (CombatController.Instance.EnemyControllerWrapper.IsAttacking(condition.args)) {
                        conditionUsed = true;
                    }
                }
			} else if (condition.type == TutorialData.eCondition.EnemyState) {
                if (CombatController.Instance.IsCombatInProgress()) {
                    // check for enemy current state
                    if (CombatController.Instance.EnemyControllerWrapper.CurrentStateName == condition.args) {
                        conditionUsed = true;
                    }
                }
			} else if (condition.type == TutorialData.eCondition.PlayerState) {
                // check for player current state
                if (CombatController.Instance.PlayerControllerWrapper != null) {
                    // args may list several states separated by commas, and matching any one of
                    // them passes. This needs only a player controller, not combat in progress.
                    string[] states = condition.args.Split(',');
                    foreach (string state in states) {
                        if (CombatController.Instance.PlayerControllerWrapper.CurrentStateName == state) {
                            conditionUsed = true;
                        }
                    }
                }
            } else if (condition.type == TutorialData.eCondition.PlayerLowHealthOrStamina) {
                // check for player low health
                if (CombatController.Instance.IsCombatInProgress()) {
                    PlayerConfig.PlayerStats playerStats = CombatController.Instance.PlayerControllerWrapper.PlayerConfig.Stats;
                    // Passes when either ratio drops below 0.2: 15 of 100 hp triggers it even at
                    // full stamina.
                    float playerHp = playerStats.CurrentHp / playerStats.TotalHp;
                    float playerStamina = playerStats.CurrentFightStamina / playerStats.TotalFightStamina;
                    if (playerHp < 0.2f || playerStamina < 0.2f) {
                        conditionUsed = true;
                    }
                }
            } else if (condition.type == TutorialData.eCondition.EnemyHealthPercentage) {
                if (CombatController.Instance.IsCombatInProgress()) {
                    // check for enemy health
                    float enemyHealth = Single.Parse(condition.args, CultureInfo.InvariantCulture);
                    // args is parsed with the invariant culture, and the check passes when
                    // HealthPercentage is at or below it.
                    if (CombatController.Instance.EnemyControllerWrapper.HealthPercentage <= enemyHealth) {
                        conditionUsed = true;
                    }
                }
			} else if (condition.type == TutorialData.eCondition.CheckParryCount) {
                if (CombatController.Instance.IsCombatInProgress()) {
                    int parryCount = Main.Instance.Settings.GetInt("tutorial_parry_success_count").Value;
                    // Passes once enough parries have succeeded, or once the enemy has attacked
                    // more times than args, so the step can move on even without the parries; args
                    // "3" passes on the fourth attack.
                    if (Singleton<TutorialManager>.Instance.CurrentTutorial.ParryCount >= parryCount) {
                        // player parried successfully
                        conditionUsed = true;
                    } else if (Singleton<TutorialManager>.Instance.CurrentTutorial.EnemyAttackCount > Int32.Parse(condition.args)) {
                        // make player attempt to parry
                        conditionUsed = true;
                    }
                }
			} else if (condition.type == TutorialData.eCondition.IsComboFull) {
                if (CombatController.Instance.IsCombatInProgress()) {
                    if (CombatController.Instance.IsComboFull()) {
                        conditionUsed = true;
                    }
                }
			} else {
                // Types without a fight-specific branch fall through to the generic checks, such
                // as WaitTime, GameMode and the item checks.
                conditionUsed = TryCheckingGenericCondition(condition);
			}

            if (!conditionUsed) {
                return false;
            }
		}
		
		return true;
	}

	/// <summary>
	/// Checks the menu conditions.
	/// </summary>
	/// <returns><c>true</c> if menu conditions are true <c>false</c> otherwise.</returns>
	/// <param name='conditions'>
	/// list of conditions
	/// </param>
	/// <param name='worlmapMode'>
	/// world map screen
	/// </param>
    private static bool TryCheckingMenuConditions(List<TutorialData.Condition> conditions, FrontEndWorldMap worlmapMode)
	{
		if (conditions.Count == 0) {
            return true;
		}

		// Uses the same all-must-pass scheme as the fight variant. The three types handled here
		// take precedence over their generic versions.
		foreach (TutorialData.Condition condition in conditions) {
            bool conditionUsed = false;
            if (condition.type == TutorialData.eCondition.IsShowingCutScene) {
                // args - true/false
                if (Main.Instance.CutSceneUI.IsShowing == Boolean.Parse(condition.args)) {
                    conditionUsed = true;
                }
            } else if (condition.type == TutorialData.eCondition.IsPopupPresent) {
                // args - true/false
                bool checkResult = Boolean.Parse(condition.args);
                // if true, check for any popups being present
                // if false, pass through if no popup is present
                if (checkResult) {
                    // With args "true", either the gameplay UI manager or the popup manager being
                    // active passes; with "false", both must be inactive. The generic version
                    // checks only GamePlayUIManager.
                    if (Main.Instance.GamePlayUIManager.IsActive == checkResult || 
                        Main.Instance.PopUpUIManager.IsActive == checkResult) {
                        conditionUsed = true;
                    }
                } else {
                    if (Main.Instance.GamePlayUIManager.IsActive == checkResult && 
                        Main.Instance.PopUpUIManager.IsActive == checkResult) {
                        conditionUsed = true;
                    }
                }
            } else if (condition.type == TutorialData.eCondition.IsSelectedPlayer) {
                // args - heroID
                PlayerInfoData currentPlayer = Main.Instance.playerProfile.PlayerManager.CurrentPlayer;
                // Uses PlayerManager.CurrentPlayer rather than the first entry of SelectedPlayers
                // used by the generic check.
                if (currentPlayer != null && currentPlayer.HeroData.ObjectId == condition.args) {
                    conditionUsed = true;
                }
            } else {
                // Any other type falls back to the generic checks.
                conditionUsed = TryCheckingGenericCondition(condition);
			}
            
            if (!conditionUsed) {
                return false;
            }
        }

		return true;
	}
}
