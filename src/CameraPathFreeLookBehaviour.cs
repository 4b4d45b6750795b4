/*
 * Follows an HdCameraPath found under the given object while letting the user drag a touch to look
 * away from the path's look-at point. Holding a touch freezes path progress and camera position
 * and builds up a look-at offset. Releasing starts a spring-back that blends the view back to the
 * path over about one second. Stop only deactivates the behaviour and turns touch off.
 */
using UnityEngine;

public class CameraPathFreeLookBehaviour : ICameraBehaviour
{
	private const float m_kTouchSensitivity = 10.0f;
	private const float m_kSpringBackSpeed  = 1.0f;

	private float mCameraPathCurrentTime;
	
	private HdCameraPath mCameraPath = null;
	private bool mLookAroundMode = false;
	private bool mSpringBackMode = false;
	private float mSpringBack = 0.0f;
	private Vector3 mLookAtDeviation = Vector3.zero;
	private Vector3 mLastLookAtPos;

	private bool mActive = false;
	
	public CameraPathFreeLookBehaviour(CameraController controller)
	{
		Controller = controller;
	}
	
	public CameraController Controller { get; private set; }

	public void Start(Camera camera, GameObject camPathPrefab, float fov, bool canUseTouch = false)
	{
		Controller.ChangeBehaviourTo(this);

		mCameraPathCurrentTime = 0;

		CanUseTouch = canUseTouch;

		mActive = true;

		camera.fieldOfView = fov;
		
		mCameraPath = camPathPrefab.GetComponentInChildren<HdCameraPath>();

		if (mCameraPath != null)
		{
			mCameraPath.Init();

			camera.transform.LookAt(mCameraPath.GetLookAtPosition(0));
			camera.transform.localPosition = mCameraPath.GetPointAt(0);
		}
	}

	public virtual void Update(Camera camera)
	{
		if (mCameraPath == null || !mActive)
		{
			return;
		}

		if (!mLookAroundMode)
		{
			mCameraPathCurrentTime += Time.deltaTime;
		}

		// Eased progress: t = 0.5 - 0.5·cos(π/2·elapsed/Time), so elapsed 0 gives t 0, elapsed
		// equal to Time gives 0.5, and twice Time gives 1.
		float t = -Mathf.Cos((Mathf.PI / 2.0f) * (mCameraPathCurrentTime / mCameraPath.Time));
		t = t * 0.5f + 0.5f;

		if (Input.touchCount > 0 && CanUseTouch)
		{
			// A touch during spring-back rebases the offset on the point currently being shown, so
			// the view does not jump.
			if (mSpringBackMode)
			{
				mSpringBackMode = false;
				Vector3 lookAtPos = Vector3.Lerp(mLastLookAtPos + mLookAtDeviation, mCameraPath.GetLookAtPosition(t), mSpringBack);
				mLookAtDeviation = lookAtPos - mCameraPath.GetLookAtPosition(t);
			}

			if (!mLookAroundMode)
			{
				mLastLookAtPos = mCameraPath.GetLookAtPosition(t);
				mLookAroundMode = true;
			}

			// Vertical drag moves the look-at offset along Y and horizontal drag along -Z, in
			// world space.
			Vector3 delta = new Vector3(0, Input.GetTouch(0).deltaPosition.y, -Input.GetTouch(0).deltaPosition.x);
			
			// Each step shrinks as the offset grows: with no offset and a full drag the step is
			// 10/4 = 2.5, and with an offset of length 3 it is 10/25 = 0.4.
			mLookAtDeviation += delta.normalized * (Mathf.Clamp01(delta.magnitude) * m_kTouchSensitivity / Mathf.Pow(2.0f + mLookAtDeviation.magnitude, 2));
		}
		else if (mLookAroundMode)
		{
			mLookAroundMode = false;
			mSpringBackMode = true;
			mSpringBack = 0.0f;
		}

		if (!mLookAroundMode)
		{
			camera.transform.localPosition = mCameraPath.GetPointAt(t);
		}

		if (mSpringBackMode)
		{
			Vector3 lookAtPos = Vector3.Lerp(mLastLookAtPos + mLookAtDeviation, mCameraPath.GetLookAtPosition(t), mSpringBack);
			// With m_kSpringBackSpeed 1, the blend reaches 1 after about one second of frames, and
			// then the offset is cleared.
			mSpringBack = Mathf.Clamp01(mSpringBack + Time.deltaTime * m_kSpringBackSpeed);
			camera.transform.LookAt(lookAtPos);
			
			if (mSpringBack == 1.0f)
			{
				mSpringBackMode = false;
				mLookAtDeviation = Vector3.zero;
			}
		}
		else
		{
			camera.transform.LookAt(mCameraPath.GetLookAtPosition(t) + mLookAtDeviation);
		}
	}

	public void Stop()
	{
		mActive = false;
		CanUseTouch = false;
	}

	public bool CanUseTouch { get; set; }
}
