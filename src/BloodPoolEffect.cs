/*
 * Moves to a given node and shows and animates a pool mesh, hides and stops it on Restart, or
 * plays a separate fade clip, with each clip played by name.
 */
using UnityEngine;
using System.Security.Cryptography;

public class BloodPoolEffect : MonoBehaviour 
{
	public GameObject _bloodPoolMesh;
	public AnimationClip _bloodPoolAnimation;
	public AnimationClip _bloodPoolFadeAnimation;
 
	public void Play(Transform bloodPoolNode)
	{		
		this.transform.position = bloodPoolNode.position;
		
		_bloodPoolMesh.renderer.enabled = true;
		_bloodPoolMesh.animation.Play(_bloodPoolAnimation.name);
	}
	
	public void Restart()
	{		
		_bloodPoolMesh.renderer.enabled = false;
		_bloodPoolMesh.animation.Stop();
	}
	
	public void Fade()
	{
		_bloodPoolMesh.animation.Play(_bloodPoolFadeAnimation.name);
	}
}
