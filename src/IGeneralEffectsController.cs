/*
 * Contract for combat visual effects: flashes, motion blur, hit sparks, parries, blood, potion and
 * revive effects, thrown and blast particles, and combo and intro effects. Hit-style methods take
 * an angle and a direction. Throw-style methods take a flag for whether the player is the attacker
 * and a particle name, with an attach node that defaults to righthand. The spawn-point transforms
 * are read and written through the properties at the end.
 */
using UnityEngine;

public interface IGeneralEffectsController
{
	void EnableMotionBlur();
	void DisableMotionBlur();
	
	void QuickFlash();
    void Flash();
    void LongFlash(bool flashSound);
	
	/// <summary>
	/// IPlayerEffectsController declares the same RotateEffectsPosition signature.
	/// </summary>
	void RotateEffectsPosition(float angle, Transform enemyTransform);
    
    void Drain(GameObject effect, string sfx);
	void Bleed(GameObject effect, string sfx);
	void StopBleed();
    void Scratch(float angle, CombatEnums.Direction direction);
    void Attack(float angle, CombatEnums.Direction direction);
	void LastAttack(float angle, CombatEnums.Direction direction);
	void CriticalAttack(float angle, CombatEnums.Direction direction);

    void SparkOnEnemy(float angle, CombatEnums.Direction direction);
	void SparkOnPlayer(float angle, CombatEnums.Direction direction);
	
	void Parry(float angle, CombatEnums.Direction direction);
	void Damage(CombatEnums.Direction direction);
	
    void BloodPoolOnEnemy(Transform bloodPoolNode);
	void BloodPoolOnPlayer(Transform bloodPoolNode);
    void FadeBloodPoolOnPlayer();
    void FlowEnemyBlood(Transform bloodFlowNode, string bodyPart);
	
	void SpawnPotionEffect(ItemPotion.PotionType type);
	void SpawnReviveEffect();
	
	void SpawnEnemyDefenselessFeedBackEffect( Vector3 pos, EnemyEffectsController.EffectType type, CombatEnums.FightStyles fightStyle  );
	bool CanSpawnCommonDefenselessFeedback();
	
	/// <summary>
	/// Default parameter values are bound at the call site, so calls made through this interface
	/// use righthand even if an implementation declares a different default.
	/// </summary>
	void ThrowFireFlames(bool isAttackerPlayer, string particleName, float duration, string node = "righthand");
	void ThrowProjectile(bool isAttackerPlayer, string particleName, float duration, string node = "righthand");
    void ShowTrailEffect(bool isAttackerPlayer, string particleName, string node = "righthand");
   	void SpawnBlastEffects(bool isAttackerPlayer, string[] effects, string nodeName);
    void SpawnGroundFallEffects(GameObject model, string[] effects, string nodeName);
	void DestroyThrowEffects();
    
    void SpawnEffectsForCombo(bool isAttackerPlayer, CombatEnums.ComboAttackType attackType, string effect);
    void GenerateComboHitEffects(CombatEnums.ComboAttackType attackType, bool isAttackerPlayer, bool isBlast, string[] effect);
    void DestroyComboEffects();
    
    void ShowIntroEffects(string type, string effect, GameObject obj);
    void DestroyIntroEffects();
    
	Transform EnemySparkSpawner { get; set; }
	Transform PlayerSparkSpawner { get; set; }
	Transform PlayerParrySpawner { get; set; }
	Transform EnemyParrySpawner { get; set; }
	Transform PlayerBloodSpawner { get; set; }
	
	Transform ReviveSpawn { get; set; }

	Transform PowerupSpawnUp { get; set; }
	Transform PowerupSpawnDown { get; set; }
	Transform EnemyBleedSpawner { get; set; }
	
	Transform EnemyDefenselessFeedbackSpawn { get; set; }
}
