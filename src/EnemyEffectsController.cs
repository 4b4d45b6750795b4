/*
 * Spawns enemy hit effects and a ground-level bleed effect. Bleed replaces any earlier bleed
 * object, plays a sound and all of the object's particle systems. From then on, Update keeps the
 * object under the position from EventBleedSpawner, with Y forced to 0, until StopBleed stops the
 * particles. Both SpawnDefenselessAttackEffect overloads pick a prefab by EffectType, skip Common
 * when _enableCommonEffect is false and play the enemy whirlwind sound for Dodge. One overload
 * parents its clone to a node; the other passes the node and height to an UnbreakableEffect on the
 * clone.
 */
using UnityEngine;
using System.Security.Cryptography;

public class EnemyEffectsController : MonoBehaviour, IEnemyEffectsController 
{
	public delegate Transform BleedSpawner();
	public enum EffectType { None, Block, Dodge, Common }
	
	// Effects
	public GameObject _commonEffect;
	public GameObject _blocklessEffect;
	public GameObject _dodgelessEffect;
	
	public GameObject _giantCommonEffect;
	public GameObject _giantBlocklessEffect;
	public GameObject _giantDodgelessEffect;
	
	public bool _enableCommonEffect;
	
	/// <summary>
	/// Gates how Update follows the spawner. StopBleed clears it but keeps the object, which the
	/// next Bleed destroys.
	/// </summary>
	private bool _bleeding;
	private GameObject _bleedEffectGo;
	private ParticleSystem[] _bleedEffect;

	public BleedSpawner EventBleedSpawner;
	
	public bool EnableCommonEffect
	{
		get { return _enableCommonEffect; }
	}
	
	public void Init()
	{

	}	
	
	public Transform GetBleedPosition()
	{
		if( EventBleedSpawner != null )
		{
			return EventBleedSpawner();
		}
		return null;
	}
	
	public void Bleed( GameObject effect, string sfx )
	{
		// Only one bleed effect exists at a time; the previous object is destroyed, not reused.
		if( _bleedEffectGo != null )
		{
			Destroy( _bleedEffectGo );
		}
		Singleton<SoundManager>.Instance.PlaySoundEffect( sfx );
		Vector3 posisitionWithNoY = new Vector3( GetBleedPosition().position.x, 0, GetBleedPosition().position.z );
		_bleedEffectGo = Instantiate( effect, posisitionWithNoY, Quaternion.identity ) as GameObject;
		_bleedEffectGo.transform.localPosition = Vector3.zero;
		
		_bleedEffect = _bleedEffectGo.transform.GetComponentsInChildren<ParticleSystem>();	
		for ( int i = 0; i < _bleedEffect.Length; i++ )
		{
			_bleedEffect[ i ].Play();
		}
		
		_bleeding = true;
	}
	
	public void StopBleed()
	{
		// Before any Bleed the array is null and nothing changes, not even _bleeding.
		if( _bleedEffect != null )
		{
			for ( int i = 0; i < _bleedEffect.Length; i++ )
			{
				_bleedEffect[ i ].Stop();
			}
			_bleeding = false;
		}
	}
	
	public void Update()
	{
		// The spawner is asked again for each coordinate, so it is called up to three times per
		// frame.
		if( _bleeding && _bleedEffectGo != null && GetBleedPosition() != null )
		{
			Vector3 posisitionWithNoY = new Vector3( GetBleedPosition().position.x, 0, GetBleedPosition().position.z );
			_bleedEffectGo.transform.position = posisitionWithNoY;			
		}
	}
	
	public void SpawnDefenselessAttackEffect(Transform spawnerPosition, Vector3 initialPos, Quaternion initialRot, EffectType type)
	{
		// Common effects are opt-in through _enableCommonEffect; this check does not apply to
		// Block or Dodge.
		if( type == EffectType.Common && !_enableCommonEffect )
		{
			return;
		}

		GameObject effectObj = null;
		switch(type)
		{
		case EffectType.Common:
			effectObj = Instantiate(_commonEffect, initialPos, initialRot) as GameObject;
			break;
		case EffectType.Block:
			effectObj = Instantiate(_blocklessEffect, initialPos, initialRot) as GameObject;
			break;
		case EffectType.Dodge:
			effectObj = Instantiate(_dodgelessEffect, initialPos, initialRot) as GameObject;
			// Dodge also plays the enemy's whirlwind sound when the combat controller, the enemy
			// wrapper and the sound controller all exist.
			CombatController combat = CombatController.Instance;
			if(combat != null && combat.EnemyControllerWrapper != null)
			{
				EnemySoundController sound = CombatController.Instance.EnemyControllerWrapper.SoundController;
				if(sound != null)
				{
					sound.OnWhirlwind();
				}
			}
			break;

		}
		// The clone spawns at initialPos but is then reparented and snapped to the node's origin,
		// so the node decides where it ends up; a 90 degree turn about its local X follows.
		effectObj.transform.parent = spawnerPosition; //parent to node
		effectObj.transform.localPosition = Vector3.zero;
		effectObj.transform.Rotate(new Vector3(1, 0, 0), 90); //from 0 to z
	}
	
	public void SpawnDefenselessAttackEffect(Transform spawnerPosition, Vector3 position, EffectType type, CombatEnums.FightStyles fightStyle)
	{
		if( type == EffectType.Common && !_enableCommonEffect )
		{
			return;
		}

		GameObject effectFinal = null;
		
		switch(type)
		{
		case EffectType.Common:
			// Giant prefabs are cloned with their default transform and moved to position
			// afterwards.
			effectFinal = Instantiate(_giantCommonEffect) as GameObject;
			break;
		case EffectType.Block:
			effectFinal = Instantiate(_giantBlocklessEffect) as GameObject;
			break;
		case EffectType.Dodge:
			effectFinal = Instantiate(_giantDodgelessEffect) as GameObject;
			CombatController combat = CombatController.Instance;
			if(combat != null && combat.EnemyControllerWrapper != null)
			{
				EnemySoundController sound = CombatController.Instance.EnemyControllerWrapper.SoundController;
				if(sound != null)
				{
					sound.OnWhirlwind();
				}
			}
			break;
		}
		
		effectFinal.transform.position = position;		
		// If the clone has an UnbreakableEffect, it gets the node as Anchor and the spawn height
		// as PosY; otherwise the clone simply stays at position.
		UnbreakableEffect unbreakableEffect = effectFinal.transform.GetComponent<UnbreakableEffect>();
		if( unbreakableEffect != null )
		{
			unbreakableEffect.Anchor = spawnerPosition;
			unbreakableEffect.PosY = position.y;
		}
	}
}
