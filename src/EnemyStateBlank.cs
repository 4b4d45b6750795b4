/*
 * Inert enemy state: entering resets the animation speed, both attack hooks report
 * AttackedResult.None, and leaving moves every renderer in the spawned model onto layer 13.
 */
using UnityEngine;

public class EnemyStateBlank : EnemyController.EnemyState
{
	public EnemyStateBlank()
	{
	}
	
	public override void OnEnterState()
	{
		_owner.SetDefaultAnimUtilSpeed();
	}
	
	public override void OnExitState()
	{
		Renderer[] componentsInChildren = _owner._modelSpawner.ModelInstance.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].gameObject.layer = 13;
		}
	}
	
	public override void Update()
	{
	}
	
	/// <summary>
	/// Both attack hooks report None and apply no damage or animation change here.
	/// </summary>
	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		return CombatEnums.AttackedResult.None;
	}
	
	public override CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
	{
		return CombatEnums.AttackedResult.None;
	}
}
