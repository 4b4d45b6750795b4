/*
 * Contract for player hit effects. Each effect can be placed either by direction or at an explicit
 * world position, and the effects can be repositioned around an enemy.
 */
using UnityEngine;

public interface IPlayerEffectsController
{
	void Scratch(float angle, CombatEnums.Direction direction);
    void Scratch(float angle, Vector3 position);	
	
	void Attack(float angle, CombatEnums.Direction direction);
	void Attack(float angle, Vector3 position);
	
	void LastAttack(float angle, CombatEnums.Direction direction);
	void LastAttack(float angle, Vector3 position);
	
	void RotateEffectsPosition(float angle, Transform enemyTransform);
}
