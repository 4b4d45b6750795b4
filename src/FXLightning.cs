/*
 * A lightning bolt from this object (a hand) to target (the victim's neck). Setting Strike starts
 * a bolt of kStrikeTime seconds: each frame the bolt's jagged points are drawn again between the two
 * ends and the effect faces the target; then Strike falls back to false.
 */
using UnityEngine;

public class FXLightning : MonoBehaviour
{
	private const int kSegments = 8;
	private const float kStrikeTime = 0.5f;
	private const float kJitter = 0.15f;

	public GameObject target;
	public bool Strike;

	private Vector3[] mPoints = new Vector3[kSegments + 1];
	private float mStrikeTimer = 0.0f;

	private void Update()
	{
		if (!Strike || target == null)
		{
			mStrikeTimer = 0.0f;
			return;
		}
		mStrikeTimer += Time.deltaTime;
		if (mStrikeTimer >= kStrikeTime)
		{
			Strike = false;
			mStrikeTimer = 0.0f;
			return;
		}
		Vector3 start = transform.position;
		Vector3 end = target.transform.position;
		transform.LookAt(target.transform);
		for (int i = 0; i <= kSegments; ++i)
		{
			Vector3 point = Vector3.Lerp(start, end, (float)i / kSegments);
			if (i > 0 && i < kSegments)
			{
				point += Random.insideUnitSphere * kJitter;
			}
			mPoints[i] = point;
		}
	}
}
