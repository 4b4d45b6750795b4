/*
 * Contract for spawning a defenseless-attack effect at a spawner with a given starting position
 * and rotation.
 */
using UnityEngine;

public interface IEnemyEffectsController
{
    void SpawnDefenselessAttackEffect(Transform spawnerPosition, Vector3 initialPos, Quaternion initialRot, EnemyEffectsController.EffectType type);
}
