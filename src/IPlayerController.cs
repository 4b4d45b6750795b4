/*
 * Contract for the player fighter. It takes enemy attacks, exposes its hero data and
 * vulnerability, and steps through the combo attack and combo defence phases that the enemy side
 * starts.
 */
using UnityEngine;

public interface IPlayerController : CharacterBase
{
    /// <summary>
    /// Mirrors IEnemyController.Attacked, taking an EnemyAttack instead of a PlayerAttack.
    /// </summary>
    CombatEnums.AttackedResult Attacked(EnemyAttack enemyAttack);

    bool IsAutoCombo { get; }

    bool IsSwipeDoneCorrectly { get; }

    HeroData CurrentHeroData { get; }

    bool CanHandleParry { get; set; }

    bool CanHandleGesture { get; set; }

    void EnemyDied();

    void StartParry();

    float GetHitPointsFactor();

    Transform GetPlayerTransform();
        
    void OpenComboAttackOpportunity(ComboData comboData, ComboAnimData comboAnimData);

    void StartComboAnim();
    
    void StartComboPreparation(ComboAnimData.AnimData animData);

    void CloseComboAttack(bool isEnemyDead);
    
    bool IsVulnerable();

    bool IsDead();

    void OnEnemyComboStarted();

    void OnGestureShown();


    void StartNextComboDefense(EnemyComboAnimData.AnimData animData);

    void EnemyFinishedCombo();

    void ResetLastStaminaUsingAction();
}
