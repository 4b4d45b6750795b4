/*
 * Loads the timing, camera motion and light settings for the player's death sequence from one XML
 * node. CamSpeed bundles the camera motion values into a fresh EasyInOut on each read, and the
 * other values are returned as stored. The constructor overwrites every field initializer with an
 * XML value whose fallback is 0 or Vector3.zero, so the initializers never reach a caller.
 */
using System.Xml;
using UnityEngine;

[System.Serializable]
public class PlayerDeadStageData
{
    public string _deadCamera;
    public float _cameraMaxVelocity = 0.4f;
    public float _cameraAcceleration = 0.2f;
    public float _cameraDeceleration = 0.2f;
    public float _holdCameraTime = 2f;
    public float _playDeadSfxTime = 1.5f;
    public float _showDefeatWindowTime = 3.5f;
    public float _combatEndTime = 0.5f;
    public Vector3 _lightRotation = Vector3.zero;

    public PlayerDeadStageData(XmlNode node)
    {
        _deadCamera = HdXmlUtils.GetString(node, "dead_camera", string.Empty);
        _cameraMaxVelocity = HdXmlUtils.GetFloat(node, "camera_max_velocity", 0);
        _cameraAcceleration = HdXmlUtils.GetFloat(node, "camera_acceleration", 0);
        _cameraDeceleration = HdXmlUtils.GetFloat(node, "camera_deceleration", 0);
        _holdCameraTime = HdXmlUtils.GetFloat(node, "hold_camera_time", 0);
        _playDeadSfxTime = HdXmlUtils.GetFloat(node, "play_dead_sfx_time", 0);
        _showDefeatWindowTime = HdXmlUtils.GetFloat(node, "show_defeat_window_time", 0);
        _combatEndTime = HdXmlUtils.GetFloat(node, "combat_end_time", 0);
        _lightRotation = HdXmlUtils.GetVector3(node, "light_rotation", Vector3.zero);
    }

    /// <summary>
    /// Arguments are passed in the order max velocity, acceleration, deceleration.
    /// </summary>
    public EasyInOut CamSpeed
    {
        get { return new EasyInOut(_cameraMaxVelocity, _cameraAcceleration, _cameraDeceleration); }
    }

    public float HoldCameraTime
    {
        get { return _holdCameraTime; }
    }

    public float PlayDeadSfxTime
    {
        get { return _playDeadSfxTime; }
    }

    /// <summary>
    /// Returns the show_defeat_window_time value, which is a time, even though the property name
    /// has no Time suffix.
    /// </summary>
    public float ShowDefeatWindow
    {
        get { return _showDefeatWindowTime; }
    }

    public float CombatEndTime
    {
        get { return _combatEndTime; }
    }

    public Vector3 LightRotation
    {
        get { return _lightRotation; }
    }
}
