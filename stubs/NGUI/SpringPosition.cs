// Stand-in for NGUI (customised 2.x): springs the object's local position towards target with
// Time, then switches itself off and calls onFinished. The maker's overshoot: while OverShootActive
// it first springs towards OverShootTarget with OverShootStrength, and turns the overshoot off
// once it gets there.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	// Closer than this (in local units) counts as arrived.
	const float Arrived = 0.1f;

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool ignoreTimeScale = false;
	public Vector3 OverShootTarget = Vector3.zero;
	public bool OverShootActive = false;
	public float OverShootStrength = 10f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	float mLastRealTime;

	void OnEnable()
	{
		mLastRealTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float delta = ignoreTimeScale ? now - mLastRealTime : Time.deltaTime;
		mLastRealTime = now;

		Transform t = transform;
		if (OverShootActive)
		{
			t.localPosition = NGUIMath.SpringLerp(t.localPosition, OverShootTarget, OverShootStrength, delta);
			if ((OverShootTarget - t.localPosition).magnitude < Arrived)
			{
				t.localPosition = OverShootTarget;
				OverShootActive = false;
			}
			return;
		}

		t.localPosition = NGUIMath.SpringLerp(t.localPosition, target, strength, delta);
		if ((target - t.localPosition).magnitude < Arrived)
		{
			t.localPosition = target;
			enabled = false;
			if (onFinished != null)
			{
				onFinished();
			}
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
