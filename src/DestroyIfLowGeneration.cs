/*
 * Removes its GameObject at start when the platform reports a low-generation device.
 */
using UnityEngine;

public class DestroyIfLowGeneration : MonoBehaviour 
{
	
	// Use this for initialization
	void Start () 
	{
		if(HdPlatform.Instance.IsLowGeneration())
		{
			Destroy(gameObject);
		}
	}
}
