/*
 * Plays hit-spark particle bursts. Init caches the main camera and creates one instance of each
 * particle prefab, collecting its child emitters. SparkEffect and CriticalSparkEffect then move
 * that same instance to the hit point, turn it toward the camera, roll it by the given angle and
 * emit once from each emitter, so Init must run before either is called.
 */
using UnityEngine;

public class SparkEffectController : MonoBehaviour 
{
	public GameObject _sparkParticle;
	public GameObject _criticalParticle;
	
	private GameObject _sparkParticleInstance;
	private GameObject _criticalParticleInstance;
	
	private ParticleEmitter[] _sparkEmitters;
	private ParticleEmitter[] _criticalEmitters;
	
	Camera _cameraMain;
	
	public void Init()
	{
		_cameraMain = Camera.main;
	
		InitEmitters(_sparkParticle, out _sparkParticleInstance, out _sparkEmitters);
		InitEmitters(_criticalParticle, out _criticalParticleInstance, out _criticalEmitters);
	}
	
	private void InitEmitters(GameObject particleFX, out GameObject instance, out ParticleEmitter[] emitters)
	{
		instance = Instantiate(particleFX) as GameObject;
		emitters = instance.transform.GetComponentsInChildren<ParticleEmitter>();
	}
	
	private void Hit(Transform spawnerTransfrom, float angle, GameObject instance, ParticleEmitter[] emitters)
	{
		Transform instanceTransform = instance.transform;
		
		instanceTransform.position = spawnerTransfrom.position;
		
		// Points the instance's forward opposite the camera's forward, using the camera's up as
		// up, so it faces the viewer.
		instanceTransform.LookAt(instanceTransform.position + _cameraMain.transform.rotation * -Vector3.forward,
			_cameraMain.transform.rotation * Vector3.up);
		
		Vector3 rotation;
		
		rotation.x = 0;
		rotation.y = 0;
		// The roll is offset by 90 degrees: angle 90 leaves the instance unrolled, and angle 0
		// rolls it -90 about its local z axis.
		rotation.z = angle - 90;
		
		instanceTransform.Rotate(rotation, Space.Self);
		
		// Emit() without an argument triggers each emitter's own burst.
		for (int i = 0; i < emitters.Length; i++)
		{
			emitters[i].Emit();
		}	
	}
	
	public void SparkEffect(Transform spawnerTransfrom, float angle)
	{
		this.Hit(spawnerTransfrom, angle, _sparkParticleInstance, _sparkEmitters);
	}
	
	public void CriticalSparkEffect(Transform spawnerTransfrom, float angle)
	{
		this.Hit(spawnerTransfrom, angle, _criticalParticleInstance, _criticalEmitters);
	}
}
