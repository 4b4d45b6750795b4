/*
 * Owns one instance of each camera behaviour, all created in Awake with a reference back to this
 * controller, and tracks the active one in Behaviour. Each frame the active behaviour updates the
 * camera, and when none is active hovering starts. Switching goes through ChangeBehaviourTo, which
 * stops the previous behaviour, and behaviours report their own end through OnBehaviourEnded. The
 * controller also keeps the last look-at point so blends, jolts and animations can start from
 * where the camera was aimed.
 */
using System;
using System.Linq;
using UnityEngine;

public class CameraController : MonoBehaviour
{
	public static readonly float JoltDampTime = 0.01f;
	
	public static readonly string PrefightCameraPath = "Core/Prefabs/CameraPaths/Prefight";
	public static readonly string DefaultPlayerVictoryPath = "Core/Prefabs/CameraPaths/PlayerVictory";
	public static readonly string DefaultPlayerRevivePath = "Core/Prefabs/CameraPaths/PlayerRevive";
	public static readonly string DefaultPlayerDeadPath = "Core/Prefabs/CameraPaths/PlayerDead";
	public static readonly string DefaultPlayerComboBeginPath = "Core/Prefabs/CameraPaths/PlayerRangedComboBegin";
	public static readonly string DefaultEnemyComboBeginPath = "Core/Prefabs/CameraPaths/EnemyComboBegin";	
	public static readonly string DodgeLeftCameraPath = "Core/Prefabs/CameraPaths/DodgeLeft";
	public static readonly string DodgeRightCameraPath = "Core/Prefabs/CameraPaths/DodgeRight";
	
	public static readonly float FastBlendTime = 0.3f;
	public static readonly float MediumBlendTime = 0.7f;
	public static readonly float InstantBlendTime = 0.001f;
	
	public ICameraBehaviour Behaviour { get; private set; }
	public JoltBehaviour JoltBehaviour { get; private set; }
	public CameraAnimationBehaviour CameraAnimationBehaviour { get; private set; }
	public HoverBehaviour HoverBehaviour { get; private set; }

	public CameraPathFreeLookBehaviour CameraPathFreeLookBehaviour { get; private set; }
	public CameraPathBehaviour CameraPathBehaviour { get; private set; }

	private Vector3 m_lastCameraLookAtPos;
	
	private void Awake()
	{
		CameraPathBehaviour = new CameraPathBehaviour(this);
		JoltBehaviour = new JoltBehaviour(this);
		HoverBehaviour = new HoverBehaviour(this);
		CameraAnimationBehaviour = new CameraAnimationBehaviour(this);
		CameraPathFreeLookBehaviour = new CameraPathFreeLookBehaviour(this);
	}
	
	private void Update()
	{
		// Without a Main instance the controller destroys its own GameObject; while the game mode
		// is editing camera paths, no behaviour runs.
		if (!Main.Exists) 
		{
			DestroyImmediate(gameObject);
			return;
		}
		else if (Main.Instance.CurrentGameMode != null && Main.Instance.CurrentGameMode.CameraPathEditMode)
		{
			// don't update if we're in editing mode
			return;
		}

		if (Behaviour != null)
		{
			Behaviour.Update(camera);
		}
		else
		{
			// Hovering is the fallback: with no active behaviour, HoverBehaviour starts and makes
			// itself the active one.
			StartHovering();
		}
	}
	
	public void ChangeBehaviourTo(ICameraBehaviour newBehaviour)
	{
		// The old behaviour's Stop may call OnBehaviourEnded, which clears Behaviour; the new one
		// is assigned afterwards, so it is active either way.
		if (Behaviour != null)
		{
			Behaviour.Stop();
		}
		
		Behaviour = newBehaviour;
	}
	
	public void BlendIntoCameraPath(string camPathPrefabPath, Transform parent = null, float timeOverride = 0.0f)
	{
		BlendIntoCameraPath(HdResources.Instantiate<GameObject>(camPathPrefabPath), parent, timeOverride);
	}
	
	/// <summary>
	/// The blend starts from the current camera position and the last recorded look-at point
	/// instead of jumping straight to the path start.
	/// </summary>
	public void BlendIntoCameraPath(GameObject camPathPrefab, Transform parent = null, float timeOverride = 0.0f)
	{
		ChangeBehaviourTo(CameraPathBehaviour);
		
		CameraPathBehaviour.StartBlended(camera, m_lastCameraLookAtPos, camPathPrefab, parent, timeOverride);
	}
	
	public void StartCameraPath(string camPathPrefabPath, Transform parent = null, float timeOverride = 0.0f)
	{
		StartCameraPath(HdResources.Instantiate<GameObject>(camPathPrefabPath), parent, timeOverride);
	}

	public void StartCameraPath(GameObject camPathPrefab, Transform parent = null, float timeOverride = 0.0f, Action onFinishedCallback = null)
	{
		ChangeBehaviourTo(CameraPathBehaviour);

		CameraPathBehaviour.Start(camPathPrefab, parent, timeOverride, onFinishedCallback);
	}

	public void StartCameraPathFreeLookBehaviour(GameObject camPathPrefab, float fov, bool canUseTouch = false)
	{
		ChangeBehaviourTo(CameraPathFreeLookBehaviour);

		CameraPathFreeLookBehaviour.Start(camera, camPathPrefab, fov, canUseTouch);
	}
	
	/// <summary>
	/// Does not switch behaviour here; it hands the current look-at point to JoltBehaviour.
	/// </summary>
	public void Jolt(CombatEnums.Direction dir, float amplitude)
	{
		JoltBehaviour.Start(camera, m_lastCameraLookAtPos, dir, amplitude);
	}
	
	/// <summary>
	/// The last look-at point is passed so the animation behaviour can re-aim the camera there when
	/// it stops.
	/// </summary>
	public void StartAnimation(string animationPath, WrapMode wrapMode = WrapMode.Default)
	{
		CameraAnimationBehaviour.Start(camera, animationPath, m_lastCameraLookAtPos, wrapMode);
	}

	public void StartHovering()
	{
		HoverBehaviour.Start(camera);
	}
	
	public void StopHovering()
	{
		HoverBehaviour.Stop();
	}

	public void OnBehaviourEnded(ICameraBehaviour endedBehaviour)
	{
		// check for reference equality
		if (Behaviour == endedBehaviour)
		{
			Behaviour = null;
		}
	}

	// Should be called to store where the camera was looking in case 'limited' camera behavior is needed
	// to pan the camera to/away from look at location (ie camera jolts and camera animations).
	public void SetLookAtPosition(Vector3 lookAtPos)
	{
		// Rotates this GameObject, which carries the camera the behaviours drive, and records the
		// point for later blends, jolts and animations.
		transform.LookAt(lookAtPos);
		m_lastCameraLookAtPos = lookAtPos;
	}
	
	public void StopCurrentBehaviour()
	{
		// Behaviour is cleared only if the stopped behaviour calls OnBehaviourEnded.
		if (Behaviour != null)
		{
			Behaviour.Stop();
		}
	}

	public static Vector3 DirectionToCameraSpaceVector(Camera camera, CombatEnums.Direction dir)
	{
		Vector3 dirVector3 = Vector3.zero;
		
		// Horizontal signs are mirrored (Right maps to -x, Left to +x), and diagonals are not
		// normalized: UpRight is (-1, 1, 0), about 1.41 long. Any unlisted direction gives the
		// zero vector. The Vector3 becomes a Vector4 with w = 0, so the matrix applies rotation
		// but no translation.
		switch (dir)
		{
			case CombatEnums.Direction.Right:
				dirVector3 = new Vector3(-1.0f, 0.0f, 0.0f);
				break;
				
			case CombatEnums.Direction.UpRight:
				dirVector3 = new Vector3(-1.0f, 1.0f, 0.0f);
				break;
				
			case CombatEnums.Direction.Up:
				dirVector3 = Vector3.up;
				break;
				
			case CombatEnums.Direction.UpLeft:
				dirVector3 = new Vector3(1.0f, 1.0f, 0.0f);
				break;
				
			case CombatEnums.Direction.Left:
				dirVector3 = new Vector3(1.0f, 0.0f, 0.0f);
				break;
				
			case CombatEnums.Direction.DownLeft:
				dirVector3 = new Vector3(1.0f, -1.0f, 0.0f);
				break;
				
			case CombatEnums.Direction.Down:
				dirVector3 = Vector3.down;
				break;
				
			case CombatEnums.Direction.DownRight:
				dirVector3 = new Vector3(-1.0f, -1.0f, 0.0f);
				break;
				
			default:
				break;
		}
		
		// now we transform the dirVector3 into camera space
		return camera.worldToCameraMatrix * dirVector3;
	}
}
