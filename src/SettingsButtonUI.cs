/*
 * Turns background music or sound effects on or off for one settings button, and shows the result
 * as an on/off label and a golden or disabled sprite. SetData flips the platform flag named by
 * userData, copies the new value into the player profile, plays a click and calls SetState; the
 * profile is saved afterwards, whatever userData was.
 */
using UnityEngine;

/// <summary>
/// Settings button UI.
/// </summary>
public class SettingsButtonUI : MonoBehaviour
{
    /// <summary>
    /// The m state.
    /// </summary>
    public UISysFontLabel mState = null;
    /// <summary>
    /// Background sprite that SetState swaps to show the on or off look.
    /// </summary>
    public UISprite mBg = null;

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
    }

    /// <summary>
    /// Sets the data.
    /// </summary>
    /// <param name="userData">User data.</param>
    public void SetData(string userData)
    {
        // Only MusicButton and SfxButton change anything; any other value goes straight to the
        // save.
        switch (userData)
        {
            case "MusicButton":
                // The platform flag is flipped first, so the profile and the label both receive
                // the new value, not the old one.
                Singleton<HdPlatform>.Instance.BGMEnabled = !Singleton<HdPlatform>.Instance.BGMEnabled;
                Main.Instance.playerProfile.SetMusicActive(Singleton<HdPlatform>.Instance.BGMEnabled);
				Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
                SetState(userData, Singleton<HdPlatform>.Instance.BGMEnabled);
                break;
            case "SfxButton":
                Singleton<HdPlatform>.Instance.SFXEnabled = !Singleton<HdPlatform>.Instance.SFXEnabled;
                Main.Instance.playerProfile.SetAudioActive(Singleton<HdPlatform>.Instance.SFXEnabled);
				Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
                SetState(userData, Singleton<HdPlatform>.Instance.SFXEnabled);
                break;
        }
        // Saves on every call so that the toggled setting is kept.
        Main.Instance.playerProfile.Save();
    }

    /// <summary>
    /// Sets the state.
    /// </summary>
    /// <param name="userData">User data.</param>
    /// <param name="state">If set to <c>true</c> state.</param>
    public void SetState(string userData, bool state)
    {
        // Both cases give the same look: on uses the Button_Golden_S sprite and off uses
        // Button_Golden_disable, each with a localized label.
        switch (userData)
        {
            case "MusicButton":
                if (state)
                {
                    mState.Text = LocaleManager.GetString("on");
                    mState.ForceUpdate = false;
                    mBg.spriteName = "Button_Golden_S";
                }
                else
                {
                    mState.Text = LocaleManager.GetString("off");
                    mState.ForceUpdate = false;
                    mBg.spriteName = "Button_Golden_disable";
                }
                break;
            case "SfxButton":
                if (state)
                {
                    mState.Text = LocaleManager.GetString("on");
                    mState.ForceUpdate = false;
                    mBg.spriteName = "Button_Golden_S";
                }
                else
                {
                    mState.Text = LocaleManager.GetString("off");
                    mState.ForceUpdate = false;
                    mBg.spriteName = "Button_Golden_disable";
                }
                break;
        }
    }
}
