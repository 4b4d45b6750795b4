/*
 * Holds one playable hero's state: the hero definition, four equipment slots, combat stats, skill
 * cards and a 3D model spawner, and keeps stats and model paths in step with what is equipped.
 * Loading goes through LoadData, which uses the hero's default items, or LoadFromXml, which looks
 * up saved slot ids in the player inventory. Both paths end by running EquipItem on every filled
 * slot, and each EquipItem rebuilds the stats from the hero's base values plus the equipment. A
 * second, preview layer (mTempEquipment and mTempPlayerConfig) is made by CreateDeepCopy;
 * AttachItem and RemoveAttachedItem change only that layer and reload model parts, while EquipItem
 * writes the committed layer. Model creation is asynchronous: CreateModel or
 * CreatePlayerFromTempData passes OnModelLoaded to the spawner, which hides the finished model and
 * then raises onModelInitialized.
 */
using System.Xml;
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// One instance per hero. mHeroData stays null until LoadData or LoadFromXml runs, and stats,
/// display name, dual-weapon checks and model creation all read it, so one of those loads must come
/// first.
/// </summary>
public class PlayerInfoData
{
	public delegate void OnModelInitialized();
	/// <summary>
	/// Raised by OnModelLoaded once the spawner has finished a model started by CreateModel or
	/// CreatePlayerFromTempData; by then the model has already been deactivated.
	/// </summary>
	public event OnModelInitialized onModelInitialized;
	
	private HeroData mHeroData;
	/// <summary>
	/// Committed slots, written by EquipItem and LoadEquipment. They are read for stats and saving,
	/// and RemoveAttachedItem copies from them to undo a preview.
	/// </summary>
	private PlayerEquipment mEquipment;
	/// <summary>
	/// Committed config: Stats totals are rebuilt by UpdatePlayerStats, and Visual holds the model
	/// paths and ids that CreateModel hands to the spawner.
	/// </summary>
	private PlayerConfig mConfig;
	private SkillCardManager mSkillCardManager;
	private string mObjectId;
	private string mDisplayName;
    private bool mIsSelected;
    private bool mIsUnlocked;
	
	/// <summary>
	/// Created once in the constructor. Its color and reflection fields are written by both the
	/// committed path (EquipItem) and the preview path (AttachItem), so the two layers share them.
	/// </summary>
	private ModelSpawner mModelSpawner;
	
	/// <summary>
	/// Written only by UpdatePlayerStats from equipment accuracy; it stays 0 until stats are first
	/// updated.
	/// </summary>
	private float mParryAnlgeTolerance;
	
	// temp equip
	private PlayerEquipment mTempEquipment;
	/// <summary>
	/// Null until CreateDeepCopy. AttachItem, RemoveAttachedItem, ResetPreviousArmorUpgrades and
	/// CreatePlayerFromTempData use it without a null check, so CreateDeepCopy must be called
	/// before them.
	/// </summary>
	PlayerConfig mTempPlayerConfig;
	
	/// <summary>
	/// Builds the committed containers and the spawner but leaves hero data and the preview layer
	/// null; both flags start false until LoadFromXml or the property setters change them.
	/// </summary>
	public PlayerInfoData()
    {
        mEquipment = new PlayerEquipment();
        mConfig = new PlayerConfig();
        mSkillCardManager = new SkillCardManager();
        mIsSelected = false;
        mIsUnlocked = false;
        mModelSpawner = new ModelSpawner();
    }

    /// <summary>
    /// Each non-empty default item id in the hero data is looked up and placed in its slot at the
    /// hero's default upgrade level. An empty id leaves that slot as it was.
    /// </summary>
    public void LoadData(HeroData data)
    {
        if (!string.IsNullOrEmpty(data.Armor))
        {
            ItemData item = HdItemDataManager.Instance.GetDataById(data.Armor);
            mEquipment.SetItem(PlayerEquipment.eType.Armor, item, data.ArmourDefaultUpgradeLevel, 1);
        }

        if (!string.IsNullOrEmpty(data.Weapon))
        {
            ItemData item = HdItemDataManager.Instance.GetDataById(data.Weapon);
            mEquipment.SetItem(PlayerEquipment.eType.Weapon, item, data.WeaponDefaultUpgradeLevel, 1);
        }

        if (!string.IsNullOrEmpty(data.Block))
        {
            ItemData item = HdItemDataManager.Instance.GetDataById(data.Block);
            mEquipment.SetItem(PlayerEquipment.eType.Block, item, data.BlockDefaultUpgradeLevel, 1);
        }

        if (!string.IsNullOrEmpty(data.Defender))
        {
            ItemData item = HdItemDataManager.Instance.GetDataById(data.Defender);
            mEquipment.SetItem(PlayerEquipment.eType.Defender, item, data.DefenderDefaultUpgradeLevel, 1);
        }


        mObjectId = data.ObjectId;
        // mHeroData must be set before UpdatePlayerEquipment, because EquipItem leads to
        // ResetPlayerStats, which reads base stats from it, and the weapon case reads its
        // FightStyle.
        mHeroData = data;
        // InitializePlayer runs UpdatePlayerEquipment again, so each filled slot goes through
        // EquipItem twice. Stats are rebuilt from base values each time, so the second pass yields
        // the same totals rather than adding to them.
        UpdatePlayerEquipment();
        InitializePlayer();
        
        // set the hp limits
        mConfig.Stats.CurrentHp = mConfig.Stats.TotalHp;
    }

    /// <summary>
    /// Copies the display name, re-applies every filled slot, and then fills current attack and
    /// stamina from their totals. Current HP is not set here; both load methods set it afterwards.
    /// </summary>
    public void InitializePlayer()
    {
        mDisplayName = mHeroData.DisplayName;
        UpdatePlayerEquipment();

        mConfig.Stats.CurrentAttackPower = mConfig.Stats.TotalAttackPower;
        mConfig.Stats.CurrentFightStamina = mConfig.Stats.TotalFightStamina;
    }

	public void LoadFromXml(XmlNode node)
	{
		// Missing attributes fall back to an empty id and to false for both flags.
		mObjectId = HdXmlUtils.GetString(node, "object_id", string.Empty);
        mIsUnlocked = HdXmlUtils.GetBool(node, "unlocked", false);
        mIsSelected = HdXmlUtils.GetBool(node, "selected", false);
        
        // Skill cards are loaded only when the save has a skill_cards child; otherwise the manager
        // keeps its constructed state.
        if (node["skill_cards"] != null)
        {
            mSkillCardManager.LoadFromXml(node["skill_cards"]);
        }
        
        // The hero definition is fetched before either branch because InitializePlayer and
        // LoadData both read it.
        mHeroData = HdHeroDataManager.Instance.GetDataById(mObjectId);

        // Only a save with both an equipment and an info child restores slots from the inventory.
        // A save missing either one falls back to the hero's default items, as for a fresh hero.
        // GetInfoXmlNode produces an info element so that saved data can pass this test.
        if (node["equipment"] != null && node["info"] != null)
        {
            LoadEquipment(node["equipment"]);
            LoadInfo(node["info"]);
            InitializePlayer();
        }
        else
        {
            LoadData(mHeroData);
        }
        
		// set the hp limits
		mConfig.Stats.CurrentHp = mConfig.Stats.TotalHp;
    }

    /// <summary>
    /// Every level-up grants three skill cards through the skill card manager.
    /// </summary>
    public void OnLevelUp(int currentLevel)
    {
        mSkillCardManager.AddSkillCards(3);
    }

    /// <summary>
    /// Returns true only for an equippable item whose ObjectID equals the Id of the item in the
    /// matching committed slot, with Shield mapped to the Block slot. Non-equippable items, empty
    /// slots and unmatched types return false. Matching is by id, so any item with the same id
    /// counts as equipped.
    /// </summary>
    public bool IsEquipped(ItemData item)
    {
        if (ItemData.GetItemType(item) == ItemData.ItemType.Equippable) 
        {
            // The item-type check above is what allows this direct cast.
            ItemEquippable itemEquip = (ItemEquippable)item;
            switch (ItemEquippable.GetEquipType(itemEquip))
            {
                case ItemEquippable.EquipType.Armor:
                {
                    if (mEquipment.Armor != null && mEquipment.Armor.Id == itemEquip.ObjectID)
                    {
                        return true;
                    }
                    break;
                }

                case ItemEquippable.EquipType.Weapon:
                {
                    if (mEquipment.Weapon != null && mEquipment.Weapon.Id == itemEquip.ObjectID)
                    {
                        return true;
                    }
                    break;
                }

                case ItemEquippable.EquipType.Shield:
                {
                    if (mEquipment.Block != null && mEquipment.Block.Id == itemEquip.ObjectID)
                    {
                        return true;
                    }
                    break;
                }

                case ItemEquippable.EquipType.Defender:
                {
                    if (mEquipment.Defender != null && mEquipment.Defender.Id == itemEquip.ObjectID)
                    {
                        return true;
                    }
                    break;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Maps an equip type to its committed slot (Shield reads Block). A type matching none of the
    /// four, or an empty slot, returns null.
    /// </summary>
    public InventoryItem GetItemEquipped(ItemEquippable.EquipType type)
    {
        InventoryItem item = null;
        if (type == ItemEquippable.EquipType.Armor)
        {
            item = mEquipment.Armor;
        }
        if (type == ItemEquippable.EquipType.Shield)
        {
            item = mEquipment.Block;
        }
        if (type == ItemEquippable.EquipType.Weapon)
        {
            item = mEquipment.Weapon;
        }
        if (type == ItemEquippable.EquipType.Defender)
        {
            item = mEquipment.Defender;
        }
        return item;
    }

    /// <summary>
    /// Same mapping as GetItemEquipped, but over the preview layer. It returns null until
    /// CreateDeepCopy has built that layer.
    /// </summary>
    public InventoryItem GetItemAttached(ItemEquippable.EquipType type)
    {
        if(mTempEquipment == null)
        {
            return(null);
        }

        InventoryItem item = null;
        if (type == ItemEquippable.EquipType.Armor)
        {
            item = this.mTempEquipment.Armor;
        }
        if (type == ItemEquippable.EquipType.Shield)
        {
            item = this.mTempEquipment.Block;
        }
        if (type == ItemEquippable.EquipType.Weapon)
        {
            item =this.mTempEquipment.Weapon;
        }
        if (type == ItemEquippable.EquipType.Defender)
        {
            item = this.mTempEquipment.Defender;
        }
        return item;
    }

    /// <summary>
    /// Returns the path unchanged when some asset bundle owns path plus ".fbx", and an empty string
    /// otherwise. For example, "Models/PadL" is kept only if a bundle owns "Models/PadL.fbx".
    /// Callers store the result straight into a visual slot, so a model with no owning bundle
    /// clears that slot.
    /// </summary>
    public string IsFilePresent(string path)
    {
        string retPath = string.Empty;
        if (BundleManager.Instance.GetOwningBundle(path + ".fbx") == null)
            return(retPath);
        return(path);
    }

    /// <summary>
    /// Previews an item on the temp layer only. It puts the item in the temp slot at its upgrade
    /// level, updates temp visual paths and reloads the matching model parts. invItem.Data must be
    /// an ItemEquippable, and CreateDeepCopy must already have run. A Defender changes only its
    /// slot and has no visuals.
    /// </summary>
    public void AttachItem(InventoryItem invItem, bool loadImmediatley)
    {
        ItemEquippable itemEquip = invItem.Data as ItemEquippable;
        int version = invItem.UpgradeLevel;
        switch (ItemEquippable.GetEquipType(itemEquip))
        {
            case ItemEquippable.EquipType.Armor:
                {
                    mTempEquipment.SetItem(PlayerEquipment.eType.Armor, (ItemData)itemEquip, version,1);
                    // One armor item sets both the armor id and the helmet id.
                    mTempPlayerConfig.Visual.ArmorId = itemEquip.ObjectID;
                    mTempPlayerConfig.Visual.HelmetId = itemEquip.ObjectID;
                    // If several asset entries are of Armor type, the last entry's first path
                    // wins, because the loop does not stop at a match.
                    for (int i = 0; i < itemEquip.AssetInfo.Count; ++i)
                    {
                        if (itemEquip.AssetInfo[i].Type == ItemEquippable.EquipType.Armor)
                        {
                            mTempPlayerConfig.Visual.ModelBody = itemEquip.AssetInfo[i].Paths[0];
                        }
                    }

                    ItemVisual visual = HdItemDataManager.Instance.GetVisualUpgarde(ItemEquippable.EquipType.Armor);
                    // Armor upgrades are cumulative: every level from 1 up to the item's
                    // UpgradeLevel is applied in turn. Level 3 applies upgrades 1, 2 and 3, and
                    // level 0 applies none. A later level of the same part type overwrites an
                    // earlier one.
                    for (int i = 1; i <= invItem.UpgradeLevel; i++)
                    {
                        ItemVisualUpgrade upgrade = visual.GetUpgrade(i);
                        // Each upgrade derives its object path from the current body model path.
                        string itemPath = upgrade.GetObjectPath(mTempPlayerConfig.Visual.ModelBody);
                        if (upgrade.UpgradeType == VisualUpgradeType.Model)
                        {
                            if (upgrade.ModelType == ModelUpgradeType.ArmPads)
                            {
                                // Pad upgrades carry two comma-separated paths, left first, then
                                // right. For example, "a,b" gives left "a" and right "b", and each
                                // is kept only if IsFilePresent finds its bundle.
                                string[] paths = itemPath.Split(',');
                                mTempPlayerConfig.Visual.ModelLeftArm = IsFilePresent(paths[0]);
                                mTempPlayerConfig.Visual.ModelRightArm = IsFilePresent(paths[1]);
                                // With loadImmediatley false only the temp visual data changes;
                                // CreatePlayerFromTempData can later build a model from it.
                                if(loadImmediatley)
                                {
                                    mModelSpawner.LoadArmPads(mTempPlayerConfig.Visual, true);
                                }
                            }
                            if (upgrade.ModelType == ModelUpgradeType.ShoulderPads)
                            {
                                string[] paths = itemPath.Split(',');
                                mTempPlayerConfig.Visual.ModelLeftShoulder = IsFilePresent(paths[0]);
                                mTempPlayerConfig.Visual.ModelRightShoulder = IsFilePresent(paths[1]);
                                if (loadImmediatley)
                                {
                                    mModelSpawner.LoadShoulderPads(mTempPlayerConfig.Visual, true);
                                }
                            }
                            if (upgrade.ModelType == ModelUpgradeType.ShinPads)
                            {
                                string[] paths = itemPath.Split(',');
                                mTempPlayerConfig.Visual.ModelLeftShin = IsFilePresent(paths[0]);
                                mTempPlayerConfig.Visual.ModelRightShin = IsFilePresent(paths[1]);
                                if (loadImmediatley)
                                {
                                    mModelSpawner.LoadShinPads(mTempPlayerConfig.Visual, true);
                                }
                            }
                            if (upgrade.ModelType == ModelUpgradeType.Helmet)
                            {
                                mTempPlayerConfig.Visual.ModelHead = IsFilePresent(itemPath);
                                if (loadImmediatley)
                                {
                                    mModelSpawner.LoadHelmet(mTempPlayerConfig.Visual, true);
                                }
                            }
                        }
                    }
                    break;
                }

            case ItemEquippable.EquipType.Defender:
                {
                    // Defender has no visual data, so only the temp slot changes.
                    mTempEquipment.SetItem(PlayerEquipment.eType.Defender, (ItemData)itemEquip, version, 1);
                    break;
                }
            
            case ItemEquippable.EquipType.Shield:
                {
                    mTempEquipment.SetItem(PlayerEquipment.eType.Block, (ItemData)itemEquip, version, 1);
                    // Shield drives the left-hand id and left-hand model path.
                    mTempPlayerConfig.Visual.LeftHandID = itemEquip.ObjectID;
                    for (int i = 0; i < itemEquip.AssetInfo.Count; ++i)
				    {
					    if (itemEquip.AssetInfo[i].Type == ItemEquippable.EquipType.Shield)
					    {
						    mTempPlayerConfig.Visual.ModelLeftHand = itemEquip.AssetInfo[i].Paths[0];
					    }
				    }

                    ItemVisual visual = HdItemDataManager.Instance.GetVisualUpgarde(ItemEquippable.EquipType.Shield);
                    // Unlike armor, only the upgrade at exactly the item's level is consulted.
                    // Only a Color upgrade has an effect, setting shield color and reflection
                    // boost before the left hand reloads; other upgrade types leave the previous
                    // color in place.
                    ItemVisualUpgrade upgrade = visual.GetUpgrade(invItem.UpgradeLevel);
                    if (upgrade.UpgradeType == VisualUpgradeType.Color)
                    {
                        mModelSpawner.ShieldColor = upgrade.UpgradeColor;
                        mModelSpawner.ShieldReflectionBoost = upgrade.ReflectionBoost;
                    }

                    if (mModelSpawner != null)
                    {
                        // The left hand is reloaded at once whatever loadImmediatley says.
                        mModelSpawner.LoadLeftHand(mTempPlayerConfig.Visual, true);
                    }

                    break;
                }
            
            case ItemEquippable.EquipType.Weapon:
                {
                    mTempEquipment.SetItem(PlayerEquipment.eType.Weapon, (ItemData)itemEquip, version, 1);
                    mTempPlayerConfig.Visual.RightHandID = itemEquip.ObjectID;
                    for (int i = 0; i < itemEquip.AssetInfo.Count; ++i)
					{
						if (itemEquip.AssetInfo[i].Type == ItemEquippable.EquipType.Weapon)
						{
							mTempPlayerConfig.Visual.ModelRightHand = itemEquip.AssetInfo[i].Paths[0];
					    }
				    }

                    ItemVisual visual = HdItemDataManager.Instance.GetVisualUpgarde(ItemEquippable.EquipType.Weapon);
                    // Again only the exact-level upgrade is read, and only a Color type changes
                    // the weapon color fields.
                    ItemVisualUpgrade upgrade = visual.GetUpgrade(invItem.UpgradeLevel);
                    if (upgrade.UpgradeType == VisualUpgradeType.Color)
                    {
                        mModelSpawner.WeaponColor = upgrade.UpgradeColor;
                        mModelSpawner.WeaponReflectionBoost = upgrade.ReflectionBoost;
                    }

                    if (mModelSpawner != null)
                    {
                        mModelSpawner.LoadRightHand(mTempPlayerConfig.Visual, true);
                    }

				    // For dual-weapon fight styles, the weapon is mirrored into the left hand. The
				    // left id and model path copy the weapon, and the weapon's color upgrade goes
				    // into the spawner's Shield color fields, which are the left-hand ones.
				    if(CombatEnums.IsDualWeaponKind(mHeroData.FightStyle))
				    {
                        // we can duplicate the right hand to the left one
                        mTempPlayerConfig.Visual.LeftHandID = itemEquip.ObjectID;
					    for (int i = 0; i < itemEquip.AssetInfo.Count; ++i)
					    {
						    if (itemEquip.AssetInfo[i].Type == ItemEquippable.EquipType.Weapon)
						    {
							    mTempPlayerConfig.Visual.ModelLeftHand = itemEquip.AssetInfo[i].Paths[0];
						    }
					    }

                        if (upgrade.UpgradeType == VisualUpgradeType.Color)
                        {
                            mModelSpawner.ShieldColor = upgrade.UpgradeColor;
                            mModelSpawner.ShieldReflectionBoost = upgrade.ReflectionBoost;
                        }
                        if (mModelSpawner != null)
                        {
                            mModelSpawner.LoadLeftHand(mTempPlayerConfig.Visual, true);
                        }
				    }

                    break;
                }
        }
    }

    /// <summary>
    /// Undoes a preview for one slot by copying the committed slot item and its visual fields back
    /// into the temp layer. Armor and Weapon copy unconditionally. Shield and Defender copy only
    /// when the committed slot is filled; otherwise the preview stays as it is.
    /// </summary>
    public void RemoveAttachedItem(ItemEquippable.EquipType type, bool loadImmediately)
    {
        switch (type)
        {
            case ItemEquippable.EquipType.Armor:
                {
                    InventoryItem item = new InventoryItem(mEquipment.Armor);
                    mTempEquipment.SetItem(PlayerEquipment.eType.Armor, item);

                    {
                        // Restores all ten armor-related visual fields, the same set AttachItem
                        // and ResetPreviousArmorUpgrades touch. The armor model is not reloaded in
                        // this case.
                        mTempPlayerConfig.Visual.ModelBody = mConfig.Visual.ModelBody;
                        mTempPlayerConfig.Visual.ModelHead = mConfig.Visual.ModelHead;
                        mTempPlayerConfig.Visual.ArmorId = mConfig.Visual.ArmorId;
                        mTempPlayerConfig.Visual.HelmetId = mConfig.Visual.HelmetId;
                        mTempPlayerConfig.Visual.ModelLeftArm = mConfig.Visual.ModelLeftArm;
                        mTempPlayerConfig.Visual.ModelRightArm = mConfig.Visual.ModelRightArm;
                        mTempPlayerConfig.Visual.ModelLeftShoulder = mConfig.Visual.ModelLeftShoulder;
                        mTempPlayerConfig.Visual.ModelRightShoulder = mConfig.Visual.ModelRightShoulder;
                        mTempPlayerConfig.Visual.ModelLeftShin = mConfig.Visual.ModelLeftShin;
                        mTempPlayerConfig.Visual.ModelRightShin = mConfig.Visual.ModelRightShin;
                    }
                    break;
                }

            case ItemEquippable.EquipType.Shield:
                {
                        if (mEquipment.Block != null)
                        {
                            InventoryItem item = new InventoryItem(mEquipment.Block);
                            mTempEquipment.SetItem(PlayerEquipment.eType.Block, item);
                            {
                                mTempPlayerConfig.Visual.ModelLeftHand = mConfig.Visual.ModelLeftHand;
                                mTempPlayerConfig.Visual.LeftHandID = mConfig.Visual.LeftHandID;
                            }

                            // The spawner's stored previous shield color and reflection boost
                            // become the current ones before the left hand reloads.
                            mModelSpawner.ShieldColor = mModelSpawner.ShieldPrevColor;
                            mModelSpawner.ShieldPrevColor = mModelSpawner.ShieldColor;
                            mModelSpawner.ShieldReflectionBoost = mModelSpawner.ShieldPrevReflectionBoost;
                            mModelSpawner.ShieldPrevReflectionBoost = mModelSpawner.ShieldReflectionBoost;
                            // loadImmediately decides whether the spawner loads the restored left
                            // hand now.
                            mModelSpawner.LoadLeftHand(mTempPlayerConfig.Visual, loadImmediately);
                        }
                        break;
                }

            case ItemEquippable.EquipType.Weapon:
                {
                    InventoryItem item = new InventoryItem(mEquipment.Weapon);
                    mTempEquipment.SetItem(PlayerEquipment.eType.Weapon, item);
                    {
                        mTempPlayerConfig.Visual.ModelRightHand = mConfig.Visual.ModelRightHand;
                        mTempPlayerConfig.Visual.RightHandID = mConfig.Visual.RightHandID;
                    }

                    // Weapon color and reflection boost are restored from the spawner's previous
                    // values before the right hand reloads.
                    mModelSpawner.WeaponColor = mModelSpawner.WeaponPrevColor;
                    mModelSpawner.WeaponPrevColor = mModelSpawner.WeaponColor;
                    mModelSpawner.WeaponReflectionBoost = mModelSpawner.WeaponPrevReflectionBoost;
                    mModelSpawner.WeaponPrevReflectionBoost = mModelSpawner.WeaponReflectionBoost;
                    mModelSpawner.LoadRightHand(mTempPlayerConfig.Visual, loadImmediately);

                    // For dual-weapon styles the left hand was also overwritten by the preview, so
                    // it is restored as well; that reload is always immediate.
                    if(CombatEnums.IsDualWeaponKind(mHeroData.FightStyle))
				    {
                        {
                            mTempPlayerConfig.Visual.ModelLeftHand = mConfig.Visual.ModelLeftHand;
                            mTempPlayerConfig.Visual.LeftHandID = mConfig.Visual.LeftHandID;
                        }
                        mModelSpawner.ShieldColor = mModelSpawner.ShieldPrevColor;
                        mModelSpawner.ShieldPrevColor = mModelSpawner.ShieldColor;
                        mModelSpawner.ShieldReflectionBoost = mModelSpawner.ShieldPrevReflectionBoost;
                        mModelSpawner.ShieldPrevReflectionBoost = mModelSpawner.ShieldReflectionBoost;                        
                        mModelSpawner.LoadLeftHand(mTempPlayerConfig.Visual, true);
				    }
                
                    break;
                }

            case ItemEquippable.EquipType.Defender:
                {
                    // An empty committed Defender slot leaves the previewed defender in place.
                    if (mEquipment.Defender != null)
                    {
                        mTempEquipment.SetItem(PlayerEquipment.eType.Defender, new InventoryItem(mEquipment.Defender));
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Commits an item: it puts the item in its slot, updates the committed visuals, loads models
    /// when allowed, passes the slot item to the player inventory's AddItem, and rebuilds the
    /// stats. For armor, shield and weapon, item.Data must be an ItemEquippable, because their
    /// asset loops read it.
    /// </summary>
    public void EquipItem(InventoryItem item, bool loadModel = true)
    {
        ItemEquippable itemEquip = item.Data as ItemEquippable;

		// The slot is chosen from the raw item data's equip type.
		switch (ItemData.GetEquipType(item.Data))
        {
            case ItemEquippable.EquipType.Armor:
                {
                    mEquipment.SetItem(PlayerEquipment.eType.Armor, item);
                    // Committed visual ids use the inventory item's Id.
                    mConfig.Visual.ArmorId = item.Id;
                    mConfig.Visual.HelmetId = item.Id;
                    for (int i = 0; i < itemEquip.AssetInfo.Count; ++i)
                    {
                        if (itemEquip.AssetInfo[i].Type == ItemEquippable.EquipType.Armor)
						{
							mConfig.Visual.ModelBody = itemEquip.AssetInfo[i].Paths[0];
						}
					}

					ItemVisual visual = HdItemDataManager.Instance.GetVisualUpgarde(ItemEquippable.EquipType.Armor);
                    // Cumulative like the armor preview, but a level with no upgrade entry is
                    // skipped. With UpgradeLevel 2 and no entry for level 1, only level 2 is
                    // applied.
                    for (int i = 1; i <= item.UpgradeLevel; i++)
					{
						ItemVisualUpgrade upgrade = visual.GetUpgrade(i);
						if (upgrade == null)
						{
							continue;
						}

						string itemPath = upgrade.GetObjectPath(mConfig.Visual.ModelBody);
                        {
							// Only Model-type upgrades change armor visuals here; other upgrade
							// types are ignored.
							if (upgrade.UpgradeType == VisualUpgradeType.Model)
							{
								if (upgrade.ModelType == ModelUpgradeType.ArmPads)
								{
									string[] paths = itemPath.Split(',');
									mConfig.Visual.ModelLeftArm = IsFilePresent(paths[0]);
									mConfig.Visual.ModelRightArm = IsFilePresent(paths[1]);
								}
								if (upgrade.ModelType == ModelUpgradeType.ShoulderPads)
								{
									string[] paths = itemPath.Split(',');
									mConfig.Visual.ModelLeftShoulder = IsFilePresent(paths[0]);
									mConfig.Visual.ModelRightShoulder = IsFilePresent(paths[1]);
								}
								if (upgrade.ModelType == ModelUpgradeType.ShinPads)
								{
									string[] paths = itemPath.Split(',');
									mConfig.Visual.ModelLeftShin = IsFilePresent(paths[0]);
									mConfig.Visual.ModelRightShin = IsFilePresent(paths[1]);
								}
								if (upgrade.ModelType == ModelUpgradeType.Helmet)
								{
									mConfig.Visual.ModelHead = IsFilePresent(itemPath);
								}
							}
                        }
                    }
					
					// LoadEquipment later resolves saved slot ids through this same inventory's
					// GetItem.
					Main.Instance.playerProfile.PlayerInventory.AddItem(mEquipment.Armor);
					break;
				}

			case ItemEquippable.EquipType.Shield:
				{
					mEquipment.SetItem(PlayerEquipment.eType.Block, item);
                    mConfig.Visual.LeftHandID = item.Id;

                    for (int i = 0; i < itemEquip.AssetInfo.Count; ++i)
					{
						if (itemEquip.AssetInfo[i].Type == ItemEquippable.EquipType.Shield)
						{
							mConfig.Visual.ModelLeftHand = itemEquip.AssetInfo[i].Paths[0];
						}
					}

                    ItemVisual visual = HdItemDataManager.Instance.GetVisualUpgarde(ItemEquippable.EquipType.Shield);
                    // Only the upgrade at exactly the item's level is read, as in AttachItem.
                    ItemVisualUpgrade upgrade = visual.GetUpgrade(item.UpgradeLevel);
                    if (upgrade.UpgradeType == VisualUpgradeType.Color)
                    {
                        mModelSpawner.ShieldColor = upgrade.UpgradeColor;
                        mModelSpawner.ShieldReflectionBoost = upgrade.ReflectionBoost;
                    }

                    if (mModelSpawner != null)
                    {
                        // The left-hand name is recorded even when loading is deferred. The model
                        // is loaded only if the spawner's body already exists and loadModel is
                        // true.
                        mModelSpawner.LeftHandName = mConfig.Visual.ModelLeftHand;
                        if (mModelSpawner.BodyInitialized && loadModel)
                        {
                            // Config returns mConfig, so this is the committed visual data.
                            mModelSpawner.LoadLeftHand(Config.Visual, true);
                        }
                    }
					
					Main.Instance.playerProfile.PlayerInventory.AddItem(mEquipment.Block);
					break;
				}

			case ItemEquippable.EquipType.Defender:
				{
					mEquipment.SetItem(PlayerEquipment.eType.Defender, item);
					
					Main.Instance.playerProfile.PlayerInventory.AddItem(mEquipment.Defender);
					break;
				}

			case ItemEquippable.EquipType.Weapon:
				{
					mEquipment.SetItem(PlayerEquipment.eType.Weapon, item);
                    mConfig.Visual.RightHandID = item.Id;
					for (int i = 0; i < itemEquip.AssetInfo.Count; ++i)
					{
						if (itemEquip.AssetInfo[i].Type == ItemEquippable.EquipType.Weapon)
						{
							mConfig.Visual.ModelRightHand = itemEquip.AssetInfo[i].Paths[0];
						}
					}

                    ItemVisual visual = HdItemDataManager.Instance.GetVisualUpgarde(ItemEquippable.EquipType.Weapon);
                    ItemVisualUpgrade upgrade = visual.GetUpgrade(item.UpgradeLevel);
                    if (upgrade.UpgradeType == VisualUpgradeType.Color)
                    {
                        mModelSpawner.WeaponColor = upgrade.UpgradeColor;
                        mModelSpawner.WeaponReflectionBoost = upgrade.ReflectionBoost;
                    }

                    if (mModelSpawner != null)
                    {
                        // The right-hand name is recorded even when the model load is skipped.
                        mModelSpawner.RightHandName = mConfig.Visual.ModelRightHand;
                        if (mModelSpawner.BodyInitialized && loadModel)
                        {
                            mModelSpawner.LoadRightHand(Config.Visual, true);
                        }
                    }

                    Main.Instance.playerProfile.PlayerInventory.AddItem(mEquipment.Weapon);

					// Dual-weapon styles mirror the weapon into the left hand and the Shield color
					// fields, as AttachItem does on the preview layer.
					if(CombatEnums.IsDualWeaponKind(mHeroData.FightStyle))
					{
                        // we can duplicate the right hand to the left one
                        mConfig.Visual.LeftHandID = item.Id;
						for (int i = 0; i < itemEquip.AssetInfo.Count; ++i)
						{
							if (itemEquip.AssetInfo[i].Type == ItemEquippable.EquipType.Weapon)
							{
								mConfig.Visual.ModelLeftHand = itemEquip.AssetInfo[i].Paths[0];
							}
						}

                        if (upgrade.UpgradeType == VisualUpgradeType.Color)
                        {
                            mModelSpawner.ShieldColor = upgrade.UpgradeColor;
                            mModelSpawner.ShieldReflectionBoost = upgrade.ReflectionBoost;
                        }
                        if (mModelSpawner != null)
                        {
                            mModelSpawner.LeftHandName = mConfig.Visual.ModelLeftHand;
                            if (mModelSpawner.BodyInitialized && loadModel)
                            {
                                mModelSpawner.LoadLeftHand(Config.Visual, true);
                            }
                        }
					}
					
					break;
				}
        }

        // Stats are rebuilt after every slot change, including Defender, which has no visuals.
        UpdatePlayerStats();
    }

	/// <summary>
	/// Returns an "info" element created by xmlDoc but not attached to it, so the caller must
	/// append it. LoadFromXml needs this element, alongside equipment, to restore saved slots.
	/// </summary>
	public XmlNode GetInfoXmlNode(XmlDocument xmlDoc)
	{
		XmlNode infoNode = xmlDoc.CreateElement("info");


		return infoNode;
	}

    /// <summary>
    /// Writes the id of each filled committed slot under armor, block, weapon and defender, the
    /// same keys LoadEquipment reads. Empty slots are omitted and read back as null.
    /// </summary>
    public System.Xml.XmlNode GetEquipmentXmlNode(XmlDocument xmlDoc)
    {
        XmlNode equipmentNode = xmlDoc.CreateElement("equipment");
		
		if (mEquipment.Armor != null)
		{
			HdXmlUtils.AddItem(equipmentNode, xmlDoc, "armor", mEquipment.Armor.Id);
		}
		
		if (mEquipment.Block != null)
		{
			HdXmlUtils.AddItem(equipmentNode, xmlDoc, "block", mEquipment.Block.Id);
		}
		
		if (mEquipment.Weapon != null)
		{
			HdXmlUtils.AddItem(equipmentNode, xmlDoc, "weapon", mEquipment.Weapon.Id);
		}
		
		if (mEquipment.Defender != null)
		{
			HdXmlUtils.AddItem(equipmentNode, xmlDoc, "defender", mEquipment.Defender.Id);
		}

		return equipmentNode;
	}

    public XmlNode GetSkillXmlNode(XmlDocument xmlDoc)
    {
        return mSkillCardManager.GetXmlNode(xmlDoc);
    }
	
	/// <summary>
	/// Builds the model from the preview visuals, so CreateDeepCopy must have run. Like
	/// CreateModel, it uses the hero's FightStyle and ObjectId.
	/// </summary>
	public void CreatePlayerFromTempData()
	{
		mModelSpawner.InitPlayer(mHeroData.FightStyle, mTempPlayerConfig.Visual, mHeroData.ObjectId, OnModelLoaded);
	}

    /// <summary>
    /// Builds the model from the committed visuals.
    /// </summary>
    public void CreateModel()
    {
        mModelSpawner.InitPlayer(mHeroData.FightStyle, Config.Visual, mHeroData.ObjectId, OnModelLoaded);
    }

    /// <summary>
    /// This class is not a MonoBehaviour, so the coroutine runs on Main.Instance. The call returns
    /// at once, and clearing happens on a later frame.
    /// </summary>
    public void DestroySpawner()
    {
        if (mModelSpawner != null)
        {
            Main.Instance.StartCoroutine(InternalDestroySpawner());
        }
    }

    /// <summary>
    /// Polls once per frame until the spawner has no pending load, and only then calls
    /// ClearMemory(true, true), so memory is not released while a load is still running.
    /// </summary>
    IEnumerator InternalDestroySpawner()
    {
        while (mModelSpawner.IsWaitingForLoad)
        {
            yield return null;
        }

        mModelSpawner.ClearMemory(true, true);
    }

	/// <summary>
	/// Compares the path with string equality against ten backing fields of the committed visual
	/// data and returns true on the first match. The preview layer is not checked.
	/// </summary>
	public bool IsPathInVisualData(string path)
	{
		if (mConfig.Visual._modelBody == path)
		{
			return true;
		}
        if (mConfig.Visual._modelHead == path)
		{
			return true;
		}
        if (mConfig.Visual._modelLeftHand == path)
		{
			return true;
		}
        if (mConfig.Visual._modelRightHand == path)
		{
			return true;
		}
        if(mConfig.Visual.mModelLeftArm == path)
        {
            return(true);
        }
        if(mConfig.Visual.mModelRightArm == path)
        {
            return(true);
        }
        if(mConfig.Visual.mModelLeftShin == path)
        {
            return(true);
        }
        if(mConfig.Visual.mModelRightShin == path)
        {
            return(true);
        }
        if(mConfig.Visual.mModelLeftShoulder == path)
        {
            return(true);
        }
        if(mConfig.Visual.mModelRightShoulder == path)
        {
            return(true);
        }
        return(false);
	}

	/// <summary>
	/// Clears the ten armor-related fields on the preview layer and sets the armor color to
	/// Vector4.one, that is (1,1,1,1). CreateDeepCopy must have run first.
	/// </summary>
	public void ResetPreviousArmorUpgrades()
	{
        mTempPlayerConfig.Visual.ModelBody = string.Empty;
        mTempPlayerConfig.Visual.ModelHead = string.Empty;
        mTempPlayerConfig.Visual.ArmorId = string.Empty;
        mTempPlayerConfig.Visual.HelmetId = string.Empty;
        mTempPlayerConfig.Visual.ModelLeftArm = string.Empty;
        mTempPlayerConfig.Visual.ModelRightArm = string.Empty;
        mTempPlayerConfig.Visual.ModelLeftShoulder = string.Empty;
        mTempPlayerConfig.Visual.ModelRightShoulder = string.Empty;
        mTempPlayerConfig.Visual.ModelLeftShin = string.Empty;
        mTempPlayerConfig.Visual.ModelRightShin = string.Empty;
        mModelSpawner.ArmorColor = Vector4.one;
	}
	
	/// <summary>
	/// Same reset as ResetPreviousArmorUpgrades, applied to the committed visual data.
	/// </summary>
	public void ResetCurrentArmorUpgrades()
	{
        mConfig.Visual.ModelBody = string.Empty;
        mConfig.Visual.ModelHead = string.Empty;
        mConfig.Visual.ArmorId = string.Empty;
        mConfig.Visual.HelmetId = string.Empty;
        mConfig.Visual.ModelLeftArm = string.Empty;
        mConfig.Visual.ModelRightArm = string.Empty;
        mConfig.Visual.ModelLeftShoulder = string.Empty;
        mConfig.Visual.ModelRightShoulder = string.Empty;
        mConfig.Visual.ModelLeftShin = string.Empty;
        mConfig.Visual.ModelRightShin = string.Empty;
        mModelSpawner.ArmorColor = Vector4.one;
	}
	
	/// <summary>
	/// Clears only the two arm pad models on the committed visual data.
	/// </summary>
	public void ResetPlayerConfig()
	{
        mConfig.Visual.ModelLeftArm = string.Empty;
        mConfig.Visual.ModelRightArm = string.Empty;
	}
	
	/// <summary>
	/// Totals become hero base plus equipment bonus, and mitigation becomes 0 plus equipment. For
	/// example, base Health 100 with equipment Health 20 gives TotalHp 120. All current values are
	/// then refilled to their totals, so damage or spent stamina is discarded.
	/// </summary>
	public void UpdatePlayerStats()
	{
		// reset stats
		ResetPlayerStats();

		if(mEquipment != null)
		{
			mConfig.Stats.TotalHp += mEquipment.Health;
			mConfig.Stats.TotalFightStamina += mEquipment.Stamina;
			mConfig.Stats.TotalAttackPower += mEquipment.Attack;

			mConfig.Stats.MitigationPercentage += mEquipment.MitigationPercentage;
			
			// Both parry bounds are read from settings on every call.
			float minAngle = Main.Instance.Settings.GetFloat("MinParryAngleTolerance").Value;
			float maxAngle = Main.Instance.Settings.GetFloat("MaxParryAngleTolerance").Value;
			
			// Mathf.Lerp clamps accuracy to 0..1. With bounds 10 and 30, an accuracy of 0.25 gives
			// 15, and any accuracy above 1 gives 30.
			mParryAnlgeTolerance = Mathf.Lerp(minAngle, maxAngle, mEquipment.Accuracy);
		}
        
        mConfig.Stats.CurrentHp = mConfig.Stats.TotalHp;
        mConfig.Stats.CurrentAttackPower = mConfig.Stats.TotalAttackPower;
        mConfig.Stats.CurrentFightStamina = mConfig.Stats.TotalFightStamina;
	}

    /// <summary>
    /// Sums a base value from the hero definition and an equipment value. Accuracy and Mitigation
    /// have a base of 0. currentEquip true reads the preview layer, and with no preview only the
    /// base is returned. maxUpgrade switches to GetMaxStat. For example, base Attack 50 plus
    /// equipment 15 gives 65.
    /// </summary>
    public float GetStat(ItemStatUpgrade.eStat stat, bool currentEquip, bool maxUpgrade)
    {
        float val = 0;
        switch (stat)
        {
            case ItemStatUpgrade.eStat.Accuracy:
                {
                    break;
                }

            case ItemStatUpgrade.eStat.Attack:
                {
                    val += mHeroData.Attack;
                    break;
                }

            case ItemStatUpgrade.eStat.Health:
                {
                    val += mHeroData.Health;
                    break;
                }

            case ItemStatUpgrade.eStat.Stamina:
                {
                    val += mHeroData.Stamina.GetBaseStamina();
                    break;
                }

            case ItemStatUpgrade.eStat.Mitigation:
                {
                    val += 0;
                    break;
                }
        }

        PlayerEquipment equip = currentEquip ? mTempEquipment : mEquipment;
        if (equip != null)
        {
            if(maxUpgrade)
            {
                val += equip.GetMaxStat(stat);
            }
            else
            {
                val += equip.GetStat(stat);
            }
        }

        return val;
    }

    /// <summary>
    /// Each PreCalculated getter reads the committed equipment and each Current getter reads the
    /// preview layer; none of them asks for max-upgrade values.
    /// </summary>
    public float GetPreCalculatedHealth()
    {
        return (GetStat(ItemStatUpgrade.eStat.Health, false, false));
    }

    public float GetCurrentHealth()
    {
        return (GetStat(ItemStatUpgrade.eStat.Health, true, false));
    }
    
    public float GetPreCalculatedStamina()
    {
        return (GetStat(ItemStatUpgrade.eStat.Stamina, false, false));
    }

    public float GetCurrentStamina()
    {
        return (GetStat(ItemStatUpgrade.eStat.Stamina, true, false));
    }
    
    public float GetPreCalculatedAttack()
    {
        return (GetStat(ItemStatUpgrade.eStat.Attack, false, false));
    }

    public float GetCurrentAttack()
    {
        return (GetStat(ItemStatUpgrade.eStat.Attack, true, false));
    }
    
    public float GetPreCalculatedAccuracy()
    {
        return (GetStat(ItemStatUpgrade.eStat.Accuracy, false, false));
    }

    public float GetCurrentAccuracy()
    {
        return (GetStat(ItemStatUpgrade.eStat.Accuracy, true, false));
    }

    public float GetCurrentMitigation()
    {
        return (GetStat(ItemStatUpgrade.eStat.Mitigation, true, false));
    }
    public float GetPreCalculatedMitigation()
    {
        return (GetStat(ItemStatUpgrade.eStat.Mitigation, false, false));
    }

	/// <summary>
	/// Snapshots the committed layer for previewing: equipment via PlayerEquipment's copy
	/// constructor and config via ShallowCopy. Calling it again throws away any preview changes.
	/// </summary>
	public void CreateDeepCopy()
	{
		mTempEquipment = null;
		mTempEquipment = new PlayerEquipment(this.mEquipment);
		mTempPlayerConfig = null;
		mTempPlayerConfig = this.mConfig.ShallowCopy();
	}

    public SkillCardManager SkillCardManager
    {
        get { return mSkillCardManager; }
    }

	public PlayerEquipment	Equipment 
    {
        get { return mEquipment; }
    }

	public PlayerEquipment	TempEquipment 
    {
        get { return mTempEquipment; }
    }

	/// <summary>
	/// The setter replaces the committed config; later stat updates, visual edits and CreateModel
	/// then use the new object.
	/// </summary>
	public PlayerConfig		Config 
    {
        get { return mConfig; }
        set { mConfig = value; }
    }

    /// <summary>
    /// Set from the hero data in LoadData or from the save's object_id attribute in LoadFromXml.
    /// </summary>
    public string ObjectId
    {
        get { return mObjectId; }
    }

    public string DisplayName
    {
        get { return mDisplayName; }
    }

    /// <summary>
    /// Read from the hero definition, unlike ObjectId, which reads the stored field.
    /// </summary>
    public string Id
    {
        get { return mHeroData.ObjectId; }
    }

    /// <summary>
    /// The cast truncates, so a stored 99.7 reads as 99.
    /// </summary>
    public int CurrentHp
    {
		get { return (int)mConfig.Stats.CurrentHp; }
    }

    public HeroData HeroData
    {
        get { return mHeroData; }
    }

    public bool IsSelected
    {
        get { return mIsSelected; }
        set { mIsSelected = value; }
    }

    public bool IsUnlocked
    {
        get { return mIsUnlocked; }
        set { mIsUnlocked = value; }
    }

    public ModelSpawner Model
    {
        get { return mModelSpawner; }
    }

    /// <summary>
    /// Refreshed by each UpdatePlayerStats call.
    /// </summary>
    public float ParryAnlgeTolerance
    {
        get { return mParryAnlgeTolerance; }
    }

    /// <summary>
    /// Deactivates the spawner with SetActive(false, true) before notifying, so listeners receive a
    /// hidden model.
    /// </summary>
    private void OnModelLoaded(ModelSpawner spawner)
    {
        spawner.SetActive(false, true);

        if (onModelInitialized != null)
        {
            onModelInitialized();
        }
    }

    /// <summary>
    /// Zeroes current attack and stamina, sets totals to the hero's base values and mitigation to
    /// 0. UpdatePlayerStats then adds equipment and refills the current values.
    /// </summary>
    private void ResetPlayerStats()
    {
        mConfig.Stats.CurrentAttackPower = 0;
        mConfig.Stats.CurrentFightStamina = 0;

        mConfig.Stats.TotalFightStamina = mHeroData.Stamina.GetBaseStamina();
        mConfig.Stats.TotalAttackPower = mHeroData.Attack;
        mConfig.Stats.TotalHp = mHeroData.Health;
        mConfig.Stats.MitigationPercentage = 0;
    }

    private void LoadInfo(XmlNode node)
    {

    }

    /// <summary>
    /// Missing keys give null ids. All four slots are reassigned from the inventory's GetItem, so
    /// earlier slot contents are replaced even when a key is absent.
    /// </summary>
    private void LoadEquipment(XmlNode node)
    {
        string itemArmor = HdXmlUtils.GetString(node, "armor", null);
        string itemBlock = HdXmlUtils.GetString(node, "block", null);
        string itemWeapon = HdXmlUtils.GetString(node, "weapon", null);
        string itemDefender = HdXmlUtils.GetString(node, "defender", null);
        
        PlayerInventory inv = Main.Instance.playerProfile.PlayerInventory;
		mEquipment.SetItem(PlayerEquipment.eType.Armor, inv.GetItem(itemArmor));
		mEquipment.SetItem(PlayerEquipment.eType.Block, inv.GetItem(itemBlock));
		mEquipment.SetItem(PlayerEquipment.eType.Weapon, inv.GetItem(itemWeapon));
        mEquipment.SetItem(PlayerEquipment.eType.Defender, inv.GetItem(itemDefender));
    }

    /// <summary>
    /// Re-runs EquipItem on each filled slot in the order armor, block, weapon, defender. The
    /// weapon comes after the block, so for dual-weapon styles the mirrored weapon overwrites the
    /// left-hand visuals the block set.
    /// </summary>
    private void UpdatePlayerEquipment()
    {
        if (mEquipment.Armor != null)
        {
            EquipItem(mEquipment.Armor);
        }

        if (mEquipment.Block != null)
        {
            EquipItem(mEquipment.Block);
        }

        if (mEquipment.Weapon != null)
        {
            EquipItem(mEquipment.Weapon);
        }

        if (mEquipment.Defender != null)
        {
            EquipItem(mEquipment.Defender);
        }
    }
}
