/*
 * Parses a hero's store and equipment-screen animation settings from XML into a two-level lookup.
 * The outer object keeps store-wide animation and camera names plus a dictionary from
 * ItemEquippable.EquipType to EquipmentUIAnimData. Each EquipmentUIAnimData keeps its own idle,
 * blend and buy names plus a dictionary from ModelUpgradeType to UpgradeUIAnimData. Dictionary
 * keys come from child element names parsed as enums, and GetUpgradeUIAnimData walks both levels,
 * returning null when either key is absent.
 */
using System.Xml;

public class HeroUIAnimationData
{
	/// <summary>
	/// One upgrade's character animation and camera animation, read from the anim and camera values
	/// of its node with empty strings as defaults.
	/// </summary>
	public class UpgradeUIAnimData
	{
		public string anim;

		public string cameraAnim;

		public UpgradeUIAnimData(XmlNode node)
		{
			this.anim = HdXmlUtils.GetString(node, "anim", string.Empty);
			this.cameraAnim = HdXmlUtils.GetString(node, "camera", string.Empty);
		}
	}

	/// <summary>
	/// Animation names for one equipment type. A single blend animation is shared, but the blend
	/// camera differs by slot: blend_camera feeds the armour camera, and blend_camera_weapon and
	/// blend_camera_block feed the other two.
	/// </summary>
	public class EquipmentUIAnimData
	{
		private string blendAnim;

		private string blendCameraAnimArmour;

		private string blendCameraAnimWeapon;

		private string blendCameraAnimBlock;

		private string idleAnim;

		private string idleCameraAnim;

		private string buyAnim;

		private string buyCameraAnim;

		private System.Collections.Generic.Dictionary<ModelUpgradeType, HeroUIAnimationData.UpgradeUIAnimData> mUpgradeUIAnimDict;

		public string BlendAnim
		{
			get
			{
				return this.blendAnim;
			}
		}

		public string BlendCameraAnimArmour
		{
			get
			{
				return this.blendCameraAnimArmour;
			}
		}

		public string BlendCameraAnimWeapon
		{
			get
			{
				return this.blendCameraAnimWeapon;
			}
		}

		public string BlendCameraAnimBlocK
		{
			get
			{
				return this.blendCameraAnimBlock;
			}
		}

		public string IdleAnim
		{
			get
			{
				return this.idleAnim;
			}
		}

		public string IdleCameraAnim
		{
			get
			{
				return this.idleCameraAnim;
			}
		}

		public string BuyAnim
		{
			get
			{
				return this.buyAnim;
			}
		}

		public string BuyCameraAnim
		{
			get
			{
				return this.buyCameraAnim;
			}
		}

		public EquipmentUIAnimData(XmlNode node)
		{
			this.idleAnim = HdXmlUtils.GetString(node, "idle_anim", string.Empty);
			this.idleCameraAnim = HdXmlUtils.GetString(node, "idle_camera", string.Empty);
			this.blendAnim = HdXmlUtils.GetString(node, "blend_anim", string.Empty);
			this.blendCameraAnimArmour = HdXmlUtils.GetString(node, "blend_camera", string.Empty);
			this.blendCameraAnimWeapon = HdXmlUtils.GetString(node, "blend_camera_weapon", string.Empty);
			this.blendCameraAnimBlock = HdXmlUtils.GetString(node, "blend_camera_block", string.Empty);
			this.buyAnim = HdXmlUtils.GetString(node, "buy_anim", string.Empty);
			this.buyCameraAnim = HdXmlUtils.GetString(node, "buy_camera", string.Empty);
			this.mUpgradeUIAnimDict = new System.Collections.Generic.Dictionary<ModelUpgradeType, HeroUIAnimationData.UpgradeUIAnimData>();
			if (node["upgrades"] != null)
			{
				XmlNode xmlNode = node["upgrades"];
				// Every child of upgrades is tried, and one whose element name does not parse as a
				// ModelUpgradeType is skipped. Two children with the same name make Dictionary.Add
				// throw ArgumentException, which aborts the constructor.
				for (XmlNode xmlNode2 = xmlNode.FirstChild; xmlNode2 != null; xmlNode2 = xmlNode2.NextSibling)
				{
					ModelUpgradeType key;
					if (!HdUtils.stringToEnum<ModelUpgradeType>(xmlNode2.Name, out key))
					{
						continue;
					}
					this.mUpgradeUIAnimDict.Add(key, new HeroUIAnimationData.UpgradeUIAnimData(xmlNode2));
				}
			}
		}

		/// <summary>
		/// Returns null rather than throwing when this equipment type has no entry for the upgrade.
		/// </summary>
		public HeroUIAnimationData.UpgradeUIAnimData GetUpgradeUIAnimData(ModelUpgradeType type)
		{
			HeroUIAnimationData.UpgradeUIAnimData result;
			if (!this.mUpgradeUIAnimDict.TryGetValue(type, out result))
			{
				return null;
			}
			return result;
		}
	}

	private string mBundleName;

	private string mStoreIdleAnim;

	private string mStoreIdleCameraAnim;

	private string mStoreAttackBackCameraAnim;

	private string mStoreBlockBackCameraAnim;

	/// <summary>
	/// Filled only in the constructor. It stays empty when the node has no types child, and then
	/// every lookup returns null.
	/// </summary>
	private System.Collections.Generic.Dictionary<ItemEquippable.EquipType, HeroUIAnimationData.EquipmentUIAnimData> mEquipmentUIAnimDict;

	public string BundleName
	{
		get
		{
			return this.mBundleName;
		}
	}

	public string StoreIdleAnim
	{
		get
		{
			return this.mStoreIdleAnim;
		}
	}

	public string StoreIdleCameraAnim
	{
		get
		{
			return this.mStoreIdleCameraAnim;
		}
	}

	public string StoreAttackBackCameraAnim
	{
		get
		{
			return this.mStoreAttackBackCameraAnim;
		}
	}

	public string StoreBlockBackCameraAnim
	{
		get
		{
			return this.mStoreBlockBackCameraAnim;
		}
	}

	public HeroUIAnimationData(XmlNode node)
	{
		this.mBundleName = HdXmlUtils.GetString(node, "bundle_name", string.Empty);
		this.mStoreIdleAnim = HdXmlUtils.GetString(node, "store_idle_anim", string.Empty);
		this.mStoreIdleCameraAnim = HdXmlUtils.GetString(node, "store_idle_camera", string.Empty);
		this.mStoreAttackBackCameraAnim = HdXmlUtils.GetString(node, "store_attack_back_blend_camera", string.Empty);
		this.mStoreBlockBackCameraAnim = HdXmlUtils.GetString(node, "store_block_back_blend_camera", string.Empty);
		this.mEquipmentUIAnimDict = new System.Collections.Generic.Dictionary<ItemEquippable.EquipType, HeroUIAnimationData.EquipmentUIAnimData>();
		if (node["types"] != null)
		{
			XmlNode xmlNode = node["types"];
			// Same pattern one level up: each child of types is keyed by its element name parsed
			// as an ItemEquippable.EquipType and read as an EquipmentUIAnimData. Unparsable names
			// are skipped, and duplicate names throw from Dictionary.Add.
			for (XmlNode xmlNode2 = xmlNode.FirstChild; xmlNode2 != null; xmlNode2 = xmlNode2.NextSibling)
			{
				ItemEquippable.EquipType key;
				if (!HdUtils.stringToEnum<ItemEquippable.EquipType>(xmlNode2.Name, out key))
				{
					continue;
				}
				this.mEquipmentUIAnimDict.Add(key, new HeroUIAnimationData.EquipmentUIAnimData(xmlNode2));
			}
		}
	}

	public HeroUIAnimationData.EquipmentUIAnimData GetEquipMentAnimData(ItemEquippable.EquipType type)
	{
		HeroUIAnimationData.EquipmentUIAnimData result;
		if (!this.mEquipmentUIAnimDict.TryGetValue(type, out result))
		{
			return null;
		}
		return result;
	}

	/// <summary>
	/// An equip type with no entry returns null at the first step. An equip type that exists but
	/// has no entry for the upgrade returns null at the second.
	/// </summary>
	public HeroUIAnimationData.UpgradeUIAnimData GetUpgradeUIAnimData(ItemEquippable.EquipType type, ModelUpgradeType upgrade)
	{
		HeroUIAnimationData.EquipmentUIAnimData equipMentAnimData = this.GetEquipMentAnimData(type);
		if (equipMentAnimData == null)
		{
			return null;
		}
		return equipMentAnimData.GetUpgradeUIAnimData(upgrade);
	}
}
