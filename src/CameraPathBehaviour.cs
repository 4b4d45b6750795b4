/*
 * Moves the camera along an instantiated HdCameraPath over the path's Time, interpolating field of
 * view and, when the path asks for it, aiming at its look-at points. Progress is kept in m_t, from
 * 0 to 1, with -1 meaning idle. StartBlended first records the current pose so the motion eases
 * from there onto the path. When progress reaches 1, Stop destroys the path instance, tells the
 * controller and then runs the finish callback.
 */
using System;
using System.Linq;
using UnityEngine;

public class CameraPathBehaviour : ICameraBehaviour
{
	private HdCameraPath m_camPath;
	private float m_t = -1;
	private Action m_camPathFinishedCallback;

	private bool m_blendingIntoCamPath;
	private Vector3 m_camPathBlendStartPos;
	private Vector3 m_camPathBlendStartLookAt;
	
	public CameraPathBehaviour(CameraController controller)
	{
		Controller = controller;
	}
	
	public CameraController Controller { get; private set; }

	public void StartBlended(Camera camera, Vector3 startLookAtPos, GameObject camPathPrefab, Transform parent = null, float timeOverride = 0.0f, Action onFinishedCallback = null)
	{
		Debug.Log("Blending into camera path " + camPathPrefab.name);
		
		m_blendingIntoCamPath = true;
		m_camPathBlendStartPos = camera.transform.position;
		m_camPathBlendStartLookAt = startLookAtPos;

		Start(camPathPrefab, parent, timeOverride, onFinishedCallback);
	}
	
	public void Start(GameObject camPathPrefab, Transform parent = null, float timeOverride = 0.0f, Action onFinishedCallback = null)
	{
		Controller.ChangeBehaviourTo(this);

		Debug.Log("Starting camera path " + camPathPrefab.name);
		
		m_camPathFinishedCallback = onFinishedCallback;
		
		if (m_camPath != null)
		{
			HdDebug.Warning(string.Format("Trying to play {0}, but already executing camera path {1}. Camera path being executed will be aborted. If you need queueing camera paths, it should be implemented.", camPathPrefab.name, m_camPath.name));
			// Stop clears the blending flag, so it is saved and restored to keep a StartBlended
			// request in effect.
			bool wasBlending = m_blendingIntoCamPath;
			Stop();
			m_blendingIntoCamPath = wasBlending;
		}

		HdCameraPath camPathInstance = (UnityEngine.Object.Instantiate(camPathPrefab) as GameObject).GetComponent<HdCameraPath>();
		
		if (parent != null)
		{
			Utils.SetParent(camPathInstance.transform, parent);
		}

		// A zero or negative override keeps the prefab's own Time.
		if (timeOverride > 0.0f)
		{
			camPathInstance.Time = timeOverride;
		}
		
		camPathInstance.Init();
		
		m_camPath = camPathInstance;
		m_t = 0.0f;
	}

	public void JumpToEndOfPath()
	{
		// Jumps progress to the end, so the next Update places the camera on the final point and
		// stops.
		if (m_t != -1.0f)
		{
			m_t = 1.0f;
		}
	}

	private bool IsPlaying()
	{
		return m_camPath != null && m_t >= 0.0f;
	}

	public virtual void Update(Camera camera)
	{
		if (!IsPlaying())
		{
			return;
		}

		// Example: with a path Time of 2 s and a 0.016 s frame, m_t advances by 0.008; Mathf.Min
		// caps it at exactly 1, so the equality test below can fire.
		m_t = Mathf.Min(m_t + Time.deltaTime / m_camPath.Time, 1.0f);
		camera.fieldOfView = Mathf.Lerp(m_camPath.StartFoV, m_camPath.EndFoV, m_t);

		if (m_blendingIntoCamPath)
		{
			// The same m_t drives both the path point and the blend weight, so the pull toward the
			// path grows as it progresses and reaches the path exactly at the end.
			camera.transform.position = Vector3.Lerp(m_camPathBlendStartPos, m_camPath.GetPointAt(m_t), m_t);
			
			if (m_camPath.LookAt)
				Controller.SetLookAtPosition(Vector3.Lerp(m_camPathBlendStartLookAt, m_camPath.GetLookAtPosition(m_t), m_t));
		}
		else
		{
			camera.transform.position = m_camPath.GetPointAt(m_t);

			if (m_camPath.LookAt)
				Controller.SetLookAtPosition(m_camPath.GetLookAtPosition(m_t));
		}
		
		if (m_t == 1.0f)
		{
			Stop();
		}
	}

	public void Stop()
	{
		// Calls made while idle are ignored.
		if (m_t == -1)
		{
			return;
		}

		m_t = -1;
		
		// The callback is taken and cleared before cleanup and runs last, so it can start a new
		// path or behaviour without this cleanup overwriting it.
		Action endedCallback = m_camPathFinishedCallback;

		m_camPathFinishedCallback = null;
		
		m_blendingIntoCamPath = false;

		if (m_camPath != null)
		{
			string endedPathName = m_camPath.name;
			Utils.DestroyGameObject(m_camPath.gameObject);
			m_camPath = null;
			Debug.Log("Ended camera path " + endedPathName);
		}
		else
		{
			Debug.Log("Fix it Ended CameraPathBehavious with out path  ");
		}

		Controller.OnBehaviourEnded(this);
		
		if (endedCallback != null)
		{
			endedCallback();
		}
	}
}
