using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class EnemyComboAnimData
{
	public class AnimData
	{
		public struct PlayerReactions
		{
			public string playerFailAnim;
			public string playerSuccessAnim;
		}
		Dictionary<CombatEnums.FightStyles,PlayerReactions> mPlayerReactionDict;
		
		string mEnemyPrepAnim;
		string mEnemyExecAnim;
		
		string mCameraPrepAnim;
		string mCameraExecAnim;
		
		// since we have stuff like "say1" and "say2", add a child
		// stage, specifying the combo stage value as a string
		// (!!NOT A FightStyles!!)
		ComboStage mChildStage = null;
		
		public AnimData(XmlNode node)
		{
			mPlayerReactionDict = new Dictionary<CombatEnums.FightStyles, PlayerReactions>();
			XmlNode playerNode = node["player"];
			if (playerNode != null)
			{
				for (XmlNode iter = playerNode.FirstChild; iter != null; iter = iter.NextSibling)
				{
					CombatEnums.FightStyles fightStyle;
					if (!HdUtils.stringToEnum<CombatEnums.FightStyles>(iter.Name,out fightStyle))
					{
						// let's consider it no longer fatal, so that fc3 compatible files are easier to make
						// and were it to be fatal, it really WOULD have to be handled in some way other than
						// exceptions here in the UI, better done up at the "authoring" level in cc....
						continue;
					}
					
					PlayerReactions reactions;
					reactions = new PlayerReactions();
					reactions.playerFailAnim = HdXmlUtils.GetString(iter,"fail",string.Empty);
					reactions.playerSuccessAnim = HdXmlUtils.GetString(iter,"success",string.Empty);
					mPlayerReactionDict.Add(fightStyle,reactions);
				}
			}
			XmlNode enemyNode = node["enemy"];
			if (enemyNode != null)
			{
				mEnemyPrepAnim = HdXmlUtils.GetString(enemyNode,"prep",string.Empty);
				mEnemyExecAnim = HdXmlUtils.GetString(enemyNode,"exec",string.Empty);
			}
			XmlNode cameraNode = node["camera"];
			if (cameraNode != null)
			{
				mCameraPrepAnim = HdXmlUtils.GetString(cameraNode,"prep",string.Empty);
				mCameraExecAnim = HdXmlUtils.GetString(cameraNode,"exec",string.Empty);
			}
			
			XmlNode childStageNode = node["stage"];
			if (childStageNode != null)
			{
				mChildStage = new ComboStage(childStageNode);
			}
		}
		
		/// <summary>
		/// Helpers
		/// </summary>
		public string GetPlayerFailAnim(CombatEnums.FightStyles style)
		{
			PlayerReactions reactions;
			if (!mPlayerReactionDict.TryGetValue(style,out reactions))
			{
				return string.Empty;
			}
			return reactions.playerFailAnim;
		}
		
		public string GetPlayerSuccessAnim(CombatEnums.FightStyles style)
		{
			PlayerReactions reactions;
			if (!mPlayerReactionDict.TryGetValue(style,out reactions))
			{
				return string.Empty;
			}
			return reactions.playerSuccessAnim;
		}
		
		/// <summary>
		/// Getters
		/// </summary>
		public ComboStage ChildStage
		{
			get { return mChildStage; }
		}
		
		public string EnemyPrepAnim
		{
			get { return mEnemyPrepAnim; }
		}
		public string EnemyExecAnim
		{
			get { return mEnemyExecAnim; }
		}
		
		public string CameraPrepAnim
		{
			get { return mCameraPrepAnim; }
		}
		public string CameraExecAnim
		{
			get { return mCameraExecAnim; }
		}
	}
	
	public class ComboStage
	{
		List<AnimData> mAnimData;
		
		public ComboStage(XmlNode node)
		{
			mAnimData = new List<AnimData>();
			for (XmlNode iter = node.FirstChild; iter != null; iter = iter.NextSibling)
			{
				if (iter.Name == "anim_data")
				{
					AnimData animData = new AnimData(iter);
					mAnimData.Add(animData);
				}
			}
		}
		
		public AnimData RandomAnimData
		{
			get { return mAnimData[UnityEngine.Random.Range(0,mAnimData.Count)]; }
		}
	}
	
	string mObjectId;
	
	string mEnemyPathPrefix;
	string mCameraPathPrefix;
	
	string mPlayerInAnim;
	string mEnemyInAnim;
	string mCameraInAnim;

	ComboStage mInitialStage;

	public EnemyComboAnimData(XmlNode node)
	{
		// the structure of an enemy combo anim data stage has this form:
		//
		// <enemy_combo_template>
		//		<object_id value="enemy_features"/>
		//		<enemy_path_prefix value="Enemy/"/>
		//		<camera_path_prefix value="Camera/"/>
		//		<entry_anim>
		//			<player_anim value="common_player_anim"/>
		//			<enemy_anim value="enemy_anim"/>
		//			<camera_anim value="camera_anim"/>
		//		<entry_anim>
		//		<stage>
		//			<anim_data>
		//				<player>
		//					<normal>
		//						<success value="common_player_counter_success"/>
		//						<fail value="common_player_counter_fail"/>
		//					</normal>
		//				</player>
		//				<enemy>
		//					<prep value="enemy_attack_to_feature_idle" />
		//					<exec value="enemy_attack_to_feature_attack" />
		//				</enemy>
		//				<camera>
		//					<prep value="camera_counter_to_impetus_idle" />
		//					<exec value="camera_counter_to_impetus_prep_attack" />
		//				</camera>
		//				<stage>
		//					<anim_data>
		//						<player>
		//							<normal>
		//								<success value="common_player_feature_counter_success" />
		//								<fail value="common_player_feature_counter_fail" />
		//							</normal>
		//						</player>
		//						<enemy>
		//							<prep value="enemy_feature_to_impetus_idle" />
		//							<exec value="enemy_feature_to_impetus_feature_attack" />
		//						</enemy>
		//						<camera>
		//							<prep value="camera_impetus_to_knockback_attack_prep" />
		//							<exec value="camera_impetus_to_knockback_attack" />
		//						</camera>
		//					</anim_data>
		//				</stage>
		//			</anim_data>
		//		</stage>
		//	</enemy_combo_template>
		
		this.mObjectId = HdXmlUtils.GetString(node,"object_id",string.Empty);
		this.mEnemyPathPrefix = HdXmlUtils.GetString(node,"enemy_path_prefix",string.Empty);
		this.mCameraPathPrefix = HdXmlUtils.GetString(node,"camera_path_prefix",string.Empty);
		
		XmlNode entryAnimNode = node["entry_anim"];		
		this.mPlayerInAnim = HdXmlUtils.GetString(entryAnimNode,"player_anim",string.Empty);
		this.mEnemyInAnim = HdXmlUtils.GetString(entryAnimNode,"enemy_anim",string.Empty);
		this.mCameraInAnim = HdXmlUtils.GetString(entryAnimNode,"camera_anim",string.Empty);
	
		// for recursive xml tree, first stage is passed in as if
		// a child of itself - import & move back to parent 'stage'
		this.mInitialStage = new ComboStage(node["stage"]);
	}
	
	public ComboStage InitialStage
	{
		get { return this.mInitialStage; }
	}
	
	// getters
	public string ObjectId
	{
		get { return mObjectId; }
	}
	public string EnemyPathPrefix
	{
		get { return mEnemyPathPrefix; }
	}
	public string CameraPathPrefix
	{
		get { return mCameraPathPrefix; }
	}
	public string PlayerInAnim
	{
		get { return mPlayerInAnim; }
	}
	public string EnemyInAnim
	{
		get { return mEnemyInAnim; }
	}
	public string CameraInAnim
	{
		get { return mCameraInAnim; }
	}
}
