/*
 * Plays blood effects for a player and an enemy. Init must run first: it clones the player and
 * enemy particle prefabs, caches their ParticleSystem children and the main camera, and reads the
 * BloodPoolEffect components from the two pool objects. HitPlayer and HitEnemy turn a clone's
 * emitter to face the camera, rotate it by the hit angle and play its emitters only when the
 * platform allows violence. Head and neck flow emitters are parented under given nodes and kept in
 * a list, so Restart or a new Head flow can destroy them. Enable(false) blocks further hits and
 * pools and runs Restart.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;

public class BloodEffectsController : MonoBehaviour 
{
	// Gameobjects to spawn
	public GameObject _bloodParticlePlayer;
	public GameObject _bloodParticleEnemy;
	public GameObject _bloodPoolPlayer;
	public GameObject _bloodPoolEnemy;

	public GameObject _bloodFlowHeadEmitterEnemy;
	public GameObject _bloodFlowNeckEmitterEnemy;
	
	// Spawn position on player and enemy
	public Vector3 _spawnOffSet;
	public Transform _spawnPosition;
	
	// Gameobject instances
	private GameObject _bloodParticlePlayerInstance;
	private GameObject _bloodParticleEnemyInstance;
	
	private List<GameObject> _bloodFlowParticleEnemyInstances;
	
	private BloodPoolEffect _bloodPoolEffectPlayer;
	private BloodPoolEffect _bloodPoolEffectEnemy;
	
	private ParticleSystem[] _bloodEmittersPlayer;
	private int _emittersNumberPlayer;
	private ParticleSystem[] _bloodEmittersEnemy;
	private int _emittersNumberEnemy;
	
	private Camera _cameraMain;

	private bool _enable = true;

	/// <summary>
	/// Supplies the transform that enemy blood is aimed from. GetSpawnPosition passes it the enemy
	/// emitter clone and _spawnOffSet.
	/// </summary>
	public delegate Transform XformSpawner( Transform spawner, Vector3 offSet );
	public XformSpawner EventXformSpawner;

	/// <summary>
	/// Returns null when no handler is attached, and then HitEnemy skips orienting and only plays
	/// the emitters.
	/// </summary>
	public Transform GetSpawnPosition()
	{
		if( EventXformSpawner != null )
		{
			return EventXformSpawner( _bloodParticleEnemyInstance.transform, _spawnOffSet );
		}
		return null;
	}
	
	public void Init()
	{	
		// instantiate gameobject and compinents
		_bloodParticlePlayerInstance =  Instantiate(_bloodParticlePlayer)as GameObject;
		// Emitter arrays and their counts are cached once, so each hit only loops and calls Play;
		// the counts are the array lengths at this moment.
		_bloodEmittersPlayer = _bloodParticlePlayerInstance.transform.GetComponentsInChildren<ParticleSystem>();
		_emittersNumberPlayer = _bloodEmittersPlayer.Length;
		
		_bloodParticleEnemyInstance =  Instantiate(_bloodParticleEnemy)as GameObject;
		_bloodEmittersEnemy = _bloodParticleEnemyInstance.transform.GetComponentsInChildren<ParticleSystem>();
		_emittersNumberEnemy = _bloodEmittersEnemy.Length;
		// Only the enemy clone is placed here; the player clone is moved on every HitPlayer
		// instead.
		_bloodParticleEnemyInstance.transform.position = _spawnPosition.position;

		_cameraMain = Camera.main;
		
		_bloodPoolEffectPlayer = _bloodPoolPlayer.GetComponent<BloodPoolEffect>();
		_bloodPoolEffectEnemy = _bloodPoolEnemy.GetComponent<BloodPoolEffect>();

		_enable = true;
		
		// The list survives repeated Init calls, so flows spawned earlier stay tracked and are
		// still destroyed by ClearBloodFlowParticles.
		if(_bloodFlowParticleEnemyInstances == null)
			_bloodFlowParticleEnemyInstances = new List<GameObject>();
	}
	
	public void FlowEnemyBlood(Transform spawnPoint, string newFlow)
	{			
		// A Head flow first destroys all tracked flows and then adds its own, Neck adds beside the
		// existing ones, and any other string does nothing.
		switch(newFlow)
		{
			case("Head"):
				ClearBloodFlowParticles();
				InstantiateFlow(_bloodFlowHeadEmitterEnemy, spawnPoint);
				break;
			case("Neck"):
				InstantiateFlow(_bloodFlowNeckEmitterEnemy, spawnPoint);
				break;
		}
	}
	
	public void InstantiateFlow(GameObject bloodToInstanciate, Transform spawnPoint)
	{
		GameObject bloodFlow = Instantiate(bloodToInstanciate)as GameObject;
		
		// Parenting the flow and zeroing its local transform makes it follow the node exactly; the
		// list entry lets Restart remove it later.
		bloodFlow.transform.parent = spawnPoint;
		bloodFlow.transform.localPosition = Vector3.zero;
		bloodFlow.transform.localRotation = Quaternion.identity;
		
		_bloodFlowParticleEnemyInstances.Add(bloodFlow);
	}
	
	public void HitPlayer(Transform spawner, float angle)
	{
		if( !_enable )
		{
			return;
		}

		Transform spawnPosition = _bloodParticlePlayerInstance.transform;
	
		// set up position and direction
		spawnPosition.position = spawner.transform.position;
		
		// Blood emiter looks at the camera
		spawnPosition.LookAt(spawnPosition.position + _cameraMain.transform.rotation * Vector3.back, 
				_cameraMain.transform.rotation * Vector3.up); 
		// Blood particles are rotated to a specific angle taking into account the bone orientation and 90 degrees rotation on player prefab. 
		spawnPosition.Rotate(new Vector3(0.0f,0.0f,angle - 90.0f), Space.World);

		// Position and rotation are updated even when violence is off, but the emitters play only
		// when it is on.
		if(Singleton<HdPlatform>.Instance.ViolenceEnabled)
		{
			for (int i = 0; i < _emittersNumberPlayer; i++)
			{
				_bloodEmittersPlayer[i].Play();
			}
		}
	}
	
	public void HitEnemy(float angle)
	{
		if( !_enable )
		{
			return;
		}

		// Enemy hits add 180 degrees to the player formula, so an angle of 90 turns the emitter
		// 180 degrees about world Z, where the player's turn would be 0.
		float add = 180f;
		Transform spawnPosition = GetSpawnPosition();
		
		if( spawnPosition != null && _cameraMain != null )
		{
			spawnPosition.LookAt(spawnPosition.position + _cameraMain.transform.rotation * Vector3.back, 
					_cameraMain.transform.rotation * Vector3.up); 
		}
		
		if( spawnPosition != null )
		{
			spawnPosition.Rotate(new Vector3(0.0f,0.0f,angle - 90.0f + add), Space.World);
		}
		
		if(Singleton<HdPlatform>.Instance.ViolenceEnabled && _bloodEmittersEnemy != null)
		{
			for (int i = 0; i < _emittersNumberEnemy; i++)
			{
				ParticleSystem particle = _bloodEmittersEnemy[i];
				if( particle != null )
				{
					particle.Play();
				}
			}
		}
	}
	
	public void Damage(CombatEnums.Direction direction)
	{
		if( !_enable )
		{
			return;
		}
	}
	
	public void BloodPoolOnEnemy(Transform bloodPoolNode)
	{
		if( !_enable )
		{
			return;
		}

		_bloodPoolEffectEnemy.Play(bloodPoolNode);
	}
	
	public void BloodPoolOnPlayer(Transform bloodPoolNode)
	{
		if( !_enable )
		{
			return;
		}

		_bloodPoolEffectPlayer.Play(bloodPoolNode);
	}
	
	/// <summary>
	/// Fade is not gated by _enable, so it still runs after Enable(false).
	/// </summary>
	public void FadeBloodPoolOnPlayer()
	{
		_bloodPoolEffectPlayer.Fade();
	}
	
	/// <summary>
	/// Hides and stops both pool animations, clears live enemy particles and destroys the flow
	/// instances; the player emitters are not cleared.
	/// </summary>
	public void Restart()
	{		
		_bloodPoolEffectEnemy.Restart();
		_bloodPoolEffectPlayer.Restart();
		
		for (int i = 0; i < _emittersNumberEnemy; i++)
		{
			_bloodEmittersEnemy[i].Clear();
		}
		
		ClearBloodFlowParticles();
	}
	
	private void ClearBloodFlowParticles()
	{
		// Entries already destroyed elsewhere compare equal to null in Unity and are skipped; the
		// list is emptied afterwards in either case.
		foreach(var flow in _bloodFlowParticleEnemyInstances)
		{
			if(flow != null)
				Destroy(flow);
		}
		
		_bloodFlowParticleEnemyInstances.Clear();
	}
	
	public void Enable( bool enable )
	{
		_enable = enable;
		if( !enable )
		{
			Restart();
		}
	}
}
