/*
 * A spline path through the world positions of this object's children, in child order (each child
 * is a control point). Init collects the points; GetPointAt(t), t from 0 to 1, runs a Catmull-Rom
 * curve through them, t = 0 at the first point and t = 1 at the last. Points follow their objects
 * if the path moves after Init.
 */
using System.Collections.Generic;
using UnityEngine;

public class HdPath : MonoBehaviour
{
	private List<Transform> mPoints = new List<Transform>();

	public void Init()
	{
		mPoints.Clear();
		foreach (Transform child in transform)
		{
			mPoints.Add(child);
		}
	}

	public int GetNumberOfPoints()
	{
		return mPoints.Count;
	}

	public Vector3 GetPointAt(float t)
	{
		int count = mPoints.Count;
		if (count == 0)
		{
			return transform.position;
		}
		if (count == 1)
		{
			return mPoints[0].position;
		}
		t = Mathf.Clamp01(t);
		float scaled = t * (count - 1);
		int segment = Mathf.Min((int)scaled, count - 2);
		float u = scaled - segment;

		Vector3 p0 = mPoints[Mathf.Max(segment - 1, 0)].position;
		Vector3 p1 = mPoints[segment].position;
		Vector3 p2 = mPoints[segment + 1].position;
		Vector3 p3 = mPoints[Mathf.Min(segment + 2, count - 1)].position;

		float u2 = u * u;
		float u3 = u2 * u;
		return 0.5f * ((2.0f * p1) + (p2 - p0) * u + (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) * u2 + (3.0f * p1 - p0 - 3.0f * p2 + p3) * u3);
	}
}
