/*
 * Drives an enemy left open after a tired dodge, parry or block. Update runs whichever reaction
 * flag is set: each waits for the current clip to end, raises a progress event and settles into a
 * looping idle. Hits outside a combo play a directional damage clip, while hits during a combo are
 * scaled by the attack-count multiplier. StartPlayerCombo waits a configured delay, then steps
 * preparation and execution clips alongside the player controller until success, a miss or the
 * break timer ends it. Blood decals are swapped as hit points fall past fixed fractions.
 */
using UnityEngine;

public class EnemyStateVulnerable : EnemyController.EnemyState
{
	/// <summary>
	/// Fifteen slots let DamageLevel index up to 14, though only the indices passed from
	/// SetDamageTexture are ever set. The combo UI parts are looked up once here, so
	/// CombatController.Instance and its combo panel must already exist when the state is built.
	/// </summary>
	public EnemyStateVulnerable()
	{
		_damageLevel = new bool[ 15 ];
		for ( int i = 0 ; i < _damageLevel.Length ; ++i )
		{
			_damageLevel[ i ] = false;
		}

		mComboPanel = CombatController.Instance.GeneralEffectsController.GetComboUIPanel();
		// Elsewhere, the parent of this sprite is what gets shown, hidden and rotated, not the
		// sprite itself.
		mGestureSprite = UnityUtils.findChildRecursively( mComboPanel.gameObject , "Direction" ).GetComponent<UISprite>();
		mDamageMultiplierLabel = mComboPanel.GetComponentInChildren<UISysFontLabel>();
		mDamageMultiplierTweenScale = mComboPanel.GetComponentInChildren<TweenScale>();
	}

	/// <summary>
	/// Attacked rounds this up when scaling damage, and ShowComboDamageText shows only whole
	/// values. It is zeroed when a combo starts and on exit.
	/// </summary>
	public float AttackCountMultiplier
	{
		get
		{
			return mAttackCountMultiplier;
		}
		set
		{
			mAttackCountMultiplier = value;
		}
	}

	/// <summary>
	/// Honoured only while the tutorial is enabled, where it freezes the attack break timer so the
	/// state is not left for idle. Cleared in Init and on exit.
	/// </summary>
	public bool DontExitState
	{
		get
		{
			return mDontExitState;
		}
		set
		{
			mDontExitState = value;
		}
	}

	/// <summary>
	/// Records which idle loop the Play*IdleAnim helpers last started.
	/// </summary>
	public VulnerableIdleAnimType VulnerableIdleAnim
	{
		get
		{
			return _vulnerableIdleAnim;
		}
	}

	/// <summary>
	/// Applies any blood decals already earned by current hit points, then drops the cached data so
	/// OnEnterState loads it again.
	/// </summary>
	public override void Init( EnemyController owner , Fsm<EnemyController> fsm )
	{
		base.Init( owner , fsm );

		if ( _owner.EnemyDataWrapper != null )
		{
			_vulnerableStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVulnerable;

			SetDamageTexture();

			_vulnerableStateData = null;
		}

		mDontExitState = false;
	}

	public override void OnEnterState()
	{
		_vulnerableDamageIdle = false;
		_vulnerableTiredIdle = false;

		// Both the global time scale and the enemy's animation scale are forced to normal speed
		// here and again on exit.
		Time.timeScale = 1.0f;
		_owner.AnimationUtil.TimeScale = 1.0f;

		_vulnerableStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVulnerable;
		_crossFadeData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateCrossFade;

		// The cause must be set through SetVulnerableCause before entry. Only Block starts a clip
		// here. TiredDodge and Parry only set flags, so their handlers act once whatever clip is
		// already playing ends. Any other cause sets no reaction flag.
		switch ( _vulnerableCause )
		{
			case CombatEnums.VulnerableCause.TiredDodge:
			{
				_vulnerableTiredDodge = true;
				break;
			}
			case CombatEnums.VulnerableCause.Parry:
			{
				_vulnerableDamageParry = true;
				break;
			}
			case CombatEnums.VulnerableCause.Block:
			{
				_owner.AnimationUtil.CrossFade( _owner.GetAnimPath( _vulnerableStateData.AnimDamageBlock ) , _vulnerableStateData.DamageBlockAnimTime , _crossFadeData.AttackToVulnerableBlock );
				_vulnerableDamageBlock = true;
				break;
			}
		}

		mIsAnimComboStart = false;
		mIsAnimPreparation = false;
		mIsAnimExecution = false;
		mIsAnimComboExit = false;
		RemoveComboItems();

		// UpdateAttackBreakTimer compares its accumulated time against this value, read from the
		// combo data current at entry.
		mAttackBreakTime = CombatController.Instance.CurrentComboData.AttackBreakTime;
	}

	/// <summary>
	/// Returns every flag to its default, and the cause to None, so the cause has to be set again
	/// before the next entry.
	/// </summary>
	public override void OnExitState()
	{
		_vulnerableStateData = null;
		_crossFadeData = null;

		mDontExitState = false;

		_vulnerableCause = CombatEnums.VulnerableCause.None;
		_vulnerableDamageAnim = false;
		_vulnerableDamageIdle = false;
		_vulnerableTiredIdle = false;
		_vulnerableDamageBlock = false;
		_vulnerableTiredDodge = false;
		_vulnerableDamageParry = false;
		_vulnerableDamageParryIdle = false;
		_vulnerableDamageAnimClip = null;
		_vulnerableDamageAnimTime = 0.0f;

		Time.timeScale = 1.0f;
		_owner.AnimationUtil.TimeScale = 1.0f;

		RemoveComboItems();

		mAttackBreakTimer = 0;
		AttackCountMultiplier = 0;
	}

	public override void Update()
	{
		float deltaTime = Time.deltaTime;

		// Handlers run in this order within one frame, so a flag set by an earlier handler, such
		// as block handing over to damage idle, is also checked in the same frame.
		if ( _vulnerableDamageBlock )
		{
			ProcessVulnerableBlock();
		}
		if ( _vulnerableTiredDodge )
		{
			ProcessVulnerableTired();
		}
		if ( _vulnerableDamageParryIdle )
		{
			ProcessVulnerableParryIdle();
		}
		if ( _vulnerableDamageParry )
		{
			ProcessVulnerableParry();
		}
		if ( _vulnerableDamageIdle )
		{
			ProcessVulnerableDamageIdle();
		}
		if ( _vulnerableTiredIdle )
		{
			ProcessVulnerableTiredIdle();
		}
		if ( _vulnerableDamageAnim )
		{
			ProcessVulnerableDamageAnim();
		}

		// The three combo branches are exclusive. The first counts down the start delay from
		// InitiateCombo and then starts the combo. The second steps combo clips while the window
		// is open or an exit clip plays. Otherwise the break timer accumulates toward returning to
		// idle.
		if ( mIsWaitingForCombo )
		{
			mComboWaitingTime -= deltaTime;
			if ( mComboWaitingTime <= 0 )
			{
				mIsWaitingForCombo = false;
				StartComboAnim();
			}
		}
		else if ( _owner.IsOpenForPlayerCombo || mIsAnimComboExit )
		{
			ProcessComboAnim();
		}
		else if ( !( _owner.IsOpenForPlayerCombo ) )
		{
			UpdateAttackBreakTimer( deltaTime );
		}

		// Checked last each frame: if the player becomes vulnerable, the enemy switches at once to
		// its combo attack state.
		if ( CombatController.Instance.PlayerControllerWrapper.IsVulnerable() )
		{
			_fsm.SetState( _owner.StateComboAttack );
		}
	}

	public override CombatEnums.AttackedResult PlayerStartedAttack( PlayerAttack playerAttack )
	{
		return CombatEnums.AttackedResult.None;
	}

	public override bool CanPerformCinematics()
	{
		return false;
	}

	/// <summary>
	/// The damage path depends on whether the player combo is open. The result is always Damage,
	/// even when neither branch applies, for example when the cause is None and no combo is open,
	/// which changes nothing.
	/// </summary>
	public override CombatEnums.AttackedResult Attacked( PlayerAttack playerAttack )
	{
		float attackPower = playerAttack.AttackPower;
		if ( _owner.IsOpenForPlayerCombo )
		{
			// Example: a power of 10 with multiplier 2.3, which rounds up to 3, and an increment
			// of 0.1 gives 10 × (3 × 0.1) = 3, so 13 damage is dealt. A multiplier of 0 adds
			// nothing.
			float attackPowerIncrement = attackPower * ( Mathf.CeilToInt( mAttackCountMultiplier ) * CombatController.Instance.CurrentComboData.DamageMultiplierInc );
			Debug.Log( string.Format( "attackpower:{0}  increment:{1} , multiplier:{2} ,  comboIndex:{3}" , attackPower , attackPowerIncrement , CombatController.Instance.CurrentComboData.DamageMultiplierInc , Mathf.CeilToInt( mAttackCountMultiplier ) ) );
			attackPower += attackPowerIncrement;
			_owner.ReduceHitPoints( attackPower , playerAttack.Type , false );

			bool playDamageSound = false;

			// Club, bow, knife and magic types play their own sounds. Every other type falls back
			// to the generic strong or weak sound chosen below.
			switch ( _owner.PlayerController.CurrentHeroData.ComboAttackType )
			{
				case CombatEnums.ComboAttackType.Sword:
				{
					playDamageSound = true;
					break;
				}
				case CombatEnums.ComboAttackType.Club:
				{
					_owner.SoundController.OnClubDamage( _owner.EnemyData.IsMale );
					break;
				}
				case CombatEnums.ComboAttackType.DualAxe:
				{
					playDamageSound = true;
					break;
				}
				case CombatEnums.ComboAttackType.Bow:
				{
					_owner.SoundController.OnDamageByRange( _owner.EnemyData.IsMale );
					break;
				}
				case CombatEnums.ComboAttackType.Knife:
				{
					_owner.SoundController.OnKnifeDamage( true );
					break;
				}
				case CombatEnums.ComboAttackType.KnifeFemale:
				{
					_owner.SoundController.OnKnifeDamage( false );
					break;
				}
				case CombatEnums.ComboAttackType.Magic:
				{
					_owner.SoundController.OnDamageByMagic( true );
					break;
				}
				case CombatEnums.ComboAttackType.MagicFemale:
				{
					_owner.SoundController.OnDamageByMagic( false );
					break;
				}
				case CombatEnums.ComboAttackType.DualSword:
				{
					playDamageSound = true;
					break;
				}
				case CombatEnums.ComboAttackType.PoleArm:
				{
					playDamageSound = true;
					break;
				}
				default:
				{
					playDamageSound = true;
					break;
				}
			}

			if ( playDamageSound )
			{
				if ( playerAttack != null )
				{
					if ( playerAttack.Type == CombatEnums.AttackType.Strong )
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
		}
		else if ( _vulnerableCause == CombatEnums.VulnerableCause.TiredDodge
				  || _vulnerableCause == CombatEnums.VulnerableCause.Block
				  || _vulnerableCause == CombatEnums.VulnerableCause.Parry
				  || _vulnerableCause == CombatEnums.VulnerableCause.ComboAttack )
		{
			// A hit outside a combo cancels whichever reaction was running and switches to the
			// damage clip. ProcessVulnerableDamageAnim drops into damage idle when that clip ends.
			_vulnerableDamageAnim = true;
			_vulnerableDamageIdle = false;
			_vulnerableTiredIdle = false;
			_vulnerableDamageBlock = false;
			_vulnerableTiredDodge = false;
			_vulnerableDamageParry = false;
			_vulnerableDamageParryIdle = false;

			_vulnerableDamageAnimClip = GetDamageAnim( playerAttack , out _vulnerableDamageAnimTime );
			_owner.AnimationUtil.Stop( _owner.GetAnimPath( _vulnerableDamageAnimClip ) );
			_owner.AnimationUtil.CrossFade( _owner.GetAnimPath( _vulnerableDamageAnimClip ) , _vulnerableDamageAnimTime , _crossFadeData.VulnerableDamageTime );

			_owner.ReduceHitPoints( attackPower , playerAttack.Type , false );

			// Hits outside a combo add the attack gain percentage to the combo stats.
			CombatController.Instance.UpdateComboStats( CombatController.Instance.CurrentComboData.ComboGainPercentageAttack );

			// The sound here keys on the hero's primary attack type, not the combo type used in
			// the branch above.
			if ( _owner.PlayerController.CurrentHeroData.PrimaryAttackType == CombatEnums.ComboAttackType.Club )
			{
				_owner.SoundController.OnClubDamage( _owner.EnemyData.IsMale );
			}
			else if ( _owner.PlayerController.CurrentHeroData.PrimaryAttackType == CombatEnums.ComboAttackType.Knife )
			{
				_owner.SoundController.OnKnifeDamage( _owner.EnemyData.IsMale );
			}
			else if ( playerAttack.Type == CombatEnums.AttackType.Strong )
			{
				_owner.SoundController.OnDamageStrong();
			}
			else
			{
				_owner.SoundController.OnDamageWeak();
			}
		}
		return CombatEnums.AttackedResult.Damage;
	}

	/// <summary>
	/// A living enemy finishes the combo at once. A dead enemy plays the combo set's dead clip and
	/// sets the exit flag, so ProcessComboAnim calls FinishCombo when that clip ends. This relies
	/// on mCurrentAnimData having been set by a combo start.
	/// </summary>
	public void PlayerSuccededCombatCombo()
	{
		mIsAnimPreparation = false;
		mIsAnimExecution = false;

		if ( _owner.IsEnemyAlive() )
		{
			FinishCombo();
		}
		else
		{
			_owner.AnimationUtil.Play( mEnemyPathPrefix + mCurrentAnimData.EnemyAnimSet.deadAnim );
			mIsAnimComboExit = true;
		}

		RemoveComboItems();
	}

	/// <summary>
	/// Plays the recover clip and defers FinishCombo through the exit flag, as the death path does.
	/// </summary>
	public void PlayerMissedCombatCombo()
	{
		mIsAnimPreparation = false;
		mIsAnimExecution = false;

		_owner.RaiseEventComboLost();
		_owner.AnimationUtil.Play( mEnemyPathPrefix + mCurrentAnimData.EnemyAnimSet.recoverAnim );

		RemoveComboItems();

		mIsAnimComboExit = true;
	}

	public void SetVulnerableCause( CombatEnums.VulnerableCause vulnerableCause )
	{
		_vulnerableCause = vulnerableCause;
	}

	public void SetComboPanelEnable( bool enable )
	{
		if ( mComboPanel != null )
		{
			mComboPanel.enabled = enable;
		}
	}

	/// <summary>
	/// Only whole multipliers are shown: 2.0 displays "2X", while 2.5 returns early because its
	/// fractional part, 0.5, is above zero.
	/// </summary>
	public void ShowComboDamageText()
	{
		float restOfAttackIndex = mAttackCountMultiplier - ( int )mAttackCountMultiplier;

		if ( restOfAttackIndex > 0 )
		{
			return;
		}
		NGUITools.SetActiveSelf( mDamageMultiplierLabel.gameObject , true );
		mDamageMultiplierLabel.Text = string.Format( "{0}X" , ( int )mAttackCountMultiplier );
		mDamageMultiplierTweenScale.Reset();
		mDamageMultiplierTweenScale.Play( true );
	}

	/// <summary>
	/// Puts BloodTexture0 on material 0 of the body and head without touching the _damageLevel
	/// flags, so levels already marked are not applied again until ReEvalDamageTexture runs.
	/// </summary>
	public void ClearDamageTexture()
	{
		if ( _vulnerableStateData == null )
		{
			_vulnerableStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVulnerable;
		}

		Transform bodyTransform = _owner.EnemyModelSpawner.ModelBodyInstance.transform;
		bodyTransform.renderer.materials[ 0 ].TrySetTexture( "_DecalMap" , _vulnerableStateData.BloodTexture0 );

		Transform headTransform = null;
		if ( _owner.EnemyModelSpawner.ModelHeadInstance != null )
		{
			headTransform = _owner.EnemyModelSpawner.ModelHeadInstance.transform;
			headTransform.renderer.materials[ 0 ].TrySetTexture( "_DecalMap" , _vulnerableStateData.BloodTexture0 );
		}
	}

	/// <summary>
	/// Clearing every flag lets SetDamageTexture reapply, in order, each level that current hit
	/// points have reached.
	/// </summary>
	public void ReEvalDamageTexture()
	{
		for ( int i = 0 ; i < _damageLevel.Length ; ++i )
		{
			_damageLevel[ i ] = false;
		}

		SetDamageTexture();
	}

	public void StartComboExecution()
	{
		mIsAnimPreparation = false;
		mIsAnimExecution = true;
		mIsAnimComboExit = false;
		_owner.AnimationUtil.Play( mEnemyPathPrefix + mCurrentAnimData.EnemyAnimSet.execAnim );
		Debug.Log( string.Format( " Enemy execution {0} : {1} ,  {2}  " , _owner.CurrentPatternIndex , Time.timeScale , Time.time ) );
	}

	/// <summary>
	/// Levels go from mildest to heaviest, so when several thresholds are met in one call, the
	/// heaviest texture is applied last and wins. Body thresholds are 100, 85, 65, 45 and 25% of
	/// max hit points; head thresholds are 100, 80, 60, 40 and 20%. Example: with 200 max and 120
	/// current, the body stops at 65% (130) with BloodTexture2, and the head stops at 60% (120)
	/// with BloodTexture3.
	/// </summary>
	public void SetDamageTexture()
	{

		if ( _vulnerableStateData == null )
		{
			_vulnerableStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVulnerable;
		}
		Transform bodyTransform = null;
		if ( _owner.EnemyModelSpawner.ModelBodyInstance != null )
		{
			bodyTransform = _owner.EnemyModelSpawner.ModelBodyInstance.transform;
		}
		Transform headTransform = null;
		if ( _owner.EnemyModelSpawner.ModelHeadInstance != null )
		{
			headTransform = _owner.EnemyModelSpawner.ModelHeadInstance.transform;
		}
		DamageLevel( 1 , 1.0f , 0 , bodyTransform , _vulnerableStateData.BloodTexture0 );
		DamageLevel( 2 , 1.0f , 0 , headTransform , _vulnerableStateData.BloodTexture0 );

		DamageLevel( 4 , 0.85f , 0 , bodyTransform , _vulnerableStateData.BloodTexture1 );
		DamageLevel( 5 , 0.80f , 0 , headTransform , _vulnerableStateData.BloodTexture2 );

		DamageLevel( 7 , 0.65f , 0 , bodyTransform , _vulnerableStateData.BloodTexture2 );
		DamageLevel( 8 , 0.60f , 0 , headTransform , _vulnerableStateData.BloodTexture3 );

		DamageLevel( 10 , 0.45f , 0 , bodyTransform , _vulnerableStateData.BloodTexture2 );
		DamageLevel( 11 , 0.40f , 0 , headTransform , _vulnerableStateData.BloodTexture3 );

		DamageLevel( 13 , 0.25f , 0 , bodyTransform , _vulnerableStateData.BloodTexture3 );
		DamageLevel( 14 , 0.20f , 0 , headTransform , _vulnerableStateData.BloodTexture3 );
	}

	/// <summary>
	/// Needs _vulnerableStateData, which is loaded on entry and cleared on exit and after Init.
	/// </summary>
	public void StartPlayerCombo()
	{
		_vulnerableDamageAnim = true;
		_owner.AnimationUtil.CrossFade( _owner.GetAnimPath( _vulnerableStateData.AnimDamageIdle ) , _vulnerableStateData.DamageIdleAnimTime , _vulnerableStateData.DamageIdleAnimTime * 0.5f );
		InitiateCombo();
	}

	/// <summary>
	/// Hides the damage multiplier label and the gesture holder.
	/// </summary>
	public void RemoveComboItems()
	{
		if ( mDamageMultiplierLabel != null )
		{
			NGUITools.SetActiveSelf( mDamageMultiplierLabel.gameObject , false );
		}
		NGUITools.SetActiveSelf( mGestureSprite.transform.parent.gameObject , false );
	}

	/// <summary>
	/// With crossfade false the clip plays immediately. With true it blends using the cross-fade
	/// data's damage-to-stun time.
	/// </summary>
	private void PlayParryIdleAnim( bool crossfade )
	{
		_vulnerableIdleAnim = VulnerableIdleAnimType.StunIdle;

		if ( !crossfade )
		{
			_owner.AnimationUtil.Play( _owner.GetAnimPath( _vulnerableStateData.AnimDamageParryIdle ) , _vulnerableStateData.DamageParryIdleAnimTime );
		}
		else
		{
			_owner.AnimationUtil.CrossFade( _owner.GetAnimPath( _vulnerableStateData.AnimDamageParryIdle ) , _vulnerableStateData.DamageParryIdleAnimTime , _crossFadeData.VulnerableDamageToStun );
		}
	}

	private void PlayTiredIdleAnim( bool crossfade )
	{
		_vulnerableIdleAnim = VulnerableIdleAnimType.TiredIdle;

		if ( !crossfade )
		{
			_owner.AnimationUtil.Play( _owner.GetAnimPath( _vulnerableStateData.AnimDamageIdle ) , _vulnerableStateData.DamageIdleAnimTime );
		}
		else
		{
			// The tired idle blends over its full clip time, while damage idle blends over half of
			// it.
			_owner.AnimationUtil.CrossFade( _owner.GetAnimPath( _vulnerableStateData.AnimDamageIdle ) , _vulnerableStateData.DamageIdleAnimTime , _vulnerableStateData.DamageIdleAnimTime );
		}
	}

	private void PlayDamageIdleAnim( bool crossfade )
	{

		_vulnerableIdleAnim = VulnerableIdleAnimType.DamageIdle;

		if ( !crossfade )
		{
			_owner.AnimationUtil.Play( _owner.GetAnimPath( _vulnerableStateData.AnimDamageIdle ) , _vulnerableStateData.DamageIdleAnimTime );
		}
		else
		{
			_owner.AnimationUtil.CrossFade( _owner.GetAnimPath( _vulnerableStateData.AnimDamageIdle ) , _vulnerableStateData.DamageIdleAnimTime , _vulnerableStateData.DamageIdleAnimTime * 0.5f );
		}
	}

	/// <summary>
	/// Runs once the start delay expires. It picks a random clip from the initial stage, clears all
	/// reaction flags so only combo clips drive the animation, and tells the player controller to
	/// start before the first preparation.
	/// </summary>
	private void StartComboAnim()
	{
		mCurrentAnimData = mComboAnimData.InitialStage.RandomAnimData;

		AttackCountMultiplier = 0;

		_vulnerableDamageAnim = false;
		_vulnerableDamageIdle = false;
		_vulnerableTiredIdle = false;
		_vulnerableDamageBlock = false;
		_vulnerableTiredDodge = false;
		_vulnerableDamageParry = false;
		_vulnerableDamageParryIdle = false;

		mIsAnimComboStart = true;
		_owner.PlayerController.StartComboAnim();
		StartNextComboAttack();
	}

	/// <summary>
	/// Example: with a 3 s break time at 60 fps, about 180 frames outside the combo pass before
	/// stamina is reset and idle is queued. The timer is only zeroed on exit and in InitiateCombo.
	/// </summary>
	private void UpdateAttackBreakTimer( float deltaTime )
	{
		if ( Singleton<TutorialManager>.Instance.IsEnabled && DontExitState )
		{
			return;
		}
		mAttackBreakTimer += deltaTime;
		if ( mAttackBreakTimer >= mAttackBreakTime )
		{
			_owner.ResetStaminaToSafeLimit();
			_fsm.SetNextState( _owner.StateIdle );
		}
	}

	/// <summary>
	/// Pattern index 0 uses the initial-stage clip picked in StartComboAnim and raises the swipe
	/// event. Later indices move down to a random clip of the current clip's child stage, one level
	/// per attack.
	/// </summary>
	public void StartNextComboAttack()
	{
		if ( _owner.CurrentPatternIndex == 0 )
		{
			_owner.RaiseEventComboSwipe();
		}
		else
		{
			mCurrentAnimData = mCurrentAnimData.ChildStage.RandomAnimData;
		}

		_owner.PlayerController.StartComboPreparation( mCurrentAnimData );
		StartComboPreparation();
	}

	/// <summary>
	/// Rotates the gesture holder around Z by the pattern's icon angle and sets its icon. In the
	/// tutorial's ComboAttack step it also pauses the player and enemy controllers.
	/// </summary>
	public void ShowComboGesture()
	{
		NGUITools.SetActiveSelf( mGestureSprite.transform.parent.gameObject , true );
		GesturePattern pattern = _owner.ComboGesturePatterns[ _owner.CurrentPatternIndex ];

		Debug.Log( pattern.Id );

		Quaternion rotation = Quaternion.Euler( 0.0f , 0.0f , pattern.IconAngle );

		mGestureSprite.transform.parent.rotation = rotation;
		mGestureSprite.spriteName = pattern.Icon;
		mGestureSprite.MakePixelPerfect();

		//Tutorial
		if ( Singleton<TutorialManager>.Instance.IsEnabled == true )
		{
			if ( Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentStep.Name == "ComboAttack" )
			{
				CombatController.Instance.PausePlayerEnemyControllers();
				_owner.RaiseEventComboSwipe();
			}
		}
	}

	/// <summary>
	/// Above 1 hit point, the enemy returns to idle and the combo closes as not lethal. At exactly
	/// 1 or below, the combo closes as lethal and the enemy goes to the blank state.
	/// </summary>
	private void FinishCombo()
	{
		mIsAnimComboExit = false;
		RemoveComboItems();

		if ( _owner.CurrentHitPoints > 1.0f )
		{
			_fsm.SetState( _owner.StateIdle );
			_owner.PlayerController.CloseComboAttack( false );
		}
		else
		{
			_owner.PlayerController.CloseComboAttack( true );
			_fsm.SetState( _owner.StateBlank );
		}
		_owner.EffectsController.DestroyComboEffects();
	}

	private void StartComboPreparation()
	{
		mIsAnimComboStart = false;
		mIsAnimPreparation = true;
		mIsAnimExecution = false;
		mIsAnimComboExit = false;
		_owner.AnimationUtil.Play( mEnemyPathPrefix + mCurrentAnimData.EnemyAnimSet.prepAnim );
		Debug.Log( string.Format( " Enemy preparation {0} : {1} ,  {2}  " , _owner.CurrentPatternIndex , Time.timeScale , Time.time ) );
	}

	/// <summary>
	/// Advances one phase each time a clip finishes, checking in the order start, preparation,
	/// execution, exit. Only the end of preparation hides the gesture, and only the end of the exit
	/// clip finishes the combo. The start and execution flags are just cleared, and the next clip
	/// comes from public calls such as StartComboExecution or StartNextComboAttack.
	/// </summary>
	private void ProcessComboAnim()
	{
		if ( !_owner.AnimationUtil.IsPlaying() )
		{
			if ( mIsAnimComboStart )
			{
				mIsAnimComboStart = false;
			}
			else if ( mIsAnimPreparation )
			{
				mIsAnimPreparation = false;

				if ( mGestureSprite != null && mGestureSprite.transform.parent.gameObject.activeSelf )
				{
					NGUITools.SetActiveSelf( mGestureSprite.transform.parent.gameObject , false );
				}
			}
			else if ( mIsAnimExecution )
			{
				mIsAnimExecution = false;
			}
			else if ( mIsAnimComboExit )
			{
				mIsAnimComboExit = false;
				FinishCombo();
			}
		}
	}

	/// <summary>
	/// While a clip plays, the tired event receives the normalized time of the damage block clip.
	/// Once nothing plays, it receives 1 and the enemy cross-fades into tired idle.
	/// </summary>
	private void ProcessVulnerableTired()
	{
		if ( !_owner.AnimationUtil.IsPlaying() )
		{
			PlayTiredIdleAnim( true );
			_vulnerableTiredIdle = true;
			_vulnerableTiredDodge = false;
			_owner.RaiseEventVulnerableTired( 1 );
		}
		else if ( _owner.AnimationUtil.GetNormalizedTime( _owner.GetAnimPath( _vulnerableStateData.AnimDamageBlock ) ) > 0 )
		{
			_owner.RaiseEventVulnerableTired( _owner.AnimationUtil.GetNormalizedTime( _owner.GetAnimPath( _vulnerableStateData.AnimDamageBlock ) ) );
		}
	}

	/// <summary>
	/// While the block clip plays, its progress is reported. When it ends, 1 is sent and the enemy
	/// switches to damage idle without blending.
	/// </summary>
	private void ProcessVulnerableBlock()
	{
		if ( !_owner.AnimationUtil.IsPlaying() )
		{
			PlayDamageIdleAnim( false );
			_vulnerableDamageIdle = true;
			_vulnerableDamageBlock = false;
			_owner.RaiseEventVulnerableBlock( 1 );
		}
		else if ( _owner.AnimationUtil.GetNormalizedTime( _owner.GetAnimPath( _vulnerableStateData.AnimDamageBlock ) ) > 0.0f )
		{
			_owner.RaiseEventVulnerableBlock( _owner.AnimationUtil.GetNormalizedTime( _owner.GetAnimPath( _vulnerableStateData.AnimDamageBlock ) ) );
		}
	}

	private void ProcessVulnerableParryIdle()
	{
		if ( !_owner.AnimationUtil.IsPlaying() )
		{
			PlayParryIdleAnim( false );
		}
	}

	/// <summary>
	/// Parry progress is read from whatever clip is current rather than from a named one.
	/// </summary>
	private void ProcessVulnerableParry()
	{
		if ( !_owner.AnimationUtil.IsPlaying() )
		{
			PlayParryIdleAnim( false );
			_vulnerableDamageParry = false;
			_vulnerableDamageParryIdle = true;
			_owner.RaiseEventVulnerableParry( 1 );
		}
		else if ( _owner.AnimationUtil.GetNormalizedTimeOfCurrentClip() > 0 )
		{
			_owner.RaiseEventVulnerableParry( _owner.AnimationUtil.GetNormalizedTimeOfCurrentClip() );
		}
	}

	/// <summary>
	/// The idle loops restart each time their clip ends.
	/// </summary>
	private void ProcessVulnerableTiredIdle()
	{
		if ( !_owner.AnimationUtil.IsPlaying() )
		{
			PlayTiredIdleAnim( false );
		}
	}

	private void ProcessVulnerableDamageIdle()
	{
		if ( !_owner.AnimationUtil.IsPlaying() )
		{
			PlayDamageIdleAnim( false );
		}
	}

	/// <summary>
	/// When the damage clip ends, the enemy hands over to the damage idle loop.
	/// </summary>
	private void ProcessVulnerableDamageAnim()
	{
		if ( !_owner.AnimationUtil.IsPlaying() )
		{
			PlayDamageIdleAnim( false );
			_vulnerableDamageAnim = false;
			_vulnerableDamageIdle = true;
		}
	}

	/// <summary>
	/// Picks the combo animation set from the hero's combo type and the enemy path prefix from the
	/// enemy's sex. It then opens the combo window, resets the break timer and arms the start delay
	/// from the ComboStartWaitingTime setting, which Update counts down before StartComboAnim.
	/// </summary>
	private void InitiateCombo()
	{
		mComboAnimData = Singleton<HdComboAnimDataManager>.Instance.GetPlayerComboAnimData( _owner.PlayerController.CurrentHeroData.ComboAttackType );
		if ( _owner.EnemyData.IsMale )
		{
			mEnemyPathPrefix = mComboAnimData.EnemyPathPrefix;
		}
		else
		{
			mEnemyPathPrefix = mComboAnimData.FemaleEnemyPathPrefix;
		}
		_owner.OpenComboAttackOpportunity( CombatController.Instance.CurrentComboData , mComboAnimData );

		_owner.RaiseEventComboStart();

		mAttackBreakTimer = 0;

		mIsWaitingForCombo = true;
		mIsAnimComboStart = false;
		mComboWaitingTime = Main.Instance.Settings.GetFloat( "ComboStartWaitingTime" ).Value;
		NGUITools.SetActiveSelf( mDamageMultiplierLabel.gameObject , false );
		NGUITools.SetActiveSelf( mGestureSprite.transform.parent.gameObject , false );
	}

	/// <summary>
	/// Directions are mirrored: attacks from the left side play the Right clip and attacks from the
	/// right side play the Left clip, while up and down map straight across. Weak attacks use the
	/// weak clip time and any other type uses the strong one. A direction outside these eight
	/// returns null.
	/// </summary>
	private string GetDamageAnim( PlayerAttack playerAttack , out float animTime )
	{
		string damageAnim = null;
		float damageAnimTime = 0.0f;
		if ( playerAttack.Type == CombatEnums.AttackType.Weak )
		{
			damageAnimTime = _vulnerableStateData.DamageWeakAnimTime;
			switch ( playerAttack.Direction )
			{
				case CombatEnums.Direction.DownLeft:
				case CombatEnums.Direction.Left:
				case CombatEnums.Direction.UpLeft:
				{
					damageAnim = _vulnerableStateData.AnimDamageWeakRight;
					break;
				}
				case CombatEnums.Direction.Up:
				{
					damageAnim = _vulnerableStateData.AnimDamageWeakUp;
					break;
				}
				case CombatEnums.Direction.Down:
				{
					damageAnim = _vulnerableStateData.AnimDamageWeakDown;
					break;
				}
				case CombatEnums.Direction.UpRight:
				case CombatEnums.Direction.Right:
				case CombatEnums.Direction.DownRight:
				{
					damageAnim = _vulnerableStateData.AnimDamageWeakLeft;
					break;
				}
			}
		}
		else
		{
			damageAnimTime = _vulnerableStateData.DamageStrongAnimTime;
			switch ( playerAttack.Direction )
			{
				case CombatEnums.Direction.DownLeft:
				case CombatEnums.Direction.Left:
				case CombatEnums.Direction.UpLeft:
				{
					damageAnim = _vulnerableStateData.AnimDamageStrongRight;
					break;
				}
				case CombatEnums.Direction.Up:
				{
					damageAnim = _vulnerableStateData.AnimDamageStrongUp;
					break;
				}
				case CombatEnums.Direction.Down:
				{
					damageAnim = _vulnerableStateData.AnimDamageStrongDown;
					break;
				}
				case CombatEnums.Direction.UpRight:
				case CombatEnums.Direction.Right:
				case CombatEnums.Direction.DownRight:
				{
					damageAnim = _vulnerableStateData.AnimDamageStrongLeft;
					break;
				}
			}
		}
		animTime = damageAnimTime;
		return damageAnim;
	}

	/// <summary>
	/// dmgHp is a fraction of max hit points, so 0.85 with 200 max gives 170. Nothing happens when
	/// violence is disabled or the model part is null. Each level's flag stays set, so its texture
	/// goes onto every material of the renderer only when the level is first reached.
	/// </summary>
	private void DamageLevel( int levelIndex , float dmgHp , int materialIndex , Transform model , Texture2D tex )
	{
		if ( Singleton<HdPlatform>.Instance.ViolenceEnabled && model != null )
		{
			dmgHp *= _owner.EnemyDataWrapper.EnemyStats.HitPoints;
			if ( _owner.CurrentHitPoints <= dmgHp && _damageLevel[ levelIndex ] == false )
			{
				_damageLevel[ levelIndex ] = true;

				foreach ( Material mat in model.renderer.materials )
				{
					mat.TrySetTexture( "_DecalMap" , tex );
				}
			}
		}
	}

	public enum VulnerableIdleAnimType
	{
		StunIdle ,
		DamageIdle ,
		TiredIdle
	}

	/// <summary>
	/// Set through SetVulnerableCause before entry and reset to None on exit.
	/// </summary>
	private CombatEnums.VulnerableCause _vulnerableCause = CombatEnums.VulnerableCause.None;

	private bool _vulnerableDamageAnim;
	private bool _vulnerableDamageIdle;
	private bool _vulnerableTiredIdle;
	private bool _vulnerableTiredDodge;
	private bool _vulnerableDamageBlock;
	private bool _vulnerableDamageParry;
	private bool _vulnerableDamageParryIdle;
	private string _vulnerableDamageAnimClip;
	private float _vulnerableDamageAnimTime;

	private EnemyFightStyleData.EnemyStateVulnerableData _vulnerableStateData;
	private EnemyFightStyleData.EnemyStateCrossFadeData _crossFadeData;

	private bool[] _damageLevel;

	private float mAttackCountMultiplier;
	private ComboAnimData mComboAnimData;
	private ComboAnimData.AnimData mCurrentAnimData;

	private string mEnemyPathPrefix;

	private bool mIsAnimComboStart;
	private bool mIsAnimPreparation;
	private bool mIsAnimExecution;
	private bool mIsAnimComboExit;

	private bool mDontExitState;

	/// <summary>
	/// Seconds accumulated outside the combo window, compared against mAttackBreakTime.
	/// </summary>
	private float mAttackBreakTimer;
	private float mAttackBreakTime;

	private UISprite mGestureSprite;
	private TweenScale mDamageMultiplierTweenScale;
	private UISysFontLabel mDamageMultiplierLabel;

	/// <summary>
	/// Set by InitiateCombo. While it is true, Update counts mComboWaitingTime down instead of
	/// processing combo clips.
	/// </summary>
	private bool mIsWaitingForCombo;
	private float mComboWaitingTime;

	private UIPanel mComboPanel;

	private VulnerableIdleAnimType _vulnerableIdleAnim;
}
