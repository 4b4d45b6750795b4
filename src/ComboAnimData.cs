/*
 * Reads a combo animation description from XML into a tree. The root holds the object id, asset
 * path prefixes for player, enemy, female enemy and camera, the three entry animations, and an
 * initial ComboStage. Each stage holds a list of AnimData choices, and RandomAnimData picks one of
 * them. Each AnimData holds player, enemy and camera AnimSets and may hold a nested stage, so a
 * combo can be followed from stage to chosen data to child stage. Everything is read once in the
 * constructors and then exposed through read-only getters.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class ComboAnimData
{
	/// <summary>
	/// Animation names for one participant. The fields stay null when the matching XML element is
	/// absent, and only the player's set ever gets execSFX filled in.
	/// </summary>
	public struct AnimSet
	{
		public string prepAnim;
		public string execAnim;
		public string failAnim;
		public string deadAnim;
		public string blendAnim;
		public string recoverAnim;
		public string execSFX;
	}

    public class AnimData
    {
        /// <summary>
        /// The player, enemy and camera elements are each optional. A missing element leaves that
        /// AnimSet with null fields, not the empty strings passed as defaults below.
        /// </summary>
        public AnimData(XmlNode node)
        {
            XmlNode playerNode = node["player"];
            if (playerNode != null)
            {
                playerAnimSet.prepAnim = HdXmlUtils.GetString(playerNode, "prep", string.Empty);
	            playerAnimSet.execAnim = HdXmlUtils.GetString(playerNode, "exec", string.Empty);
                playerAnimSet.failAnim = HdXmlUtils.GetString(playerNode, "fail", string.Empty);
                playerAnimSet.deadAnim = HdXmlUtils.GetString(playerNode, "dead", string.Empty);
                playerAnimSet.blendAnim = HdXmlUtils.GetString(playerNode, "blend", string.Empty);
                playerAnimSet.recoverAnim = HdXmlUtils.GetString(playerNode, "recover", string.Empty);
                playerAnimSet.execSFX = HdXmlUtils.GetString(playerNode, "sfx", string.Empty);
            }

            XmlNode enemyNode = node["enemy"];
            if (enemyNode != null)
            {
                enemyAnimSet.prepAnim = HdXmlUtils.GetString(enemyNode, "prep", string.Empty);
                enemyAnimSet.execAnim = HdXmlUtils.GetString(enemyNode, "exec", string.Empty);
                enemyAnimSet.failAnim = HdXmlUtils.GetString(enemyNode, "fail", string.Empty);
                enemyAnimSet.deadAnim = HdXmlUtils.GetString(enemyNode, "dead", string.Empty);
                enemyAnimSet.blendAnim = HdXmlUtils.GetString(enemyNode, "blend", string.Empty);
                enemyAnimSet.recoverAnim = HdXmlUtils.GetString(enemyNode, "recover", string.Empty);
            }

            XmlNode cameraNode = node["camera"];
            if (cameraNode != null)
            {
                cameraAnimSet.prepAnim = HdXmlUtils.GetString(cameraNode, "prep", string.Empty);
                cameraAnimSet.execAnim = HdXmlUtils.GetString(cameraNode, "exec", string.Empty);
                cameraAnimSet.failAnim = HdXmlUtils.GetString(cameraNode, "fail", string.Empty);
                cameraAnimSet.deadAnim = HdXmlUtils.GetString(cameraNode, "dead", string.Empty);
                cameraAnimSet.blendAnim = HdXmlUtils.GetString(cameraNode, "blend", string.Empty);
                cameraAnimSet.recoverAnim = HdXmlUtils.GetString(cameraNode, "recover", string.Empty);
            }

            // A nested stage element lets this choice lead on to another stage. Without it
            // ChildStage stays null and no further stage is described.
            XmlNode childStageNode = node["stage"];
            if (childStageNode != null)
            {
                mChildStage = new ComboStage(childStageNode);
            }
        }

        public ComboStage ChildStage
        {
            get { return mChildStage; }
        }

        /// <summary>
        /// AnimSet is a struct, so these getters return copies, and changing a returned set leaves
        /// the stored one unchanged.
        /// </summary>
        public AnimSet PlayerAnimSet
        {
            get { return playerAnimSet; }
        }

        public AnimSet EnemyAnimSet
        {
            get { return enemyAnimSet; }
        }

        public AnimSet CameraAnimSet
        {
            get { return cameraAnimSet; }
        }

        private AnimSet playerAnimSet;
        private AnimSet enemyAnimSet;
        private AnimSet cameraAnimSet;
        private ComboStage mChildStage;
    };

    public class ComboStage
    {
        public ComboStage(XmlNode node)
        {
            mAnimData = new List<AnimData>();
            // Only anim_data children are kept, in document order. Any other node, including
            // comments and text, fails the name check and is skipped.
            for(XmlNode child = node.FirstChild; child!=null; child = child.NextSibling)
            {
                if(child.Name=="anim_data")
                {
                    AnimData d = new AnimData(child);
                    mAnimData.Add(d);
                }
            }
        }

        public AnimData RandomAnimData
        {
            get
            {
                // Unity's integer Random.Range excludes the upper bound, so with 3 entries the
                // index is 0, 1 or 2. A stage with no anim_data gives Range(0, 0) = 0, and the
                // list indexer then throws.
                return mAnimData[UnityEngine.Random.Range(0, mAnimData.Count)];
            }
        }

        private List<AnimData> mAnimData;
    };

	public ComboAnimData(XmlNode node)
	{
		mObjectId = HdXmlUtils.GetString(node, "object_id", string.Empty);
		mPlayerPathPrefix = HdXmlUtils.GetString(node, "player_path_prefix", string.Empty);
		mEnemyPathPrefix = HdXmlUtils.GetString(node, "enemy_path_prefix", string.Empty);
        mCameraPathPrefix = HdXmlUtils.GetString(node, "camera_path_prefix", string.Empty);
        mFemaleEnemyPathPrefix = HdXmlUtils.GetString(node, "female_enemy_path_prefix", string.Empty);

        // entry_anim is looked up directly and its three attributes are read from it.
        XmlNode battleInAnimNode = node["entry_anim"];
        mPlayerInAnim = HdXmlUtils.GetString(battleInAnimNode, "player_anim", string.Empty);
        mEnemyInAnim = HdXmlUtils.GetString(battleInAnimNode, "enemy_anim", string.Empty);
        mCameraInAnim = HdXmlUtils.GetString(battleInAnimNode, "camera_anim", string.Empty);
        // A stage child is required, because the ComboStage constructor reads node.FirstChild
        // without a null check.
        mInitialStage = new ComboStage(node["stage"]);
	}

    public ComboStage InitialStage
    {
        get { return mInitialStage; }
    }

    public string ObjectId
    {
        get { return mObjectId; }
    }

    public string PlayerPathPrefix
    {
        get { return mPlayerPathPrefix; }
    }

    public string EnemyPathPrefix
    {
        get { return mEnemyPathPrefix; }
    }

    public string FemaleEnemyPathPrefix
    {
        get { return mFemaleEnemyPathPrefix; }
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

	private string mObjectId;
	private string mPlayerPathPrefix;
	private string mEnemyPathPrefix;
    private string mFemaleEnemyPathPrefix;
    private string mCameraPathPrefix;

    private string mPlayerInAnim;
    private string mEnemyInAnim;
    private string mCameraInAnim;

	private ComboStage mInitialStage;
}
