/*
 * Drives one story-mission group button, showing whether the group is selected, completed or
 * locked, a progress bar, and the name and image of the enemy in the group's current battle. The
 * owner sets Mission, Battles, GroupNumber and IsSelected before Start, which opens the
 * MinionHeadBundle handle and calls SetInfo. The enemy image loads asynchronously through that
 * handle and arrives in OnIconLoaded, and OnDestroy releases the handle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoryMissionButtonUI : MonoBehaviour
{
    public GameObject mGlowSprite = null;
    public GameObject mLockObject = null;
    public GameObject mNormalObject = null;
    public GameObject mCompleteSign = null;
    public GameObject mEnemyImage = null;

    public UISysFontLabel mBossName = null;
    public UISysFontLabel mMissionName = null;
    public UITexture mUITexture = null;
    public UISlider mProgressBar = null;

    /// <summary>
    /// Battles of this group only. GetCurrentBattle, IsCompleted and IsLocked all read this list,
    /// and GetCurrentBattle expects it to hold at least one entry.
    /// </summary>
    List<Battle> mBattles = null;
    Mission mMission = null;
    bool mIsSelected = false;
    string mUserData = null;
    private BundleHandle mBundleHandle = null;

    private int mGroupNumber = 0;
    void Start()
    {
        mBundleHandle = new BundleHandle("MinionHeadBundle");
        SetInfo();
    }

    public void SetInfo()
    {
        // Nothing is shown until a mission has been set.
        if (mMission == null)
        {
            return;
        }
        // Selected wins over completed, which wins over locked; if none of them holds, the objects
        // keep their prefab state.
        if (mIsSelected)
        {
            SetSelected(true);
            mNormalObject.SetActive(true);
            mLockObject.SetActive(false);
            mCompleteSign.SetActive(false);
        }
        else if (IsCompleted())
        {
            SetSelected(false);
            mLockObject.SetActive(false);
            mNormalObject.SetActive(true);
            mCompleteSign.SetActive(true);
        }
        else if (IsLocked())
        {
            SetSelected(false);
            mLockObject.SetActive(true);
            mNormalObject.SetActive(true);
            mCompleteSign.SetActive(false);
           
        }

        // Progress appears only for story missions whose group has more than one battle; for
        // example, 3 of 4 completed fills the bar to 0.75.
        if (mProgressBar != null && mMission.CurrentMissionData.MissionType == eMissionType.StoryMission)
        {
            int total_count = mMission.GetTotalBattleForGroupNumber(mGroupNumber);
            if (total_count <= 1)
            {
                mProgressBar.gameObject.SetActive(false);
            }
            else
            {
                mProgressBar.gameObject.SetActive(true);
                int battle_count_completed = mMission.GetCompletedBattleForGroupNumber(mGroupNumber);
                mProgressBar.sliderValue = battle_count_completed / (float)total_count;
            }
        }
        

        // The enemy shown is the first enemy of the first unfinished battle, or of the last battle
        // once all are done.
        Battle b = GetCurrentBattle();

        var enemy_data = Singleton<HdEnemyDataManager>.Instance.GetEntry(b.BattleData.EnemyDetails[0].EnemyDataId);
        if (enemy_data != null)
        {
            if (b.BattleData.FightType == FightType.BossBattle)
            {
                mBossName.Text = LocaleManager.GetString(enemy_data.NameTextId).ToUpper();
                mBossName.ForceUpdate = false;
            }
            else
            {
                // Groups that are not boss battles show the localized story_mission text followed
                // by the group number.
                mMissionName.Text = string.Format("{0} {1}", LocaleManager.GetString("story_mission"), mGroupNumber);
                mMissionName.ForceUpdate = false;
            }
            
            // The enemy image is requested only once the battle is beaten or the group is
            // selected, and the texture stays hidden until OnIconLoaded shows it.
            if(b.IsCompleted || mIsSelected)
            {
                if (!string.IsNullOrEmpty(enemy_data.ImagePath))
                {
                    mUITexture.gameObject.SetActive(false);
                    BundleManager.Instance.LoadAssetAsync(enemy_data.ImagePath, this.OnIconLoaded, mBundleHandle, BundleJob.AssetType.Image, string.Empty);
                }
            }
            else
            {
                mUITexture.gameObject.SetActive(false);
                // A boss battle that is not yet shown turns on the FrameBG child instead of an
                // image.
                if (b.BattleData.FightType == FightType.BossBattle)
                {
                    Transform t = transform.FindChild("FrameBG");
                    if (t != null)
                    {
                        t.gameObject.SetActive(true);
                    }
                }
            }
        }

    }

    private void OnIconLoaded(UnityEngine.Object asset, string filePath, string assetID)
    {
        // Does nothing if the load returned no asset or the texture reference is missing.
        if (mUITexture != null && asset != null)
        {
            mUITexture.gameObject.SetActive(true);
            // Each load gets its own copy of the BossImage material, and the component stays
            // disabled while the material and texture are swapped in.
            mUITexture.enabled = false;
            mUITexture.material = Instantiate(Resources.Load("Material/BossImage", typeof(Material))) as Material;
            mUITexture.material.mainTexture = asset as Texture2D;
            mUITexture.enabled = true;
        }
    }

    public void SetSelected(bool state)
    {
        if (mGlowSprite != null)
        {
            mGlowSprite.SetActive(state);
        }
    }

    /// <summary>
    /// True only when every battle is completed; an empty list counts as completed.
    /// </summary>
    public bool IsCompleted()
    {
        bool isCompleted = true;
        for (int i = 0; i < mBattles.Count; i++)
        {
            isCompleted &= mBattles[i].IsCompleted;
        }

        return isCompleted;
    }

    /// <summary>
    /// True only when every battle is locked, so a single unlocked battle leaves the group
    /// unlocked.
    /// </summary>
    public bool IsLocked()
    {
        bool isLocked = true;
        for (int i = 0; i < mBattles.Count; i++)
        {
            isLocked &= mBattles[i].IsLocked;
        }

        return isLocked;
    }

    public Battle GetCurrentBattle()
    {
        for (int i = 0; i < mBattles.Count; i++)
        {
            if (!mBattles[i].IsCompleted)
            {
                return mBattles[i];
            }
        }
        
        return mBattles[mBattles.Count-1];
    }

    private void OnDestroy()
    {
        // Releases the bundle handle once and clears the field.
        if(mBundleHandle != null)
        {
            mBundleHandle.Release();
            mBundleHandle = null;
        }
    }

    public List<Battle> Battles
    {
        set { mBattles = value; }
        get { return mBattles; }
    }

    public Mission Mission
    {
        set { mMission = value; }
        get { return mMission; }
    }

    public string UserData
    {
        set { mUserData = value; }
        get { return mUserData; }
    }

    /// <summary>
    /// Unlike SetSelected, which only toggles the glow, this also records the state that SetInfo
    /// checks first.
    /// </summary>
    public bool IsSelected
    {
        set 
        { 
            mIsSelected = value;
            if (mGlowSprite != null)
            {
                mGlowSprite.SetActive(value);
            }
        }
        get { return mIsSelected; }
    }

    public int GroupNumber
    {
        set { mGroupNumber = value; }
        get { return mGroupNumber; }
    }
}
