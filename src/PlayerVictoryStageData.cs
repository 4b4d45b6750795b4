/*
 * Loads the victory sequence settings from one XML node. These are camera easing values, a
 * slow-down factor and duration, the camera hold time, the victory window and combat end times,
 * the victory sound delay, and a light rotation. Each getter returns its stored value, except
 * CamSpeed, which bundles max velocity, acceleration and deceleration into a new EasyInOut on
 * every read.
 */
using System.Xml;
using UnityEngine;

[System.Serializable]
public class PlayerVictoryStageData
{
    private float _cameraMaxVelocity = 0.2f;
    private float _cameraAcceleration = 0.1f;
    private float _cameraDeceleration = 0.1f;
    private float _slowDownFactor = 0.4f;
    private float _slowDownTime = 0.25f;
    private float _holdCameraTime = 5.5f;
    private float _showVictoryWindowTime = 8.5f;
    private float _combatEndTime = 3f;
    private float _delayPlayVictorySFX = 10f;
    public Vector3 _lightRotation = Vector3.zero;

    /// <summary>
    /// Every initializer above is overwritten here with a fallback of 0 or Vector3.zero, so values
    /// such as the 10f sound delay and the 8.5f window time never reach callers. The reads are
    /// independent, so their order, which differs from field order, has no effect.
    /// </summary>
    public PlayerVictoryStageData(XmlNode node)
    {
        _cameraMaxVelocity = HdXmlUtils.GetFloat(node, "camera_max_velocity", 0);
        _cameraAcceleration = HdXmlUtils.GetFloat(node, "camera_acceleration", 0);
        _cameraDeceleration = HdXmlUtils.GetFloat(node, "camera_deceleration", 0);
        _slowDownFactor = HdXmlUtils.GetFloat(node, "slow_down_factor", 0);
        _slowDownTime = HdXmlUtils.GetFloat(node, "slow_down_time", 0);
        _holdCameraTime = HdXmlUtils.GetFloat(node, "hold_camera_time", 0);
        _delayPlayVictorySFX = HdXmlUtils.GetFloat(node, "delay_play_victory_sfx", 0);
        _showVictoryWindowTime = HdXmlUtils.GetFloat(node, "show_victory_window_time", 0);
        _combatEndTime = HdXmlUtils.GetFloat(node, "combat_end_time", 0);
        _lightRotation = HdXmlUtils.GetVector3(node, "light_rotation", Vector3.zero);
    }

    public EasyInOut CamSpeed
    {
        get { return new EasyInOut(_cameraMaxVelocity, _cameraAcceleration, _cameraDeceleration); }
    }

    public float SlowDownFactor
    {
        get { return _slowDownFactor; }
    }

    public float SlowDownTime
    {
        get { return _slowDownTime; }
    }

    public float HoldCameraTime
    {
        get { return _holdCameraTime; }
    }

    public float ShowVictoryWindowTime
    {
        get { return _showVictoryWindowTime; }
    }

    public float CombatEndTime
    {
        get { return _combatEndTime; }
    }

    public float DelayPlayVictorySFX
    {
        get { return _delayPlayVictorySFX; }
    }

    public Vector3 LightRotation
    {
        get { return _lightRotation; }
    }
}
