/*
 * Plays the player's hit reaction and keeps blood decals in step with lost health. Damage picks a
 * weak or strong clip set by attack type, then a clip by attack direction, and cross-fades faster
 * unless the player was dodging when hit. Update returns to idle once the clip stops, provided at
 * least 1 HP remains. The texture methods load the damage data on demand, so they also work before
 * the state has been entered.
 */
using UnityEngine;

public class PlayerStateDamage : PlayerController.State
{
    private PlayerCombatData.DamageData _damageData;
    private bool _wasDodging;
    private string _damageAnimName;

    private bool[] _damageLevel;

    public override void OnEnterState()
    {
        Time.timeScale = 1;

        _damageData = _owner.CurrentPlayerCombatData.Damage;
        _damageLevel = _owner.CurrentPlayerCombatData.DamageLevels;

        _wasDodging = false;
        // Coming from a dodge cuts the dodge short, and the next hit uses a longer cross-fade.
        if (_fsm.PreviousState == _owner.StateDodge)
        {
            _wasDodging = true;
            _owner.StateDodge.InterruptState();
        }

        _owner.CurrentModelSpawner.SetPosition(_owner.gameObject.transform.position);
    }

    public override void Update()
    {
        if (!_owner.AnimationUtil.IsPlaying())
        {
            // With under 1 HP the state does not change here.
            if (_owner.PlayerConfig.Stats.CurrentHp >= 1)
            {
                _fsm.SetNextState(_owner.StateIdle);
            }
        }
    }

    public override void OnExitState()
    {
    }

    public override bool CanQueueAttack()
    {
        // Attacks can be queued from halfway through the clip chosen by the last Damage call.
        return _owner.AnimationUtil.GetNormalizedTime(_owner.GetAnimPath(_damageAnimName)) >= 0.5f;
    }

    public override void Damage(EnemyAttack enemyAttack)
    {
        PlayerDamageData tDamageData;
        // The fade length is a share of DamageTime: 0.1 normally and 0.5 right after a dodge, so
        // DamageTime 0.4 gives 0.04 or 0.2. The dodge flag is used only once.
        var tAnimCrossfadeTimePercentage = 0.1f;
        if (_wasDodging)
        {
            tAnimCrossfadeTimePercentage = 0.5f;
            _wasDodging = false;
        }

        if (enemyAttack.AttackType == CombatEnums.AttackType.Weak)
        {
            tDamageData = _damageData.DamageWeak;
        }
        else
        {
            tDamageData = _damageData.DamageStrong;
        }

        // Side directions map to the opposite side's clip, so Right plays DamageLeft and UpLeft
        // plays DamageUpRight; Up and Down keep their own clips.
        switch (enemyAttack.AttackDir)
        {
        case CombatEnums.Direction.Up:
            _damageAnimName = tDamageData.DamageUp;
            break;
        case CombatEnums.Direction.UpRight:
            _damageAnimName = tDamageData.DamageUpLeft;
            break;
        case CombatEnums.Direction.Right:
            _damageAnimName = tDamageData.DamageLeft;
            break;
        case CombatEnums.Direction.DownRight:
            _damageAnimName = tDamageData.DamageDownLeft;
            break;
        case CombatEnums.Direction.Down:
            _damageAnimName = tDamageData.DamageDown;
            break;
        case CombatEnums.Direction.DownLeft:
            _damageAnimName = tDamageData.DamageDownRight;
            break;
        case CombatEnums.Direction.Left:
            _damageAnimName = tDamageData.DamageRight;
            break;
        case CombatEnums.Direction.UpLeft:
            _damageAnimName = tDamageData.DamageUpRight;
            break;
        }

        _owner.AnimationUtil.Stop(_owner.GetAnimPath(_damageAnimName));
        _owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_damageAnimName), tDamageData.DamageTime, tDamageData.DamageTime*tAnimCrossfadeTimePercentage);

        SetDamageTexture();
    }

    /// <summary>
    /// Puts BloodTexture0 on the body and head but leaves the level flags set, so SetDamageTexture
    /// will not reapply levels already flagged; ReEvalDamageTexture clears them.
    /// </summary>
    public void ClearDamageTexture()
    {
        if (_damageData == null)
        {
            _damageData = _owner.CurrentPlayerCombatData.Damage;
        }
        if (_damageLevel == null)
        {
            _damageLevel = _owner.CurrentPlayerCombatData.DamageLevels;
        }

        _owner.ModelBody.renderer.materials[0].TrySetTexture("_DecalMap", _damageData.BloodTexture0);
        _owner.ModelHead.renderer.materials[0].TrySetTexture("_DecalMap", _damageData.BloodTexture0);
    }

    public void ReEvalDamageTexture()
    {
        if (_damageData == null)
        {
            _damageData = _owner.CurrentPlayerCombatData.Damage;
        }
        if (_damageLevel == null)
        {
            _damageLevel = _owner.CurrentPlayerCombatData.DamageLevels;
        }

        // Clearing every flag lets SetDamageTexture reapply all levels that match the current HP.
        for (int i = 0; i < _damageLevel.Length; i++)
        {
            _damageLevel[i] = false;
        }
        SetDamageTexture();
    }

    public void SetDamageTexture()
    {
        if (_damageData == null)
        {
            _damageData = _owner.CurrentPlayerCombatData.Damage;
        }
        if (_damageLevel == null)
        {
            _damageLevel = _owner.CurrentPlayerCombatData.DamageLevels;
        }

        // Each level applies once, when HP falls to its share of total HP. Later calls have lower
        // thresholds and overwrite earlier textures on the same model. With 200 total and 150
        // current, the body matches 200 and 170 (BloodTexture1) and the head matches 200 and 160
        // (BloodTexture2), but 130 does not match. Needs at least 15 flags.
        DamageLevel(1, 1.00f, 0, _owner.ModelBody, _damageData.BloodTexture0);
        DamageLevel(2, 1.00f, 0, _owner.ModelHead, _damageData.BloodTexture0);

        DamageLevel(4, 0.85f, 0, _owner.ModelBody, _damageData.BloodTexture1);
        DamageLevel(5, 0.80f, 0, _owner.ModelHead, _damageData.BloodTexture2);

        DamageLevel(7, 0.65f, 0, _owner.ModelBody, _damageData.BloodTexture2);
        DamageLevel(8, 0.60f, 0, _owner.ModelHead, _damageData.BloodTexture3);

        DamageLevel(10, 0.45f, 0, _owner.ModelBody, _damageData.BloodTexture2);
        DamageLevel(11, 0.40f, 0, _owner.ModelHead, _damageData.BloodTexture3);

        DamageLevel(13, 0.25f, 0, _owner.ModelBody, _damageData.BloodTexture3);
        DamageLevel(14, 0.20f, 0, _owner.ModelHead,  _damageData.BloodTexture3);
    }

    private void DamageLevel(int levelIndex, float dmgHp, int materialIndex, Transform model, Texture2D tex)
    {
        // With violence off or no model, nothing is set and the flag stays clear, so a later call
        // can still apply it.
        if (Singleton<HdPlatform>.Instance.ViolenceEnabled && model != null)
        {
            // The fraction becomes an HP threshold; for example, 0.45 of 200 is 90.
            dmgHp *= _owner.PlayerConfig.Stats.TotalHp;

            if (_owner.PlayerConfig.Stats.CurrentHp <= dmgHp)
            {
                if (!_damageLevel[levelIndex])
                {
                    _damageLevel[levelIndex] = true;
                    model.renderer.materials[materialIndex].TrySetTexture("_DecalMap", tex);
                }
            }
        }
    }
}
