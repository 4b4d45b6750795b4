/*
 * Plays a one-shot parry burst. Init clones the particle prefab once and collects its legacy
 * emitters, and must run before Hit. Each Hit moves that single instance to the given point, faces
 * it toward the main camera, spins it about world z by angle minus 90 degrees, and emits from
 * every emitter.
 */
using UnityEngine;

public class ParryEffectController : MonoBehaviour
{
	public GameObject		 _parryParticle;
	
	private GameObject 		_parryParticleInstance;
	private ParticleEmitter[] _parryEmitters;
	private Camera					_cameraMain;
	private int						_emitersNumber;
	
	public void Init()
	{
		_parryParticleInstance = GameObject.Instantiate(_parryParticle) as GameObject;
		
		_parryEmitters = _parryParticleInstance.transform.GetComponentsInChildren<ParticleEmitter>();
		_emitersNumber = _parryEmitters.Length;
		
		
		_cameraMain = Camera.main;
	}
	
	public void Hit(Vector3 spawnerPosition, float angle)
	{
		Transform trans;
		
			trans	= _parryParticleInstance.transform;
		
		trans.position = spawnerPosition;
		
		trans.LookAt(trans.position + _cameraMain.transform.rotation * Vector3.back, _cameraMain.transform.rotation * Vector3.up);
		Vector3 v = new Vector3(0.0f,0.0f,angle-90);
		trans.Rotate(v, Space.World);
		
		
		
		for (int i=0; i<_emitersNumber; i++) 
		{
			_parryEmitters[i].Emit();
		}
	}
}
