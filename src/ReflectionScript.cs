/*
 * Each frame, passes the normalised forward direction of the current camera (or the main camera)
 * to this object's material as the _ReflVector shader property, with w set to 0.
 */
using UnityEngine;

public class ReflectionScript : MonoBehaviour {

	private Material mMaterial;
	
	void Start () 
	{
		 Renderer r = gameObject.GetComponent<Renderer>();
		 if( r != null )
		 {
			 mMaterial = r.material;
		 }
	}
	
	// Update is called once per frame
	void Update () 
	{
		Camera cam = Camera.current != null ? Camera.current : Camera.main;
		if( cam != null && mMaterial != null )
		{
			Vector3 lookAt = cam.transform.forward;
			lookAt.Normalize();
			Vector4 reflVector = new Vector4( lookAt.x, lookAt.y, lookAt.z, 0 );
		    mMaterial.SetVector("_ReflVector", reflVector);
		}
	}
}
