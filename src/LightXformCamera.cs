/*
 * On start, parents this object under the given camera with a fixed local rotation.
 */
using UnityEngine;

public class LightXformCamera : MonoBehaviour
{
	public Vector3 _lightFixedRotation;
	public Transform _mainCamera;

	void Start()
	{
		this.transform.parent = this._mainCamera;
		this.transform.localEulerAngles = _lightFixedRotation;
	}
}
