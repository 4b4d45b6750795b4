/*
 * Loads camera, sound, second-chance window and light settings for the player's defeat sequence
 * from one XML node, and precomputes a total wait time from three of them. Every field except the
 * light rotation is private, and all of them are exposed through read-only properties. CamSpeed
 * builds a new EasyInOut on each read.
 */
using System.Xml;
using UnityEngine;

[System.Serializable]
public class PlayerLostStageData
{
    /// <summary>
    /// Set only in the constructor, so later reads always return that stored sum.
    /// </summary>
    private float mTotalWaitTime;
    private string _camPath;
    private float _cameraMaxVelocity = 0.4f;
    private float _cameraAcceleration = 0.2f;
    private float _cameraDeceleration = 0.2f;
    private float _holdCameraTime = 2f;
    private float _playDefeatSfxTime = 1.5f;
    private float _showSecondChanceWindowTime = 3.5f;
    private float _combatEndTime = 0.5f;
    public Vector3 _lightRotation = Vector3.zero;

    public PlayerLostStageData(XmlNode node)
    {
        _cameraMaxVelocity = HdXmlUtils.GetFloat(node, "camera_max_velocity", 0);
        _cameraAcceleration = HdXmlUtils.GetFloat(node, "camera_acceleration", 0);
        _cameraDeceleration = HdXmlUtils.GetFloat(node, "camera_deceleration", 0);
        _holdCameraTime = HdXmlUtils.GetFloat(node, "hold_camera_time", 0);
        _playDefeatSfxTime = HdXmlUtils.GetFloat(node, "play_defeat_sfx_time", 0);
        _showSecondChanceWindowTime = HdXmlUtils.GetFloat(node, "show_second_chance_window_time", 0);
        _combatEndTime = HdXmlUtils.GetFloat(node, "combat_end_time", 0);
        _lightRotation = HdXmlUtils.GetVector3(node, "light_rotation", Vector3.zero);
        _camPath = HdXmlUtils.GetString(node, "camera_path", string.Empty);

        // Must run after the three reads above. The sum is fixed here and leaves out
        // CombatEndTime. Example: hold 2, defeat sfx 1.5 and second-chance window 3.5 give a total
        // of 7.
        mTotalWaitTime = (_holdCameraTime + this.PlayDefeatSfxTime + _showSecondChanceWindowTime);
    }

    public float TotalWaitTime
    {
        get { return mTotalWaitTime; }
    }

    public EasyInOut CamSpeed
    {
        get { return new EasyInOut(_cameraMaxVelocity, _cameraAcceleration, _cameraDeceleration); }
    }

    public float HoldCameraTime
    {
        get { return _holdCameraTime; }
    }

    public float PlayDefeatSfxTime
    {
        get { return _playDefeatSfxTime; }
    }

    public float ShowSecondChanceWindow
    {
        get { return _showSecondChanceWindowTime; }
    }

    public float CombatEndTime
    {
        get { return _combatEndTime; }
    }

    public Vector3 LightRotation
    {
        get { return _lightRotation; }
    }

    public string CamPath
    {
        get { return _camPath; }
    }
}
