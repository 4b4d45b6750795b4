/*
 * Spawns the player's hit effects from fixed pools of GenericEffect instances, one pool per effect
 * kind, built in Init from the inspector templates and durations. Each play request takes a free
 * instance from the matching pool, or recycles a busy one, and starts it at an explicit position,
 * a special-attack anchor, or the point returned by the EventXformSpawner callback. Update must
 * tick every pooled effect each frame, because GenericEffect animates only when driven.
 * Enable(false) blocks new effects and hides current ones. Drain separately creates a fresh
 * particle effect under the drain anchor and plays a sound.
 */
using System;
using UnityEngine;

public class PlayerEffectsController : MonoBehaviour, IPlayerEffectsController
{
	public GameObject _scratchEffect;
	public GameObject _attackEffect;
	public GameObject _comboEffect;
	public GameObject _criticalAttackEffect;
	public GameObject _specialAttackEffect;
	
	public float _scratchAnimationTime = 0.4f;
	public float _attackAnimationTime = 0.4f;
	public float _lastAttackAnimationTime = 0.6f;
	public float _criticalAttackAnimationTime = 0.4f;
	public float _specialAttackAnimationTime = 0.4f;
	
	
	public Vector3 _spawnOffSet;
	public Vector3 _spawnOffSetDrain;
	
	public Transform _spawnPosition;
	public Transform _spawnPositionDrain;
	public Transform _spawnPositionSpecialAttackCenter;
	public Transform _spawnPositionSpecialAttackLeft;
	public Transform _spawnPositionSpecialAttackRight;
	
	private GenericEffect[] _scratchEffectsPool;
	private GenericEffect[] _attackEffectsPool;
	private GenericEffect[] _lastAttackEffectsPool;
	private GenericEffect[] _criticalAttackEffectsPool;
	private GenericEffect[] _specialAttackEffectsPool;
	
	private GameObject _leechEffectGo;
	
	private ParticleSystem[] _leechEffect;
	
	/// <summary>
	/// Pool sizes: at most this many effects of one kind show at once, and a further request
	/// recycles one of them.
	/// </summary>
	public const int MAX_SCRATCH_EFFECTS = 2;
	public const int MAX_ATTACK_EFFECTS = 2;
	public const int MAX_LAST_ATTACK_EFFECTS = 1;
	public const int MAX_CRITICAL_ATTACK_EFFECTS = 2;
	public const int MAX_SPECIAL_ATTACK_EFFECTS = 1;
		

	/// <summary>
	/// Callback that turns a base anchor and offset into the transform effects spawn at. Without
	/// it, spawn lookups give null or the origin.
	/// </summary>
	public delegate Transform XformSpawner(Transform spawner, Vector3 offSet);
	
	public XformSpawner EventXformSpawner = null;
	
	public delegate float EffectAngle();
	
	public EffectAngle EventEffectAngle = null;
	
	/// <summary>
	/// False until Init builds the pools, so play requests made before Init do nothing.
	/// </summary>
	bool _enable;
	
	public Transform GetSpawnPosition()
	{
		if (EventXformSpawner != null)
		{
			return EventXformSpawner(_spawnPosition, _spawnOffSet);
		}
		// Null when no spawner callback is set.
		return null;
	}
	
	public Transform GetSpawnDrainPosition()
	{
		if (EventXformSpawner != null)
		{
			return EventXformSpawner(_spawnPositionDrain, _spawnOffSetDrain);
		}
		return null;
	}
	
	public void Init()
	{
		int i;
		
		_scratchEffectsPool = new GenericEffect[MAX_SCRATCH_EFFECTS];
		_attackEffectsPool = new GenericEffect[MAX_ATTACK_EFFECTS];
		_lastAttackEffectsPool = new GenericEffect[MAX_LAST_ATTACK_EFFECTS];
		_criticalAttackEffectsPool = new GenericEffect[MAX_CRITICAL_ATTACK_EFFECTS];
		_specialAttackEffectsPool = new GenericEffect[MAX_SPECIAL_ATTACK_EFFECTS];
		
		for (i=0; i<MAX_SCRATCH_EFFECTS; i++) 
		{
			_scratchEffectsPool[i] = new GenericEffect(_scratchAnimationTime, _scratchEffect);
		}
		
		for (i=0; i<MAX_ATTACK_EFFECTS; i++) 
		{
			_attackEffectsPool[i] = new GenericEffect(_attackAnimationTime, _attackEffect);
		}
		for (i=0; i<MAX_LAST_ATTACK_EFFECTS; i++) 
		{
			_lastAttackEffectsPool[i] = new GenericEffect(_lastAttackAnimationTime, _comboEffect);
		}
		for (i=0; i<MAX_CRITICAL_ATTACK_EFFECTS; i++) 
		{
			_criticalAttackEffectsPool[i] = new GenericEffect(_criticalAttackAnimationTime, _criticalAttackEffect);
		}
		for (i=0; i<MAX_SPECIAL_ATTACK_EFFECTS; i++) 
		{
			_specialAttackEffectsPool[i] = new GenericEffect(_specialAttackAnimationTime, _specialAttackEffect);
		}
		
		_enable = true;
	}
	
	public void RotateEffectsPosition(float angle, Transform enemyTransform)
	{
		// Rotates the three anchors about the vertical axis through the enemy. Each call turns
		// them from wherever they currently are, so angles accumulate across calls.
		_spawnPositionSpecialAttackCenter.RotateAround(enemyTransform.position, Vector3.up, angle);
		_spawnPositionSpecialAttackLeft.RotateAround(enemyTransform.position, Vector3.up, angle);
		_spawnPositionSpecialAttackRight.RotateAround(enemyTransform.position, Vector3.up, angle);
	}
	
	
	void Update()
	{
		int i;
		// Every pooled instance is stepped, finished ones included; Animate does nothing for
		// those.
		for (i=0; i<MAX_SCRATCH_EFFECTS; i++) 
		{
			_scratchEffectsPool[i].Animate();
		}
		for (i=0; i<MAX_ATTACK_EFFECTS; i++) 
		{
			_attackEffectsPool[i].Animate();
		}
		for (i=0; i<MAX_LAST_ATTACK_EFFECTS; i++) 
		{
			_lastAttackEffectsPool[i].Animate();
		}
		for (i=0; i<MAX_CRITICAL_ATTACK_EFFECTS; i++) 
		{
			_criticalAttackEffectsPool[i].Animate();
		}
		for (i=0; i<MAX_SPECIAL_ATTACK_EFFECTS; i++) 
		{
			_specialAttackEffectsPool[i].Animate();
		}
	}
	
	/// <summary>
	/// direction is not used; the spawn point comes from the spawner callback.
	/// </summary>
	public void Scratch(float angle, CombatEnums.Direction direction)
	{
		if (_enable)
		{
			GetAvailableEffect(_scratchEffectsPool).Start(angle, GetSpawnPositionVec());
		}
	}
	
	public void Attack(float angle, CombatEnums.Direction direction)
	{
		if (_enable)
		{
			GetAvailableEffect(_attackEffectsPool).Start(angle, GetSpawnPositionVec());
		}
	}
	
	public void LastAttack(float angle, CombatEnums.Direction direction)
	{
		if (_enable)
		{
			GetAvailableEffect(_lastAttackEffectsPool).Start(angle, GetSpawnPositionVec());
		}
	}
	
	public void CriticalAttack(float angle, CombatEnums.Direction direction)
	{
		if (_enable)
		{
			GetAvailableEffect(_criticalAttackEffectsPool).Start(angle, GetSpawnPositionVec());
		}
	}
	
	public void SpecialAttackDamage(float angle, CombatEnums.SpecialCameraPosition specialCameraPosition)
	{
		if (_enable)
		{
			// A value outside these three cases starts no effect.
			switch(specialCameraPosition)
			{
				case CombatEnums.SpecialCameraPosition.Left:
				GetAvailableEffect(_specialAttackEffectsPool).Start(angle, _spawnPositionSpecialAttackLeft.position);
				break;
				
				case CombatEnums.SpecialCameraPosition.Right:
				GetAvailableEffect(_specialAttackEffectsPool).Start(angle, _spawnPositionSpecialAttackRight.position);
				break;
				
				case CombatEnums.SpecialCameraPosition.Center:
				GetAvailableEffect(_specialAttackEffectsPool).Start(angle, _spawnPositionSpecialAttackCenter.position);
				break;
			}
		}
	}
	
	/// <summary>
	/// These overloads take an explicit position and bypass the spawner callback.
	/// </summary>
	public void Scratch(float angle, Vector3 position)
	{
		if (_enable)
		{
			GetAvailableEffect(_scratchEffectsPool).Start(angle, position);
		}
	}
	
	public void Attack(float angle, Vector3 position)
	{
		if (_enable)
		{
			GetAvailableEffect(_attackEffectsPool).Start(angle, position);
		}
	}
	
	public void LastAttack(float angle, Vector3 position)
	{
		if (_enable)
		{
			GetAvailableEffect(_lastAttackEffectsPool).Start(angle, position);
		}
	}
	
	public void CriticalAttack(float angle, Vector3 position)
	{
		if (_enable)
		{
			GetAvailableEffect(_criticalAttackEffectsPool).Start(angle, position);
		}
	}
	
	/// <summary>
	/// Only turns off renderers. Effects that were playing keep their timers and still count as
	/// busy until their time runs out.
	/// </summary>
	public void Restart()
	{
		for (int i=0; i<MAX_SCRATCH_EFFECTS; i++) 
		{
			_scratchEffectsPool[i].Hide();
		}
		for (int i=0; i<MAX_ATTACK_EFFECTS; i++) 
		{
			_attackEffectsPool[i].Hide();
		}
		for (int i=0; i<MAX_LAST_ATTACK_EFFECTS; i++) 
		{
			_lastAttackEffectsPool[i].Hide();
		}
		for (int i=0; i<MAX_CRITICAL_ATTACK_EFFECTS; i++) 
		{
			_criticalAttackEffectsPool[i].Hide();
		}
		for (int i=0; i<MAX_SPECIAL_ATTACK_EFFECTS; i++) 
		{
			_specialAttackEffectsPool[i].Hide();
		}
	}
	
	
	public void Drain(float angle, GameObject leechEffect,string sfx)
	{
		// Only one drain effect exists at a time; a new call destroys the previous one first.
		if (_leechEffectGo != null)
		{
			UnityEngine.Object.Destroy(_leechEffectGo);
		}
		
		_leechEffectGo = (GameObject) UnityEngine.Object.Instantiate(leechEffect);
		// Parented under the anchor from the callback. When that returns null, the effect sits at
		// the world root, so the zero local position puts it at the origin.
		_leechEffectGo.transform.parent = GetSpawnDrainPosition();				
		_leechEffectGo.transform.localPosition = Vector3.zero;
		
		Vector3 v = new Vector3(0f, angle, 0f);
		
		// Turns the effect about its own y axis by angle degrees.
		_leechEffectGo.transform.Rotate(v);
		
		_leechEffect = _leechEffectGo.transform.GetComponentsInChildren<ParticleSystem>();
			
		for (int i = 0; i < _leechEffect.Length; i++) 
		{
			_leechEffect[i].Play ();
		}
		
		Singleton<SoundManager>.Instance.PlaySoundEffect(sfx);
	
	}
	
	public void Enable(bool enable)
	{
		_enable = enable;
		if (!enable)
		{
			Restart();
		}
	}
	
	private Vector3 GetSpawnPositionVec()
	{
		if (EventXformSpawner != null)
		{
			Transform t = EventXformSpawner(_spawnPosition, _spawnOffSet);
			// Falls back to the origin both when no callback is set and when it returns null.
			if (t == null)
			{
				return Vector3.zero;
			}
			return t.position;
		}
		return Vector3.zero;
	}
	
	private GenericEffect GetAvailableEffect(GenericEffect[] effectsPool)
	{
		// Returns the first finished instance. If all are busy, it returns the one with the
		// largest TimeStamp, with ties kept at the lower index. For example, with two busy effects
		// started at 3.0 s and 3.2 s, the 3.2 s one is restarted.
		int timeStampIndex = 0;
		for (int i=0; i<effectsPool.Length; i++)
		{
			if (effectsPool[i].Finished())
			{
				return effectsPool[i];
			}
			else
			{
				if (effectsPool[i].TimeStamp > effectsPool[timeStampIndex].TimeStamp)
				{
					timeStampIndex = i;
				}
			}
		}
		
		return effectsPool[timeStampIndex];
	}
}
