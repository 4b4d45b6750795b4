/*
 * Destroys its own GameObject once the frame time accumulated since Start reaches time seconds.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour
{
	public float time;
	
	private float mTimer;
	
	 void Start()
	{
		mTimer = 0.0f;
	}

	 void Update()
	{
		mTimer += Time.deltaTime;
		
		if (mTimer >= time)
		{
			Destroy(gameObject);
		}
	}
}
