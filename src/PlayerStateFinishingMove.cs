/*
 * Plays a finishing-move clip set by SetAnim, shows the ranged weapon and combo effects for
 * non-melee heroes, and starts the move's music and sounds. When the clip stops, the state goes to
 * victory after the last enemy, or otherwise back to idle with the cinematics GUI updated. In both
 * cases the default weapon returns.
 */
using UnityEngine;

/// <summary>
/// Holds the values for one shot; Enable is the only field with a default, which is true.
/// </summary>
public class MagicShots
{
    public string       Name;
    public int          Id;
    public Vector3      Direction;
    public float        Speed;
    public GameObject   FireObject;
    public float        CurrentTime;
    public bool         Enable = true;
}

public class PlayerStateFinishingMove : PlayerController.State
{
    private string          mFinishingMoveAnimPath;
    private GameObject      mProjectileParticle;
    private float           mSpeed;
    private Vector3         mProjectileDirection;
    private PlayerCombatData.VictoryData mVictoryData;

    public override void OnEnterState()
    {
        Time.timeScale              = 1.0f;
        _owner.AnimationUtil.TimeScale = 1.0f;
        // With no path set nothing new is played, so if no earlier clip is still playing, the next
        // Update leaves the state at once.
        if (!string.IsNullOrEmpty(mFinishingMoveAnimPath))
        {
            _owner.AnimationUtil.Stop();
            _owner.AnimationUtil.Play(mFinishingMoveAnimPath);
        }

        // Unlike the combo state, every non-melee hero gets the combo effects here, whether
        // pole-arm or not.
        if (_owner.CurrentHeroData.Trait != CombatEnums.Trait.Melee)
        {
            _owner.CurrentModelSpawner.SetBowVisibility(true);
            if (_owner.CurrentHeroData.FightStyle != CombatEnums.FightStyles.PoleArm)
            {
                _owner.SetDefaultWeaponVisibility(false);
            }
            _owner.SpawnEffectsForCombo();
        }

        if (CombatController.Instance.IsLastEnemy())
        {
            SoundManager.Instance.PlayStoreBGM(0.5f, false);
        }
        CombatController.Instance.GameplaySounds.OnFinishgingMove();
        var finishingMoveSfx = _owner.CurrentHeroData.FinishingMoveSFX;
        if (!string.IsNullOrEmpty(finishingMoveSfx))
        {
            SoundManager.Instance.PlaySoundEffect(finishingMoveSfx);
        }
    }

    public override void Update()
    {
        if (!_owner.AnimationUtil.IsPlaying())
        {
            if (CombatController.Instance.IsLastEnemy())
            {
                _fsm.SetState(_owner.StateVictory);
            }
            else
            {
                CombatController.Instance.SetCinematicsGui(false, false, true, null);
                _fsm.SetState(_owner.StateIdle);
            }
            _owner.CurrentModelSpawner.SetBowVisibility(false);
            _owner.SetDefaultWeaponVisibility(true);
        }
    }

    public override void OnExitState()
    {
        // Combo effects are removed however the state ends.
        _owner.EffectsController.DestroyComboEffects();
        CombatController.Instance.OnFinishingMoveEnded();
    }

    public override bool CanQueueAttack()
    {
        return false;
    }

    public void SetAnim(string anim)
    {
        mFinishingMoveAnimPath = anim;
    }
}
