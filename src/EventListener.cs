/*
 * Turns animation-event strings into sounds, visual effects, damage and fatality actions. Init
 * supplies the sound controller and whether this listener belongs to the player, which decides
 * whether the player or the enemy controller acts. Both controllers are fetched from
 * CombatController on every access. Most combat events do nothing outside the fight scene. During
 * a boss cinematic they send their name and argument to the enemy's intro effects. Otherwise they
 * act only while the enemy is open for a player combo or is no longer alive.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;


public class EventListener : MonoBehaviour
{
    /// <summary>
    /// Chooses the player or enemy controller for effects and damage. It stays false until Init, so
    /// a listener that was never initialized acts for the enemy.
    /// </summary>
    bool mIsPlayer;
    /// <summary>
    /// Null before Init and after ClearMemory; sound events then do nothing.
    /// </summary>
    ParticipantSoundController _soundController;

    static Dictionary<string, int> ri = null;
    static Dictionary<string, int> rj = null;

    #region Properties

    /// <summary>
    /// Read from the CombatController singleton on every use rather than cached, so it follows
    /// whichever combat is current.
    /// </summary>
    EnemyController CurrentEnemyController
    { 
        get
        { 
            return CombatController.Instance.EnemyControllerWrapper; 
        }
    }

    PlayerController CurrentPlayerController
    { 
        get 
        {
            return CombatController.Instance.PlayerControllerWrapper; 
        }
    }
    #endregion

    void Start()
    {
       
    }

    /// <summary>
    /// Used to clear memory so it wont leak
    /// </summary>
    public void ClearMemory()
    {
        _soundController = null;
    }

    /// <summary>
    /// Must run before events fire; calling it again replaces both the sound controller and the
    /// side.
    /// </summary>
    public void Init(bool isPlayer, ParticipantSoundController soundController)
    {
        _soundController = soundController;
        mIsPlayer = isPlayer;
    }

    #region Sound Events

    public void PlayRandomSound(string typeOfSound)
    {
        if (_soundController != null)
        {
            // Only "VoiceOver" and "Victory" are forwarded; any other string is ignored.
            switch (typeOfSound)
            {
                case "VoiceOver":
                case "Victory":
                    _soundController.PlayRandomEventClip(typeOfSound);
                    break;

            }
        }
    }
    public void PlaySound(string soundToPlay)
    {
        if (_soundController != null)
        {
            _soundController.PlayEventClip(soundToPlay);
        }
    }
    #endregion
    #region Combat Events

    public void BloodSpill(string bodyPart)
    {
        // Blood is always spilled on the enemy, whichever side's animation raised the event.
        if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.FightScene)
        {
            CurrentEnemyController.BloodSpill(bodyPart);
        }
    }
    public void SpawnTrail(string arg)
    {
        if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.FightScene)
        {
            // A boss cinematic takes priority: the event name and raw argument go to the enemy's
            // intro effects, whatever mIsPlayer is.
            if (CombatController.Instance.CombatState == CombatController.eCombatState.Cinematics && CurrentEnemyController.EnemyData.IsBoss)
            {
                CurrentEnemyController.SpawnIntroEffects("SpawnTrail", arg);   
            }
            else if (CurrentEnemyController.IsOpenForPlayerCombo || !CurrentEnemyController.IsEnemyAlive())
            {
                // Reached only during a player combo window or after the enemy has died; at other
                // times the trail event is ignored.
                if (mIsPlayer)
                {
                    CurrentPlayerController.SpawnTrailEffectsForCombo();
                }
                else
                {
                    CurrentEnemyController.SpawnTrailEffectsForCombo();
                }
            }
        }
    }
    public void GroundDust(string arg)
    {
        if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.FightScene)
        {
            if (CombatController.Instance.CombatState == CombatController.eCombatState.Cinematics && CurrentEnemyController.EnemyData.IsBoss)
            {
                CurrentEnemyController.SpawnIntroEffects("GroundDust", arg);
            }
            else if (CurrentEnemyController.IsOpenForPlayerCombo || !CurrentEnemyController.IsEnemyAlive())
            {
                if (mIsPlayer)
                {
                    CurrentPlayerController.SpawnGroundDustEffects();
                }
                else
                {
                    CurrentEnemyController.SpawnGroundDustEffects();
                }
            }
        }
        else if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.WorldMap)
        {
            // The cast assumes the world-map mode object is a FrontEndWorldMap; the string is
            // passed on as a UI effect name.
            FrontEndWorldMap map = Main.Instance.CurrentGameMode as FrontEndWorldMap;
            map.ShowUIEffects("GroundDust", arg);
        }
    }
    public void SpawnSpark(string arg)
    {
        if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.FightScene)
        {
            if (CombatController.Instance.CombatState == CombatController.eCombatState.Cinematics && CurrentEnemyController.EnemyData.IsBoss)
            {
                CurrentEnemyController.SpawnIntroEffects("SpawnSpark", arg);
            }
            else if (CurrentEnemyController.IsOpenForPlayerCombo || !CurrentEnemyController.IsEnemyAlive())
            {
            }
        }
        else if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.WorldMap)
        {
            FrontEndWorldMap map = Main.Instance.CurrentGameMode as FrontEndWorldMap;
            map.ShowUIEffects("SpawnSpark", arg);
        }
    }
    public void SpawnBlast(string arg)
    {
        if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.FightScene)
        {
            if (CombatController.Instance.CombatState == CombatController.eCombatState.Cinematics && CurrentEnemyController.EnemyData.IsBoss)
            {
                CurrentEnemyController.SpawnIntroEffects("SpawnBlast", arg);
            }
            else if (CurrentEnemyController.IsOpenForPlayerCombo || !CurrentEnemyController.IsEnemyAlive())
            {
                if (mIsPlayer)
                {
                    CurrentPlayerController.SpawnBlastEffects();
                }
                else
                {
                    CurrentEnemyController.SpawnBlastEffects();
                }
            }
        }
    }
    public void GroundSpark(string arg)
    {
        if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.FightScene)
        {
            // Acts only in a boss cinematic; at any other time this event is ignored.
            if (CombatController.Instance.CombatState == CombatController.eCombatState.Cinematics && CurrentEnemyController.EnemyData.IsBoss)
            {
                CurrentEnemyController.SpawnIntroEffects("GroundSpark", arg);
            }
        }
    }
    public void SpawnArrow(string arg)
    {

    }
    public void MagicStop(string arg)
    {

    }

    public void SpawnMagic(string arg)
    {
        if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.FightScene)
        {
            // Unlike the other effect events, this one has no boss-cinematic branch.
            if (CurrentEnemyController.IsOpenForPlayerCombo || !CurrentEnemyController.IsEnemyAlive())
            {
                if (mIsPlayer)
                {
                    CurrentPlayerController.SpawnEffectsForCombo();
                }
                else
                {
                    CurrentEnemyController.SpawnEffectsForCombo();
                }
            }
        }
    }
    public void Spin(string arg)
    {
        if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.FightScene)
        {
            // As with GroundSpark, only boss cinematics react to Spin.
            if (CombatController.Instance.CombatState == CombatController.eCombatState.Cinematics && CurrentEnemyController.EnemyData.IsBoss)
            {
                CurrentEnemyController.SpawnIntroEffects("Spin", arg);
            }
        }
    }


    public void FinishHim(string fatality)
    {
        // "Head" makes the enemy lose its head, and "die" stops the enemy's animation only once it
        // is no longer alive. Other strings do nothing, and there is no game-mode check.
        switch (fatality)
        {
            case "Head":
                CurrentEnemyController.LoseHead();
                break;
            case "die":
                if (!CurrentEnemyController.IsEnemyAlive())
                    CurrentEnemyController.AnimationUtil.Stop();
                break;
        }

    }

    public void ChangeNode(string objectToChange)
    {
        // The enemy controller takes precedence; the player's ChangeNode runs only when there is
        // no current enemy controller.
        if (CurrentEnemyController != null)
        {
            CurrentEnemyController.ChangeNode(objectToChange);
        }
        else if (CurrentPlayerController != null)
        {
            CurrentPlayerController.ChangeNode(objectToChange);
        }
    }

    public void ApplyDamage(string arg)
    {
        if (Main.Instance.CurrentGameMode.Mode != GameMode.eMode.FightScene)
            return;
        // A single number is the damage multiplier: "1.5" gives 1.5 with a block attempt. With two
        // or more comma parts, the first part is ignored and the second is read as the block flag:
        // "x,false" gives 1 and no block. Empty text keeps 1 and true.
        string[] args = arg.Split(',');

        Debug.Log(arg);

        bool isAttemptBlock = true;
        float damageMulti = 1f;

        if (args.Length > 1)
        {
			// TryParse writes false on failure, so the default true is put back.
			if (!bool.TryParse (args [1], out isAttemptBlock)) {
				isAttemptBlock = true;
			}

        }
        else if (!string.IsNullOrEmpty(arg))
        {
			// TryParse writes 0 on failure, so the multiplier is reset to 1 rather than dealing
			// zero damage.
			if(!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out damageMulti))
			{
				damageMulti = 1f;
			}
        }
            

        // On the player's listener, the enemy shows its damage text and the player controller's
        // ApplyDamage runs. Otherwise the enemy controller's ApplyDamage runs.
        if (mIsPlayer)
        {
            CurrentEnemyController.ShowDamageText();

            CurrentPlayerController.ApplyDamage(damageMulti, isAttemptBlock);
        }
        else
        {
            CurrentEnemyController.ApplyDamage(damageMulti, isAttemptBlock);
        }

    }
    #endregion
    #region Other Events
    public void UIText(string textToDisplay)
    {
        Debug.Log("Event: Throw Object");
    }

    public void SlowDown(string arg)
    {
        // The second comma part is the scale; without it the ComboExecSlowDownTimeScale setting is
        // used. A first part of "stop" forces 1, and a non-numeric scale throws.
        string[] args = arg.Split(',');
        string toStop = args[0].ToLower();
        float slowDownTime = 1f;

        if (args.Length == 2)
        {
            slowDownTime = float.Parse(args[1], CultureInfo.InvariantCulture);
        }
        else
        {
            slowDownTime = Main.Instance.Settings.GetFloat("ComboExecSlowDownTimeScale").Value;
        }

        if (toStop == "stop")
        {
            slowDownTime = 1f;
            Debug.Log("Event: SlowDown " + slowDownTime);
        }
        else
        {
            Debug.Log(" Event: SlowDown " + slowDownTime);
        }

		Time.timeScale = slowDownTime;
    }
    public void ShowComboGesture()
    {
    }

    public void ThrowObject(string arg)
    {

        // Expects "delay,hand", for example "0.3,lefthand". Text in the first part that is not a
        // number makes TryParse set delay to 0.
        string[] args = arg.Split(',');
        float delay = 0.1f;
        string hand = "righthand";
        if (args != null)
        {
            if (args.Length > 0)
            {
                Debug.Log("Event 1: ThrowObject " + args[0]);
                float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out delay);
            }

            if (args.Length > 1)
            {
                hand = args[1];
                Debug.Log("Event 2: hand " + hand);
            }


        }

        // The player combo window is checked first. The enemy throws only while it is executing
        // its own combo; outside both, nothing spawns.
        if (CurrentEnemyController.IsOpenForPlayerCombo)
        {
            CurrentPlayerController.SpawnThrowEffectsForCombo(delay, hand);
        }
        else if (CurrentEnemyController.IsExecutingEnemyCombo)
        {
            CurrentEnemyController.SpawnThrowEffectsForCombo(delay, hand);
        }
    }

    public void EnemyComboEvent(string result)
    {
        if (Main.Instance.CurrentGameMode.Mode != GameMode.eMode.FightScene)
            return;

        // Only the exact lowercase "success" counts as an evade. Any other text, including other
        // casing, reports a failed evade.
        if (result == "success")
        {
            CurrentPlayerController.StateVulnerable.EnemyComboEvent(true);//evade successful
        }
        else
        {
            CurrentPlayerController.StateVulnerable.EnemyComboEvent(false);//evade failed
        }
    }
    #endregion 
}
