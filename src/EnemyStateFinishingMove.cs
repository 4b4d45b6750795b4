/*
 * Plays a finishing animation whose path was stored beforehand by SetAnim, picks a hit sound from
 * the player's hero combo type on each hit, and switches to the blank state when the animation
 * ends. SetAnim must be called before entering, because OnEnterState reads the stored path; with
 * no path set, nothing new is played.
 */
using System;

public class EnemyStateFinishingMove : EnemyController.EnemyState
{
	string mFinishingMoveAnimPath;

	public EnemyStateFinishingMove()
	{
	}

	public override void OnEnterState()
	{
		this._owner.AnimationUtil.TimeScale = 1f;
		if (!string.IsNullOrEmpty(mFinishingMoveAnimPath))
		{
			_owner.AnimationUtil.Stop();
			_owner.AnimationUtil.Play(mFinishingMoveAnimPath);
		}
	}

	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		// Club, bow, knife and magic types have their own sounds. Club and bow sounds use the
		// enemy's IsMale, while knife and magic sounds use a flag fixed per variant. Every other
		// type falls back to the strong or weak damage sound.
		bool useGenericDamageSound = false;
		switch (_owner.PlayerController.CurrentHeroData.ComboAttackType)
		{
			case CombatEnums.ComboAttackType.Sword:
				useGenericDamageSound = true;
				break;
			
			case CombatEnums.ComboAttackType.Club:
				_owner.SoundController.OnClubDamage(_owner.EnemyData.IsMale);
				break;
			
			case CombatEnums.ComboAttackType.DualAxe:
				useGenericDamageSound = true;
				break;
			
			case CombatEnums.ComboAttackType.Bow:
				_owner.SoundController.OnDamageByRange(_owner.EnemyData.IsMale);
				break;
			
			case CombatEnums.ComboAttackType.Knife:
				_owner.SoundController.OnKnifeDamage(true);
				break;
			
			case CombatEnums.ComboAttackType.KnifeFemale:
				_owner.SoundController.OnKnifeDamage(false);
				break;
			
			case CombatEnums.ComboAttackType.Magic:
				_owner.SoundController.OnDamageByMagic(true);
				break;
			
			case CombatEnums.ComboAttackType.MagicFemale:
				_owner.SoundController.OnDamageByMagic(false);
				break;
			
			case CombatEnums.ComboAttackType.DualSword:
				useGenericDamageSound = true;
				break;
			
			case CombatEnums.ComboAttackType.PoleArm:
				useGenericDamageSound = true;
				break;
			
			default:
				useGenericDamageSound = true;
				break;
		}
		if (useGenericDamageSound)
		{
			// With no attack object, the strong sound is used.
			if (playerAttack != null)
			{
				if (playerAttack.Type == CombatEnums.AttackType.Strong)
				{
					_owner.SoundController.OnDamageStrong();
				}
				else
				{
					_owner.SoundController.OnDamageWeak();
				}
			}
			else
			{
				_owner.SoundController.OnDamageStrong();
			}
		}
		return CombatEnums.AttackedResult.Damage;
	}
	
	public override void Update()
	{
		// With no finishing path set, the state is left as soon as the previous animation stops.
		if (!_owner.AnimationUtil.IsPlaying())
		{
			this._fsm.SetState(this._owner.StateBlank);
			return;
		}
	}
	
	public override void OnExitState()
	{
	}

	public void SetAnim(string anim)
	{
		mFinishingMoveAnimPath = anim;
	}
}
