using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(PlayerEffectsController))]
[RequireComponent(typeof(BloodEffectsController))]
[RequireComponent(typeof(ParryEffectController))]
[RequireComponent(typeof(SparkEffectController))]
[RequireComponent(typeof(EnemyEffectsController))]

public class GeneralEffectsController : MonoBehaviour , IGeneralEffectsController
{
	private	BloodEffectsController			    _bloodEffectsController;
	private	SparkEffectController			    _sparkEffectController;
	private	ParryEffectController			    _parryEffectController;
    private PlayerEffectsController             _playerEffectsController;
    private EnemyEffectsController              _enemyEffectsController;
    private PowerUpEffectsController            _powerupEffectsController;
	private MotionBlurController				_motionBlurController;
	private HudFlash							_hudFlash;

	private Vector3		_interpolatedParryPosition = new Vector3();

	private float[]	    _spawnAngles;				// Sorted as in CombatEnums.Direction

    private Transform _playerPosition;
    private Transform _enemyPosition;

    private GameObject mProjectileParticle;
    private float mSpeed;
    private Vector3 mProjectileDirection;
    private List<GameObject> mComboEffectObjects;
    private List<GameObject> mComboThrowObjects;
    private List<GameObject> mIntroEffects;

    // Enemy Special Attack Effects
    public GameObject EnemySpecialAttackSparkSpawner;

	// Effect angles per direction
	public	float				_spawnAngleUp;
	public	float				_spawnAngleDown;
	public	float				_spawnAngleRight;
	public	float				_spawnAngleLeft;
	public	float				_spawnAngleUpRight;
	public	float				_spawnAngleUpLeft;
	public	float				_spawnAngleDownRight;
	public	float				_spawnAngleDownLeft;

	public	Transform			        EnemySparkSpawner { get; set; }	// Spawn point of spark if the enemy blocked the attack
	public	Transform			        PlayerSparkSpawner { get; set; }	// Spawn point of spark if the player blocked the attack
	public	Transform			        PlayerParrySpawner { get; set; }	// "Parry" location of player
	public	Transform			        EnemyParrySpawner { get; set; }	    // "Parry" location of enemy
    public  Transform                   PlayerBloodSpawner { get; set; }  // Spawn point of blood if the player takes damage

    public  Transform                   PotionSpawn {get; set;}     // Spawn point for potion effects
    public  Transform                   PotionEffectSpawner { get; set; }     // Spawn point for potion effects

    public  Transform                   ReviveSpawn { get; set; }     // Spawn point for revive effect

    public  Transform                   PowerupSpawnUp { get; set; }     // Spawn up point for power up hit effect

    public  Transform                   PowerupSpawnDown { get; set; }     // Spawn down point for power up hit effect

    public  Transform                   EnemyDefenselessFeedbackSpawn { get; set; }     // Spawn point for enemy defenseless attack feedback

    // Spawn point for hit feedback effect
    public Transform EnemyBleedSpawner {get; set;}   // point located in the neck of the enemy


	/// <summary>
	/// Determines if violence-related effects (e.g. Screen Scratch, Screen Swipe, Blood on Screen) are produced
	/// when playing the fight for the first time.
	/// </summary>
	public	bool				_screenScratch = true;

	/// <summary>
	/// Determines if the screen flashes or not.
	/// </summary>
	public	bool				_screenFlash = true;

	/// <summary>
	/// Determines if Screen Swipes and Critical Attack Sparks happen or not.
	/// </summary>
	public	bool				_screenSwipe = true;

	/// <summary>
	/// Determines if the player's weapon/shield spawns a Spark effect when enemy attacks.
	/// </summary>
	public	bool				_playerShieldSpark = true;

	/// <summary>
	/// Determines if the enemy's weapon/shield spawns a Spark effect when player attacks.
	/// </summary>
	public	bool				_enemyShieldSpark = true;


	// Data access
	public bool ScreenScratch
	{
		get { return _screenScratch; }
		set { _screenScratch = value; }
	}

	public bool ScreenFlash
	{
		get { return _screenFlash; }
		set { _screenFlash = value; }
	}

	public bool ScreenSwipe
	{
		get { return _screenSwipe; }
		set { _screenSwipe = value; }
	}

	public bool PlayerShieldSpark
	{
		get { return _playerShieldSpark; }
		set { _playerShieldSpark = value; }
	}

	public bool EnemyShieldSpark
	{
		get { return _enemyShieldSpark; }
		set { _enemyShieldSpark = value; }
	}

	#region Unity callbacks
	void Start ()
	{
		// ==========================================
		// Initialize Player Effects Controller
		// ==========================================
		_playerEffectsController = gameObject.GetComponent<PlayerEffectsController>();
        _playerEffectsController.Init();

        // Get Spawn Position and Effect Angle Functions
        _playerEffectsController.EventXformSpawner += GetXformedSpawner;
        _playerEffectsController.EventEffectAngle += GetEffectAngle;

        // ==========================================
        // Initialize Enemy Effects Controller
        // ==========================================
        _enemyEffectsController = gameObject.GetComponent<EnemyEffectsController>();
        _enemyEffectsController.Init();
        _enemyEffectsController.EventBleedSpawner += GetBleedSpawner;

        // ==========================================
		// Initialize Blood Effects Controller
		// ==========================================
		_bloodEffectsController = gameObject.GetComponent<BloodEffectsController>();
		_bloodEffectsController.Init();
		_bloodEffectsController.EventXformSpawner += GetXformedSpawner;
        
		// ==========================================
		// Initialize Spark Effect Controller
		// ==========================================
		_sparkEffectController = gameObject.GetComponent<SparkEffectController>();
		_sparkEffectController.Init();
		
		// ==========================================
		// Initialize Parry Effect Controller
		// ==========================================
		_parryEffectController = gameObject.GetComponent<ParryEffectController>();
		_parryEffectController.Init();

        // ==========================================
        // Initialize PowerUp Effect Controller
        // ==========================================
        _powerupEffectsController = gameObject.GetComponent<PowerUpEffectsController>();
        _powerupEffectsController.Init();

		// ==========================================
		// Initialize Motion Blur Controller
		// ==========================================
		_motionBlurController = gameObject.GetComponent<MotionBlurController>();

		// ==========================================
		// Initialize HUD Effects Stuff
		// ==========================================
		_spawnAngles = new float[8];
		_spawnAngles[0] = _spawnAngleUp;
		_spawnAngles[4] = _spawnAngleDown;
		_spawnAngles[2] = _spawnAngleRight;
		_spawnAngles[6] = _spawnAngleLeft;
		_spawnAngles[1] = _spawnAngleUpRight;
		_spawnAngles[7] = _spawnAngleUpLeft;
		_spawnAngles[3] = _spawnAngleDownRight;
		_spawnAngles[5] = _spawnAngleDownLeft;

		_hudFlash = new HudFlash();
        
        // ==========================================
        // Combo Particles
        // ==========================================

        mComboEffectObjects = new List<GameObject>();
        mComboThrowObjects = new List<GameObject>();
        mIntroEffects = new List<GameObject>();

    }

	private UIPanel mComboPanel;
	private GameObject mGestureSpriteObj;
	private GameObject mDamageMultiplierTextObj;
	private GameObject mParryHintObj;

    void Update()
    {
        if (mProjectileParticle != null)
        {
            mProjectileParticle.transform.position += (mProjectileDirection * mSpeed * Time.deltaTime);
        }
    }

    void OnDestroy()
    {
        DestroyComboUIEffects();
    }

    #endregion

    #region Delegate Functions
    public Transform GetXformedSpawner(Transform spawner, Vector3 offSet)
    {
        // Rotate spawner to face correcrly with the enemy
        if (_enemyPosition != null)
        {
            spawner.position = new Vector3(_enemyPosition.position.x + offSet.x, _enemyPosition.position.y + offSet.y, _enemyPosition.position.z + offSet.z);
            spawner.rotation = Quaternion.identity;
            spawner.RotateAround(_enemyPosition.position, Vector3.up, GetEffectAngle());
            return spawner;
        }
        return null;
    }

    public float GetEffectAngle()
    {
        float angle = 0;
        if (_enemyPosition != null && _playerPosition != null)
        {
            Vector3 distance = _enemyPosition.position - _playerPosition.position;
            angle = -((Mathf.Atan2(distance.z, distance.x) * Mathf.Rad2Deg) - 90);
        }
        return angle;
    }

    public Transform GetBleedSpawner()
    {
        return EnemyBleedSpawner;
    }

    #endregion

    #region Special Environment Effects
    public void ThrowFireFlames(bool isAttackerPlayer, string particleName, float duration, string nodeName = "righthand")
    {
        Transform attacker;
        Transform defender;
        if (isAttackerPlayer)
        {
            attacker = _playerPosition;
            defender = _enemyPosition;
        }
        else
        {
            defender = _playerPosition;
            attacker = _enemyPosition;
        }
        duration = Mathf.Clamp(duration , 0.03f , 10.0f);


        GameObject weaponNodeObj = null;

        if (nodeName.Contains("left"))
        {
            weaponNodeObj = UnityUtils.findChildRecursively(attacker.gameObject, "pos_L_hand");
        }
        else
        {
            weaponNodeObj = UnityUtils.findChildRecursively(attacker.gameObject, "pos_R_hand");
        }

        GameObject neckNodeObj = UnityUtils.getChildObjectByName(defender.gameObject, "EChest_M");

         Quaternion q = Quaternion.LookRotation(Vector3.Normalize(neckNodeObj.transform.position - weaponNodeObj.transform.position));

        GameObject particle = Singleton<ParticleManager>.Instance.CreateParticleForManualControl(particleName, weaponNodeObj.transform.position , Vector3.zero, q);
        particle.transform.rotation = Quaternion.LookRotation(Vector3.Normalize(neckNodeObj.transform.position - particle.transform.position));

        mComboThrowObjects.Add(particle);
    }

    public void ThrowProjectile(bool isAttackerPlayer, string particleName, float duration, string nodeName = "righthand")
    {
        Transform attacker;
        Transform defender;
        if (isAttackerPlayer)
        {
            attacker = _playerPosition;
            defender = _enemyPosition;
        }
        else
        {
            defender = _playerPosition;
            attacker = _enemyPosition;
        }
        nodeName = nodeName.ToLower();
        duration = Mathf.Clamp(duration, 0.03f, 10.0f);

        GameObject weaponNodeObj = null;

        if (nodeName.Contains("left"))
        {
            weaponNodeObj = UnityUtils.findChildRecursively(attacker.gameObject, "pos_L_hand");
        }
        else if (nodeName.Contains("right"))
        {
            weaponNodeObj = UnityUtils.findChildRecursively(attacker.gameObject, "pos_R_hand");
        }
        else if (nodeName.Contains("weapon"))
        {
            weaponNodeObj = UnityUtils.findChildRecursively(attacker.gameObject, "WeaponTrailEdge");
        }

        GameObject neckNodeObj = UnityUtils.getChildObjectByName(defender.gameObject, "EChest_M");

        mProjectileParticle = Singleton<ParticleManager>.Instance.CreateParticleForManualControl(particleName, weaponNodeObj.transform.position, Vector3.zero, Quaternion.identity);

        float distance = Vector3.Distance(mProjectileParticle.transform.position, neckNodeObj.transform.position);
        mProjectileDirection = Vector3.Normalize(neckNodeObj.transform.position - mProjectileParticle.transform.position);
        mSpeed = distance / duration;
        mComboThrowObjects.Add(mProjectileParticle);
    }

    public void ShowTrailEffect(bool isAttackerPlayer, string particleName, string nodeName = "righthand")
    {
        Transform attacker;
        Transform defender;
        if (isAttackerPlayer)
        {
            attacker = _playerPosition;
            defender = _enemyPosition;
        }
        else
        {
            defender = _playerPosition;
            attacker = _enemyPosition;
        }
        nodeName = nodeName.ToLower();
        GameObject nodeObj = null;

        if (nodeName.Contains("left"))
        {
            nodeObj = UnityUtils.findChildRecursively(attacker.gameObject, "pos_L_hand");
        }
        else if (nodeName.Contains("right"))
        {
            nodeObj = UnityUtils.findChildRecursively(attacker.gameObject, "pos_R_hand");
        }
        else if (nodeName.Contains("weapon"))
        {
            nodeObj = UnityUtils.findChildRecursively(attacker.gameObject, "WeaponTrailEdge");
        }

        GameObject neckNodeObj = UnityUtils.getChildObjectByName(defender.gameObject, "ENeck_M");

        GameObject particle = Singleton<ParticleManager>.Instance.CreateParticleForManualControl(particleName, nodeObj.transform.position, Vector3.zero, Quaternion.identity);
        FXLightning lightning = particle.GetComponentInChildren<FXLightning>();
        lightning.target = neckNodeObj;
        lightning.Strike = true;
        UnityUtils.AddChildAndResetXform(nodeObj, particle);
        mComboThrowObjects.Add(particle);
    }

    public void SpawnEffectsForCombo(bool isAttackerPlayer, CombatEnums.ComboAttackType attackType, string effect)
    {
        Transform attacker;
        if (isAttackerPlayer)
        {
            attacker = _playerPosition;
        }
        else
        {
            attacker = _enemyPosition;
        }

        if (attackType == CombatEnums.ComboAttackType.Magic || attackType == CombatEnums.ComboAttackType.MagicFemale)
        {
            GameObject handObj = UnityUtils.findChildRecursively(attacker.gameObject, "pos_L_hand");

            GameObject fxObj = Singleton<ParticleManager>.Instance.CreateParticleForManualControl(effect);

            UnityUtils.AddChildAndResetXform(handObj, fxObj);
            mComboEffectObjects.Add(fxObj);

            handObj = UnityUtils.findChildRecursively(attacker.gameObject, "pos_R_hand");

            fxObj = Singleton<ParticleManager>.Instance.CreateParticleForManualControl(effect);

            UnityUtils.AddChildAndResetXform(handObj, fxObj);
            mComboEffectObjects.Add(fxObj);


        }
        else if (attackType == CombatEnums.ComboAttackType.Knife || attackType == CombatEnums.ComboAttackType.KnifeFemale)
        {
            GameObject weaponObj = UnityUtils.findChildRecursively(attacker.gameObject, "EKnife");

            GameObject fxObj = Singleton<ParticleManager>.Instance.CreateParticleForManualControl(effect);

            UnityUtils.AddChildAndResetXform(weaponObj, fxObj);
            mComboEffectObjects.Add(fxObj);
        }
        else if (attackType == CombatEnums.ComboAttackType.PoleArm)
        {
            GameObject weaponObj = UnityUtils.findChildRecursively(attacker.gameObject, "WeaponTrailEdge");

            GameObject fxObj = Singleton<ParticleManager>.Instance.CreateParticleForManualControl(effect);

            UnityUtils.AddChildAndResetXform(weaponObj, fxObj);
            mComboEffectObjects.Add(fxObj);
        }
    }

    public void GenerateComboHitEffects(CombatEnums.ComboAttackType attackType, bool isAttackerPlayer, bool isBlast, string[] effects)
    {
        Transform attacker;
        Transform defender;
        if (isAttackerPlayer)
        {
            defender = _playerPosition;
            attacker = _enemyPosition;
        }
        else
        {
            attacker = _playerPosition;
            defender = _enemyPosition;
        }

        GameObject neckNodeObj = UnityUtils.getChildObjectByName(attacker.gameObject, "EChest_M");

        if (attackType == CombatEnums.ComboAttackType.Magic || attackType == CombatEnums.ComboAttackType.MagicFemale)
        {
            foreach (string pname in effects)
            {
                GameObject hitEffectObj = Singleton<ParticleManager>.Instance.CreateParticleForManualControl(pname, attacker.position, Vector3.zero, Quaternion.identity);

                UnityUtils.AddChildAndResetXform(neckNodeObj, hitEffectObj);
                mComboEffectObjects.Add(hitEffectObj);
            }
        }
        else if (attackType == CombatEnums.ComboAttackType.Knife || attackType == CombatEnums.ComboAttackType.KnifeFemale
               || attackType == CombatEnums.ComboAttackType.Bow)
        {
            foreach (string pname in effects)
            {
                GameObject hitEffectObj = Singleton<ParticleManager>.Instance.CreateParticleForManualControl(pname, attacker.position, Vector3.zero, Quaternion.identity);
                mComboEffectObjects.Add(hitEffectObj);

                Vector3 middleOfAttacker = neckNodeObj.transform.position - (defender.parent.position + Vector3.up * 1.4f);
                middleOfAttacker.Normalize();
                hitEffectObj.transform.parent = neckNodeObj.transform;
                hitEffectObj.transform.localPosition = Vector3.zero;
                hitEffectObj.transform.localScale = Vector3.one;
                hitEffectObj.transform.rotation = Quaternion.LookRotation(-middleOfAttacker);
            }
        }
        else if (attackType == CombatEnums.ComboAttackType.PoleArm)
        {
            foreach (string pname in effects)
            {
                GameObject hitEffectObj = Singleton<ParticleManager>.Instance.CreateParticleForManualControl(pname, attacker.position, Vector3.zero, Quaternion.identity);

                UnityUtils.AddChildAndResetXform(neckNodeObj, hitEffectObj);
                mComboEffectObjects.Add(hitEffectObj);
            }
        }
    }

    public void SpawnBlastEffects(bool isAttackerPlayer, string[] effects, string nodeName)
    {
        Transform attacker;
        if (isAttackerPlayer)
        {
            attacker = _playerPosition;
        }
        else
        {
            attacker = _enemyPosition;
        }

        GameObject weaponEndObj = UnityUtils.findChildRecursively(attacker.gameObject, nodeName);

        foreach (string pname in effects)
        {
            GameObject blastObj = Singleton<ParticleManager>.Instance.CreateParticleForManualControl(pname, weaponEndObj.transform.position, Vector3.zero, Quaternion.identity);
            mComboEffectObjects.Add(blastObj);
        }
    }

    public void SpawnGroundFallEffects(GameObject model , string[] effects , string nodeName)
    {
        GameObject weaponEndObj = UnityUtils.findChildRecursively(model, nodeName);

        foreach (string pname in effects)
        {
            GameObject blastObj = Singleton<ParticleManager>.Instance.CreateParticleForManualControl(pname, weaponEndObj.transform.position, Vector3.zero, Quaternion.identity);
            mComboEffectObjects.Add(blastObj);
        }
    }

    public void DestroyThrowEffects()
    {
        foreach (GameObject obj in mComboThrowObjects)
        {
            if (obj != null)
            {
                Object.Destroy(obj);
            }
        }
        mComboThrowObjects.Clear();
        mProjectileParticle = null;
    }

    public void DestroyComboEffects()
    {
        DestroyThrowEffects();

        foreach (GameObject obj in mComboEffectObjects)
        {
            if (obj != null)
            {
                Object.Destroy(obj);
            }
        }
        mComboEffectObjects.Clear();
    }

    public void ShowIntroEffects(string type, string effect, GameObject model)
    {
        GameObject playerPositionObj = null;
        GameObject fxObject = null;
        if (type == "SpawnBlast")
        {
            playerPositionObj = UnityUtils.findChildRecursively(model, "WeaponEnd");
        }
        else if (type == "GroundSpark")
        {
            playerPositionObj = UnityUtils.findChildRecursively(model, "WeaponTrailEdge");
        }
        else
        {
            playerPositionObj = UnityUtils.findChildRecursively(model, "EMain");
        }

        if (string.IsNullOrEmpty(effect))
        {
            effect = "hydra_dust";
        }

        fxObject = Singleton<ParticleManager>.Instance.CreateParticleForManualControl(effect, playerPositionObj.transform.position, Vector3.zero, Quaternion.identity);

        mIntroEffects.Add(fxObject);
    }

    public void DestroyIntroEffects()
    {
        foreach (GameObject obj in mIntroEffects)
        {
            if (obj != null)
            {
                Object.Destroy(obj);
            }
        }
        mIntroEffects.Clear();
    }

    #endregion

    #region combo ui
    public UIPanel GetComboUIPanel()
    {
        if (mComboPanel == null)
            CreateComboUIPanelObjects();
        return mComboPanel;
    }

    public void CreateComboUIPanelObjects()
    {
        GameObject 	gameObj = new GameObject("PlayerComboPanel");
        gameObj.layer = LayerMask.NameToLayer("NGUI");

        UIAnchor rootAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        Utils.SetParent(gameObj.transform, rootAnchor.transform);
        gameObj.transform.localScale = Vector3.one;
        gameObj.transform.localPosition = Vector3.zero;

        mComboPanel = gameObj.AddComponent<UIPanel>();

        mDamageMultiplierTextObj =  Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/ComboStreakText" , typeof(GameObject))) as GameObject;
        Utils.SetParent(mDamageMultiplierTextObj.transform, gameObj.transform);
        mDamageMultiplierTextObj.transform.localPosition =  new Vector3(-210, (Singleton<HdNGui>.Instance.GetVirtualHeight() / 2) - 110, 0);

        mGestureSpriteObj = Object.Instantiate(HdResources.Load("Core/Prefabs/FightScene/GesturePrefab", typeof(GameObject))) as GameObject;
        Utils.SetParent(mGestureSpriteObj.transform, gameObj.transform);
        mGestureSpriteObj.transform.localRotation = Quaternion.identity;
        mGestureSpriteObj.transform.localPosition =  new Vector3(0, (Singleton<HdNGui>.Instance.GetVirtualHeight() / 2) - 165, 0);
	
        mParryHintObj = Object.Instantiate(HdResources.Load("Core/Prefabs/FightScene/ParryHintArrow", typeof(GameObject))) as GameObject;
        mParryHintObj.name = "ParryHintArrow";
        Utils.SetParent(mParryHintObj.transform, gameObj.transform);
        mParryHintObj.transform.localRotation = Quaternion.identity;
        mParryHintObj.transform.localPosition = new Vector3(0, -40, 0);
	}

    public void DestroyComboUIEffects()
    {
        if (mComboPanel != null)
            Destroy(mComboPanel.gameObject);
        mComboPanel = null;
        mDamageMultiplierTextObj = null;
        mGestureSpriteObj = null;
    }

    #endregion

    #region Public Interface

    public void SetCharactersPosition(Transform playerTransform, Transform enemyTransform)
    {
        _playerPosition = playerTransform;
        _enemyPosition = enemyTransform;
    }

    public void EnableMotionBlur()
	{
	}

	public void DisableMotionBlur()
	{
		_motionBlurController.DisableMotionBlur();
	}

	public void QuickFlash()
	{
		if(_screenFlash)
			_hudFlash.Flash(HudFlash.Type.Quick);
	}

	public void Flash()
	{
		if(_screenFlash)
			_hudFlash.Flash(HudFlash.Type.Regular);
	}

	public void LongFlash(bool flashSound)
	{
		if(_screenFlash)
			_hudFlash.Flash(HudFlash.Type.Long);
		
		// little hack, only battle state should call this function
		if(flashSound && CombatController.Instance != null)
		{
			CombatController.Instance.GameplaySounds.OnScreenFlash();
		}
	}

	/// <summary>
	/// An effect needs to be looked from an specific angle because it exists in a 2d plane 
	/// while the player is in a 3d scene. 
	/// </summary>
	/// <param name="angle">
	/// The angle to be rotated.
	/// </param>
	/// <param name="enemyTransform">
	/// Enemy transform.
	/// </param>
	public void RotateEffectsPosition(float angle , Transform enemyTransform)
	{
        _playerEffectsController.RotateEffectsPosition(angle, enemyTransform);
	}

	/// <summary>
	/// Effect Controller will read the angle that is needed rotate the effect screen.
	/// While Equipment can read the spawn position for the main hand and the off hand
	/// so the particular effects can use the correct weapon position as spawn point.
	/// </summary>
	/// <param name="effect">Effect to Play</param>
	public void Drain(GameObject effect, string sfx)
	{
        _playerEffectsController.Drain(GetEffectAngle(), effect, sfx);
	}

    /// <param name="effect">Effect to Play</param>
    public void Bleed(GameObject effect , string sfx)
    {
        _enemyEffectsController.Bleed( effect, sfx);
    }

    public void StopBleed()
    {
        _enemyEffectsController.StopBleed();
    }

	/// <summary>
	/// An effect needs to be looked from an specific angle because it exists in a 2d plane 
	/// while the player is in a 3d scene. The 'direction' enum is used to specify on which 
	/// position from the 2d plane the effect is centered.
	/// </summary>
	/// <param name="angle">Angle.</param>
	/// <param name="direction">
	/// Position from the 2d plane
	/// Consider Enumeration  'CombatEnums.Direction'
	/// </param>
	public void Scratch(float angle , CombatEnums.Direction direction)
	{		
		// Assign angle correctly in each specific case
		// Since it depends on the Animator's Orientation set up
		angle = _spawnAngles[(int)direction];
		QuickFlash();
		if(_screenScratch)
        {
            _playerEffectsController.Scratch(angle, direction);
        } 
	}
	
	/// <summary>
	/// An effect needs to be looked from an specific angle because it exists in a 2d plane 
	/// while the player is in a 3d scene. The 'direction' enum is used to specify on which 
	/// position from the 2d plane the effect is centered.
	/// </summary>
	/// <param name="angle">Angle.</param>
	/// <param name="direction">
	/// Position from the 2d plane
	/// Consider Enumeration  'CombatEnums.Direction'
	/// </param>
	public void Attack(float angle , CombatEnums.Direction direction)
	{
		// Assign angle correctly in each specific case
		// Since it depends on the Animator's Orientation set up. 
		angle = _spawnAngles[(int)direction];
        // Setup blood screen or swipe screen to be played with the right angle
		QuickFlash();
        if (Singleton<HdPlatform>.Instance.ViolenceEnabled)
        {
            _bloodEffectsController.HitEnemy(angle);
        }
		if(_screenSwipe)
		{
            _playerEffectsController.Attack(angle, direction);
        }
	}

	/// <summary>
	/// An effect needs to be looked from an specific angle because it exists in a 2d plane 
	/// while the player is in a 3d scene. The 'direction' enum is used to specify on which 
	/// position from the 2d plane the effect is centered.
	/// </summary>
	/// <param name="angle">Angle.</param>
	/// <param name="direction">
	/// Position from the 2d plane
	/// Consider Enumeration  'CombatEnums.Direction'
	/// </param>
	public void LastAttack(float angle , CombatEnums.Direction direction)
	{
		// Assign angle correctly in each specific case
		// Since it depends on the Animator's Orientation set up. 
		angle = _spawnAngles[(int)direction];
        // Setup blood screen or swipe screen to be played with the right angle
		QuickFlash();
        if (Singleton<HdPlatform>.Instance.ViolenceEnabled)
        {
            _bloodEffectsController.HitEnemy(angle);
        }
		if(_screenSwipe)
		{
            _playerEffectsController.LastAttack(angle, direction);
		}
	}
	
	/// <summary>
	/// An effect needs to be looked from an specific angle because it exists in a 2d plane 
	/// while the player is in a 3d scene. The 'direction' enum is used to specify on which 
	/// position from the 2d plane the effect is centered.
	/// </summary>
	/// <param name="angle">Angle.</param>
	/// <param name="direction">
	/// Position from the 2d plane
	/// Consider Enumeration  'CombatEnums.Direction'
	/// </param>
	public void CriticalAttack(float angle , CombatEnums.Direction direction)
	{

		// Assign angle correctly in each specific case
		// Since it depends on the Animator's Orientation set up 
		angle = _spawnAngles[(int)direction];
		// Setup blood screen flash and critical attack spark to be played.
		QuickFlash();
        if (Singleton<HdPlatform>.Instance.ViolenceEnabled)
        {
            _bloodEffectsController.HitEnemy(angle);
        }
        if (_screenSwipe)
        {
            _sparkEffectController.CriticalSparkEffect(_playerEffectsController.GetSpawnPosition(), angle);
            _playerEffectsController.CriticalAttack(angle , direction);
        }

    }

	/// <summary>
	/// Weapon Spark is played at the player or the enemy. The spawn position is already known in its controllers.
	/// </summary>
	/// <param name="angle">Angle.</param>
	/// <param name="direction">Direction.</param>
	public void SparkOnEnemy(float angle , CombatEnums.Direction direction)
	{
		if(_enemyShieldSpark)
        {
            _sparkEffectController.SparkEffect(EnemySparkSpawner, -90.0f);
        }
	}

	/// <summary>
	/// Weapon Spark is played at the player or the enemy. The spawn position is already known in its controllers.
	/// </summary>
	/// <param name="angle">Angle.</param>
	/// <param name="direction">Direction.</param>
	public void SparkOnPlayer(float angle , CombatEnums.Direction direction)
	{
		if(_playerShieldSpark)
        {
            _sparkEffectController.SparkEffect(PlayerSparkSpawner, -90.0f);
        }
    }

	/// <summary>
	/// An effect needs to be looked from an specific angle because it exists in a 2d plane 
	/// while the player is in a 3d scene. The 'direction' enum is used to specify on which 
	/// position from the 2d plane the effect is centered.
	/// </summary>
	/// <param name="angle">Angle.</param>
	/// <param name="direction">
	/// Position from the 2d plane
	/// Consider Enumeration  'CombatEnums.Direction'
	/// </param>
	public void Parry(float angle , CombatEnums.Direction direction)
	{
		// Flash screen hud
		Flash();
		// Play Particle Hit
		_interpolatedParryPosition = (PlayerParrySpawner.position + EnemyParrySpawner.position) * 0.5f;
		int index = ((int)direction + 4) % 8;
		float particleAngle = (index) * 45 - 180;
		if(_playerShieldSpark || _enemyShieldSpark)
        {
            _parryEffectController.Hit(_interpolatedParryPosition, -particleAngle);
        }
    }

	/// <summary>
	/// IGeneral effect controller.
	/// </summary>
	/// <param name="direction">Direction.</param>
	public void Damage(CombatEnums.Direction direction)
	{
        // Force the blood to go in the opposite direction
        int index = ((int)direction + 4) % 8;
        float particleAngle = (index) * 45 - 180;

        if (Singleton<HdPlatform>.Instance.ViolenceEnabled)
        {
            _bloodEffectsController.HitPlayer(PlayerBloodSpawner, -particleAngle);
            _bloodEffectsController.Damage(direction);
        }
    }

    public void FlowEnemyBlood(Transform spawnPoint, string bodyPart)
    {
        _bloodEffectsController.FlowEnemyBlood(spawnPoint, bodyPart);
    }

    public void BloodPoolOnEnemy(Transform bloodPoolNode)
    {
        if (Singleton<HdPlatform>.Instance.ViolenceEnabled) 
        _bloodEffectsController.BloodPoolOnEnemy(bloodPoolNode);
    }

    public void BloodPoolOnPlayer(Transform bloodPoolNode)
    {
        if (Singleton<HdPlatform>.Instance.ViolenceEnabled)
            _bloodEffectsController.BloodPoolOnPlayer(bloodPoolNode);
    }

    public void FadeBloodPoolOnPlayer()
    {
        if (Singleton<HdPlatform>.Instance.ViolenceEnabled)
            _bloodEffectsController.FadeBloodPoolOnPlayer();
    }

	public void Restart()
	{
		if(Singleton<HdPlatform>.Instance.ViolenceEnabled)
			_bloodEffectsController.Restart();
		if(Singleton<HdPlatform>.Instance.ViolenceEnabled)
			_playerEffectsController.Restart();	
	
		_motionBlurController.Restart();
		DestroyComboUIEffects();
		CreateComboUIPanelObjects();
			
	}

	public void Enable(bool enablePlayerFx , bool enableBloodFx)
	{
        if (Singleton<HdPlatform>.Instance.ViolenceEnabled && _bloodEffectsController != null)
        {
            _playerEffectsController.Enable(enablePlayerFx);
            _bloodEffectsController.Enable(enableBloodFx);
        }
	}
	#endregion

    #region Powerup Effects

    public void SpawnPotionEffect(ItemPotion.PotionType type)
    {
        Vector3 upPosition = new Vector3();
        upPosition = (PowerupSpawnUp.transform.position + PowerupSpawnDown.transform.position) / 2;
        
        Quaternion quat = new Quaternion();
        quat = PowerupSpawnUp.transform.rotation;
        quat.SetLookRotation(Vector3.up);

        _powerupEffectsController.SpawnEffect(PowerupSpawnUp, upPosition, quat, type);
    }

    public void SpawnReviveEffect()
    {
        Vector3 position = new Vector3();
        position = PowerupSpawnDown.transform.position;

        Quaternion quat = new Quaternion();
        quat = ReviveSpawn.transform.rotation;
        quat.SetLookRotation(Vector3.up);

        _powerupEffectsController.SpawnReviveEffect(ReviveSpawn.transform, position, quat);
    }

    #endregion

    #region Enemy Defenseless Attack Effect

    public void SpawnEnemyDefenselessFeedBackEffect(Vector3 enemyPosition, EnemyEffectsController.EffectType type, CombatEnums.FightStyles fightStyle)
    {
        Vector3 position = new Vector3();
        position = EnemyDefenselessFeedbackSpawn.transform.position;
        position.y = enemyPosition.y;

        Quaternion quat = new Quaternion();
        quat = EnemyDefenselessFeedbackSpawn.transform.rotation;
        quat.SetLookRotation(Vector3.up);

        _enemyEffectsController.SpawnDefenselessAttackEffect(EnemyDefenselessFeedbackSpawn.transform, position, type, fightStyle);
    }

    public bool CanSpawnCommonDefenselessFeedback()
    {
        return _enemyEffectsController.EnableCommonEffect;
    }

    #endregion

    #region Character callbacks

    public void EnemyTagged(Transform enemyTransform)
    {
        _enemyPosition = enemyTransform;
    }

    public void PlayerTagged(Transform playerTransform)
    {
        _playerPosition = playerTransform;
    }

    #endregion
}
