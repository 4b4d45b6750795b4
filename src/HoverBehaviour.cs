/*
 * Drifts the camera around the position it had when hovering started. Each segment smooth-steps
 * from the current point to a random point within the hover amplitude of that centre and takes 1 /
 * speed seconds (4 s at 0.25). The next segment then starts from where the camera ended.
 */
using System;
using UnityEngine;

public class HoverBehaviour : ICameraBehaviour
{
	private Vector3 m_hoverCenter;
	private Vector3 m_hoverSegmentStart;
	private Vector3 m_hoverSegmentEnd;
	private float m_t = -1.0f;

	private float m_hoverAmplitude = 0.15f;
	private float m_hoverSpeed = 0.25f;

	public HoverBehaviour(CameraController controller)
	{
		Controller = controller;
	}
	
	public CameraController Controller { get; private set; }

	public void Start(Camera camera)
	{
		Controller.ChangeBehaviourTo(this);
		
		m_hoverCenter = camera.transform.position;
		m_t = 0.0f;
		
		m_hoverSegmentStart = m_hoverCenter;
		m_hoverSegmentEnd = m_hoverCenter + m_hoverAmplitude * UnityEngine.Random.insideUnitSphere;

		// Amplitude and speed come from game settings and replace the field defaults.
		m_hoverAmplitude = Main.Instance.Settings.GetFloat("camera_hover_amplitude").Value;
		m_hoverSpeed = Main.Instance.Settings.GetFloat("camera_hover_speed").Value;

	}
	
	public virtual void Update(Camera camera)
	{
		camera.transform.position = HdUtils.SmoothStep(m_hoverSegmentStart, m_hoverSegmentEnd, m_t);
		m_t += (Time.deltaTime * m_hoverSpeed);
		
		if (m_t >= 1.0f)
		{
			m_t = 0.0f;
			m_hoverSegmentStart = camera.transform.position;
			m_hoverSegmentEnd = m_hoverCenter + m_hoverAmplitude * UnityEngine.Random.insideUnitSphere;
		}
	}

	public void Stop()
	{
		m_t = -1.0f;
		Controller.OnBehaviourEnded(this);
	}
}
