/*
 * Exposes a bloom strength as a read-only value; it is set in the Inspector, where Range limits it
 * to between 0 and 1.
 */
using UnityEngine;

public class BloomConfigObject : MonoBehaviour
{
	public float BloomStrength
	{
		get
		{
			return m_bloomStrength;
		}
	}

	[Range(0,1)]
	[SerializeField]
	private float m_bloomStrength;
}
