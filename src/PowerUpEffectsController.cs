/*
 * Spawns potion and revive visuals. SpawnEffect instantiates the template for the potion type,
 * parents it under the given transform at zero local offset and tips it 90 degrees about its local
 * x axis. SpawnReviveEffect leaves its instance unparented and, when it has an UnbreakableEffect,
 * passes it the transform and the starting height.
 */
using UnityEngine;

public class PowerUpEffectsController : MonoBehaviour
{
	public GameObject _healthPotionEffect;
	public GameObject _attackPowerPotionEffect;
	public GameObject _staminaPotionEffect;
	public GameObject _reviveEffect;
		
	public void Init()
	{
	}
	
	public void SpawnEffect(Transform spawnerPosition, Vector3 initialPos, Quaternion initialRot, ItemPotion.PotionType type)
	{
		GameObject instance = null;
		
		// Only Health, AttackPowerBuff and StaminaBuff have templates here.
		switch (type)
		{
			case ItemPotion.PotionType.Health:
			instance = (GameObject) GameObject.Instantiate(_healthPotionEffect, initialPos, initialRot);
			break;
			
			case ItemPotion.PotionType.AttackPowerBuff:
			instance = (GameObject) GameObject.Instantiate(_attackPowerPotionEffect, initialPos, initialRot);
			break;
			
			case ItemPotion.PotionType.StaminaBuff:
			instance = (GameObject) GameObject.Instantiate(_staminaPotionEffect, initialPos, initialRot);
			break;
		}
		
		instance.transform.parent = spawnerPosition;
		// The local offset is zeroed after parenting, so initialPos only matters for the instant
		// before the object is parented.
		instance.transform.localPosition = Vector3.zero;
		instance.transform.Rotate(new Vector3(1,0,0), 90);
	}
	
	public void SpawnReviveEffect(Transform spawnerPosition, Vector3 initialPos, Quaternion initialRot)
	{
		GameObject instance = null;
		
		instance = (GameObject) GameObject.Instantiate(_reviveEffect, initialPos, initialRot);
		
		UnbreakableEffect unbreakable = instance.transform.GetComponent<UnbreakableEffect>();
		
		if (unbreakable != null)
		{
			unbreakable.Anchor = spawnerPosition;
			unbreakable.PosY = initialPos.y;
		}
		
		// The same 90 degree turn about the local x axis is applied, with no parenting.
		instance.transform.Rotate(new Vector3(1,0,0), 90);
	}
	
}
