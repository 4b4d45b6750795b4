using UnityEngine;

/// <summary>
/// Camera shaking behaviour.
/// </summary>
public class JoltBehaviour : ICameraBehaviour
{ 
    private bool m_jolted;
    private bool m_comingBackFromJolt;
    private Vector3 m_preJoltPosition;
    private Vector3 m_joltToPosition;
    private Vector3 m_lookAtPos;
    private Vector3 m_velocity;

    /// <summary>
    /// Instantiates a new instance of JoltBehaviour on the provided controller.
    /// </summary>
    public JoltBehaviour(CameraController controller)
    {
        Controller = controller;
    }

    /// <summary>
    /// Gets the camera controller this behaviour is added to.
    /// </summary>
    public CameraController Controller { get; private set; }

    /// <summary>
    /// Starts playing this instance.
    /// </summary>
    /// <param name="camera">Camera controlled by this instance.</param>
    /// <param name="lookAtPos">World space point the camera will try to look at.</param>
    /// <param name="dir">Direction to look at.</param>
    /// <param name="amplitude">Amplitude of the jolt.</param>
    public void Start(Camera camera, Vector3 lookAtPos, CombatEnums.Direction dir, float amplitude)
    {
        Controller.ChangeBehaviourTo(this);
        m_jolted = true;
        m_lookAtPos = lookAtPos;
        Vector3 direction = CameraController.DirectionToCameraSpaceVector(camera, dir);
        m_preJoltPosition = camera.transform.position;
        m_joltToPosition = camera.transform.position + (direction * amplitude);
        m_velocity = Vector3.zero;
    }
	
	/// <summary>
    /// Updates the camera.
    /// </summary>
    /// <param name="camera">Camera to move and rotate.</param>
    public virtual void Update(Camera camera)
    {
        if (m_jolted)
        {
		    Vector3 target = m_joltToPosition;
		    camera.transform.position = Vector3.SmoothDamp(camera.transform.position, target, ref m_velocity, CameraController.JoltDampTime);
            camera.transform.LookAt(m_lookAtPos);
            if (camera.transform.position == m_joltToPosition)
            {
                m_jolted = false;
                m_comingBackFromJolt = true;
            }
        }
        else if (m_comingBackFromJolt)
        {
            Vector3 target = m_preJoltPosition;
            camera.transform.position = Vector3.SmoothDamp(camera.transform.position, target, ref m_velocity, CameraController.JoltDampTime * 5);
            camera.transform.LookAt(m_lookAtPos);
            if (camera.transform.position == m_preJoltPosition)
            {
                m_comingBackFromJolt = false;
                Stop();
            }
        }
    }

    /// <summary>
    /// Stops this instance.
    /// </summary>
    public void Stop()
    {
        Controller.OnBehaviourEnded(this);
    }
}
