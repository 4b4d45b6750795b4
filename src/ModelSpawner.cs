/*
 * Loads a character model for a player or an enemy and dresses it. InitPlayer or InitEnemy records
 * the asset names and ids for the body, helmet, hands and pads, and Init starts the body load.
 * OnBodyLoaded then configures the body and starts the item loads, and the item callbacks attach
 * each item to a named bone. A load finishes either at once from AssetCacheManager or later
 * through BundleManager, so mAssetsRemainingCount counts the loads still open; when it returns to
 * zero, OnAllAssetsLoaded applies shaders and invokes the init callback and onItemLoaded. Replaced
 * player pieces go to the cache for reuse, while replaced enemy pieces are destroyed. The other
 * methods show, hide, place and tear down the model, look up bones, tint pieces, and tween freshly
 * equipped pieces in the store view.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelSpawner {
	/// <summary>
	/// Signature of the callback passed to InitPlayer or InitEnemy. It is stored in
	/// mOnInitializedCallback and invoked from OnAllAssetsLoaded, with the spawner as its argument.
	/// </summary>
	public delegate void OnInitialized( ModelSpawner spawner );
	public delegate void OnUpgradeObjectLoaded( GameObject obj, ModelUpgradeType type );
	public delegate void OnItemLoaded();
		
	public delegate void OnItemDownloaded( object asset, string path );
	/// <summary>
	/// Raised by the helmet and pad load callbacks after the piece sits on its bone, together with
	/// the upgrade slot the piece belongs to. The hand callbacks never raise it.
	/// </summary>
	public event OnUpgradeObjectLoaded onUpgradeObjectLoaded;
	/// <summary>
	/// Raised from OnAllAssetsLoaded after the init callback, each time the open-load counter comes
	/// back to zero. A re-equip through LoadHelmet, LoadArmPads and the like fires it again.
	/// </summary>
	public event OnItemLoaded onItemLoaded;

	/// <summary>
	/// Becomes true as soon as InitPlayer or InitEnemy is called, before any asset has arrived.
	/// IsLoaded and IsWaitingForLoad tell whether the body and items are actually in place.
	/// </summary>
	public bool BodyInitialized {
		get { return mBodyInitialized; }
	}
	
	private string mHeroId;
	private bool 	mIsPlayer;
	private Transform mParent;
	private AnimationUtil mAnimationUtil;
	private OnInitialized mOnInitializedCallback;
	private BundleHandle mBundleHandle;
	private CombatEnums.FightStyles mFightStyle;
	private string mArmorName;
	private string mHelmentName;
	private string mLeftHandName;
	private string mRightHandName;	
	private string mLeftArmPadName;
	private string mRightArmPadName;	
	private string mLeftShinPadName;
	private string mRightShinPadName;
	private string mLeftShoulderPadName;
	private string mRightShoulderPadName;	
	/// <summary>
	/// Used as the body's local scale only when a parent is set at the moment the body loads.
	/// Enemies take it from their visual data; players always get Vector3.one.
	/// </summary>
	private Vector3 mBodyScale;
	
	
	/// <summary>
	/// Records the last SetActive request; DestroyArmor sets it back to false.
	/// </summary>
	private bool mIsActive = true;
	
	private bool mBodyInitialized;
	/// <summary>
	/// Root of the loaded body. Every bone lookup through GetNodeInModel searches beneath it, and
	/// IsLoaded is true only while it exists.
	/// </summary>
	private GameObject _modelInstance;
	/// <summary>
	/// The child of the body named by _bodyModel, looked up in OnBodyLoaded. Its skinned renderer
	/// and velocity component are configured there.
	/// </summary>
	private GameObject _modelBodyInstance;	
	private GameObject _modelHeadInstance;	
	private GameObject _modelLeftHandInstance;
	private GameObject _modelRightHandInstance;
	private Transform  _modelRootTransform;
	
	private GameObject _modelSC;
	private GameObject _modelHC;
	
	/// <summary>
	/// Extra headpiece for one hero id, created only while no helmet name is set. SetActive and
	/// SetParent keep it beside the body, and OnHeadLoaded destroys it when a helmet arrives.
	/// </summary>
	private GameObject mNimionLionHead;
	
	private GameObject mLeftArmPad;
	private GameObject mRightArmPad;
	private GameObject mLeftShinPad;
	private GameObject mRightShinPad;
	private GameObject mLeftShoulderPad;
	private GameObject mRightShoulderPad;
	
	/// <summary>
	/// Count of loads that have been started but have not yet reported back. Each load raises it
	/// before starting and its callback lowers it; CheckAllAssetsLoaded fires OnAllAssetsLoaded
	/// when the count reaches zero.
	/// </summary>
	private int mAssetsRemainingCount;
	/// <summary>
	/// Found by the child names "bow" and "arrow" in OnBodyLoaded, and switched on and off together
	/// by SetBowVisibility.
	/// </summary>
	private	Renderer 	mBowMeshRenderer;
	private Renderer	mArrowMeshRenderer;
	
	/// <summary>
	/// Node names searched under the body by GetNodeInModel. _rootNode falls back to _pelvisNode
	/// when it is missing. OnRighttHandLoaded replaces _rightHandNode with mPoleArmBone for
	/// pole-arm fighters.
	/// </summary>
	private string _rootNode = "EMain";
	private string _pelvisNode = "ERoot_M";
	private string _headNode = "pos_helmet";
	private string _leftHandNode = "pos_L_hand";
	private string _rightHandNode = "pos_R_hand";
	private string _neckBlood = "pos_helmet";
	private string _goreHeadLost = "pos_helmet";
	private string _goreHeadLost2 = "pos_helmet";
	private string _goreHeadBreak = "pos_helmet";
	private string _backNode = "EBackA_M";
	private string _bodyModel = "body";
	private string mPoleArmBone = "EPolearm";
	
	private int _playerHeadRenderQueue = 1100;
	private int _playerBodyRenderQueue = 1101;
	private int _playerRightHandRenderQueue = 1102;
	private int _playerLeftHandRenderQueue = 1103;
	private int _enemyLeftHandRenderQueue = 1200;
	private int _enemyRightHandRenderQueue = 1201;
	private int _enemyBodyRenderQueue = 1202;
	private int _enemyHeadRenderQueue = 1203;
	
	public ModelSpawner() {
		mParent = null;
		mBodyInitialized = false;		
	}
	
	public string LeftHandName {
		get {
			return this.mLeftHandName;
		}
		set {
			this.mLeftHandName = value;
		}
	}
	
	public string RightHandName {
		get {
			return this.mRightHandName;
		}
		set {
			this.mRightHandName = value;
		}
	}
	
	public string LeftArmPadName {
		get {
			return this.mLeftArmPadName;
		}
		set {
			this.mLeftArmPadName = value;
		}
	}
	
	public string RightArmPadName {
		get {
			return this.mRightArmPadName;
		}
		set {
			this.mRightArmPadName = value;
		}
	}
	
	public string LeftShoulderPadName {
		get {
			return this.mLeftShoulderPadName;
		}
		set {
			this.mLeftShoulderPadName = value;
		}
	}
	
	public string RightShoulderPadName {
		get {
			return this.mRightShoulderPadName;
		}
		set {
			this.mRightShoulderPadName = value;
		}
	}
	
	public string LeftShinPadName {
		get {
			return this.mLeftShinPadName;
		}
		set {
			this.mLeftShinPadName = value;
		}
	}
	
	public string RightShinPadName {
		get {
			return this.mRightShinPadName;
		}
		set {
			this.mRightShinPadName = value;
		}
	}
	
	/// <summary>
	/// Each ID property holds the asset id of the last accepted load for its slot. The load
	/// callbacks overwrite it with the id they were given, and the public Load methods pass it back
	/// as the id of a new request.
	/// </summary>
	public string ArmorID {
		get {
			return this.mArmorID;
		}
		set {
			this.mArmorID = value;
		}
	}
	
	public string HelmetID {
		get {
			return this.mHelmetID;
		}
		set {
			this.mHelmetID = value;
		}
	}
	
	public string LeftHandID {
		get {
			return this.mLeftHandID;
		}
		set {
			this.mLeftHandID = value;
		}
	}
	
	public string RightHandID {
		get {
			return this.mRightHandID;
		}
		set {
			this.mRightHandID = value;
		}
	}
	
	public string LeftArmPadID {
		get {
			return this.mLeftArmPadID;
		}
		set {
			this.mLeftArmPadID = value;
		}
	}
	
	public string RightArmPadID {
		get {
			return this.mRightArmPadID;
		}
		set {
			this.mRightArmPadID = value;
		}
	}
	
	public string LeftShinPadID {
		get {
			return this.mLeftShinPadID;
		}
		set {
			this.mLeftShinPadID = value;
		}
	}
	
	public string RightShinPadID {
		get {
			return this.mRightShinPadID;
		}
		set {
			this.mRightShinPadID = value;
		}
	}
	
	public string LeftShoulderPadID {
		get {
			return this.mLeftShoulderPadID;
		}
		set {
			this.mLeftShoulderPadID = value;
		}
	}
	
	public string RightShoulderPadID {
		get {
			return this.mRightShoulderPadID;
		} set {
			this.mRightShoulderPadID = value;
		}
	}
	
	/// <summary>
	/// The ids start empty. A load tagged with an empty id skips the validity check in the
	/// callbacks. InitEnemy never sets ids, so enemy loads are never discarded by that check.
	/// </summary>
	private string mArmorID = string.Empty;
	private string mHelmetID = string.Empty;
	private string mLeftHandID = string.Empty;
	private string mRightHandID = string.Empty;
	private string mLeftArmPadID = string.Empty;
	private string mRightArmPadID = string.Empty;
	private string mLeftShinPadID = string.Empty;
	private string mRightShinPadID = string.Empty;
	private string mLeftShoulderPadID = string.Empty;
	private string mRightShoulderPadID = string.Empty;
	

	

	/// <summary>
	/// Hiding moves the body 200 units below its parent's origin and puts its renderer objects on
	/// layer 0. Showing puts it back at local zero on layer 13. Apart from recording mIsActive,
	/// nothing happens while there is no body, and that includes releasing animation.
	/// </summary>
	public void SetActive(bool active, bool releaseAnimation = true)
	{
		mIsActive = active;
		
		if(_modelInstance != null) {
			if(!mIsActive) {
				_modelInstance.transform.localPosition = Vector3.down*200;
				SetLayerRecursively(_modelInstance, 0);				
			} else {
				_modelInstance.transform.localPosition = Vector3.zero;
				SetLayerRecursively (_modelInstance, 13);				
			}
			
			// hack to make sure Nimions Lion head latches on
			if (mNimionLionHead != null) {
				// The headpiece is placed under the body's parent rather than under the body, so
				// it has to be moved to the body's local position by hand.
				mNimionLionHead.transform.parent = _modelInstance.transform.parent;
				mNimionLionHead.transform.localPosition = _modelInstance.transform.localPosition;
			}
			
			// if we are not active and have been asked to loose our animations
			// do so
			if(!active && releaseAnimation && mAnimationUtil != null)
			{
				mAnimationUtil.ClearMemory();
				
			}
		}
	}
	
	/**
	* Simple convenience function to recursively reset layers for associated child objects
	*
	* @param GameObject obj
	* @param int layer
	* @return void
	*/
	private void SetLayerRecursively(GameObject obj, int layer) {
		// Only objects that carry a Renderer change layer; bones and empty transforms keep theirs.
		// GetComponentsInChildren without includeInactive also skips inactive objects.
		Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
		foreach(Renderer renderer in renderers) {
			renderer.gameObject.layer = layer;
		}
	}
	
	/// <summary>
	/// Particles made by CreateAttachParticle. They are kept here so DestroySpawnEffects can remove
	/// them later. An entry may already be destroyed, and Unity's null comparison is true for such
	/// objects, hence the null test below.
	/// </summary>
	List<GameObject> mSpawnEffects = new List<GameObject>();
	/**
	* Helper function to clean up helmet spawn effects after we initialize head mask
	*/
	public void DestroySpawnEffects() {
		
		foreach(GameObject sfx in mSpawnEffects) {
			if(sfx != null) {
				GameObject.Destroy(sfx);	
			}
		}
		// Clearing the list afterwards stops destroyed references from piling up between calls.
		mSpawnEffects.Clear();
	}
	
	/**
	* Update spatial position of player model instance
	*
	* @param Vector3 position
	* @return void
	*/
	public void SetPosition(Vector3 position)
	{
		// Calls made before the body has loaded are dropped; they are not replayed when the body
		// arrives.
		if(_modelInstance != null)
		{
			_modelInstance.transform.position = position;
		}
	}
	
	/**
	* Update rotation of player model instance
	*
	* @param Quaternion rotation
	* @return void
	*/
	public void SetRotation(Quaternion rotation)
	{
		if(_modelInstance != null)
		{
			_modelInstance.transform.rotation = rotation;
		}
	}
		
	/**
	* Set parent Transform of player instance
	*
	* @param Transform transform
	* @return void
	*/
	public void SetParent(Transform parent)
	{
		// The parent is stored even when there is no body yet, so OnBodyLoaded can attach the body
		// to it when an asynchronous load completes.
		mParent = parent;
		
		if(_modelInstance != null) {
			_modelInstance.transform.parent = mParent;
			Utils.ResetXform(_modelInstance.transform);
			
			// hack to make sure Nimions Lion head latches on
			if (mNimionLionHead != null) {
				mNimionLionHead.transform.parent = _modelInstance.transform.parent;
				mNimionLionHead.transform.localPosition = _modelInstance.transform.localPosition;
			}
		}
	}

	
		
	/**
	* Convenience mutator function to visibility for weapon/quiver dependent on player
	* current combat status
	*
	* @param bool visible
	* @return void
	*/
	public void SetBowVisibility(bool visible) {
		// Both renderers stay null until OnBodyLoaded finds them, and stay null for bodies without
		// such children. In that case nothing happens.
		if(mBowMeshRenderer != null) {
			mBowMeshRenderer.enabled = visible;	
		}
		if(mArrowMeshRenderer != null) {
			mArrowMeshRenderer.enabled = visible;	
		}
	}
	
	
	/**
	* Convenience function to wipe all data associated with the current player instance from memory
	*
	* @param bool armor
	* @param bool items
	* @return void
	*/
	public void ClearMemory(bool armor, bool items)
	{		
		
		// The items are unparented before the body is destroyed. This way they do not go down with
		// the body's hierarchy.
		if(armor)
		{
			UnEquipAllItems();
			DestroyArmor();
		}
		
		if(items)
		{
			// Only players put these objects into AssetCacheManager (InstantiateItem caches for
			// players alone), so only players have cache entries to remove before the objects are
			// destroyed.
			if(mIsPlayer) {
				Singleton<AssetCacheManager>.Instance.RemoveAsset(mLeftArmPad);
				Singleton<AssetCacheManager>.Instance.RemoveAsset(mRightArmPad);
				Singleton<AssetCacheManager>.Instance.RemoveAsset(mLeftShinPad);
				Singleton<AssetCacheManager>.Instance.RemoveAsset(mRightShinPad);
				Singleton<AssetCacheManager>.Instance.RemoveAsset(mLeftShoulderPad);
				Singleton<AssetCacheManager>.Instance.RemoveAsset(mRightShoulderPad);
				Singleton<AssetCacheManager>.Instance.RemoveAsset(_modelLeftHandInstance);
				Singleton<AssetCacheManager>.Instance.RemoveAsset(_modelRightHandInstance);
				Singleton<AssetCacheManager>.Instance.RemoveAsset(_modelHeadInstance);
				
			}
			Utils.SafeDestroy(mLeftArmPad);
			Utils.SafeDestroy(mRightArmPad);
			Utils.SafeDestroy(mLeftShinPad);
			Utils.SafeDestroy(mRightShinPad);
			Utils.SafeDestroy(mLeftShoulderPad);
			Utils.SafeDestroy(mRightShoulderPad);
			Utils.SafeDestroy(_modelHeadInstance);
			Utils.SafeDestroy(_modelLeftHandInstance);
			Utils.SafeDestroy(_modelRightHandInstance);
			// The references are nulled so later null checks treat these slots as empty, and the
			// next load creates or fetches fresh objects.
			mLeftHandName = null;
			mRightHandName = null;
			mLeftArmPad = null;
			mRightArmPad = null;
			mLeftShinPad = null;
			mRightShinPad = null;
			mLeftShoulderPad = null;
			mRightShoulderPad = null;
			_modelLeftHandInstance = null;
			_modelRightHandInstance = null;
			_modelHeadInstance = null;
		}
		// Clear all non-used assets
		Singleton<ResourceManager>.Instance.ClearAll();
	}
	/// <summary>
	/// Progress of the scale pulse, in degrees from 0 to 180. SpawnUpgrade resets it to 0.
	/// ResetUpgradeTranforms sets it to 180, which turns AnimateScaleOfUpgrade into a no-op.
	/// </summary>
	private float mAngle;
	
	/// <summary>
	/// Advances a shared pulse for a pair of pads, one step per call. The angle grows by 250
	/// degrees per second, so a full pulse takes about 0.72 s. At 60 fps the first frame moves it
	/// to about 4.17 degrees, which gives a scale of 1 + sin(4.17°)*0.3, about 1.02.
	/// </summary>
	private void AnimateScaleOfUpgrade(GameObject leftObj, GameObject rightObj) {
		if(mAngle < 180) {
			float scale = 0.3f;
			mAngle += 250 * Time.deltaTime;
			// The angle is clamped at 180, so the particles and the white reflection tint happen
			// once per pulse.
			if (mAngle >= 180) {
				mAngle = 180;
				CreateAttachParticle(leftObj);
				SetReflectionColor(leftObj, Color.white);

				CreateAttachParticle(rightObj);
				SetReflectionColor(rightObj, Color.white);

			}

			// 0.017453293 converts degrees to radians. The sine climbs to 1 at 90 degrees and
			// falls back to 0 at 180, so the scale runs 1.0 to 1.3 and back to 1.0.
			float s = Mathf.Sin(0.017453293f*mAngle);
			leftObj.transform.localScale = Vector3.one*(1.0f + s*scale);
			rightObj.transform.localScale = Vector3.one*(1.0f + s*scale);
		}
	}
	
	/// <summary>
	/// Eases the piece toward local zero by 12 × deltaTime of the remaining offset each frame. A
	/// helmet raised 1.5 units shrinks by 20% per frame at 60 fps, passes under 0.035 after about
	/// 17 frames, and then snaps to zero.
	/// </summary>
	private void AnimatePositionOfUpgrade(GameObject obj) {
		Vector3 distance = Vector3.zero - obj.transform.localPosition;
		if(distance.magnitude > 0.035f) {
			obj.transform.localPosition += distance * 12.0f * Time.deltaTime;
		} else if(distance.magnitude != 0) {
			obj.transform.localPosition = Vector3.zero;
			CreateAttachParticle(obj);
			SetReflectionColor(obj, Color.white);
		}
	}
	
	/**
	* Helper function to tween elements in ideal store camera context
	*
	* @return void
	*/
	public void UpdateItemPositionsInStore(ItemEquippable.EquipType type, ModelUpgradeType upgradeType) {
		// Meant to be called every frame after SpawnUpgrade. Arm and shin pads are pulsed only
		// when both sides exist, while shoulder pads and the helmet move on their own. Only armor
		// pieces are animated here.
		if(type == ItemEquippable.EquipType.Armor) {
			if(upgradeType == ModelUpgradeType.ArmPads) {

				if(mLeftArmPad != null && mRightArmPad != null) {
					AnimateScaleOfUpgrade(mLeftArmPad, mRightArmPad);
				}

			} else if(upgradeType == ModelUpgradeType.ShinPads) {

				if(mLeftShinPad != null && mRightShinPad != null) {
					AnimateScaleOfUpgrade(mLeftShinPad, mRightShinPad);
				}

			} else if(upgradeType == ModelUpgradeType.ShoulderPads) {

				if(mLeftShoulderPad != null) {
					AnimatePositionOfUpgrade(mLeftShoulderPad);
				}
				if(mRightShoulderPad != null) {
					AnimatePositionOfUpgrade(mRightShoulderPad);
				}

			} else if(upgradeType == ModelUpgradeType.Helmet) {

				if(_modelHeadInstance != null) {
					AnimatePositionOfUpgrade(_modelHeadInstance);
				}
			}
		}
	}

	/**
	* Helper function to spawn body upgrades on unlockable item selection
	*
	* @param ModelUpgradeType upgradeType
	* @return void
	*/
	public void SpawnUpgrade(ItemEquippable.EquipType type, ModelUpgradeType upgradeType) 
	{
		// A green reflection tint marks the pieces while they animate in. The two animation
		// helpers set it back to white when they finish.
		Color kAnimationColor = new Color(0, 1, 0, 1);
		// Restarting the angle lets AnimateScaleOfUpgrade run a new pulse.
		mAngle = 0;
		List<GameObject> objects = new List<GameObject>();
		
		if(type == ItemEquippable.EquipType.Armor) {
			if(upgradeType == ModelUpgradeType.ArmPads) {
				if(mLeftArmPad != null) {
					mLeftArmPad.SetActive(true);
					// The pads start at zero scale and jump to about full size on the first
					// animation frame, since the pulse scale never falls below 1.
					mLeftArmPad.transform.localScale = Vector3.zero;
					SetReflectionColor(mLeftArmPad, kAnimationColor);
				}
				
				if(mRightArmPad != null) {
					mRightArmPad.SetActive(true);
					mRightArmPad.transform.localScale = Vector3.zero;
					SetReflectionColor(mRightArmPad, kAnimationColor);
				}
				objects.Add(mLeftArmPad);
				objects.Add(mRightArmPad);

			} else if(upgradeType == ModelUpgradeType.ShinPads) {
				if(mLeftShinPad != null) {
					mLeftShinPad.SetActive(true);
					mLeftShinPad.transform.localScale = Vector3.zero;
					SetReflectionColor(mLeftShinPad, kAnimationColor);
				}
				
				if(mRightShinPad != null) {
					mRightShinPad.SetActive(true);
					mRightShinPad.transform.localScale = Vector3.zero;
					SetReflectionColor(mRightShinPad, kAnimationColor);
				}
				objects.Add(mLeftShinPad);
				objects.Add(mRightShinPad);
			} else if(upgradeType == ModelUpgradeType.ShoulderPads) {
				if(mLeftShoulderPad != null) {
					mLeftShoulderPad.SetActive(true);
					// The left pad is shifted 1 unit left and 0.5 up from its local position. The
					// same vector is subtracted for the right pad, so it moves 1 unit right and
					// 0.5 down. AnimatePositionOfUpgrade later pulls both back to local zero.
					mLeftShoulderPad.transform.localPosition += Vector3.left*1 + Vector3.up*0.5f;
					SetReflectionColor(mLeftShoulderPad, kAnimationColor);
				}
				
				if(mRightShoulderPad != null) {
					mRightShoulderPad.SetActive(true);
					mRightShoulderPad.transform.localPosition -= Vector3.left*1 + Vector3.up*0.5f;
					SetReflectionColor(mRightShoulderPad, kAnimationColor);
				}
				objects.Add(mLeftShoulderPad);
				objects.Add(mRightShoulderPad);
			} else if(upgradeType == ModelUpgradeType.Helmet) {
				objects.Add(_modelHeadInstance);
				if(_modelHeadInstance != null) {
					_modelHeadInstance.SetActive(true);
					// The helmet starts 1.5 units above its local position and eases back down
					// through AnimatePositionOfUpgrade.
					_modelHeadInstance.transform.localPosition += Vector3.up*1.5f;
					SetReflectionColor(_modelHeadInstance, kAnimationColor);
				}
			}
		} else if(type == ItemEquippable.EquipType.Weapon) {
			HeroData data = Singleton<HdHeroDataManager>.Instance.GetDataById(mHeroId);
			objects.Add(ModelRightHandInstance);
			if(data.FightStyle == CombatEnums.FightStyles.DualWeapon || data.FightStyle == CombatEnums.FightStyles.DualWeapon_Female) {
				objects.Add(ModelLeftHandInstance);
			}
		} else if(type == ItemEquippable.EquipType.Shield) {
			objects.Add(ModelLeftHandInstance);
		} else if(type == ItemEquippable.EquipType.Defender) {
		}
		
		if(objects.Count > 0) {
			foreach(GameObject obj in objects) {
				if(obj == null) {
					continue;
				}
			}
		}
	}
	
	/**
	* Helper function to reapply upgrades of dead instances on each player creation
	*
	* @return void
	*/
	public void ResetUpgradeTranforms() {
		// Setting the angle to 180 stops any scale pulse in progress. The helmet and the six pads
		// then get their transforms reset and their reflection tint set back to white; the hands
		// are left alone.
		mAngle = 180;
		
		if(_modelHeadInstance != null) {
			Utils.ResetXform(_modelHeadInstance.transform);
			SetReflectionColor(_modelHeadInstance, Color.white);
		}
		if(mLeftShoulderPad != null) {
			Utils.ResetXform(mLeftShoulderPad.transform);
			SetReflectionColor(mLeftShoulderPad, Color.white);
		}
		if(mRightShoulderPad != null) {
			Utils.ResetXform(mRightShoulderPad.transform);
			SetReflectionColor(mRightShoulderPad, Color.white);
		}
		if(mLeftShinPad != null) {
			Utils.ResetXform(mLeftShinPad.transform);
			SetReflectionColor(mLeftShinPad, Color.white);
		}
		if(mRightShinPad != null) {
			Utils.ResetXform(mRightShinPad.transform);
			SetReflectionColor(mRightShinPad, Color.white);
		}
		if(mLeftArmPad != null) {
			Utils.ResetXform(mLeftArmPad.transform);
			SetReflectionColor(mLeftArmPad, Color.white);
		}
		if(mRightArmPad != null) {
			Utils.ResetXform(mRightArmPad.transform);
			SetReflectionColor(mRightArmPad, Color.white);
		}
	}
	
	/// <summary>
	/// Tints only the object's own renderer, not its children. Reading renderer.materials gives
	/// this object its own material copies, so other objects that share the material are not
	/// tinted.
	/// </summary>
	private void SetReflectionColor(GameObject gameObj, Color color) {
		foreach(Material mat in gameObj.renderer.materials) {
			mat.SetColor("_ReflectionColor", color);
		}
	}

	private void CreateAttachParticle(GameObject obj) {

		// The particle is spawned at the piece's current world position with no parent, and is
		// recorded in mSpawnEffects so DestroySpawnEffects can remove it.
		GameObject particle = Singleton<ParticleManager>.Instance.CreateParticleForManualControl(
			"StarBlast",
			obj.transform.position,
			Vector3.zero,
			Quaternion.identity);
		
		UnityUtils.setLayerRecursively(particle, 13, false);		
		mSpawnEffects.Add(particle);

	}
	
	
	/** 
	* Iterate through all potential items and set them to inactive
	*
	* @return void
	*/
	public void UnEquipAllItems()
	{
		// The hands and pads are detached from the skeleton and deactivated, not destroyed. They
		// then outlive a following DestroyArmor and stay available to InstantiateItem and the
		// cache.
		if(mLeftArmPad != null) {
			mLeftArmPad.transform.parent = null;
			mLeftArmPad.SetActive(false);
		}
		if(mRightArmPad != null) {
			mRightArmPad.transform.parent = null;
			mRightArmPad.SetActive(false);
		}
		if(mLeftShinPad != null) {
			mLeftShinPad.transform.parent = null;
			mLeftShinPad.SetActive(false);
		}
		if(mRightShinPad != null) {
			mRightShinPad.transform.parent = null;
			mRightShinPad.SetActive(false);
		}
		if(mLeftShoulderPad != null) {
			mLeftShoulderPad.transform.parent = null;
			mLeftShoulderPad.SetActive(false);
		}
		if(mRightShoulderPad != null) {
			mRightShoulderPad.transform.parent = null;
			mRightShoulderPad.SetActive(false);
		}
		if(_modelLeftHandInstance != null)
		{
			_modelLeftHandInstance.transform.parent = null;
			_modelLeftHandInstance.SetActive(false);
		}
		if(_modelRightHandInstance != null)
		{
			_modelRightHandInstance.transform.parent = null;
			_modelRightHandInstance.SetActive(false);
		}
	}
	
	/**
	* Destroy armor model instance and all associated data
	*
	* @return void
	*/
	private void DestroyArmor()
	{
		// The event listener is cleared only while a body exists.
		if(_modelInstance != null && mEventListener != null) {
			mEventListener.ClearMemory();
			mEventListener = null;
		}
		
		// The handle is nulled so that InternalLoadArmor creates a new one for the next body.
		if(mBundleHandle != null) {
			mBundleHandle.Release();
			mBundleHandle = null;
		}
		
		if(mIsPlayer) {
			Singleton<AssetCacheManager>.Instance.RemoveAsset(_modelInstance);		
		}
		Utils.SafeDestroy(_modelInstance);
		Utils.SafeDestroy(mNimionLionHead);
		mArmorName = null;
		mHelmentName = null;
		// Marks the spawner inactive; the next SetActive call decides visibility again.
		mIsActive = false;
	}
	
	/**
	* Helper function to stream in enemy assets
	*
	* @param CombatEnums.FightStyles fightStyle
	* @param EnemyData.EnemyVisualData enemyVisualData
	* @param OnInitialized callback
	* @param bool isBoss
	* @return void
	*/
	public void InitEnemy(CombatEnums.FightStyles fightStyle, EnemyData.EnemyVisualData enemyVisualData, OnInitialized callback, bool isBoss) {
		// Set before any load starts, so it does not mean the model is ready.
		mBodyInitialized = true;
		
		mOnInitializedCallback = callback;

		// InitEnemy assigns no pad names or ids. LoadAllItemsOnArmorLoad therefore starts hand and
		// helmet loads for enemies only when those names are present.
		mArmorName = enemyVisualData.EnemyBody;
		mHelmentName = enemyVisualData.EnemyHelmet;		
		mLeftHandName = enemyVisualData.EnemyLeftHand;		
		mRightHandName = enemyVisualData.EnemyRightHand;		
		mBodyScale = enemyVisualData.BodyScale;
		
		Init(fightStyle, false);
	}
	
	public void InitPlayer(CombatEnums.FightStyles fightStyle, PlayerConfig.PlayerVisual playerVisualData, string heroId, OnInitialized callback) 
	{
		mBodyInitialized = true;
		
		mOnInitializedCallback = callback;
		
		mHeroId = heroId;
		mArmorName = playerVisualData.ModelBody;
		mHelmentName = playerVisualData.ModelHead;		
		mLeftHandName = playerVisualData.ModelLeftHand;		
		mRightHandName = playerVisualData.ModelRightHand;
		mLeftArmPadName = playerVisualData.ModelLeftArm;
		mRightArmPadName = playerVisualData.ModelRightArm;		
		mLeftShinPadName = playerVisualData.ModelLeftShin;	
		mRightShinPadName = playerVisualData.ModelRightShin;	
		mLeftShoulderPadName = playerVisualData.ModelLeftShoulder;	
		mRightShoulderPadName = playerVisualData.ModelRightShoulder;
		mBodyScale = Vector3.one; //each hero is treated the same regardless of sex
		
		// These ids must be set before Init, because InternalLoadArmor tags the body request with
		// mArmorID, and LoadAllItemsOnArmorLoad tags each item request with mArmorID too.
		mArmorID = playerVisualData.ArmorId;
		mHelmetID = playerVisualData.HelmetId;
		mLeftHandID = playerVisualData.LeftHandID;
		mRightHandID = playerVisualData.RightHandID;
		mLeftShinPadID = playerVisualData.LeftShinPadID;
		mRightShinPadID = playerVisualData.RightShinPadID;
		mLeftArmPadID = playerVisualData.LeftArmPadID;
		mRightArmPadID = playerVisualData.RightArmPadID;
		mLeftShoulderPadID = playerVisualData.LeftShoulderPadID;
		mRightShoulderPadID = playerVisualData.RightShoulderPadID;
		
		// Init comes last. InternalLoadArmor may finish at once from the cache, and
		// LoadAllItemsOnArmorLoad then needs every name above to be in place already.
		Init(fightStyle, true);
	}
	
	/**
	* Helper function to toss an object into the unused assets list, or destroy it for enemies
	*
	* @param GameObject go
	* @return void
	*/
	public void ClearChildObject(GameObject go) {
		// Disposes of an object the same way InstantiateItem disposes of a replaced one: a player
		// gives it back to the cache as unused, an enemy destroys it. Null is ignored.
		if(go == null) {
			return;
		}
		if(mIsPlayer) {
			Singleton<AssetCacheManager>.Instance.AddToUnusedAssets(go);			
		} else {
			GameObject.Destroy(go);	
		}
	}

	/// <summary>
	/// Walks every active transform under rootNode in hierarchy order and returns the first
	/// descendant with that exact name. For example, GetNode("pos_L_hand", body) returns the
	/// left-hand node, or null when there is none. A null root also gives null.
	/// </summary>
	public GameObject GetNode (string nodeName, GameObject rootNode)
	{
		if (rootNode == null) {
			return null;
		}
		
		Transform[] transforms = rootNode.GetComponentsInChildren<Transform>();
		foreach (Transform bone in transforms) {
			// The root itself is skipped even when its name matches, so only descendants can be
			// returned.
			if (bone.gameObject != rootNode && bone.gameObject.name == nodeName) {
				return bone.gameObject;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns null while no body is loaded.
	/// </summary>
	public GameObject GetNodeInModel(string nodeName)
	{
		return GetNode(nodeName, _modelInstance);
	}
	
	public GameObject GetLeftHandNode ()
	{
		return GetNodeInModel(_leftHandNode);
	}
	
	/// <summary>
	/// Searches only beneath the left-hand attachment node, and returns null when that node cannot
	/// be found.
	/// </summary>
	public GameObject GetLeftHandNode(string nodeName)
	{
		GameObject root = GetNodeInModel(_leftHandNode);
		return GetNode(nodeName, root);
	}
	
	public GameObject GetRightHandNode ()
	{
		return GetNodeInModel(_rightHandNode);
	}
	
	public GameObject GetRightHandNode (string nodeName)
	{
		GameObject root = GetNodeInModel(_rightHandNode);
		return GetNode(nodeName, root);
	}
	
	/// <summary>
	/// Tries _goreHeadLost first and uses _goreHeadLost2 only when the first lookup returns null.
	/// </summary>
	public GameObject GetGoreHeadLostNode ()
	{
		GameObject node = GetNodeInModel(_goreHeadLost);
		if (node == null) {
			node = GetNodeInModel(_goreHeadLost2);
		}
		
		return node;
	}
	
	public GameObject GetGoreHeadBreakNode ()
	{
		GameObject node = GetNodeInModel(_goreHeadBreak);
		return node;
	}
	
	public GameObject GetNeckBloodNode ()
	{
		GameObject node = GetNodeInModel(_neckBlood);
		return node;
	}

	public GameObject GetBackNode()
	{
		GameObject node = GetNodeInModel(_backNode);
		return node;
	}
	
	public GameObject GetPelvisNode()
	{
		GameObject node = GetNodeInModel(_pelvisNode);
		return node;
	}
	
	/// <summary>
	/// True while any started load has not yet reported back, including the stretch between Init
	/// and the body callback.
	/// </summary>
	public bool IsWaitingForLoad {
		get {
			return mAssetsRemainingCount > 0;	
		}
	}
	
	public bool IsLoaded {
		get {
			return _modelInstance != null;
		}
	}
		
	/// <summary>
	/// Reloads the helmet after an equipment change. The count is raised before the load starts,
	/// because a cache hit calls OnHeadLoaded at once, which lowers it again and may run
	/// OnAllAssetsLoaded. The request carries the current mHelmetID.
	/// </summary>
	public void LoadHelmet(PlayerConfig.PlayerVisual playerVisualData, bool loadImmediately = true) {
		mHelmentName = playerVisualData._modelHead;
		if(loadImmediately && !string.IsNullOrEmpty(mHelmentName)) {
			mAssetsRemainingCount++;
			InternalLoadHelmet(true, mHelmetID);	
		}
	}
	/// <summary>
	/// With loadImmediately true, the count is raised and the load started whatever the name is.
	/// With false, only the name is recorded for a later load.
	/// </summary>
	public void LoadLeftHand(PlayerConfig.PlayerVisual playerVisualData, bool loadImmediately = true)  {
		mLeftHandName = playerVisualData._modelLeftHand;
		if(loadImmediately) {
			mAssetsRemainingCount++;
			InternalLoadLeftHand(true, mLeftHandID);	
		}
	}
	
	public void LoadRightHand(PlayerConfig.PlayerVisual playerVisualData, bool loadImmediately = true) {
		mRightHandName = playerVisualData._modelRightHand;
		if(loadImmediately) {
			mAssetsRemainingCount++;
			InternalLoadRightHand(true, mRightHandID);	
		}
	}
	
	/// <summary>
	/// Each side is counted and loaded on its own, and a side with an empty name is skipped. With
	/// both names set and nothing else pending, the count goes to 2, the first callback lowers it
	/// to 1, and the second brings it to 0 and fires OnAllAssetsLoaded.
	/// </summary>
	public void LoadArmPads(PlayerConfig.PlayerVisual playerVisualData, bool loadImmediately = true) {
		mLeftArmPadName = playerVisualData.ModelLeftArm;
		mRightArmPadName = playerVisualData.ModelRightArm;
		if(loadImmediately) {
			if(!string.IsNullOrEmpty(mLeftArmPadName)) {
				mAssetsRemainingCount++;
				InternalLoadLeftArmPad(true, mLeftArmPadID);	
			}
			
			if(!string.IsNullOrEmpty(mRightArmPadName)) {
				mAssetsRemainingCount++;
				InternalLoadRightArmPad(true, mRightArmPadID);		
			}
		}
	}
	
	public void LoadShinPads(PlayerConfig.PlayerVisual playerVisualData, bool loadImmediately = true) {
		mLeftShinPadName = playerVisualData.ModelLeftShin;
		mRightShinPadName = playerVisualData.ModelRightShin;
		if(loadImmediately) {
			if(!string.IsNullOrEmpty(mLeftShinPadName)) {
				mAssetsRemainingCount++;
				InternalLoadLeftShinPad(true, mLeftShinPadID);		
			}
			
			if(!string.IsNullOrEmpty(mRightShinPadName)) {
				mAssetsRemainingCount++;
				InternalLoadRightShinPad(true, mRightShinPadID);		
			}
		}
	}
	
	public void LoadShoulderPads(PlayerConfig.PlayerVisual playerVisualData, bool loadImmediately = true) {
		mLeftShoulderPadName = playerVisualData.ModelLeftShoulder;
		mRightShoulderPadName = playerVisualData.ModelRightShoulder;
		if(loadImmediately) {
			if(!string.IsNullOrEmpty(mLeftShoulderPadName)) {
				mAssetsRemainingCount++;
				InternalLoadLeftShoulderPad(true, mLeftShoulderPadID);		
			}
			
			if(!string.IsNullOrEmpty(mRightShoulderPadName)) {
				mAssetsRemainingCount++;
				InternalLoadRightShoulderPad(true, mRightShoulderPadID);		
			}
		}
	}
	
	/// <summary>
	/// The current and previous reflection colour for each slot. Setting a current colour moves the
	/// old value into the matching Prev field.
	/// </summary>
	private Vector4 mArmorColor;
	private Vector4 mWeaponColor;
	private Vector4 mShieldColor;
	private Vector4 mArmorPrevColor;
	private Vector4 mWeaponPrevColor;
	private Vector4 mShieldPrevColor;

	/// <summary>
	/// Setting Prev first keeps one step of history. For example, setting A and then B leaves
	/// ArmorColor at B and ArmorPrevColor at A. Writing ArmorPrevColor directly leaves the current
	/// colour unchanged.
	/// </summary>
	public Vector4 ArmorColor {
		get {
			return this.mArmorColor;
		}
		set {
			mArmorPrevColor = mArmorColor;
			this.mArmorColor = value;
		}
	}
	
	public Vector4 WeaponColor {
		get {
			return this.mWeaponColor;
		}
		set {
			mWeaponPrevColor = this.mWeaponColor;
			this.mWeaponColor = value;
		}
	}
	
	public Vector4 ShieldColor {
		get {
			return this.mShieldColor;
		}
		set {
			mShieldPrevColor = this.mShieldColor;
			this.mShieldColor = value;
		}
	}
	
	public Vector4 ArmorPrevColor {
		get {
			return this.mArmorPrevColor;
		}
		set {
			this.mArmorPrevColor = value;
		}
	}
	
	public Vector4 WeaponPrevColor {
		get {
			return this.mWeaponPrevColor;
		}
		set {
			this.mWeaponPrevColor = value;
		}
	}
	
	public Vector4 ShieldPrevColor {
		get {
			return this.mShieldPrevColor;
		}
		set {
			this.mShieldPrevColor = value;
		}
	}
	
	private float mArmorReflectionBoost;
	private float mWeaponReflectionBoost;
	private float mShieldReflectionBoost;
	
	private float mArmorPrevReflectionBoost;
	private float mWeaponPrevReflectionBoost;
	private float mShieldPrevReflectionBoost;
	
	/// <summary>
	/// The boost properties follow the same pattern as the colours: each set first copies the old
	/// value into the matching Prev field.
	/// </summary>
	public float ArmorReflectionBoost {
		get {
			return this.mArmorReflectionBoost;
		}
		set {
			this.mArmorPrevReflectionBoost = mArmorReflectionBoost;
			this.mArmorReflectionBoost = value;
		}
	}
	
	public float WeaponReflectionBoost {
		get {
			return this.mWeaponReflectionBoost;
		}
		set {
			this.mWeaponPrevReflectionBoost = this.mWeaponReflectionBoost;
			this.mWeaponReflectionBoost = value;
		}
	}
	
	public float ShieldReflectionBoost {
		get {
			return this.mShieldReflectionBoost;
		}
		set {
			this.mShieldPrevReflectionBoost = this.mShieldReflectionBoost;
			this.mShieldReflectionBoost = value;
		}
	}
	
	public float ArmorPrevReflectionBoost {
		get {
			return this.mArmorPrevReflectionBoost;
		}
		set {
			this.mArmorPrevReflectionBoost = value;
		}
	}
	
	public float WeaponPrevReflectionBoost {
		get {
			return this.mWeaponPrevReflectionBoost;
		}
		set {
			this.mWeaponPrevReflectionBoost = value;
		}
	}
	
	public float ShieldPrevReflectionBoost {
		get {
			return this.mShieldPrevReflectionBoost;
		}
		set {
			this.mShieldPrevReflectionBoost = value;
		}
	}
	
	/// <summary>
	/// Applies the stored armor colour and boost to every renderer under the body. It expects the
	/// body to be loaded, and does nothing for enemies.
	/// </summary>
	public void LoadArmorColorUpgrade() {
		SetUpgradeShaderParams(_modelInstance, mArmorColor, mArmorReflectionBoost);
	}
	
	/// <summary>
	/// The right-hand object gets the weapon values and the left-hand object the shield values. The
	/// hand load callbacks call these methods themselves after attaching.
	/// </summary>
	public void LoadWeaponColorUpgrade() {
		SetUpgradeShaderParams(_modelRightHandInstance, mWeaponColor, mWeaponReflectionBoost);
	}
	
	public void LoadShieldColorUpgrade() {
		SetUpgradeShaderParams(_modelLeftHandInstance, mShieldColor, mShieldReflectionBoost);
	}
	
	/// <summary>
	/// Writes _ReflectionColor and _ReflectionBoost on every renderer under the object, using
	/// renderer.material, which gives each renderer its own material copy. Enemies are left
	/// unchanged.
	/// </summary>
	public void SetUpgradeShaderParams(GameObject gameObj, Vector4 reflectionColor, float reflectionBoost) {
		
		if(!mIsPlayer) {
			return;
		}
		Renderer[] renderers = gameObj.GetComponentsInChildren<Renderer>();
		if(renderers == null) {
			return;
		}
		foreach(Renderer obj in renderers) {
			obj.material.SetVector("_ReflectionColor", reflectionColor);
			obj.material.SetFloat("_ReflectionBoost", reflectionBoost);
		
		}
	}
	
	/// <summary>
	/// Loads the first path in BloodTexture from Resources and sets it as _DecalMap on the own
	/// renderer of each hand, the body child and the helmet. Each piece that is null is skipped.
	/// </summary>
	public void ClearAllDamageTexture(PlayerCombatData.AttackData attackData) 
	{
		Texture2D tex = Resources.Load(attackData.BloodTexture[0]) as Texture2D;
		if (_modelRightHandInstance != null) {
			_modelRightHandInstance.renderer.material.TrySetTexture("_DecalMap", tex);
		}
		if (_modelLeftHandInstance != null) {
			_modelLeftHandInstance.renderer.material.TrySetTexture("_DecalMap", tex);
		}
		if (_modelBodyInstance != null) {
			_modelBodyInstance.renderer.material.TrySetTexture("_DecalMap", tex);
		}
		if (_modelHeadInstance != null) {
			_modelHeadInstance.renderer.material.TrySetTexture("_DecalMap", tex);
		}
	}
	
	/// <summary>
	/// The headpiece is created once, and only when all of these hold: a player, one particular
	/// hero id, a loaded body, no helmet name, and the first labour completed. It is created
	/// outside the body and kept across scene loads.
	/// </summary>
	public void TryCreateNimionLionHead() 
	{	
		if(mIsPlayer && mHeroId == "hero_hercules" && mNimionLionHead == null && _modelInstance != null && 
		   string.IsNullOrEmpty(mHelmentName) && Main.Instance.playerProfile.LabourManager.GetLabour(0).IsLabourCompleted()) 
		{
			mNimionLionHead = GameObject.Instantiate(Resources.Load("Core/Prefabs/LionHead/phs_nl_Helmet")) as GameObject;
			GameObject.DontDestroyOnLoad(mNimionLionHead);
			mNimionLionHead.GetComponentInChildren<Renderer>().gameObject.layer = 13;		
		}
		
		// Attaching runs on every call while both objects exist, so calling again after the body
		// is replaced binds the headpiece to the new body.
		if(mNimionLionHead != null && _modelInstance != null) {
			UnityUtils.AttachSkinnedObject(mNimionLionHead, _modelInstance);			
		}
	}
	
	/**
	* Accessor functions
	*/
	EventListener mEventListener;
	public EventListener EventListener {
		get {
			return mEventListener;
		}
	}
	public AnimationUtil AnimationUtil {
		get {
			return this.mAnimationUtil;
		}
	}
	
	public GameObject ModelInstance {
		get {
			return this._modelInstance;
		}
		
	}
	
	public GameObject ModelBodyInstance {
		get {
			return this._modelBodyInstance;
		}
		
	}
	
	public GameObject ModelHeadInstance {
		get {
			return this._modelHeadInstance;
		}
		
	}
	
	public GameObject ModelRightHandInstance {
		get {
			return this._modelRightHandInstance;
		}
		
	}
	
	public GameObject ModelLeftHandInstance {
		get {
			return this._modelLeftHandInstance;
		}		
	}
	
	public Transform ModelRootTransform {
		get {
			return this._modelRootTransform;
		}
	}
	
	/**
	* Private helper functions to load all desired base body and associated items
	*/
	private void Init(CombatEnums.FightStyles fightStyle, bool player) {
		mIsPlayer = player;
		mFightStyle = fightStyle;
		// Add body count
		mAssetsRemainingCount++;
		
		// The body's count stays open until OnBodyLoaded has started all item loads. Items that
		// complete at once from the cache therefore cannot bring the count to zero early.
		InternalLoadArmor();
	}
	
	/// <summary>
	/// Bone names under the body to which the six pads are parented, one per side and pad type.
	/// </summary>
	private string mLeftArmBone = "EElbow_L";
	private string mRightArmBone = "EElbow_R";
	private string mLeftShinBone = "EKnee_L";
	private string mRightShinBone = "EKnee_R";
	private string mLeftShoulderBone = "EShoulder_L";
	private string mRightShoulderBone = "EShoulder_R";
	
	private void InternalLoadArmor()
	{
		// One handle is shared by the body and every item loaded through it. It is created only
		// when none exists yet.
		if(mBundleHandle == null) {
			mBundleHandle = new BundleHandle(mArmorName + ".fbx");
		}
		
		// On a cache hit, the callback runs at once with a null asset, and InstantiateItem then
		// fetches the cached object under the same name + ".fbx" key.
		if(Singleton<AssetCacheManager>.Instance.ContainesKey(mArmorName + ".fbx")) {
			OnBodyLoaded(null, mArmorName + ".fbx", mArmorID);
		} else {
			BundleManager.Instance.LoadAssetAsync(mArmorName+".fbx", new BundleManager.LoadAssetCallback(OnBodyLoaded), mBundleHandle, BundleJob.AssetType.Character, mArmorID);
		}
	}
	
	private void InternalLoadHelmet(bool isLoad, string assetId) 
	{		
		if(!Singleton<AssetCacheManager>.Instance.ContainesKey(mHelmentName + ".fbx")) {
			BundleManager.Instance.LoadAssetAsync(mHelmentName+".fbx", new BundleManager.LoadAssetCallback(OnHeadLoaded), mBundleHandle, BundleJob.AssetType.Item, assetId);
		} else {
			OnHeadLoaded(null, mHelmentName + ".fbx", assetId);
		}
	}
	
	private void InternalLoadLeftHand(bool isLoad, string assetId) 
	{		
		// Left-hand objects are cached under "Left_" plus the file name, as OnLeftHandLoaded
		// passes that key. The same weapon file can thus have one cached copy per hand, while the
		// bundle is still requested by the plain file name.
		if(!Singleton<AssetCacheManager>.Instance.ContainesKey("Left_" + mLeftHandName + ".fbx")) {
			BundleManager.Instance.LoadAssetAsync(mLeftHandName+".fbx", new BundleManager.LoadAssetCallback(OnLeftHandLoaded), mBundleHandle, BundleJob.AssetType.Item, assetId);
		} else {
			OnLeftHandLoaded(null, mLeftHandName + ".fbx", assetId);	
		}
	}
	
	private void InternalLoadRightHand(bool isLoad, string assetId) 
	{		
		// The same per-hand key scheme as the left hand, with the "Right_" prefix.
		if(!Singleton<AssetCacheManager>.Instance.ContainesKey("Right_" + mRightHandName + ".fbx")) {
			BundleManager.Instance.LoadAssetAsync(mRightHandName+".fbx", new BundleManager.LoadAssetCallback(OnRighttHandLoaded), mBundleHandle, BundleJob.AssetType.Item, assetId);
		} else {
			OnRighttHandLoaded(null, mRightHandName + ".fbx", assetId);	
		}
	}

	private void InternalLoadRightArmPad(bool isLoad, string assetId)
	{
		// The pad loaders have no cache check. With isLoad true they always request from the
		// bundle. With isLoad false they call the callback directly with a null asset, so the pad
		// must already sit in the cache for InstantiateItem to find it.
		if(isLoad) BundleManager.Instance.LoadAssetAsync(mRightArmPadName+".fbx", new BundleManager.LoadAssetCallback(OnRightArmPadLoaded), mBundleHandle, BundleJob.AssetType.Character, assetId);		
		else OnRightArmPadLoaded(null, mRightArmPadName + ".fbx", assetId);
	}
	
	private void InternalLoadLeftArmPad(bool isLoad, string assetId)
	{
		if(isLoad) BundleManager.Instance.LoadAssetAsync(mLeftArmPadName+".fbx", new BundleManager.LoadAssetCallback(OnLeftArmPadLoaded), mBundleHandle, BundleJob.AssetType.Character, assetId);
		else OnLeftArmPadLoaded(null, mLeftArmPadName + ".fbx", assetId);
	}
	
	private void InternalLoadRightShinPad(bool isLoad, string assetId)
	{
		if(isLoad) BundleManager.Instance.LoadAssetAsync(mRightShinPadName+".fbx", new BundleManager.LoadAssetCallback(OnRightShinPadLoaded), mBundleHandle, BundleJob.AssetType.Character, assetId);
		else OnRightShinPadLoaded(null, mRightShinPadName + ".fbx", assetId);
	}
	
	private void InternalLoadLeftShinPad(bool isLoad, string assetId)
	{
		if(isLoad) BundleManager.Instance.LoadAssetAsync(mLeftShinPadName+".fbx", new BundleManager.LoadAssetCallback(OnLeftShinPadLoaded), mBundleHandle, BundleJob.AssetType.Character, assetId);
		else OnLeftShinPadLoaded(null, mLeftShinPadName + ".fbx", assetId);
	}
	
	private void InternalLoadLeftShoulderPad(bool isLoad, string assetId)
	{
		if(isLoad) BundleManager.Instance.LoadAssetAsync(mLeftShoulderPadName+".fbx", new BundleManager.LoadAssetCallback(OnLeftShoulderPadLoaded), mBundleHandle, BundleJob.AssetType.Character, assetId);
		else OnLeftShoulderPadLoaded(null, mLeftShoulderPadName + ".fbx", assetId);
	}
	
	private void InternalLoadRightShoulderPad(bool isLoad, string assetId)
	{
		if(isLoad) BundleManager.Instance.LoadAssetAsync(mRightShoulderPadName+".fbx", new BundleManager.LoadAssetCallback(OnRightShoulderPadLoaded), mBundleHandle, BundleJob.AssetType.Character, assetId);
		else OnRightShoulderPadLoaded(null, mRightShoulderPadName+".fbx", assetId);
	}
	
	/// <summary>
	/// Runs either at once from the cache or when BundleManager delivers the body. It builds the
	/// body, wires up its components, starts the item loads, and only then releases the body's own
	/// count.
	/// </summary>
	private void OnBodyLoaded(UnityEngine.Object asset, string filePath, string assetID)
	{
		// A non-empty id that MessageStack no longer accepts means the result is dropped. The
		// count is lowered without calling CheckAllAssetsLoaded, so this path never signals
		// completion by itself.
		if(!string.IsNullOrEmpty(assetID) && !Singleton<MessageStack>.Instance.IsMessageValid(assetID)) {
			mAssetsRemainingCount--;
			return;	
		}
		
		// An empty path skips instantiation and keeps the current _modelInstance.
		if(!string.IsNullOrEmpty(filePath)) {
			InstantiateItem(asset, filePath, ref _modelInstance);
		}
		
		// Update general settings
		if(mParent != null)
		{
			// Under a parent, the body is placed at the parent's origin with mBodyScale. Without
			// one, it stays at top level with the transform it was created or cached with.
			_modelInstance.transform.parent = mParent.transform;
			
			_modelInstance.transform.localPosition = Vector3.zero;
			_modelInstance.transform.localRotation = Quaternion.identity;
			_modelInstance.transform.localScale = mBodyScale;
		}
		else
		{
			_modelInstance.transform.parent = null;
		}
		
		// The headpiece is tried here, before any helmet load. OnHeadLoaded destroys it again if a
		// helmet arrives.
		TryCreateNimionLionHead();
		
		// Without a child named by _bodyModel, _modelBodyInstance keeps its earlier value, and the
		// configuration below depends on it being set.
		if(_modelInstance.transform.Find(_bodyModel) != null)
		{
			_modelBodyInstance = _modelInstance.transform.Find(_bodyModel).gameObject;
			_modelBodyInstance.layer = 13;
		}

		// Each component is fetched and added only if it is missing, so a reused cached body keeps
		// the components it already has.
		mEventListener = _modelInstance.GetComponent<EventListener>();
		if(mEventListener == null)
		{
			mEventListener = _modelInstance.AddComponent<EventListener>();
		}
		
		mAnimationUtil = _modelInstance.GetComponent<AnimationUtil>();
		if(mAnimationUtil == null)
		{
			mAnimationUtil = _modelInstance.AddComponent<AnimationUtil>();
		}

		// Skinned bounds are recomputed even off screen.
		_modelBodyInstance.GetComponent<SkinnedMeshRenderer>().updateWhenOffscreen = true;

		// Make sure no motion blur algorithms get applied to the Body
		CaptureObjectVelocityField velocityField = _modelBodyInstance.GetComponent<CaptureObjectVelocityField>();
		// The velocity component is made to exist and then disabled, so it is present but inactive
		// on every body.
		if(velocityField == null) {
			velocityField = _modelBodyInstance.AddComponent<CaptureObjectVelocityField>();
		}
		velocityField.enabled = false;
		

		
		if(mIsPlayer)
		{
			SetRenderQueue(_modelBodyInstance.transform,_playerBodyRenderQueue);
			SettingColliders();
		}
		else
		{
			SetRenderQueue(_modelBodyInstance.transform, _enemyBodyRenderQueue);
		}
			
		// Scans every renderer under the body and keeps the last one named "bow" and the last one
		// named "arrow".
		Renderer[] renderers = _modelInstance.GetComponentsInChildren<Renderer>();
		if(renderers != null && renderers.Length > 0) {
			foreach(Renderer renderer in renderers) {
				if(renderer.gameObject.name == "bow") {
					mBowMeshRenderer = renderer;
				} else if(renderer.gameObject.name == "arrow") {
					mArrowMeshRenderer = renderer;	
				}
			}
		}
		// The bow and arrow start hidden each time a body loads.
		SetBowVisibility(false);
		
		UpdateShaderMaterials(_modelInstance);
		
		// Worked count for a body with two hands that are both cached: 1 →2 →1 →2 →1 while the
		// items start and finish at once, then the line below brings it to 0.
		LoadAllItemsOnArmorLoad();
		
		// The count is lowered only now, after every item load has been started.
		mAssetsRemainingCount--;
		
		// Either _rootNode or _pelvisNode has to exist under the body, because root.transform is
		// read right after.
		GameObject root = GetNodeInModel(_rootNode);
		if (root == null) {
			root = GetNodeInModel(_pelvisNode);
		}
		
		_modelRootTransform = root.transform;
				
		// Keeps the body across scene loads. Only DestroyArmor, through ClearMemory, removes it
		// here.
		GameObject.DontDestroyOnLoad(_modelInstance);
		// Completion is checked only after the root transform is set, so callbacks fired from here
		// already see ModelRootTransform.
		CheckAllAssetsLoaded();

		// In the fight scene, a player's body is hidden right after loading. SetActive with its
		// default then also releases animation memory.
		if(Main.Instance.CurrentGameMode != null && 
			Main.Instance.CurrentGameMode.Mode == GameMode.eMode.FightScene && mIsPlayer) {
			SetActive(false);	
		}
	}
	
	/// <summary>
	/// Every item request is tagged with mArmorID, and the callbacks store that id as the item's
	/// own id. A slot with an empty name is dropped from the cache and its reference nulled, so it
	/// shows nothing.
	/// </summary>
	private void LoadAllItemsOnArmorLoad() {
		if(!string.IsNullOrEmpty(mLeftHandName))
		{
			mAssetsRemainingCount++;
			InternalLoadLeftHand(true, mArmorID);	
		}
		
		if(!string.IsNullOrEmpty(mRightHandName))
		{
			mAssetsRemainingCount++;
			InternalLoadRightHand(true, mArmorID);
		}
		
		if(!string.IsNullOrEmpty(mHelmentName))
		{
			mAssetsRemainingCount++;
			InternalLoadHelmet(true, mArmorID);		
		} else {
			// Without a helmet name the head slot is emptied and the headpiece is tried, since its
			// condition needs exactly that.
			Singleton<AssetCacheManager>.Instance.RemoveAsset(_modelHeadInstance);
			_modelHeadInstance = null;
			TryCreateNimionLionHead();	
		}
		
		if(!string.IsNullOrEmpty(mLeftArmPadName)) {
			mAssetsRemainingCount++;
			InternalLoadLeftArmPad(true, mArmorID);			
		} else {
			Singleton<AssetCacheManager>.Instance.RemoveAsset(mLeftArmPad);
			mLeftArmPad = null;
		}
		
		if(!string.IsNullOrEmpty(mLeftShinPadName)) {
			mAssetsRemainingCount++;
			InternalLoadLeftShinPad(true, mArmorID);	
		} else {
			Singleton<AssetCacheManager>.Instance.RemoveAsset(mLeftShinPad);
			mLeftShinPad = null;
		}
		
		if(!string.IsNullOrEmpty(mLeftShoulderPadName)) {
			mAssetsRemainingCount++;
			InternalLoadLeftShoulderPad(true, mArmorID);	
		} else {
			Singleton<AssetCacheManager>.Instance.RemoveAsset(mLeftShoulderPad);
			mLeftShoulderPad = null;
		}
		
		if(!string.IsNullOrEmpty(mRightArmPadName)) {
			mAssetsRemainingCount++;
			InternalLoadRightArmPad(true, mArmorID);		
		} else {
			Singleton<AssetCacheManager>.Instance.RemoveAsset(mRightArmPad);
			mRightArmPad = null;
		}
		
		if(!string.IsNullOrEmpty(mRightShinPadName)) {
			mAssetsRemainingCount++;
			InternalLoadRightShinPad(true, mArmorID);	
		} else {
			Singleton<AssetCacheManager>.Instance.RemoveAsset(mRightShinPad);
			mRightShinPad = null;
		}
		
		if(!string.IsNullOrEmpty(mRightShoulderPadName)) {
			mAssetsRemainingCount++;
			InternalLoadRightShoulderPad(true, mArmorID);	
		} else {
			Singleton<AssetCacheManager>.Instance.RemoveAsset(mRightShoulderPad);
			mRightShoulderPad = null;
		}
	}
	
	/// <summary>
	/// Replaces the object in refObj. The old object is detached and given to the cache (player) or
	/// destroyed (enemy). The new one is reused from the cache under filePathKey or created from
	/// the asset, and only players add new objects to the cache.
	/// </summary>
	private void InstantiateItem(UnityEngine.Object asset, string filePath, ref GameObject refObj, string filePathKey = "") {	
		
		// An empty key means the file path itself serves as the cache key.
		if(filePathKey == string.Empty) {
			filePathKey = filePath;
		}
		
		// Detach the previous object and hand it to the cache (player) or destroy it (enemy)
		if(refObj != null) {
			// Detaching first keeps the old object from following the skeleton once it is no
			// longer used.
			refObj.transform.parent = null;
			
			if(mIsPlayer) {
				Singleton<AssetCacheManager>.Instance.AddToUnusedAssets(refObj);
			} else {
				GameObject.Destroy(refObj);
			}
		}
		
		// Try to grab item out of cache if item entity exists..
		refObj = Singleton<AssetCacheManager>.Instance.GetObjectById(filePathKey);
		// A cached object is taken off the unused stack and reactivated, so the cache's purge step
		// does not remove an object that is in use.
		if(refObj != null) {
			Singleton<AssetCacheManager>.Instance.RemoveFromUnUsedStack(filePathKey);
			refObj.SetActive(true);
		} else {
			refObj = GameObject.Instantiate(asset) as GameObject;
			if(mIsPlayer) {
				Singleton<AssetCacheManager>.Instance.Add(filePathKey, refObj);
			}
		}
		
		// After to free up recently cached item for purge after a certain time
		Singleton<AssetCacheManager>.Instance.CheckAndRemoveLastUnUsedItem();
	}
	
	/// <summary>
	/// Activates the object, parents it to the named node under the body, resets its local
	/// transform and puts the object itself (not its children) on layer 13. The node must exist
	/// under the body. Players also get a white reflection tint.
	/// </summary>
	private void SetParentAndUpdateShaders(GameObject obj, string parentNode, int playerRenderQueue, int enemyRenderQueue) {
		obj.SetActive(true);
		
		GameObject leftHand = GetNodeInModel(parentNode);
		obj.transform.parent = leftHand.transform;

		Utils.ResetXform(obj.transform);
		obj.layer = 13;
		UpdateShaderMaterials(obj);
				
		if(this.mIsPlayer)
		{
			SetRenderQueue(obj.transform, playerRenderQueue);
			SetReflectionColor(obj, Color.white);
		}
		else
		{
			SetRenderQueue(obj.transform, enemyRenderQueue);
		}
	}
	
	/// <summary>
	/// Forwards to onUpgradeObjectLoaded when anything is subscribed.
	/// </summary>
	private void OnUpgradeInstantiated(GameObject obj, ModelUpgradeType type) {
		if(onUpgradeObjectLoaded != null) {
			onUpgradeObjectLoaded(obj, type);	
		}
	}
	
	/// <summary>
	/// Same flow as the other item callbacks: drop stale results, instantiate or reuse, store the
	/// id, attach to _headNode, raise the upgrade event, lower the count and check for completion.
	/// </summary>
	private void OnHeadLoaded(UnityEngine.Object asset, string filePath, string assetID)
	{
		if(!string.IsNullOrEmpty(assetID) && !Singleton<MessageStack>.Instance.IsMessageValid(assetID)) {
			mAssetsRemainingCount--;
			return;	
		}
		
		if(!string.IsNullOrEmpty(filePath)) {
			InstantiateItem(asset, filePath, ref _modelHeadInstance);	
		}
		
		// The id is stored even when filePath was empty and no new object was made.
		mHelmetID = assetID;
		
		// Hack to make sure Lion Head nimion goes away if there is other head wear
		if (mNimionLionHead != null) {
			// A helmet and the headpiece never stay together; the headpiece is destroyed once a
			// helmet arrives.
			GameObject.Destroy (mNimionLionHead);
		}
	    
		SetParentAndUpdateShaders(_modelHeadInstance, _headNode, _playerHeadRenderQueue, _enemyHeadRenderQueue);
				
		OnUpgradeInstantiated(_modelHeadInstance, ModelUpgradeType.Helmet);
		
		mAssetsRemainingCount--;
		CheckAllAssetsLoaded();
	}
	
	private void OnLeftHandLoaded(UnityEngine.Object asset, string filePath, string assetID)
	{
		if(!string.IsNullOrEmpty(assetID) && !Singleton<MessageStack>.Instance.IsMessageValid(assetID)) {
			mAssetsRemainingCount--;
			return;	
		}
		
		if(!string.IsNullOrEmpty(filePath)) {
			// The "Left_" key keeps this hand's cached object apart from a right-hand copy of the
			// same file.
			InstantiateItem(asset, filePath, ref _modelLeftHandInstance, "Left_" + filePath);	
		}
		
		mLeftHandID = assetID;
		
		SetParentAndUpdateShaders(_modelLeftHandInstance, _leftHandNode, _playerLeftHandRenderQueue, _enemyLeftHandRenderQueue);
		
		// The shield colour is applied to each newly attached left-hand object.
		LoadShieldColorUpgrade();
		
		mAssetsRemainingCount--;
		CheckAllAssetsLoaded();	
	}
	
	private void OnRighttHandLoaded(UnityEngine.Object asset, string filePath, string assetID)
	{
		if(!string.IsNullOrEmpty(assetID) && !Singleton<MessageStack>.Instance.IsMessageValid(assetID)) {
			mAssetsRemainingCount--;
			return;	
		}
		
		if(!string.IsNullOrEmpty(filePath)) {
			InstantiateItem(asset, filePath, ref _modelRightHandInstance, "Right_" + filePath);	
		}
		
		mRightHandID = assetID;
		
		// For pole-arm fighters the right-hand node name is replaced for good. Later
		// GetRightHandNode calls then search the pole-arm bone.
		if (mFightStyle == CombatEnums.FightStyles.PoleArm) {
			_rightHandNode = mPoleArmBone;
		}

		SetParentAndUpdateShaders(_modelRightHandInstance, _rightHandNode, _playerRightHandRenderQueue, _enemyRightHandRenderQueue);

		LoadWeaponColorUpgrade();
		
		mAssetsRemainingCount--;
		CheckAllAssetsLoaded();	
	}
			
	/// <summary>
	/// Attaches the left arm pad to the left elbow bone and raises onUpgradeObjectLoaded with
	/// ArmPads. Stale results are dropped as in the other callbacks.
	/// </summary>
	private void OnLeftArmPadLoaded(UnityEngine.Object asset, string filePath, string assetID)
	{
		
		if(!string.IsNullOrEmpty(assetID) && !Singleton<MessageStack>.Instance.IsMessageValid(assetID)) {
			mAssetsRemainingCount--;
			return;	
		}
		
		if(!string.IsNullOrEmpty(filePath)) {
			InstantiateItem(asset, filePath, ref mLeftArmPad);	
		}
		
		mLeftArmPadID = assetID;
		
		SetParentAndUpdateShaders(
			mLeftArmPad,
			mLeftArmBone,
			_playerLeftHandRenderQueue,
			_enemyLeftHandRenderQueue
		);
		
		OnUpgradeInstantiated(mLeftArmPad,ModelUpgradeType.ArmPads);
		
		mAssetsRemainingCount--;
		CheckAllAssetsLoaded();
	}
	
	/// <summary>
	/// Mirror of OnLeftArmPadLoaded for the right elbow bone.
	/// </summary>
	private void OnRightArmPadLoaded(UnityEngine.Object asset, string filePath, string assetID)
	{
		if(!string.IsNullOrEmpty(assetID) && !Singleton<MessageStack>.Instance.IsMessageValid(assetID)) {
			mAssetsRemainingCount--;
			return;	
		}
		
		if(!string.IsNullOrEmpty(filePath)) {
			InstantiateItem(asset, filePath, ref mRightArmPad);	
		}
		
		mRightArmPadID = assetID;
		
		SetParentAndUpdateShaders(
			mRightArmPad,
			mRightArmBone,
			_playerRightHandRenderQueue, 
			_enemyRightHandRenderQueue
		);
		
		OnUpgradeInstantiated(mRightArmPad,ModelUpgradeType.ArmPads);
		
		mAssetsRemainingCount--;
		CheckAllAssetsLoaded();
	}

	/// <summary>
	/// Attaches the left shin pad to the left knee bone and reports it as a ShinPads upgrade.
	/// </summary>
	private void OnLeftShinPadLoaded(UnityEngine.Object asset, string filePath, string assetID)
	{
		if(!string.IsNullOrEmpty(assetID) && !Singleton<MessageStack>.Instance.IsMessageValid(assetID)) {
			mAssetsRemainingCount--;
			return;	
		}
		
		if(!string.IsNullOrEmpty(filePath)) {
			InstantiateItem(asset, filePath, ref mLeftShinPad);	
		}
		
		mLeftShinPadID = assetID;
		
		SetParentAndUpdateShaders(
			mLeftShinPad,
			mLeftShinBone,
			_playerLeftHandRenderQueue, 
			_enemyLeftHandRenderQueue
		);
		
		OnUpgradeInstantiated(mLeftShinPad,ModelUpgradeType.ShinPads);
		
		mAssetsRemainingCount--;
		CheckAllAssetsLoaded();
	}
	
	/// <summary>
	/// Mirror of OnLeftShinPadLoaded for the right knee bone.
	/// </summary>
	private void OnRightShinPadLoaded(UnityEngine.Object asset, string filePath, string assetID)
	{
		if(!string.IsNullOrEmpty(assetID) && !Singleton<MessageStack>.Instance.IsMessageValid(assetID)) {
			mAssetsRemainingCount--;
			return;	
		}
		
		if(!string.IsNullOrEmpty(filePath)) {
			InstantiateItem(asset, filePath, ref mRightShinPad);	
		}
		
		mRightShinPadID = assetID;
		
		SetParentAndUpdateShaders(
			mRightShinPad,
			mRightShinBone,
			_playerRightHandRenderQueue,
			_enemyRightHandRenderQueue
		);
		
		
		OnUpgradeInstantiated(mRightShinPad,ModelUpgradeType.ShinPads);
		
		mAssetsRemainingCount--;
		CheckAllAssetsLoaded();
	}
	
	/// <summary>
	/// Attaches the left shoulder pad to the left shoulder bone and reports it as a ShoulderPads
	/// upgrade.
	/// </summary>
	private void OnLeftShoulderPadLoaded(UnityEngine.Object asset, string filePath, string assetID)
	{
		if(!string.IsNullOrEmpty(assetID) && !Singleton<MessageStack>.Instance.IsMessageValid(assetID)) {
			mAssetsRemainingCount--;
			return;	
		}
		
		if(!string.IsNullOrEmpty(filePath)) {
			InstantiateItem(asset, filePath, ref mLeftShoulderPad);	
		}
		
		mLeftShoulderPadID = assetID;
		
		
		SetParentAndUpdateShaders(
			mLeftShoulderPad,
			mLeftShoulderBone,
			_playerLeftHandRenderQueue, 
			_enemyLeftHandRenderQueue
		);
		
		OnUpgradeInstantiated(mLeftShoulderPad,ModelUpgradeType.ShoulderPads);
		
		mAssetsRemainingCount--;
		CheckAllAssetsLoaded();
	}
		
	/// <summary>
	/// Mirror of OnLeftShoulderPadLoaded for the right shoulder bone.
	/// </summary>
	private void OnRightShoulderPadLoaded(UnityEngine.Object asset, string filePath, string assetID)
	{
		if(!string.IsNullOrEmpty(assetID) && !Singleton<MessageStack>.Instance.IsMessageValid(assetID)) {
			mAssetsRemainingCount--;
			return;	
		}
		
		if(!string.IsNullOrEmpty(filePath)) {
			InstantiateItem(asset, filePath, ref mRightShoulderPad);	
		}
		
		mRightShoulderPadID = assetID;
				
		SetParentAndUpdateShaders(
			mRightShoulderPad, 
			mRightShoulderBone, 
			_playerRightHandRenderQueue, 
			_enemyRightHandRenderQueue
		);
		
		OnUpgradeInstantiated(mRightShoulderPad, ModelUpgradeType.ShoulderPads);
		
		mAssetsRemainingCount--;
		CheckAllAssetsLoaded();
	}
	
		
	/// <summary>
	/// Called after every accepted load; it acts only when the last open load has reported back.
	/// </summary>
	private void CheckAllAssetsLoaded()
	{				
		if(mAssetsRemainingCount != 0)
		{
			return;
		}
		
		// The MessageStack flag is cleared before any callback runs, so the callbacks already see
		// it reset.
		Singleton<MessageStack>.Instance.IgnoreStack = false;
		OnAllAssetsLoaded ();
	}
	
	/// <summary>
	/// Runs once per completed batch, whether the batch came from Init or from the public Load
	/// methods. Shaders are applied to the whole body before listeners are told.
	/// </summary>
	private void OnAllAssetsLoaded()
	{
		HdShaderManager shaderMgr = Main.Instance.ShaderManager;
		shaderMgr.ApplyShaders_r(_modelInstance);
		
		// we loaded everything, notify parent
		if(mOnInitializedCallback != null)
		{
			mOnInitializedCallback(this);
		}
		
		if(onItemLoaded != null) {
			onItemLoaded();
		}
		
		// The handle is released at the end of every completed batch.
		mBundleHandle.Release();
	}
	
	/// <summary>
	/// Only when assets come from bundles, each renderer's shader is replaced by the one
	/// Shader.Find returns for the same shader name. Otherwise nothing changes.
	/// </summary>
	private void UpdateShaderMaterials(GameObject obj) 
	{
		if(BundleManager.Instance.LoadAssetsFromBundles) 
		{	
			Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
			if(renderers != null && renderers.Length > 0)
			{
				foreach(Renderer renderer in renderers) {
					renderer.material.shader = Shader.Find(renderer.material.shader.name);					
				}
			}
		}
	}
	
	private void SetRenderQueue( Transform model, int renderQueue)
	{
	}
	
	private void SettingColliders()
	{
	}
}
