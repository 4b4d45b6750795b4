/*
 * Removes its GameObject at start on any device the platform does not report as high generation.
 */
using UnityEngine;

public class DestroyIfLowOrMidGeneration : MonoBehaviour 
{
	
	// Use this for initialization
	void Start () 
	{
		if(!HdPlatform.Instance.IsHighGeneration())
		{
			Destroy(gameObject);
		}
	}
}
