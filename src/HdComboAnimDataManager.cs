/*
 * Parses the combo animation XML into two dictionaries keyed by attack type, and serves lookups
 * that fall back to the Default type. OnPlayerDataLoaded must run before the getters can return
 * anything. A later element with an attack type already seen replaces the earlier entry. Loading
 * again adds to the dictionaries rather than clearing them.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// The combo animation sets by attack type, from ConfigPlayerData/PlayerComboAttackData.xml:
// <combo_anim_data>
//     <player_combo attack_type="Sword"><combo>...</combo></player_combo>   (PlayerComboAnimData)
//     <enemy_combo attack_type="Sword" object_id="..." ...>...</enemy_combo>  (EnemyComboAnimData)
// </combo_anim_data>
public class HdComboAnimDataManager : Singleton<HdComboAnimDataManager>
{
	private Dictionary<CombatEnums.ComboAttackType, PlayerComboAnimData> mPlayerData;
	private Dictionary<CombatEnums.ComboAttackType, EnemyComboAnimData> mEnemyData;

	public HdComboAnimDataManager()
	{
		mPlayerData = new Dictionary<CombatEnums.ComboAttackType, PlayerComboAnimData>();
		mEnemyData = new Dictionary<CombatEnums.ComboAttackType, EnemyComboAnimData>();
	}

	public void OnPlayerDataLoaded(object assetData, string assetPath, string assetID)
	{
		TextAsset asset = assetData as TextAsset;
		HdXmlReader reader = new HdXmlReader(asset, assetPath);
		XmlDocument doc = reader.GetDoc();
		foreach (XmlNode child in doc.DocumentElement.ChildNodes)
		{
			if (child.NodeType != XmlNodeType.Element)
			{
				continue;
			}
			if (child.Name == "player_combo")
			{
				PlayerComboAnimData data = new PlayerComboAnimData(child);
				// The player entry is keyed by the parsed data's own AttackType, while enemy
				// entries parse attack_type here.
				mPlayerData[data.AttackType] = data;
			}
			else if (child.Name == "enemy_combo")
			{
				CombatEnums.ComboAttackType type;
				// An enemy_combo whose attack_type does not parse as a ComboAttackType is skipped.
				if (HdUtils.stringToEnum<CombatEnums.ComboAttackType>(HdXmlUtils.GetString(child, "attack_type", string.Empty), out type))
				{
					mEnemyData[type] = new EnemyComboAnimData(child);
				}
			}
		}
	}

	// One of the attack type's combo animation sets, chosen at random; the Default type's when the
	// attack type has none.
	public ComboAnimData GetPlayerComboAnimData(CombatEnums.ComboAttackType attackType)
	{
		PlayerComboAnimData data;
		if (mPlayerData.TryGetValue(attackType, out data) || mPlayerData.TryGetValue(CombatEnums.ComboAttackType.Default, out data))
		{
			return data.GetRandomComboAnimdata();
		}
		// Null when neither the attack type nor Default has been loaded.
		return null;
	}

	public EnemyComboAnimData GetEnemyComboAnimData(CombatEnums.ComboAttackType attackType)
	{
		EnemyComboAnimData data;
		if (mEnemyData.TryGetValue(attackType, out data) || mEnemyData.TryGetValue(CombatEnums.ComboAttackType.Default, out data))
		{
			// The same stored instance is returned on every call, not a random pick as for
			// players.
			return data;
		}
		return null;
	}
}
