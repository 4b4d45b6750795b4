/*
 * Contract for an enemy fighter in combat. It answers player attacks and blocks with an attacked
 * result. It also runs its own combo through gesture patterns and tracks whether the player may
 * start a combo.
 */
using UnityEngine;

public interface IEnemyController : CharacterBase
{
    CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack);
    CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack);
    void PlayerStartedBlock();
    void PlayerDied();
    void ShowComboGesture();
    void StartComboExecution();
    void StartNextComboAttack();
    void PlayerSuccededCombatCombo();
    void PlayerMissedCombatCombo();
    
    bool IsOpenForPlayerCombo { get; set; }
    bool IsExecutingEnemyCombo { get; set; }
    GesturePattern[] ComboGesturePatterns { get; }
    /// <summary>
    /// This settable index is paired with ComboGesturePatterns.
    /// </summary>
    int CurrentPatternIndex { get; set; }
    
    EnemyAttack GetEnemyComboAttackData();
    void OnPlayerDieInCombo();
    void SetVorpalWeapon(bool valueToSet, ItemWeapon.WeaponTypes type);
    void StartPlayerCombo();
    int TotalStageVariations();
    bool CanEnemyGoVulnerable();

    bool IsEnemyAlive();
    
    float GetTotalHitPoints();
    
    Transform GetEnemyTransform();
    float PlayerStaminaDrain { get; }
    EnemyData EnemyDataWrapper { get; }
    string EnemyId();
    
    void ForceIdle();
}
