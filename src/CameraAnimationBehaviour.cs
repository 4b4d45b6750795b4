/*
 * Plays a camera animation by parenting the controller's camera under a node of an instantiated
 * camera_man prefab and playing a clip on that prefab's AnimationUtil. Stop puts the camera back
 * under its previous parent and position, aims it at the stored look-at point, destroys the prefab
 * and reports the end to the controller.
 */
using UnityEngine;

public class CameraAnimationBehaviour : ICameraBehaviour
{
	private Vector3 m_initialCameraPos;
	private Vector3 m_initialCameraLookAtPos;
	private Transform m_initialCameraParent;

	private GameObject m_cameraman;

	
	public CameraAnimationBehaviour(CameraController controller)
	{
		Controller = controller;
	}
	
	public CameraController Controller { get; private set; }
	
	public void Start(Camera camera, string animationPath, Vector3 initialLookAtPos, WrapMode wrapmode)
	{
		Controller.ChangeBehaviourTo(this);
		
		Debug.Log("Starting camera animation " + animationPath);

		// An empty path still makes this the active behaviour but instantiates nothing, so
		// IsPlaying returns false.
		if (string.IsNullOrEmpty(animationPath))
		{
			return;
		}

		m_cameraman = HdResources.Instantiate<GameObject>("Core/Prefabs/CameraAnim/camera_man");

		if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.FightScene)
		{
			// Since CombatController.Instance.CombatTransform may have a scale and rotation that we don't want,
			// we are parenting to it to get its position, and we are not assigning its rotation and scale.
			Utils.SetParent(m_cameraman.transform, CombatController.Instance.CombatTransform);
		}

		// Saved before reparenting so Stop can restore them.
		m_initialCameraPos = camera.transform.position;
		m_initialCameraLookAtPos = initialLookAtPos;
		m_initialCameraParent = camera.transform.parent;
		
		Utils.SetParent(camera.transform, m_cameraman.transform.Find("EMain/camera_man"));
		Utils.ResetXform(camera.transform);

		m_cameraman.GetComponent<AnimationUtil>().Play(animationPath, wrapmode);
	}

	public virtual void Update(Camera camera)
	{
	}

	public bool IsPlaying()
	{
		if (m_cameraman != null)
		{
			return m_cameraman.GetComponent<AnimationUtil>().IsPlaying();
		}
		else
		{
			return false;
		}
	}
	
	public void Stop()
	{
		Debug.Log("Ending camera animation");
		
		Utils.SetParent(Controller.camera.transform, m_initialCameraParent);
		Controller.camera.transform.position = m_initialCameraPos;
		Controller.camera.transform.LookAt(m_initialCameraLookAtPos);
		
		Utils.DestroyGameObject(m_cameraman);
		m_cameraman = null;
		
		Controller.OnBehaviourEnded(this);
	}
}
