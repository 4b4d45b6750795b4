// Stand-in for Unity's Standard Assets image effect MotionBlur: keeps the blur amount the game sets on the
// camera; nothing is drawn.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
	public float blurAmount = 0.8f;
}
