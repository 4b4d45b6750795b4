/*
 * Each frame, draws debug lines for the main camera's forward and right axes, 5.5 units long from
 * the camera, in red and green. During combat it also draws the same two camera axes 5 units long
 * from the player, in yellow and cyan.
 */
using UnityEngine;

public class CameraDirection : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
	}
	
	void Update ()
	{
		DebugRenderer.Instance.ClearLine3DBuffer();
		Camera cam = Camera.main;
		Vector3 camPos = cam.transform.position;
		Vector3 camForward = cam.transform.forward;
		Vector3 camRight = cam.transform.right;
		Vector3 destForward = camPos + (5.5f * camForward);
		Vector3 destRight = camPos + (5.5f * camRight);
		DebugRenderer.Instance.Line3d(camPos, destForward, new Color(1.0f, 0.0f, 0.0f, 1));
		DebugRenderer.Instance.Line3d(camPos, destRight, new Color(0.0f, 1.0f, 0.0f, 1));
		// The player lines need both a combat controller and a player controller, but the start
		// point is read from PlayerTransform.
		if (CombatController.Instance != null) {
			PlayerController player = CombatController.Instance.PlayerControllerWrapper;
			if (player != null) {
				Vector3 playerPos = CombatController.Instance.PlayerTransform.position;
				Vector3 destForwardP = playerPos + (5.0f * camForward);
				Vector3 destRightP = playerPos + (5.0f * camRight);
				DebugRenderer.Instance.Line3d(playerPos, destForwardP, new Color(1.0f, 1.0f, 0.0f, 1));
				DebugRenderer.Instance.Line3d(playerPos, destRightP, new Color(0.0f, 1.0f, 1.0f, 1));
			}
		}
	}
}
