/*
 * Runs the revive-or-die countdown screen shown during combat. Start binds each button to
 * ProcessButtons by GameObject name, shows the revive cost from the "revive_currency" setting and
 * starts the timer. Update counts down and calls PlayerDied at zero unless a confirmation popup
 * has been opened. Revive asks for confirmation. If the player has enough hard currency, it
 * revives; otherwise it hides this screen and opens the store, and the store's close handler
 * checks again. Cancel, Die or timeout all go to PlayerDied.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReviveUIScript : MonoBehaviour 
{
    public List<UIImageButton> mAllButtons;

    public UISysFontLabel mReviveCost;
    public UISysFontLabel mTimerText;
    public UISysFontLabel mReviveText;
    public UISysFontLabel mDieText;

    /// <summary>
    /// Countdown length in seconds, copied into mReviveTimer by ResetTimer.
    /// </summary>
    public float mReviveTime = 15;

    private float mReviveTimer;

    /// <summary>
    /// The last whole second shown, so the label is rewritten only when that number changes.
    /// </summary>
    private int mLastIntTime = 0;

    /// <summary>
    /// Set in OnRevivePressed and cleared only in Start, so once a confirmation popup opens the
    /// countdown stays frozen for this object's life.
    /// </summary>
    private bool mIsPopupShown = false;
    
    // Use this for initialization
    void Start () 
    {
        mIsPopupShown = false;

        for (int i = 0; i < mAllButtons.Count; i++)
        {
            // The GameObject name is the user data, so only buttons named "Die" and "Revive" act.
            // Any other button just plays the click sound.
            mAllButtons[i].SetOnReleased(ProcessButtons, mAllButtons[i].gameObject.name);
        }

        // The cost is read again at confirmation and payment, so each step uses the setting's
        // current value.
        mReviveCost.Text = Main.Instance.Settings.GetInt("revive_currency").Value.ToString();
        ResetTimer();

        if (CombatController.Instance.PlayerControllerWrapper.IsDead())
        {
            mDieText.Text = LocaleManager.GetString("die_generic");
        }
        else
        {
            mDieText.Text = LocaleManager.GetString("give_up");
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if (mIsPopupShown)
            return;

        mReviveTimer -= Time.deltaTime;
        // The cast truncates. With 15 s, the first frame leaves about 14.98, so "15" shows only
        // until the first Update and the label then reads 14.
        int intTime = (int)mReviveTimer;

        if (mLastIntTime != intTime)
        {
            mLastIntTime = intTime;
            mTimerText.Text = mLastIntTime.ToString();
        }

        if (mReviveTimer <= 0.0f)
        {
            PlayerDied();
        }
    }

    void ResetTimer()
    {
        mReviveTimer = mReviveTime;
        mLastIntTime = (int)mReviveTimer;
        mTimerText.Text = mLastIntTime.ToString();
    }

    void ProcessButtons(UIImageButton button, string userData)
    {
        // These buttons need to have sounds
        Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();

        switch (userData)
        {
            case "Die":

                PlayerDied();
                
                break;

            case "Revive":

                OnRevivePressed();
                
                break;
        }
    }

    void OnRevivePressed()
    {
        PopUpTwoButton popUp = Main.Instance.PopUpUIManager.InitializePopUpTwoButton();

        popUp.SetTitle(LocaleManager.GetString("SecondChanceTitle"));

        int cost = Main.Instance.Settings.GetInt("revive_currency").Value;
        // The localized "revive_confirm" string receives the cost as its {0} argument.
        string message = string.Format(LocaleManager.GetString("revive_confirm"), cost);

        popUp.SetUserText(message);
        popUp.SetDelegates(OnReviveOkPressed, OnCancelPressed);

        mIsPopupShown = true;
    }

    void OnReviveOkPressed(object userData)
    {
        Main.Instance.PopUpUIManager.DestroyTOS();
        
        int cost = Main.Instance.Settings.GetInt("revive_currency").Value;

        // Currency is checked only after confirmation. On success the revive is paid and the
        // gameplay UI stack is cleared.
        if (Main.Instance.playerProfile.CurrentHardCurrency >= cost)
        {
            Revive(cost);
            Main.Instance.GamePlayUIManager.DestroyStack();
        }
        else
        {
            // This screen is hidden while the store is open, and OnStoreClosed decides the
            // outcome.
            NGUITools.SetActive(gameObject, false);
            StorePanelUI storePanel = Main.Instance.GamePlayUIManager.InitializeInGameStorePanel();

            storePanel.SetCloseDelegate(OnStoreClosed);
            Main.Instance.playerProfile.ReasonForStorePop = "revive";
        }
    }

    /// <summary>
    /// Runs after the store closes. It revives without asking again if the balance now covers the
    /// cost, and otherwise ends in death.
    /// </summary>
    void OnStoreClosed()
    {
        Main.Instance.GamePlayUIManager.DestroyStack();
        Main.Instance.UITopBar.Visible = false;

        int cost = Main.Instance.Settings.GetInt("revive_currency").Value;

        if (Main.Instance.playerProfile.CurrentHardCurrency >= cost)
        {
            Revive(cost);
        }
        else
        {
            PlayerDied();
        }
    }

    void OnCancelPressed(object userData)
    {
        Main.Instance.PopUpUIManager.DestroyTOS();
        PlayerDied();
    }

    public void OnOkButtonPressed(object userData)
    {
        Main.Instance.PopUpUIManager.DestroyTOS();
    }

    /// <summary>
    /// A dead player is revived and flagged; a living player who chose to give up gets more time
    /// and health instead. The cost is then deducted as a negative hard-currency change and the
    /// profile is saved.
    /// </summary>
    void Revive(int cost)
    {
        if (CombatController.Instance.PlayerControllerWrapper.IsDead())
        {
            CombatController.Instance.RevivePlayer();
            CombatController.Instance.IsPlayerRevived = true;
        }
        else
        {
            CombatController.Instance.GiveMoreTimeAndHealth();
        }

        Main.Instance.playerProfile.AddHardCurrency(-cost, PlayerClientProfile.EconomyType.Mission, "ReviveCost", "Revive");
        Main.Instance.playerProfile.Save();
    }

    /// <summary>
    /// Mirrors Revive's branch: a dead player plays the final death animation, and a living one
    /// ends combat with true. Both paths close the gameplay UI's top of stack.
    /// </summary>
    void PlayerDied()
    {
        if (CombatController.Instance.PlayerControllerWrapper.IsDead())
        {
            CombatController.Instance.PlayerControllerWrapper.PlayFinalDeathAnim();
            CombatController.Instance.IsPlayerRevived = false;
        }
        else
        {
            CombatController.Instance.EndCombat(true);
        }

        Main.Instance.GamePlayUIManager.DestroyTOS();
    }
}
